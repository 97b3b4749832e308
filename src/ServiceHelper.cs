/*
 * Wraps a PhoneService client behind null-checked methods that convert every exception into a
 * failure value. Callers get -1, null, false or an empty DataSet instead of an error. The client
 * is created lazily on first use, and its URL is built from the "BaseUrl" value in NetUtility's
 * decrypted configuration. Login or AttachCookie should run before server calls that expect a
 * session, because they install the cookie container carrying the LoginInfo cookie. All methods
 * share that one client instance.
 */
using System;
using System.Data;

namespace PriviZo.SDK.NetServices
{
    public class ServiceHelper
    {
        /// <summary>
        /// Created on the first SourceService access and kept for the life of this helper. Login
        /// and AttachCookie replace its cookie container, which every later call then uses.
        /// </summary>
        private PhoneService m_Service;

        /// <summary>
        /// 获取源服务
        /// </summary>
        public PhoneService SourceService
        {
            get
            {
                // If the constructor throws, the field stays null and the next access tries again.
                // If only the Url assignment throws, the instance is kept with whatever Url it
                // already had. The Url is the BaseUrl value followed by
                // "/Service/PhoneService.asmx", so a BaseUrl ending in a slash produces a double
                // slash.
                if (m_Service == null)
                {
                    try
                    {
                        m_Service = new PhoneService();
                        m_Service.Url = NetUtility.GetQueryValue("BaseUrl") + "/Service/PhoneService.asmx";
                    }
                    catch
                    {

                    }
                }
                return m_Service;
            }
        }

