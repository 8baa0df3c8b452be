using System;
using System.IO;
using System.Linq;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.ZalvaVik;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Обмен программ с хранилищем локальной базы: конфигурация, товары, таблицы, пользователи, документы
    /// и сообщения базы в папке данных (Folders.MainDataFolder), открытой StorageManager.
    /// </summary>
    public partial class StorageConnector
    {
        LicenseExternalSystem _externalSystem;

        public void SetExternalSystemInfo(LicenseExternalSystem systemInfo)
        {
            _externalSystem = systemInfo;
        }

        public AppInstance GetCurrentApp()
        {
            return _app;
        }

        /// <summary>
        /// Описание режима подключения для журнала обмена
        /// </summary>
        public string ModeFactoryInfo
        {
            get { return string.Format("Database '{0}': {1}", App.Name, LocalApp.Folders.MainDataFolder); }
        }

        /// <summary>
        /// Открывает хранилище базы (один раз на папку)
        /// </summary>
        void OpenStorage()
        {
            string folder = Path.GetFullPath(LocalApp.Folders.MainDataFolder);
            if (StorageManager.Instance == null || StorageManager.Instance.Folder != folder)
                StorageManager.Open(folder);
        }

        /// <summary>
        /// Сервер данных базы со входом клиента (ClientAuth), как его берут загрузки файлов с сервера
        /// </summary>
        public DataStorage AuthenticateClient
        {
            get
            {
                DataStorage ds = App.GetDataStorage();
                ds.ClientAuth = DefaultClientAuthenticate.CreateAuthIfNeed(ds.ClientAuth, App.CacheSettings.GetDataServerAddress(),
                    () => new TokenProtectedSource(App.Folder), null);
                return ds;
            }
        }

        public bool CheckConnection()
        {
            OpenStorage();
            return true;
        }

        public void EnableProductsSearch()
        {
            OpenStorage();
            ProductsBook.ProductsSearchAvaible = true;
        }

        /// <summary>
        /// Код мобильного устройства, подключённого через ActiveSync/WMDC (код, записанный программой устройства в его реестр);
        /// нет устройства или кода - MissingDeviceIdException
        /// </summary>
        public string GetConnectedDeviceId()
        {
            using (System.Devices.RemoteDevice device = System.Devices.RemoteDeviceManager.Dflt.Devices.FirstConnectedDevice)
            using (var key = device == null ? null : device.DeviceRegistryLocalMachine.OpenSubKey(@"SOFTWARE\Apps\Alnotor ZalvaVik"))
            {
                string id = key == null ? null : key.GetValue("DeviceId", "") as string;
                if (string.IsNullOrEmpty(id))
                    throw new MissingDeviceIdException();
                return id;
            }
        }

        static string FileVersion(string relative)
        {
            string path = StorageManager.GetPath(relative);
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks.ToString() : "0";
        }

        public int GetProductsCount()
        {
            OpenStorage();
            return ProductsBook.Products.Count;
        }

        public string GetProductsVersion()
        {
            OpenStorage();
            return FileVersion("products.json");
        }

        public ProductsBook GetProducts()
        {
            OpenStorage();
            return new ProductsBook();
        }

        public string GetTableVersion(string tableName)
        {
            OpenStorage();
            return FileVersion(Path.Combine("Tables", StorageManager.ToFileName(tableName)));
        }

        /// <summary>
        /// Версия пользователей базы (Authorization.Version у самой базы - счётчик сохранений)
        /// </summary>
        public class AuthorizationVersion
        {
            public string Version { get; set; }
        }

        public AuthorizationVersion GetAuthorization()
        {
            OpenStorage();
            return new AuthorizationVersion { Version = FileVersion("users.json") };
        }

        public Environment GetEnvironment()
        {
            OpenStorage();
            return Environment.Instance;
        }

        public void SetEnvironment(Environment environment)
        {
            OpenStorage();
            Environment.SetInstance(environment);
        }

        public long GetEnvironmentVersion()
        {
            OpenStorage();
            return Environment.Version;
        }

        /// <param name="filter">не используется: все документы базы</param>
        /// <param name="onlyFinished">только завершённые</param>
        public DocumentCollection GetDocuments(object filter, bool onlyFinished)
        {
            OpenStorage();
            var docs = DocumentStorage.GetAllDocumentsWithFinishedCheck();
            return onlyFinished ? new DocumentCollection(docs.Where(d => d.Finished).ToList()) : docs;
        }

        public DocumentCollection GetDocuments(object filter, bool onlyFinished, bool fromDevice)
        {
            return GetDocuments(filter, onlyFinished);
        }

        public void RemoveDocument(string id)
        {
            OpenStorage();
            StorageManager.Instance.DocumentStorage.RemoveDocument(null, id);
        }

        public MessageCollection GetMessages(string recipient)
        {
            OpenStorage();
            var messages = new MessageCollection();
            foreach (MessageInfo m in MessageCenter.ActiveMessages.Where(m => m.Recipient == recipient))
                messages.Add(new Message { Id = m.Id, Text = m.Text });
            return messages;
        }

        public void MessageDelivered(string recipient, string[] ids)
        {
            OpenStorage();
            MessageCenter.RemoveMessages(recipient, ids);
        }

        public void MessageReaded(string recipient, string id)
        {
            MessageDelivered(recipient, new[] { id });
        }
    }
}
