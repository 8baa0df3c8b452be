using System;
using System.IO;
using Alnotor.CompactForms;
using Alnotor.Infrastructure;
using Special.Configuration;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Состояние клиента: выбранная база и настройки программы.
    /// </summary>
    public static class MainApp
    {
        private static ConfigurationFile configuration;

        /// <summary>
        /// Выбранная база (приложение).
        /// </summary>
        public static AppInstanceInfo CurrentApp { get; set; }

        /// <summary>
        /// Параметры командной строки (см. ZalvaVikArguments)
        /// </summary>
        public static string ArgumentsAppInstanceId { get; set; }
        public static string ArgumentsAutoLoginUserId { get; set; }
        public static string ArgumentsAuthLogin { get; set; }
        public static string ArgumentsAuthPassword { get; set; }
        public static string ArgumentsWorkingDocumentsFolder { get; set; }
        public static bool ArgumentsRandomDeviceId { get; set; }
        public static bool ArgumentsNotTopMost { get; set; }
        public static bool ArgumentsAutoCloseMessageBox { get; set; }

        /// <summary>
        /// Вход нескольких пользователей, каждого в своём домене (настройка "allowMultiLogin")
        /// </summary>
        public static bool AllowMultiLoginInternal
        {
            get { return Configuration.AppSettings.GetBoolean("allowMultiLogin", false); }
        }

        public static bool AllowMultiLogin
        {
            get { return AllowMultiLoginInternal; }
        }

        /// <summary>
        /// Вошедший пользователь
        /// </summary>
        public static User CurrentUser { get; set; }

        /// <summary>
        /// Группа вошедшего пользователя
        /// </summary>
        public static UserGroup CurrentGroup
        {
            get
            {
                if (CurrentUser == null || Environment.Current == null)
                    return null;
                return Environment.Current.Groups.FindByName(CurrentUser.GroupName);
            }
        }

        /// <summary>
        /// Выбранный склад
        /// </summary>
        public static Alnotor.Warehouse.Warehouse CurrentWarehouse { get; set; }

        public static Alnotor.Warehouse.Warehouse CurrentWarehouseWithNull
        {
            get { return CurrentWarehouse; }
        }

        /// <summary>
        /// Сервер данных выбранной базы
        /// </summary>
        public static IDataStorageService DataStorageService { get; set; }

        /// <summary>
        /// Диагностика действий (Alnotor.Diagnostics)
        /// </summary>
        public static Debugger Debugger { get; set; }

        /// <summary>
        /// Пользователь выбрал выход из программы
        /// </summary>
        public static bool EndAppFlag
        {
            get { return FormStack.Session["EndApp"] != null && (bool)FormStack.Session["EndApp"]; }
        }

        /// <summary>
        /// Запрошено закрытие программы
        /// </summary>
        public static event EventHandler OnCloseRequested;

        /// <summary>
        /// Настройки клиента (ZalvaVik.exe.config в папке программы); загружаются при первом обращении.
        /// </summary>
        public static ConfigurationFile Configuration
        {
            get
            {
                if (configuration == null)
                    LoadDefaultConfig();
                return configuration;
            }
        }

        public static void LoadDefaultConfig()
        {
            configuration = new ConfigurationFile(Path.Combine(PathConfiguration.MainPath, "ZalvaVik.exe.config"));
        }

        /// <summary>
        /// Журнал клиента в папке программы
        /// </summary>
        public static void InitPaths()
        {
            Log.Initialize(Path.Combine(PathConfiguration.MainPath, "ZalvaVik.log"));
        }

        /// <summary>
        /// Режим экранов из настроек и устройство (адаптер по настройке "mobileComputer"); false - клиент не может работать
        /// </summary>
        public static bool StartupInitialize()
        {
            FormOptions.Kiosk = Configuration.AppSettings.GetBoolean("kiosk", false);
            try
            {
                MobileComputer device = CommonDevice.Current;
                if (device != null)
                    Log.Write(LR.Get("Device") + ": " + device.GetType().Name);
            }
            catch (Exception ex)
            {
                Log.Write("StartupInitialize", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Папка базы по умолчанию (из командной строки)
        /// </summary>
        public static string GetAppDirectoryDefault()
        {
            AppInstance instance = GetAppDefault();
            return instance == null ? null : instance.Folder;
        }

        public static string GetAppIdDefault()
        {
            AppInstance instance = GetAppDefault();
            return instance == null ? null : instance.AppId;
        }

        private static AppInstance GetAppDefault()
        {
            if (string.IsNullOrEmpty(ArgumentsAppInstanceId))
                return null;
            return new AppsManager().FindById(ArgumentsAppInstanceId);
        }

        /// <summary>
        /// Сведения о базе заново из списка баз платформы (для локальной базы - те же)
        /// </summary>
        public static AppInstanceInfo RefreshAppInfo(AppInstanceInfo info, bool withDescription)
        {
            if (info.AppInstance != null)
                return info;
            AppInstance instance = new AppsManager().FindById(info.Id);
            return instance == null ? info : instance.CreateAppInstanceInfo(true, withDescription);
        }

        /// <summary>
        /// Открывает базу: конфигурация из папки базы (или папки документов клиента), сервер данных
        /// </summary>
        public static bool SelectApp(AppInstanceInfo info)
        {
            string documentsPath = info.GetDocumentsPath();
            string folder = info.AppInstance == null ? null : info.AppInstance.Folder;
            Alnotor.Warehouse.Environment env = Alnotor.Warehouse.Environment.LoadFromDirectory(folder, documentsPath);
            if (env == null)
            {
                Log.Write(LR.Get("The database configuration is not found") + ": " + folder);
                return false;
            }
            Environment.Current = env;
            CurrentApp = info;
            if (info.AppInstance != null)
                DataStorageService = new DefaultDataStorageService(info.AppInstance);
            if (Debugger != null)
                Debugger.SetDataBaseFolder(documentsPath);
            return true;
        }

        /// <summary>
        /// Показывает вход пользователя на главной форме
        /// </summary>
        public static void ProcessLogin()
        {
            IBaseForm form = FormStack.OwnerForm as IBaseForm;
            if (form != null)
                form.ProcessLogin();
        }

        /// <summary>
        /// Освобождает устройство и сведения базы
        /// </summary>
        public static void DisposeAll()
        {
            CommonDevice.DisposeAll();
            CurrentUser = null;
            CurrentWarehouse = null;
        }
    }
}