        /// <summary>
        /// 是否已连接
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Only checks that the client object exists; no network call is made.
                return SourceService != null;
            }
        }

        /// <summary>
        /// 是否已登录
        /// </summary>
        public bool IsLogin
        {
            get
            {
                try
                {
                    // Makes a server round trip on every read. A missing client or any exception
                    // counts as not logged in.
                    if (SourceService != null)
                    {
                        return SourceService.CheckLogin();
                    }
                    else return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 设置LoginInfo
        /// </summary>
        /// <returns></returns>
        public bool Login(string key)
        {
            bool flag = false;
            try
            {
                if (SourceService != null)
                {
                    // Builds a new container holding one LoginInfo cookie for the configured
                    // Domain and path "/". The client's container is replaced only after the
                    // cookie was added, so an exception keeps the old container and returns false.
                    System.Net.CookieContainer cookieContainer = new System.Net.CookieContainer();
                    System.Net.Cookie cookie = new System.Net.Cookie();
                    cookie.Name = "LoginInfo";
                    cookie.Domain = NetUtility.GetQueryValue("Domain");
                    cookie.Value = key;
                    cookie.Path = "/";
                    cookieContainer.Add(cookie);
                    SourceService.CookieContainer = cookieContainer;
                    flag = true;
                }
                return flag;
            }
            catch
            {
                return flag;
            }
        }

        /// <summary>
        /// 传入COOKIE
        /// </summary>
        /// <param name="cookies"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public bool AttachCookie(string cookies, string domain)
        {
            bool flag = false;
            try
            {
                if (SourceService != null)
                {
                    System.Net.CookieContainer cookieContainer = new System.Net.CookieContainer();

                    // Parses a string such as "?sid=1; LoginInfo=abc": the '?' is trimmed, the
                    // string is split on ';', and only the segment containing LoginInfo becomes a
                    // cookie, here with the value "abc".
                    if (cookies != null)
                    {
                        string name, value, urlCookie;
                        int index;

                        cookies = cookies.TrimStart(new char[] { '?' });
                        foreach (string cookie in cookies.Split(new char[] { ';' }))
                        {
                            name = string.Empty;
                            value = string.Empty;
                            urlCookie = cookie.Trim();

                            // IndexOf matches LoginInfo anywhere in the segment, and the value is
                            // everything from ten characters after the match, which is the length
                            // of "LoginInfo=".
                            index = urlCookie.IndexOf("LoginInfo");
                            if (index != -1)
                            {
                                name = "LoginInfo";
                                value = urlCookie.Substring(index + "LoginInfo=".Length);

                                //Parse Cookie
                                System.Net.Cookie tempCookie = new System.Net.Cookie();
                                tempCookie.Name = name;
                                tempCookie.Domain = domain;
                                tempCookie.Value = value;
                                tempCookie.Path = "/";

                                //Add to container
                                cookieContainer.Add(tempCookie);
                            }
                        }
                    }

                    // The container is replaced even when cookies is null or contains no LoginInfo
                    // segment. Earlier login cookies are cleared while the method still returns
                    // true.
                    SourceService.CookieContainer = cookieContainer;
                    flag = true;
                }
            }
            catch { }

            return flag;
        }

        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="picsInfoTable"></param>
        public int AddPic(DataTable picsInfoTable)
        {
            int flag = -1;
            if (SourceService != null)
            {
                try
                {
                    // DataSet.Tables.Add throws if the table already belongs to another DataSet.
                    // That case is caught, and -1 is returned.
                    DataSet ds = new DataSet();
                    ds.Tables.Add(picsInfoTable);
                    flag = SourceService.AddPic(ds);
                }
                catch
                {
                }
            }
            return flag;
        }

        /// <summary>
        /// 添加图片相簿
        /// </summary>
        /// <param name="albumName"></param>
        /// <returns></returns>
        public int AddPicAlbum(string albumName, int accessType)
        {
            int flag = -1;
            if (SourceService != null)
            {
                try
                {
                    // Returns the server's result, or -1 when there is no client or the call
                    // throws.
                    flag = SourceService.AddPicAlbum(albumName, accessType);
                }
                catch
                {
                }
            }
            return flag;
        }

        /// <summary>
        /// 获取图片相簿
        /// </summary>
        /// <returns></returns>
        public DataTable GetPicAlbum()
        {
            DataTable picTable = null;

            try
            {
                if (SourceService != null)
                {
                    DataSet ds = SourceService.LoadPicAlbum();
                    // Returns the first table of the result, or null when there are none. A null
                    // DataSet from the server throws, is caught, and also gives null.
                    if (ds.Tables.Count > 0)
                    {
                        picTable = ds.Tables[0];
                    }
                }
            }
            catch
            {
            }
            return picTable;
        }

        /// <summary>
        /// 添加音乐下载历史
        /// </summary>
        /// <param name="musicInfoTable"></param>
        [Obsolete]
        public int AddMusicHistory(DataTable musicInfoTable)
        {
            int result = -1;

            if (SourceService != null)
            {
                try
                {
                    DataSet Ds = new DataSet();
                    Ds.Tables.Add(musicInfoTable);
                }
                catch { }
            }

            return result;
        }

        /// <summary>
        /// 添加音乐下载历史
        /// </summary>
        /// <param name="musicInfoTable"></param>
        public int AddMusicHistory(string imei,DataTable musicInfoTable)
        {
            int result = -1;

            if (SourceService != null)
            {
                try
                {
                    DataSet Ds = new DataSet();
                    Ds.Tables.Add(musicInfoTable);
                    // Sends the table wrapped in a new DataSet together with the device
                    // identifier. Any failure, including a table already owned by another DataSet,
                    // gives -1.
                    result = SourceService.AddMusicHistory(imei,Ds);
                }
                catch { }
            }

            return result;
        }

        /// <summary>
        /// 添加小说阅读历史
        /// </summary>
        /// <param name="bookInfoTable"></param>
        [Obsolete]
        public int AddBookReadHistory(DataTable bookInfoTable)
        {
            int result = -1;

            if (SourceService != null)
            {
                try
                {
                    DataSet Ds = new DataSet();
                    Ds.Tables.Add(bookInfoTable);
                }
                catch { }
            }

            return result;
        }

        /// <summary>
        /// 添加小说阅读历史
        /// </summary>
        /// <param name="bookInfoTable"></param>
        public int AddBookReadHistory(string imei,DataTable bookInfoTable)
        {
            int result = -1;

            if (SourceService != null)
            {
                try
                {
                    DataSet Ds = new DataSet();
                    Ds.Tables.Add(bookInfoTable);
                    // Same wrapping and failure value as AddMusicHistory(imei, ...), sent to the
                    // book reading history call.
                    result = SourceService.AddBookReadHistory(imei,Ds);
                }
                catch { }
            }

            return result;
        }

        /// <summary>
        /// 添加小说下载历史
        /// </summary>
        /// <param name="bookId"></param>
        public void AddDownNovelHistory(long bookId)
        {
            try
            {
                if (SourceService != null)
                {
                   // No result is returned, so a missing client and server errors are both dropped
                   // silently.
                   SourceService.AddDownNovelHistory(bookId);
                }
            }
            catch { }

        }

        /// <summary>
        /// 添加音乐下载历史
        /// </summary>
        /// <param name="songname"></param>
        /// <param name="singername"></param>
        /// <param name="albumname"></param>
        public void AddDownMusicHistory(string songname, string singername, string albumname)
        {
            try
            {
                if (SourceService != null)
                {
                    // Fire-and-forget like AddDownNovelHistory: errors are swallowed and the
                    // caller cannot detect them.
                    SourceService.AddDownMusicHistory(songname, singername, albumname);
                }
            }
            catch { }

        }

        /// <summary>
        /// 获取日程数据
        /// </summary>
        public DataSet GetCalendarData()
        {
            DataSet Ds = null;

            try
            {
                if (SourceService != null)
                {
                    // Returns null when there is no client or the call fails, so callers must
                    // null-check the result.
                    Ds = SourceService.GetCalendarData();
                }
            }
            catch { }

            return Ds;
        }

        /// <summary>
        /// 导出本人全部日程
        /// </summary>
        public DataSet ExportMyCalDatas()
        {
            DataSet ds = null;
            try
            {
                if (SourceService != null)
                {
                    // Returns the server's DataSet, or null on any failure.
                    ds = SourceService.ExportMyCalDatas();
                }
            }
            catch { }
            return ds;
        }

        /// <summary>
        /// 导出本人可以查看的日程
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="calendarId"></param>
        /// <returns></returns>
        public DataSet ExportSpecifyCalDatas(DateTime dt1, DateTime dt2, int calendarId, string key)
        {
            DataSet ds = null;
            try
            {
                DateTime sdt = dt1;
                // Orders the range before sending: if dt1 is later than dt2, the two are
                // exchanged, so the server always receives the earlier date first.
                if (dt1 > dt2)
                {
                    dt1 = dt2;
                    dt2 = sdt;
                }
                if (SourceService != null)
                {
                    ds = SourceService.ExportSpecifyCalDatas(dt1, dt2, calendarId, key);
                }
            }
            catch { }
            return ds;
        }

        /// <summary>
        /// 导入本人日程
        /// </summary>
        /// <param name="ds"></param>
        public bool ImportMyCalDatas(DataSet ds)
        {
            bool flag = false;
            try
            {
                if (SourceService != null)
                {
                    // Returns false when there is no client or the call throws, as well as when
                    // the server reports false.
                    flag = SourceService.ImportMyCalDatas(ds);
                }
            }
            catch { }
            return flag;
        }

        /// <summary>
        /// 导入记事本
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public int ImportOneWord(DataSet ds)
        {
            int flag = -1;
            try
            {
                if (SourceService != null)
                {
                    // Forwards to the server's ImportOneWord and returns its count, or -1 on any
                    // failure.
                    flag = SourceService.ImportOneWord(ds);
                }
            }
            catch { }
            return flag;
        }

        /// <summary>
        /// 导出记事本
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public DataSet ExportWord(string key)
        {
            DataSet ds = null;
            try
            {
                if (SourceService != null)
                {
                    // Calls the server's ExportOneWord and returns null on any failure.
                    ds = SourceService.ExportOneWord(key);
                }
            }
            catch { }
            return ds;
        }

        /// <summary>
        /// 更新统计次数
        /// </summary>
        /// <param name="num"></param>
        /// <param name="key"></param>
        public int InviteStatic(int num, string key)
        {
            try
            {
                if (SourceService != null)
                {
                    // Returns the server's value, or -1 when there is no client or the call
                    // throws.
                    return SourceService.InviteStatic(num, key);
                }
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// 通过小说ID获取下载地址
        /// </summary>
        /// <param name="bookids"></param>
        /// <returns></returns>
        public DataSet GetBookDownloadAddress(string bookids)
        {
            try
            {
                // There is no null check here: a missing client raises NullReferenceException,
                // which is caught. Any failure returns an empty DataSet rather than null, unlike
                // the other export methods.
                return SourceService.GetBookDownloadAddress(bookids);
            }
            catch (Exception)
            {
                return new DataSet();
            }
        }

    }
}
