/*
 * Integration tests that drive ServiceHelper over SOAP and HTTP and check what comes back: login
 * state, cookie handling, albums and pictures, histories, book addresses, calendar export by
 * range, notes by key and invite counts. Each test logs in under a fresh GUID-based key, so counts
 * such as album ids and invite totals start from nothing even when earlier runs stored data on the
 * same server.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using PriviZo.SDK.NetServices;
using Xunit;

/// <summary>
/// Runs ServiceHelper against the back end's stand-in (stubs/BackEnd), which must listen on
/// 127.0.0.1:5080: every request goes there through the default web proxy.
/// </summary>
public class ServiceHelperTests
{
    public ServiceHelperTests()
    {
        // xunit makes a new instance for each test, so this runs before every test and sends all
        // service requests, whatever host the settings name, to the local server.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:5080");
    }

    // A user of its own for each test, so that the stand-in's data of one test can't leak into another.
    private static string NewKey()
    {
        return "user-" + Guid.NewGuid().ToString("N");
    }

    private static ServiceHelper LoggedIn(string key)
    {
        ServiceHelper helper = new ServiceHelper();
        // Asserting the login here stops a test at once when login fails, instead of letting it
        // show up later as wrong counts.
        Assert.True(helper.Login(key));
        return helper;
    }

    /// <summary>
    /// The column has no type given, so it is a string column and values such as 7 are stored as
    /// "7".
    /// </summary>
    private static DataTable Table(string column, params object[] values)
    {
        DataTable table = new DataTable("Rows");
        table.Columns.Add(column);
        foreach (object value in values)
        {
            table.Rows.Add(value);
        }
        return table;
    }

    private static DataSet Words(params object[] contents)
    {
        DataSet ds = new DataSet();
        ds.Tables.Add(Table("Content", contents));
        return ds;
    }

    [Fact]
    public void Login_MakesIsLoginTrue_AndNoCookieIsNotLoggedIn()
    {
        ServiceHelper helper = new ServiceHelper();
        // IsConnected is expected true before any login, while IsLogin stays false until Login
        // succeeds.
        Assert.True(helper.IsConnected);
        Assert.False(helper.IsLogin);
        Assert.True(helper.Login(NewKey()));
        Assert.True(helper.IsLogin);
    }

    [Fact]
    public void AttachCookie_KeepsOnlyTheLoginInfoValue()
    {
        string key = NewKey();
        ServiceHelper helper = new ServiceHelper();
        // Only the LoginInfo value is expected to be kept from the cookie text, so the note sent
        // next is stored under the new key and comes back through ExportWord.
        Assert.True(helper.AttachCookie("?a=1; LoginInfo=" + key, NetUtility.GetQueryValue("Domain")));
        Assert.Equal(1, helper.ImportOneWord(Words("hello")));
        Assert.Equal("hello", Assert.Single(helper.ExportWord(key).Tables[0].Rows.Cast<DataRow>())["Content"]);

        // Text that names LoginInfo without '=' and a value gives false.
        Assert.False(helper.AttachCookie("a=1; LoginInfo", "example.test"));
    }

    [Fact]
    public void Pictures_AlbumsComeBack_AndPicsAreCounted()
    {
        ServiceHelper helper = LoggedIn(NewKey());
        // The numbers returned are album ids counted per user: 1, then 2 for a fresh key.
        Assert.Equal(1, helper.AddPicAlbum("Holiday", 0));
        Assert.Equal(2, helper.AddPicAlbum("Family", 1));
        // Albums come back in the order they were added.
        Assert.Equal(new object[] { "Holiday", "Family" }, helper.GetPicAlbum().Rows.Cast<DataRow>().Select(row => row["AlbumName"]));

        DataTable pics = Table("PicName", "a.jpg", "b.jpg");
        // AddPic gives the number of rows stored, 2 for two names.
        Assert.Equal(2, helper.AddPic(pics));
        // The table now belongs to a DataSet, so it can't be sent again.
        Assert.Equal(-1, helper.AddPic(pics));
    }

    [Fact]
    public void Histories_AreCounted_AndBooksGetAddresses()
    {
        ServiceHelper helper = LoggedIn(NewKey());
        // Each count is the rows stored, and GetBookDownloadAddress("1,2") gives one row per
        // comma-separated id.
        Assert.Equal(2, helper.AddMusicHistory("imei-1", Table("SongName", "song 1", "song 2")));
        Assert.Equal(1, helper.AddBookReadHistory("imei-1", Table("BookId", 7)));
        Assert.Equal(2, helper.GetBookDownloadAddress("1,2").Tables[0].Rows.Count);
    }

    [Fact]
    public void Calendar_ComesBack_AndReversedRangeIsSwapped()
    {
        string key = NewKey();
        ServiceHelper helper = LoggedIn(key);
        DataTable calendar = new DataTable("Calendar");
        calendar.Columns.Add("CalendarId", typeof(int));
        calendar.Columns.Add("StartTime", typeof(DateTime));
        calendar.Columns.Add("Title");
        // Only the first row is both in calendar 1 and inside 1 Nov to 31 Dec 2026: the second is
        // in calendar 1 but in 2027, the third is in the range but in calendar 2.
        calendar.Rows.Add(1, new DateTime(2026, 12, 1), "in range");
        calendar.Rows.Add(1, new DateTime(2027, 1, 1), "too late");
        calendar.Rows.Add(2, new DateTime(2026, 12, 2), "other calendar");
        DataSet ds = new DataSet();
        ds.Tables.Add(calendar);

        Assert.True(helper.ImportMyCalDatas(ds));
        Assert.Equal(3, helper.ExportMyCalDatas().Tables[0].Rows.Count);
        // The dates are passed latest first; a range from 31 Dec down to 1 Nov would match no row,
        // so the single result shows that ServiceHelper puts them in order.
        DataSet range = helper.ExportSpecifyCalDatas(new DateTime(2026, 12, 31), new DateTime(2026, 11, 1), 1, key);
        Assert.Equal("in range", Assert.Single(range.Tables[0].Rows.Cast<DataRow>())["Title"]);
    }

    [Fact]
    public void Notepad_ExportWordGivesTheKeysNotes()
    {
        string key = NewKey();
        ServiceHelper helper = LoggedIn(key);
        Assert.Equal(2, helper.ImportOneWord(Words("first", "second")));
        Assert.Equal(2, helper.ExportWord(key).Tables[0].Rows.Count);
        // A key with no notes gives a table with no rows, not null or an empty set.
        Assert.Equal(0, helper.ExportWord(NewKey()).Tables[0].Rows.Count);
    }

    [Fact]
    public void InviteStatic_GivesTheServicesCount()
    {
        string key = NewKey();
        ServiceHelper helper = LoggedIn(key);
        // The count is a running total per key: 2, then 2 + 3 = 5.
        Assert.Equal(2, helper.InviteStatic(2, key));
        Assert.Equal(5, helper.InviteStatic(3, key));
    }
}
