using System;
using System.IO;
using System.Web.Services;
using System.Web.Services.Protocols;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Environment = Alnotor.Warehouse.Environment;
using Authorization = Alnotor.Warehouse.Authorization;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Сервер данных базы (ZalvaVik/DataStorage.asmx): менеджер серверов открывает в нём базу (InitializeService),
    /// проверяет его работу (CheckConnection) и закрывает базу (DisposeService); клиенты (Alnotor.DataStorage)
    /// берут конфигурацию и пользователей базы в XML (GetEnvironment, GetAuthorization) и включают на время
    /// отладочный лог (SetTemporaryLogLevelDebug, ResetTemporaryLogLevelDebug).
    /// </summary>
    [WebService(Namespace = "http://alnotor.ru/EasyWarehouse")]
    public class DataStorage : WebService
    {
        // Клиент Alnotor.DataStorage обращается к серверу в этом пространстве имён
        private const string ClientNamespace = "http://tempuri.org/";

        private static readonly object _lock = new object();
        private static AppInstance _instance;

        [WebMethod]
        public void InitializeService(string strAppInstance)
        {
            AppInstance instance = AppsManager.LoadObjectFromString(strAppInstance) as AppInstance;
            if (instance == null)
                throw new ArgumentException("Не передана база данных сервера данных.");
            lock (_lock)
            {
                Log.Initialize(Path.Combine(instance.Folder, "dataserver.log"));
                StorageManager.Open(instance.Folder);
                BaseRuntimeContext.Current.AppInstance = instance;
                _instance = instance;
            }
            Log.Write(String.Format("Сервер данных базы данных '{0}' инициализирован", instance.Name));
        }

        [WebMethod]
        public bool CheckConnection(string xml)
        {
            return _instance != null;
        }

        [WebMethod(MessageName = "CheckClientConnection")]
        [SoapDocumentMethod(ClientNamespace + "CheckConnection", RequestElementName = "CheckConnection", ResponseElementName = "CheckConnectionResponse",
            RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        [return: System.Xml.Serialization.XmlElement("CheckConnectionResult")]
        public bool CheckClientConnection(string clientInfo)
        {
            return CheckConnection(clientInfo);
        }

        [WebMethod]
        public void DisposeService()
        {
            lock (_lock)
            {
                if (_instance != null)
                    Log.Write(String.Format("Сервер данных базы данных '{0}' остановлен", _instance.Name));
                _instance = null;
            }
        }

        /// <summary>
        /// Временно пишет в лог сервера и отладочные сообщения (для обращения в поддержку)
        /// </summary>
        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "SetTemporaryLogLevelDebug", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public void SetTemporaryLogLevelDebug()
        {
            CheckInitialized();
            Log.Initialize(Log.FilePath, true);
        }

        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "ResetTemporaryLogLevelDebug", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public void ResetTemporaryLogLevelDebug()
        {
            CheckInitialized();
            Log.Initialize(Log.FilePath, false);
        }

        /// <summary>
        /// Конфигурация базы в XML; null, если она не менялась после lastUpdate
        /// </summary>
        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "GetEnvironment", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public string GetEnvironment(object lastUpdate)
        {
            CheckInitialized();
            if (lastUpdate is DateTime && Environment.Instance.LastUpdate <= (DateTime)lastUpdate)
                return null;
            return new XmlSerializer().Serialize(Environment.Instance);
        }

        /// <summary>
        /// Пользователи базы в XML
        /// </summary>
        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "GetAuthorization", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public string GetAuthorization(object lastUpdate)
        {
            CheckInitialized();
            return new XmlSerializer().Serialize(new Authorization());
        }

        private static void CheckInitialized()
        {
            if (_instance == null)
                throw new InvalidOperationException("Сервер данных не инициализирован.");
        }
    }
}
