// Stand-in of the back end, for running and testing PriviZo.SDK.NetServices on this machine; not the
// real server. It serves PhoneService at /Service/PhoneService.asmx (SOAP, SoapCore) and the SMS
// success report at /Services/Controller.ashx, keeps what it gets in memory and prints a line for
// what it stores. The LoginInfo cookie's value names the user.
using System.Data;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning).AddFilter("SoapCore", LogLevel.Warning);
builder.Services.AddSoapCore();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<PhoneService>();
var app = builder.Build();
// A base address that ends with '/' gives "//Service/...": serve it as a web server does.
app.Use((context, next) =>
{
    context.Request.Path = new PathString(Regex.Replace(context.Request.Path.Value, "/{2,}", "/"));
    return next();
});
((IApplicationBuilder)app).UseSoapEndpoint<PhoneService>("/Service/PhoneService.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);

var reports = new List<string>();
app.MapGet("/Services/Controller.ashx", (string action, string primaryOrderNumber, string checksum) =>
{
    if (action != "SmsSendSuccess" || string.IsNullOrEmpty(primaryOrderNumber) || string.IsNullOrEmpty(checksum))
    {
        return "0";
    }
    lock (reports)
    {
        reports.Add(primaryOrderNumber + " " + checksum);
    }
    Console.WriteLine($"SmsSendSuccess: PrimaryOrderNumber={primaryOrderNumber} checksum={checksum}");
    return "1";
});
app.Run();

[ServiceContract(Namespace = "http://tempuri.org/")]
public class PhoneService(IHttpContextAccessor http)
{
    private readonly Dictionary<string, DataTable> tables = new();
    private readonly Dictionary<string, int> invites = new();
    private readonly List<string> calls = new();

    private string User => http.HttpContext.Request.Cookies["LoginInfo"] ?? "";

    // The user's table of one kind, made on first use.
    private DataTable Table(string kind, string user)
    {
        if (!tables.TryGetValue(kind + "/" + user, out DataTable table))
        {
            tables[kind + "/" + user] = table = new DataTable(kind);
        }
        return table;
    }

    private int Store(string kind, DataSet ds)
    {
        lock (tables)
        {
            DataTable rows = ds.Tables[0];
            Table(kind, User).Merge(rows, false, MissingSchemaAction.Add);
            Console.WriteLine($"{kind}: user={User} stored {rows.Rows.Count} rows");
            return rows.Rows.Count;
        }
    }

    private DataSet Load(string kind, string user, Func<DataRow, bool> keep = null)
    {
        lock (tables)
        {
            DataTable table = Table(kind, user), result = table.Clone();
            foreach (DataRow row in table.Rows)
            {
                if (keep == null || keep(row)) result.ImportRow(row);
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(result);
            return ds;
        }
    }

    private void Print(string line)
    {
        lock (tables) calls.Add(line);
        Console.WriteLine(line);
    }

    [OperationContract(Action = "http://tempuri.org/CheckLogin")]
    public bool CheckLogin() => User != "";

    [OperationContract(Action = "http://tempuri.org/AddPicAlbum")]
    public int AddPicAlbum(string albumName, int accessType)
    {
        lock (tables)
        {
            DataTable albums = Table("Album", User);
            if (albums.Columns.Count == 0)
            {
                albums.Columns.Add("AlbumId", typeof(int));
                albums.Columns.Add("AlbumName", typeof(string));
                albums.Columns.Add("AccessType", typeof(int));
            }
            albums.Rows.Add(albums.Rows.Count + 1, albumName, accessType);
            Console.WriteLine($"Album: user={User} stored {albumName} as {albums.Rows.Count}");
            return albums.Rows.Count;
        }
    }

    [OperationContract(Action = "http://tempuri.org/LoadPicAlbum")]
    [return: XmlElement("LoadPicAlbumResult")]
    public DataSet LoadPicAlbum() => Load("Album", User);

    [OperationContract(Action = "http://tempuri.org/AddPic")]
    public int AddPic([XmlElement("ds")] DataSet ds) => Store("Pic", ds);

    [OperationContract(Action = "http://tempuri.org/AddMusicHistory")]
    public int AddMusicHistory(string imei, [XmlElement("ds")] DataSet ds) => Store("Music/" + imei, ds);

    [OperationContract(Action = "http://tempuri.org/AddBookReadHistory")]
    public int AddBookReadHistory(string imei, [XmlElement("ds")] DataSet ds) => Store("Book/" + imei, ds);

    [OperationContract(Action = "http://tempuri.org/AddDownNovelHistory")]
    public void AddDownNovelHistory(long bookId) => Print($"AddDownNovelHistory: user={User} bookId={bookId}");

    [OperationContract(Action = "http://tempuri.org/AddDownMusicHistory")]
    public void AddDownMusicHistory(string songname, string singername, string albumname) =>
        Print($"AddDownMusicHistory: user={User} songname={songname} singername={singername} albumname={albumname}");

    [OperationContract(Action = "http://tempuri.org/ImportMyCalDatas")]
    public bool ImportMyCalDatas([XmlElement("ds")] DataSet ds)
    {
        Store("Calendar", ds);
        return true;
    }

    [OperationContract(Action = "http://tempuri.org/GetCalendarData")]
    [return: XmlElement("GetCalendarDataResult")]
    public DataSet GetCalendarData() => Load("Calendar", User);

    [OperationContract(Action = "http://tempuri.org/ExportMyCalDatas")]
    [return: XmlElement("ExportMyCalDatasResult")]
    public DataSet ExportMyCalDatas() => Load("Calendar", User);

    [OperationContract(Action = "http://tempuri.org/ExportSpecifyCalDatas")]
    [return: XmlElement("ExportSpecifyCalDatasResult")]
    public DataSet ExportSpecifyCalDatas(DateTime dt1, DateTime dt2, int calendarId, string key) =>
        Load("Calendar", key, row => Convert.ToInt32(row["CalendarId"]) == calendarId
            && Convert.ToDateTime(row["StartTime"]) >= dt1 && Convert.ToDateTime(row["StartTime"]) <= dt2);

    [OperationContract(Action = "http://tempuri.org/ImportOneWord")]
    public int ImportOneWord([XmlElement("ds")] DataSet ds) => Store("Word", ds);

    [OperationContract(Action = "http://tempuri.org/ExportOneWord")]
    [return: XmlElement("ExportOneWordResult")]
    public DataSet ExportOneWord(string key) => Load("Word", key);

    [OperationContract(Action = "http://tempuri.org/InviteStatic")]
    public int InviteStatic(int num, string key)
    {
        int count;
        lock (tables) count = invites[key] = invites.GetValueOrDefault(key) + num;
        Print($"InviteStatic: key={key} num={num} count={count}");
        return count;
    }

    [OperationContract(Action = "http://tempuri.org/GetBookDownloadAddress")]
    [return: XmlElement("GetBookDownloadAddressResult")]
    public DataSet GetBookDownloadAddress(string bookids)
    {
        DataTable books = new DataTable("Book");
        books.Columns.Add("BookId", typeof(long));
        books.Columns.Add("Url", typeof(string));
        foreach (string id in bookids.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            books.Rows.Add(long.Parse(id), "/Books/" + id + ".zip");
        }
        DataSet ds = new DataSet();
        ds.Tables.Add(books);
        return ds;
    }
}
