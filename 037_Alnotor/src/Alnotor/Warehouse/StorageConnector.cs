using System;
using System.IO;
using System.Linq;
using System.Text;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Licensing;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Подключение настольных программ к хранилищу базы. Хранилище локальной базы - её папка:
    /// лицензии в Folders.LicenseFolder, реестр устройств в файле Devices.xml папки данных.
    /// Хранилище базы на удалённом сервере отсюда недоступно.
    /// </summary>
    public partial class StorageConnector
    {
        public const string DEVICES_FILE_NAME = "Devices.xml";
        public const string PRINTERS_FILE_NAME = "Printers.xml";

        readonly bool _interactive;
        AppInstance _app;

        public StorageConnector()
            : this(true)
        {
        }

        /// <param name="interactive">можно показывать окна (выбор базы, вход)</param>
        public StorageConnector(bool interactive)
        {
            _interactive = interactive;
        }

        public StorageConnector(string connectionString)
            : this(false)
        {
            SelectCurrentApp(connectionString);
        }

        public string CurrentAppId
        {
            get { return _app == null ? null : _app.Id; }
        }

        /// <summary>
        /// Выбирает базу по строке подключения (AppInstance.ConnectionString) или по Id базы.
        /// </summary>
        public void SelectCurrentApp(string connectionString)
        {
            string id = connectionString;
            if (!string.IsNullOrEmpty(connectionString) && connectionString.Contains("="))
            {
                id = connectionString.Split(';').Select(p => p.Split(new[] { '=' }, 2))
                    .Where(kv => kv.Length == 2 && kv[0].Trim().Equals("Id", StringComparison.OrdinalIgnoreCase))
                    .Select(kv => kv[1].Trim()).FirstOrDefault();
            }
            AppInstance app = string.IsNullOrEmpty(id) ? null : new AppsManager().FindById(id);
            if (app == null && !string.IsNullOrEmpty(connectionString))
                app = new AppsManager().GetAppInstances(false).Find(i => i.ConnectionString == connectionString);
            if (app == null)
                throw new ArgumentException("Database not found: " + connectionString);
            _app = app;
        }

        AppInstance App
        {
            get
            {
                if (_app == null)
                    throw new InvalidOperationException("No database selected.");
                return _app;
            }
        }

        AppInstance LocalApp
        {
            get
            {
                AppInstanceSettings s = App.CacheSettings;
                if (s != null && s.RemoteServerMode)
                    throw new NotSupportedException("The storage of database '" + App.Name + "' is on a remote server.");
                return App;
            }
        }

        string DevicesPath
        {
            get { return Path.Combine(LocalApp.Folders.MainDataFolder, DEVICES_FILE_NAME); }
        }

        /// <summary>
        /// Устройства базы.
        /// </summary>
        public DeviceInfoCollection GetDevices()
        {
            string path = DevicesPath;
            if (!File.Exists(path))
                return new DeviceInfoCollection();
            return (DeviceInfoCollection)new XmlSerializer().DeserializeFile(path);
        }

        string PrintersPath
        {
            get { return Path.Combine(LocalApp.Folders.MainDataFolder, PRINTERS_FILE_NAME); }
        }

        /// <summary>
        /// Принтеры базы.
        /// </summary>
        public PrintersBook GetPrintersBook()
        {
            string path = PrintersPath;
            if (!File.Exists(path))
                return new PrintersBook();
            return (PrintersBook)new XmlSerializer().DeserializeFile(path);
        }

        public void SetPrintersBook(PrintersBook book)
        {
            new XmlSerializer().Serialize(book, PrintersPath);
        }

        public string ToXml(object obj)
        {
            return new XmlSerializer().Serialize(obj);
        }

        public object FromXml(string xml)
        {
            return new XmlSerializer().Deserialize(xml);
        }

        /// <summary>
        /// Клиент сервера данных базы (null, если сервер данных у базы не включён).
        /// </summary>
        DataStorage DataStorage
        {
            get
            {
                string url = App.CreateAppInstanceInfo(true, false).DataServerUrl;
                return string.IsNullOrEmpty(url) ? null : new DataStorage { Url = url };
            }
        }

        /// <summary>
        /// Кладёт файл лицензии в папку лицензий базы (под именем исходного файла).
        /// </summary>
        public void AddLicenseFile(string fileName, string content, bool overwrite)
        {
            string dir = LocalApp.Folders.LicenseFolder;
            Directory.CreateDirectory(dir);
            string target = Path.Combine(dir, Path.GetFileName(fileName));
            if (File.Exists(target) && !overwrite)
                throw new IOException("License file already exists: " + target);
            File.WriteAllText(target, content, new UTF8Encoding(false));
        }

        /// <summary>
        /// Отмечает в реестре устройств базы, у каких устройств есть проверенная действующая лицензия
        /// (из папки лицензий платформы и базы).
        /// </summary>
        public void UploadLicenses()
        {
            AppInstance app = LocalApp;
            DeviceInfoCollection devices = GetDevices();
            var licensed = LicenseManager.GetAllDevices(new[] { FolderInfo.GetPlatformLicenseDir(), app.Folders.LicenseFolder }, LicenseManager.DeviceType.None, false)
                .Where(d => d.ParentLicense.IsCompatibleByAppId(app.AppId) && !d.Banned && d.EndDate >= DateTime.Now)
                .Select(d => d.CleanDeviceId)
                .ToList();
            foreach (DeviceInfo d in devices)
                d.Licensed = licensed.Contains(DeviceIdHelper.CleanAndNormalizeDeviceId(d.DeviceId));
            if (devices.Count > 0)
                new XmlSerializer().Serialize(devices, DevicesPath);
        }

        /// <summary>
        /// Выгружает базу для устройств: таблицы базы копируются в каждую папку обмена из её настроек.
        /// </summary>
        public void UploadBase()
        {
            AppInstance app = LocalApp;
            AppInstanceSettings s = app.CacheSettings;
            if (s == null || s.ExchangeFolders.Count == 0)
                throw new InvalidOperationException("Database '" + app.Name + "' has no exchange folders.");
            string source = app.Folders.MainTablesFolder;
            foreach (ExchangeFolderSettings folder in s.ExchangeFolders)
            {
                Directory.CreateDirectory(folder.Folder);
                if (!Directory.Exists(source))
                    continue;
                foreach (string file in Directory.GetFiles(source))
                    File.Copy(file, Path.Combine(folder.Folder, Path.GetFileName(file)), true);
            }
        }
    }
}
