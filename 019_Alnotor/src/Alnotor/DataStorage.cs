using System;
using System.ComponentModel;
using System.Net;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Alnotor
{
    public delegate void GetEnvironmentCompletedEventHandler(object sender, GetEnvironmentCompletedEventArgs e);

    public class GetEnvironmentCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal GetEnvironmentCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// The configuration (Alnotor.Warehouse.Environment) as XML.
        /// </summary>
        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (string)results[0];
            }
        }
    }

    /// <summary>
    /// Client of the data server's web service ZalvaVik/DataStorage.asmx: the configuration and
    /// the users of the database, as XML.
    /// </summary>
    [WebServiceBinding(Name = "DataStorageSoap", Namespace = "http://alnotor.ru/EasyWarehouse")]
    public partial class DataStorage : SoapHttpClientProtocol
    {
        private static DataStorage internalInstance;

        /// <summary>
        /// Вход на сервер данных: его заголовки у каждого запроса, его токены из каждого ответа.
        /// </summary>
        public IClientAuthenticate ClientAuth { get; set; }

        /// <summary>
        /// Подключение, через которое уже выполнен вход: его отдаёт GetDataStorage() для того же адреса.
        /// </summary>
        public static void SetInternalDataStorageInstance(DataStorage dataStorage)
        {
            internalInstance = dataStorage;
        }

        internal static DataStorage GetInternalDataStorageInstance(string url)
        {
            var ds = internalInstance;
            return ds != null && string.Equals(ds.Url, url, StringComparison.OrdinalIgnoreCase) ? ds : null;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            if (ClientAuth != null && request is HttpWebRequest)
                ClientAuth.Request((HttpWebRequest)request);
            return request;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = base.GetWebResponse(request);
            if (ClientAuth != null && response is HttpWebResponse)
                ClientAuth.Response((HttpWebResponse)response);
            return response;
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/CheckConnection")]
        public bool CheckConnection(string clientInfo)
        {
            object[] results = Invoke("CheckConnection", new object[] { clientInfo });
            return (bool)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/PrintLabelTemplate")]
        public bool PrintLabelTemplate(string printerId, string labelTemplate, string[] keys, object[] values, int copies)
        {
            object[] results = Invoke("PrintLabelTemplate", new object[] { printerId, labelTemplate, keys, values, copies });
            return (bool)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/SetTemporaryLogLevelDebug")]
        public void SetTemporaryLogLevelDebug()
        {
            Invoke("SetTemporaryLogLevelDebug", new object[0]);
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/ResetTemporaryLogLevelDebug")]
        public void ResetTemporaryLogLevelDebug()
        {
            Invoke("ResetTemporaryLogLevelDebug", new object[0]);
        }

        private System.Threading.SendOrPostCallback getEnvironmentCompleted;

        public event GetEnvironmentCompletedEventHandler GetEnvironmentCompleted;

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetEnvironment")]
        public string GetEnvironment(object lastUpdate)
        {
            object[] results = Invoke("GetEnvironment", new object[] { lastUpdate });
            return (string)results[0];
        }

        public void GetEnvironmentAsync(object lastUpdate, object userState)
        {
            if (getEnvironmentCompleted == null)
                getEnvironmentCompleted = OnGetEnvironmentCompleted;
            InvokeAsync("GetEnvironment", new object[] { lastUpdate }, getEnvironmentCompleted, userState);
        }

        private void OnGetEnvironmentCompleted(object arg)
        {
            var ev = GetEnvironmentCompleted;
            if (ev != null)
            {
                var args = (InvokeCompletedEventArgs)arg;
                ev(this, new GetEnvironmentCompletedEventArgs(args.Results, args.Error, args.Cancelled, args.UserState));
            }
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetAuthorization")]
        public string GetAuthorization(object lastUpdate)
        {
            object[] results = Invoke("GetAuthorization", new object[] { lastUpdate });
            return (string)results[0];
        }
            // Обмен устройства через сервер (ServerSynchronizer): справочники, лицензии, таблицы и документы для устройства

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/CheckUpdateStatus")]
        public string CheckUpdateStatus(string booksVersion, string deviceInfo)
        {
            object[] results = Invoke("CheckUpdateStatus", new object[] { booksVersion, deviceInfo });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetEnvironmentThingsAsZip")]
        public string GetEnvironmentThingsAsZip(string deviceInfo)
        {
            object[] results = Invoke("GetEnvironmentThingsAsZip", new object[] { deviceInfo });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetLicenseFilesForDevice")]
        public string GetLicenseFilesForDevice(string deviceInfo, string[] existingFiles)
        {
            object[] results = Invoke("GetLicenseFilesForDevice", new object[] { deviceInfo, existingFiles });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetPalletsBook")]
        public string GetPalletsBook(string deviceInfo)
        {
            object[] results = Invoke("GetPalletsBook", new object[] { deviceInfo });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetCashRegistersBook")]
        public string GetCashRegistersBook()
        {
            object[] results = Invoke("GetCashRegistersBook", new object[0]);
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetLabelTemplatesAsZip")]
        public string GetLabelTemplatesAsZip(string deviceInfo)
        {
            object[] results = Invoke("GetLabelTemplatesAsZip", new object[] { deviceInfo });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetProductsVersion")]
        public string GetProductsVersion()
        {
            object[] results = Invoke("GetProductsVersion", new object[0]);
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/BeginGetProductsBookZip")]
        public string BeginGetProductsBookZip(string deviceInfo, bool fullBook)
        {
            object[] results = Invoke("BeginGetProductsBookZip", new object[] { deviceInfo, fullBook });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/EndGetProductsBookZip")]
        public void EndGetProductsBookZip(string deviceInfo)
        {
            Invoke("EndGetProductsBookZip", new object[] { deviceInfo });
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/BeginGetTablesZip")]
        public string BeginGetTablesZip(string versions, string deviceInfo)
        {
            object[] results = Invoke("BeginGetTablesZip", new object[] { versions, deviceInfo });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/EndGetTablesZip")]
        public void EndGetTablesZip(string deviceInfo)
        {
            Invoke("EndGetTablesZip", new object[] { deviceInfo });
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/GetDocumentIdsForProcessing")]
        public string GetDocumentIdsForProcessing(string deviceInfo, bool all)
        {
            object[] results = Invoke("GetDocumentIdsForProcessing", new object[] { deviceInfo, all });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/BeginGetDocumentInZip")]
        public string BeginGetDocumentInZip(string deviceInfo, string documentId)
        {
            object[] results = Invoke("BeginGetDocumentInZip", new object[] { deviceInfo, documentId });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/EndGetDocumentInZip")]
        public void EndGetDocumentInZip(string deviceInfo, string documentId)
        {
            Invoke("EndGetDocumentInZip", new object[] { deviceInfo, documentId });
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/SubmitDocuments")]
        public void SubmitDocuments(string[] documentIds, string deviceInfo)
        {
            Invoke("SubmitDocuments", new object[] { documentIds, deviceInfo });
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/SetDocumentFromTerminal")]
        public bool SetDocumentFromTerminal(string document, string deviceInfo)
        {
            object[] results = Invoke("SetDocumentFromTerminal", new object[] { document, deviceInfo });
            return (bool)results[0];
        }

        [SoapDocumentMethod("http://alnotor.ru/EasyWarehouse/AddLicense")]
        public void AddLicense(string fileName, byte[] content)
        {
            Invoke("AddLicense", new object[] { fileName, content });
        }
    }
}
