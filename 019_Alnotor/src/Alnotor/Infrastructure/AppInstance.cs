using System;
using System.IO;
using System.Xml.Serialization;
using Alnotor.DataCollection.Xml;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// База (экземпляр приложения): запись списка баз платформы. Настройки базы лежат в settings.xml её папки.
    /// </summary>
    public class AppInstance
    {
        AppInstanceSettings _cacheSettings;
        AppInstanceFolders _folders;

        public AppInstance()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Folder { get; set; }
        public string AppId { get; set; }
        public string AppName { get; set; }
        public string Comment { get; set; }

        /// <summary>
        /// Строка подключения к базе: у базы на сервере - адрес её сервера данных (у удалённой - адрес
        /// главного сервера и Id базы на нём), иначе Id и папка (для StorageConnector).
        /// </summary>
        [XmlIgnore]
        public string ConnectionString
        {
            get
            {
                AppInstanceSettings s = string.IsNullOrEmpty(Folder) ? null : CacheSettings;
                if (s != null && s.RemoteServerMode && !string.IsNullOrEmpty(s.MSServerAddress))
                    return s.MSServerAddress.TrimEnd('/') + "/" + s.ServerAppInstanceId;
                if (s != null && s.LocalServerMode && s.GetDataServerAddress() != null)
                    return s.GetDataServerAddress();
                return "Id=" + Id + ";Folder=" + Folder;
            }
        }

        /// <summary>
        /// Клиент сервера данных базы.
        /// </summary>
        public DataStorage GetDataStorage()
        {
            return CacheSettings.GetDataStorage();
        }

        [XmlIgnore]
        public AppInstanceConnectionBarcode ConnectionBarcode
        {
            get { return new AppInstanceConnectionBarcode(this); }
        }

        [XmlIgnore]
        public App App
        {
            get { return Apps.FindById(AppId) ?? new App(AppId, AppName); }
        }

        [XmlIgnore]
        public AppInstanceFolders Folders
        {
            get
            {
                if (_folders == null || _folders.Instance != this)
                    _folders = new AppInstanceFolders(this);
                return _folders;
            }
        }

        /// <summary>
        /// Настройки базы, прочитанные один раз (null, если файл настроек не читается).
        /// </summary>
        [XmlIgnore]
        public AppInstanceSettings CacheSettings
        {
            get
            {
                if (_cacheSettings == null)
                {
                    try
                    {
                        _cacheSettings = GetSettings();
                    }
                    catch (Exception err)
                    {
                        Log.Write("Ошибка чтения настроек базы " + Name, err);
                    }
                }
                return _cacheSettings;
            }
        }

        public string GetSettingsPath()
        {
            return Path.Combine(Folder, AppInstanceSettings.SETTINGS_FILE_NAME);
        }

        /// <summary>
        /// Читает настройки базы из файла (без файла - настройки по умолчанию) и обновляет ими CacheSettings.
        /// </summary>
        public AppInstanceSettings GetSettings()
        {
            _cacheSettings = AppInstanceSettings.LoadSettings(GetSettingsPath()) ?? new AppInstanceSettings();
            return _cacheSettings;
        }

        public void SaveSettings(AppInstanceSettings settings)
        {
            if (!Directory.Exists(Folder))
                Directory.CreateDirectory(Folder);
            settings.SaveSettings(GetSettingsPath());
            _cacheSettings = settings;
        }

        public void SaveCustomSettings(AppInstanceSettings settings)
        {
            SaveSettings(settings);
        }

        public AppDescription GetAppDescription()
        {
            return AppDescription.LoadFromFolder(Folder);
        }

        public AppInstance Clone()
        {
            AppInstance copy = (AppInstance)MemberwiseClone();
            copy._folders = null;
            return copy;
        }

        public string Serialize()
        {
            return AppsManager.SaveObjectToString(this);
        }

        /// <summary>
        /// Сведения о базе для клиентов.
        /// </summary>
        /// <param name="localAddresses">адреса серверов строить для localhost, иначе для имени этого компьютера</param>
        /// <param name="withDescription">добавить описание приложения</param>
        public AppInstanceInfo CreateAppInstanceInfo(bool localAddresses, bool withDescription)
        {
            AppInstanceInfo info = new AppInstanceInfo();
            info.AppInstance = this;
            info.Id = Id;
            info.Name = Name;
            info.Comment = Comment;
            info.AppId = AppId;
            info.AppName = AppName;
            info.AppComment = "";

            AppInstanceSettings s = CacheSettings;
            string host = localAddresses ? "localhost" : System.Environment.MachineName;
            info.MSServerIp = host;
            if (s != null)
            {
                info.AppMode = s.Mode;
                info.HasServerAuth = s.HasServerAuth;
                info.MSServerAddress = s.MSServerAddress;
                if (s.RemoteServerMode)
                {
                    info.DataServerUrl = s.MSServerAddress;
                    info.AppSettings = s;
                    if (!string.IsNullOrEmpty(s.MSServerAddress))
                    {
                        Uri uri;
                        if (Uri.TryCreate(s.MSServerAddress, UriKind.Absolute, out uri))
                            info.MSServerIp = uri.DnsSafeHost;
                    }
                }
                else if (s.HasServerSettings)
                {
                    // база локального сервера: её главный сервер - сервер этого компьютера
                    info.MSServerAddress = (MainServerSettings.Current.IsHttps ? "https" : "http") + "://" + host + ":" + MainServerSettings.Current.Port;
                    if (s.ServerSettings.DataService.Enabled)
                    {
                        info.IsDataServerEnabled = true;
                        info.DataServerPort = s.ServerSettings.DataService.Port;
                        info.DataServerUseHttps = s.ServerSettings.DataService.UseHttps;
                        info.DataServerUrl = new UriBuilder(info.DataServerUseHttps ? "https" : "http", host, info.DataServerPort, "/ZalvaVik/DataStorage.asmx").ToString();
                    }
                    if (s.ServerSettings.PrintService.Enabled)
                    {
                        info.IsPrintServerEnabled = true;
                        info.PrintServerPort = s.ServerSettings.PrintService.Port;
                        info.PrintServerUseHttps = s.ServerSettings.PrintService.UseHttps;
                        info.PrintServerUrl = new UriBuilder(info.PrintServerUseHttps ? "https" : "http", host, info.PrintServerPort, "/ZalvaVik/PrintingService.asmx").ToString();
                    }
                }
            }
            if (withDescription)
                info.AppDescription = GetAppDescription();
            return info;
        }

        /// <summary>
        /// Копирует сервер данных платформы в папку базы: база получает свою копию службы.
        /// </summary>
        public void BindDataServiceToDBFolder()
        {
            CopyDirectory(FolderInfo.GetPlatformDataServiceDir(), Folders.DbDataServicePath);
        }

        public void UnbindDataServiceFromDBFolder()
        {
            if (Directory.Exists(Folders.DbDataServicePath))
                Directory.Delete(Folders.DbDataServicePath, true);
        }

        public void BindPrintServiceToDBFolder()
        {
            CopyDirectory(FolderInfo.GetPlatformPrintServiceDir(), Folders.DbPrintServicePath);
        }

        public void UnbindPrintServiceFromDBFolder()
        {
            if (Directory.Exists(Folders.DbPrintServicePath))
                Directory.Delete(Folders.DbPrintServicePath, true);
        }

        static void CopyDirectory(string source, string target)
        {
            if (!Directory.Exists(source))
                throw new DirectoryNotFoundException(source);
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(source))
                CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
        }

        /// <summary>
        /// Новая база - подключение к базе удалённого сервера. Папка базы создаётся в папке баз платформы.
        /// </summary>
        public static AppInstance CreateRemoteConnection(AppsManager manager, Uri serverUri, out AppInstanceSettings settings, bool createFolder, bool save)
        {
            AppInstance inst = new AppInstance();
            inst.Name = manager.GenerateUniqueAppInstanceName(serverUri.Host);
            inst.Folder = Path.Combine(FolderInfo.GetPlatformDefaultBasesDir(), inst.Id);
            settings = AppInstanceSettings.CreateNewForRemoteConnection();
            settings.MSServerAddress = serverUri.GetLeftPart(UriPartial.Authority);
            settings.ServerAppInstanceId = serverUri.AbsolutePath.Trim('/');
            if (createFolder)
                Directory.CreateDirectory(inst.Folder);
            if (save)
                inst.SaveSettings(settings);
            return inst;
        }

        /// <summary>
        /// Проверяет, что платформа не старее, чем требует приложение.
        /// </summary>
        public static void CheckRequirements(AppDescription descr)
        {
            if (descr == null || descr.MinPlatformVersion == null)
                return;
            Version platform = typeof(AppInstance).Assembly.GetName().Version;
            if (platform < descr.MinPlatformVersion)
                throw new NotSupportedException(string.Format("The application requires platform version {0} or later (installed: {1}).", descr.MinPlatformVersion, platform));
        }

        /// <summary>
        /// Новая база по шаблону: имя и папка в папке баз платформы, настройки шаблона или по умолчанию.
        /// </summary>
        public static AppInstance CreateFromTemplate(AppsManager manager, AppDescriptionTemplateReference template, out AppInstanceSettings settings)
        {
            AppInstance inst = new AppInstance();
            inst.AppId = template.AppDescription.AppId;
            inst.AppName = template.AppDescription.AppName;
            inst.Name = manager.GenerateUniqueAppInstanceName(template.AppDescription.AppName);
            inst.Folder = Path.Combine(FolderInfo.GetPlatformDefaultBasesDir(), inst.Name.CleanForFileName());
            settings = template.DefaultSettings ?? AppInstanceSettings.CreateNewForLocalDB(template.AppDescription);
            return inst;
        }

        /// <summary>
        /// Подключение существующей папки базы по шаблону её версии: недостающие файлы шаблона дописываются.
        /// False - подключение отменено правилами шаблона.
        /// </summary>
        public static bool InstallByFolder(AppInstance instance, AppInstanceSettings settings, AppDescriptionTemplateReference template)
        {
            return template.InstallIntoFolder(instance);
        }

        /// <summary>
        /// Подключение к удалённой базе: описание приложения берётся с сервера и сверяется с шаблоном платформы
        /// для этого приложения, если он есть. Исключение - подключение отменено.
        /// </summary>
        public static void TemplateProcessingForRemoteConnection(AppInstance instance, AppInstanceSettings settings, bool silent)
        {
            if (!string.IsNullOrEmpty(settings.ServerAppInstanceId) && !string.IsNullOrEmpty(settings.MSServerAddress))
                AppDescription.SaveFromServer(instance.Folder, settings.MSServerAddress, settings.ServerAppInstanceId);
            AppDescription descr = instance.GetAppDescription();
            if (descr == null)
                return;
            CheckRequirements(descr);
            instance.AppId = descr.AppId;
            instance.AppName = descr.AppName;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
