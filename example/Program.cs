/*
 * Runs a short console session against the back end: it logs in under the key given first, adds an
 * album named by the second argument (or "My album") with access type 0, prints the albums it gets
 * back, then imports one calendar entry and prints every entry the export returns.
 */
using System;
using System.Data;
using PriviZo.SDK.NetServices;

/// <summary>
/// Logs in to the back end (its stand-in, stubs/BackEnd), makes a picture album and stores one
/// calendar entry: mono Example.exe KEY [ALBUM]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // Without a key there is no user to log in as, so it prints the usage and exits with code
        // 1.
        if (args.Length == 0)
        {
            Console.WriteLine("Usage: mono Example.exe KEY [ALBUM]: KEY names the user to log in as.");
            return 1;
        }
        ServiceHelper helper = new ServiceHelper();
        helper.Login(args[0]);
        Console.WriteLine("IsLogin: " + helper.IsLogin);

        Console.WriteLine("AddPicAlbum: " + helper.AddPicAlbum(args.Length > 1 ? args[1] : "My album", 0));
        DataTable albums = helper.GetPicAlbum();
        // The null check skips the listing when no table comes back.
        if (albums != null)
        {
            foreach (DataRow album in albums.Rows)
            {
                Console.WriteLine("Album {0}: {1}", album["AlbumId"], album["AlbumName"]);
            }
        }

        // The column names match what the export loop below reads by name; the one entry starts at
        // 9:00 today.
        DataTable calendar = new DataTable("Calendar");
        calendar.Columns.Add("CalendarId", typeof(int));
        calendar.Columns.Add("StartTime", typeof(DateTime));
        calendar.Columns.Add("Title");
        calendar.Rows.Add(1, DateTime.Today.AddHours(9), "Meeting");
        DataSet ds = new DataSet();
        ds.Tables.Add(calendar);
        Console.WriteLine("ImportMyCalDatas: " + helper.ImportMyCalDatas(ds));
        DataSet exported = helper.ExportMyCalDatas();
        // Tables[0] is read only when the export gave a set holding at least one table.
        if (exported != null && exported.Tables.Count > 0)
        {
            foreach (DataRow row in exported.Tables[0].Rows)
            {
                Console.WriteLine("Calendar {0}: {1:yyyy-MM-dd HH:mm} {2}", row["CalendarId"], row["StartTime"], row["Title"]);
            }
        }
        return 0;
    }
}
