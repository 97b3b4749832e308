/*
 * Calls the back end's phone SOAP service for ServiceHelper: each public method makes one
 * synchronous, document/literal, wrapped call through SoapHttpClientProtocol.Invoke, naming the
 * operation and passing its arguments as an array in parameter order, then casts element 0 of the
 * returned array to the method's result type. The endpoint address is read from the application
 * settings when an instance is constructed, and that instance uses it, with its other inherited
 * settings, for every later call. Methods that return void drop what Invoke returns.
 */
using System;
using System.Data;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PriviZo.SDK.NetServices
{
    /// <summary>
    /// Client proxy of the back end's PhoneService.asmx (SOAP, document/literal), written the way a
    /// web reference proxy is, with the synchronous members that ServiceHelper calls.
    /// </summary>
    [WebServiceBinding(Name = "PhoneServiceSoap", Namespace = PhoneService.Ns)]
    public class PhoneService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves both as the SOAP action prefix and as the request and response element namespace;
        /// the service's contract uses the same namespace, and a call whose action or namespace
        /// differs is not mapped to an operation.
        /// </summary>
        private const string Ns = "http://tempuri.org/";

        public PhoneService()
        {
            // The setting holds the full endpoint address, and Invoke posts every call there.
            this.Url = global::PriviZo.SDK.NetServices.Properties.Settings.Default.NetServices_PhoneService_PhoneService;
        }

        /// <summary>
        /// The action is Ns plus the operation name, and Wrapped means the arguments travel inside
        /// one element named after the operation, each under its parameter name.
        /// </summary>
        [SoapDocumentMethod(Ns + "CheckLogin", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CheckLogin()
        {
            // Invoke gives the response's values as an object array whose element 0 is the return
            // value; unboxing it to bool throws if that element is null.
            return (bool)this.Invoke("CheckLogin", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "AddPic", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AddPic(DataSet ds)
        {
            // The DataSet goes out as the element named ds, the name the service's operation
            // expects.
            return (int)this.Invoke("AddPic", new object[] { ds })[0];
        }

        [SoapDocumentMethod(Ns + "AddPicAlbum", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AddPicAlbum(string albumName, int accessType)
        {
            // albumName and accessType are sent in this order and under these names; the int reply
            // is passed back as is.
            return (int)this.Invoke("AddPicAlbum", new object[] { albumName, accessType })[0];
        }

        [SoapDocumentMethod(Ns + "LoadPicAlbum", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet LoadPicAlbum()
        {
            return (DataSet)this.Invoke("LoadPicAlbum", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "AddMusicHistory", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AddMusicHistory(string imei, DataSet ds)
        {
            return (int)this.Invoke("AddMusicHistory", new object[] { imei, ds })[0];
        }

        [SoapDocumentMethod(Ns + "AddBookReadHistory", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int AddBookReadHistory(string imei, DataSet ds)
        {
            return (int)this.Invoke("AddBookReadHistory", new object[] { imei, ds })[0];
        }

        [SoapDocumentMethod(Ns + "AddDownNovelHistory", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AddDownNovelHistory(long bookId)
        {
            // Invoke still waits for the response here, but the array it returns is not used.
            this.Invoke("AddDownNovelHistory", new object[] { bookId });
        }

        [SoapDocumentMethod(Ns + "AddDownMusicHistory", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AddDownMusicHistory(string songname, string singername, string albumname)
        {
            this.Invoke("AddDownMusicHistory", new object[] { songname, singername, albumname });
        }

        [SoapDocumentMethod(Ns + "GetCalendarData", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetCalendarData()
        {
            return (DataSet)this.Invoke("GetCalendarData", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "ExportMyCalDatas", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet ExportMyCalDatas()
        {
            return (DataSet)this.Invoke("ExportMyCalDatas", new object[0])[0];
        }

        [SoapDocumentMethod(Ns + "ExportSpecifyCalDatas", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet ExportSpecifyCalDatas(DateTime dt1, DateTime dt2, int calendarId, string key)
        {
            // Both dates, calendarId and key are sent unchanged, so the order of dt1 and dt2 is
            // left to the caller or the service.
            return (DataSet)this.Invoke("ExportSpecifyCalDatas", new object[] { dt1, dt2, calendarId, key })[0];
        }

        [SoapDocumentMethod(Ns + "ImportMyCalDatas", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ImportMyCalDatas(DataSet ds)
        {
            return (bool)this.Invoke("ImportMyCalDatas", new object[] { ds })[0];
        }

        [SoapDocumentMethod(Ns + "ImportOneWord", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int ImportOneWord(DataSet ds)
        {
            return (int)this.Invoke("ImportOneWord", new object[] { ds })[0];
        }

        [SoapDocumentMethod(Ns + "ExportOneWord", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet ExportOneWord(string key)
        {
            return (DataSet)this.Invoke("ExportOneWord", new object[] { key })[0];
        }

        [SoapDocumentMethod(Ns + "InviteStatic", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public int InviteStatic(int num, string key)
        {
            // num and key are sent as given; the int that comes back is the service's own figure.
            return (int)this.Invoke("InviteStatic", new object[] { num, key })[0];
        }

        [SoapDocumentMethod(Ns + "GetBookDownloadAddress", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetBookDownloadAddress(string bookids)
        {
            // bookids is sent as a single string, such as "1,2"; splitting it into ids is left to
            // the service.
            return (DataSet)this.Invoke("GetBookDownloadAddress", new object[] { bookids })[0];
        }
    }
}
