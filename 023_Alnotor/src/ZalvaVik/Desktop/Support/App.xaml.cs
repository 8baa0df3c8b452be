/*
 * Entry point and shared static state for the support wizard program. Main reads an /id argument.
 * OnStartup then sets up logging, registers TextBox keyboard and focus handlers, shows
 * SupportWizard modally and shuts down when it closes. Static properties lazily resolve and cache
 * the app instance (the /id match, or the only installed one), its description, its settings, an
 * authenticated storage connector and branding resources from appres.resources. The mode flags are
 * derived from the ExchangeType setting, and Refresh clears the settings cache so the next read
 * reloads it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Com.Security;
using MultiLang;

namespace Alnotor.ZalvaVik.Desktop.Support
{
    public partial class App : Application
    {
        /// <summary>
        /// Filled on the first Instance read; a null search result is not cached, so each later
        /// read searches again.
        /// </summary>
        private static AppInstance instance = null;
        /// <summary>
        /// Also replaced by InitializeConnectorAndAuth after a successful authentication when it is
        /// asked to become the main connector.
        /// </summary>
        public static StorageConnector _connector = null;
        /// <summary>
        /// Returned when the connector already has an app selected, so repeated calls do not
        /// authenticate again.
        /// </summary>
        static bool lastAuthResult = false;
        static AppDescription appDescr = null;
        static AppInstanceSettings appSettings = null;
        static object lockAppSetingsObj = new object();
        /// <summary>
        /// Time of the last cache clear, used by the soft Refresh throttle.
        /// </summary>
        static DateTime lastRefresh = DateTime.MinValue;

        /// <summary>
        /// Subfolder name that Get1CBaseFolder joins to the instance folder.
        /// </summary>
        public static string AdditionalBasesDefaultFolderName = "Базы 1С";

        static App()
        {
            try
            {
                // Lets UserControl carry a Title like Window does; any exception is swallowed so
                // the static constructor cannot fail type initialization.
                Window.TitleProperty.AddOwner(typeof(UserControl));
            }
            catch
            {
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                _ = LR.Loaded;
                // Сначало обработаем аргументы
                for (int i = 0; i < args.Length; i++)
                {
                    var arg = args[i];
                    if (!string.IsNullOrEmpty(arg))
                    {

                        // Matched case-insensitively. Example: /id "abc" stores abc after trimming
                        // spaces and quotes; an /id that is the last argument stops parsing with
                        // no Id.
                        if (arg.ToLower() == "/id")
                        {
                            if (i == args.Length - 1)
                                break;//Последний элемент. 
                            ArgumentsAppInstanceId = args[i + 1].Trim(' ', '\"', '\'');
                        }
                        else if (arg.ToLower().StartsWith("/id"))
                        {
                            // The rest of the argument is taken as it is, untrimmed: "/idABC"
                            // gives "ABC".
                            ArgumentsAppInstanceId = arg.Substring(3);
                        }
                    }
                }
                // The App is created only after parsing, so the first Instance lookup can see
                // ArgumentsAppInstanceId.
                var app = new App();
                app.DispatcherUnhandledException += app_DispatcherUnhandledException;
                app.Run();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AtNqXw-1837", "Error initializing application Support.exe"), ex);
                MessageBox.Show(TR.Translate("AtNqXw-1837", "Error initializing application Support.exe"), TR.Translate("AV4LPA-51", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// With a resolved instance, logs go to that instance's Support log at the level from its
        /// data service config; without one, a program-level Support log is used at Debug level.
        /// </summary>
        private void InitLog()
        {
            // Reading Instance here triggers the first SearchAppInstance call.
            var inst = Instance;
            if (inst != null)
            {
                var dataCfg = new AppInstanceDataServiceConfig(inst.AppId, inst.Folders.DataServicePath, FolderInfo.GetPlatformDataServiceDir());
                Log.Initialize(inst.Folders.GetMainLogFilePath(FolderInfo.LogFunction.Support), showLogExceptions: true, logLevel: dataCfg.Config.LogLevel.ToString(), debuggerLog: false);
            }
            else
                Log.Initialize(FolderInfo.GetLogFilePath(FolderInfo.LevelType.Program, FolderInfo.LogFunction.Support), showLogExceptions: true, logLevel: "Debug", debuggerLog: false);
        }
        public bool IsShuttingDown { get; set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Logging is set up first so every later startup step can write to the log.
            InitLog();
            Log.Write("Support.exe log initialized", Log.LogType.Debug);
            // Регистируем поиск общих ресурсов в этой сборке
            Alnotor.Common.AssemblyCommonPathResolver.Register();
            base.OnStartup(e);

            // Class handlers apply to every TextBox in the process, including those inside the
            // wizard.
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.KeyDownEvent, new RoutedEventHandler(this.TextBox_KeyDown));
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotFocusEvent, new RoutedEventHandler(this.TextBox_GotFocus));
            Log.Write("Support.exe read settings and start wizard", Log.LogType.Debug);



            try
            {
                // Explicit shutdown keeps the app alive while the modal window opens and closes;
                // the Shutdown call after ShowDialog then ends the app.
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // The wizard gets null when no instance could be resolved.
                var window = new SupportWizard(Instance?.GetAppDescription());
                window.ShowDialog();
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                MessageBox.Show(TR.Translate("AtNpfg-1838", "The error occured while opening the Technical Support Wizard.") + ex.Message, TR.Translate("AV4LPA-51", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                Log.Write(TR.Translate("AtNpfg-1838", "The error occured while opening the Technical Support Wizard."), ex);
                // When IsShuttingDown is already set, the handler returns without calling Shutdown
                // again.
                if (IsShuttingDown)
                    return;
                Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
                Application.Current.Shutdown();
            }

        }

        /// <summary>
        /// Selects all text whenever any TextBox gets focus, so typing replaces the old value.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void TextBox_KeyDown(object sender, RoutedEventArgs e)
        {
            // The handler is registered as a RoutedEventHandler, so key data must be recovered by
            // casting the arguments.
            if (e is System.Windows.Input.KeyEventArgs == false)
                return;

            var ke = e as System.Windows.Input.KeyEventArgs;
            if (ke.Key == Key.Return || ke.Key == Key.Enter)
            {
                var te = e.OriginalSource as UIElement as TextBox;
                if (te == null) return;
                // Multi-line boxes keep Enter for new lines; in any other box Enter moves focus to
                // the next control, as Tab does.
                if (te.AcceptsReturn || (te.VerticalScrollBarVisibility == ScrollBarVisibility.Visible && te.TextWrapping == TextWrapping.Wrap))
                    return;
                (sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        public static string ArgumentsAppInstanceId
        {
            get;
            set;
        }

        public static bool UpdateMode
        {
            get;
            set;
        }

        /// <summary>
        /// Always true: this program always opens on the support page.
        /// </summary>
        public static bool SupportPageStart
        {
            get => true;
        }

        public static bool CertificateInstallation
        {
            get;
            set;
        }

        public static string CertificateInstallationThumb
        {
            get;
            set;
        }


        public static AppInstance Instance
        {
            get
            {
                if (instance == null)
                    instance = SearchAppInstance();
                return instance;
            }
            set
            {
                instance = value;
            }
        }


        /// <summary>
        /// Creates the connector and authenticates once under the App type lock. The connector is
        /// kept even when authentication fails.
        /// </summary>
        public static StorageConnector Connector { get { lock (typeof(App)) { if (_connector == null) { _connector = new StorageConnector(); InitializeConnectorAndAuth(_connector); } return _connector; } } }

        /// <summary>
        /// Returns false when no WPF Application exists. With a null connectorFor, a new
        /// StorageConnector(false) is used. Authentication runs only when the connector has no
        /// current app and an instance is known; otherwise the last result is returned. A failure
        /// shuts the app down with a fixed exit code when shutdownInNotAuth is set, and a success
        /// installs the connector as the main one when asked.
        /// </summary>
        private static bool InitializeConnectorAndAuth(StorageConnector connectorFor, bool initializeMainConnectorOnAuth = true, bool shutdownInNotAuth = true)
        {
            StorageConnector connector = null;
            // Monitor locks are re-entrant, so calls made while Connector or ForceAuth already
            // hold this lock do not deadlock.
            lock (typeof(App))
            {
                if (Application.Current == null)
                    return false;

                if (connectorFor == null)
                    connector = new StorageConnector(false);
                else
                    connector = connectorFor;

                if (string.IsNullOrEmpty(connector.CurrentAppId) && Instance != null)
                {
                    connector.SelectCurrentApp(Instance.Id);
                    var fileAuth = new UserAuthFileForm(Instance.Folder);
                    var auth = fileAuth.Authenticate(connector, autoLogin: true);
                    lastAuthResult = auth;
                    if (!auth)
                    {
                        try
                        {
                            if (shutdownInNotAuth)
                                Application.Current?.Shutdown(0x0191);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (initializeMainConnectorOnAuth)
                    {
                        _connector = connector;
                    }
                    return auth;
                }
                else
                {
                    return lastAuthResult;
                }
            }
        }


        /// <summary>
        /// Authenticates a fresh connector, installs it as the main one on success and never shuts
        /// the app down on failure.
        /// </summary>
        public static bool ForceAuth()
        {
            lock (typeof(App))
            {
                return InitializeConnectorAndAuth(null, true, false);
            }
        }



        /// <summary>
        /// Prefers the instance named by /id. Without an /id match, an instance is used only when
        /// exactly one is installed. Any exception gives null.
        /// </summary>
        private static AppInstance SearchAppInstance()
        {
            try
            {
                var instMan = new AppsManager();
                var iq = instMan.GetAppInstances();
                if (!string.IsNullOrEmpty(ArgumentsAppInstanceId))
                {
                    var inst4Id = iq.FindById(ArgumentsAppInstanceId);//ищем по аргументам. Это нужно для определения экземпляра бд под которой запускается программа
                    if (inst4Id != null)
                        return inst4Id;
                }

                // Example: two installed instances and no matching /id give null, so the wizard
                // opens without an instance.
                if (iq.Count == 1)/*Если только одна, то берем ее, если нет, то ничего не берем, поэтому что установлено несколько экземпляров бд одного приложения, а так как в framework нет понятия именения для конкретного экземпляра, используем проверку, что если нет аргуменов, то ничего не берем */
                    return iq[0];
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }


        public static string BaseDirectory { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        /// <summary>
        /// Cached after the first successful load; a missing instance or a failed load leaves it
        /// null, so the next read tries again.
        /// </summary>
        public static AppDescription AppDescription
        {
            get
            {
                if (appDescr != null)
                    return appDescr;
                var inst = Instance;
                if (inst == null)
                    return null;

                try
                {
                    appDescr = inst.GetAppDescription();
                }
                catch
                {
                }
                return appDescr;
            }
        }

        public static string AppDescriptionText
        {
            get
            {
                return GetAppDescription(true);
            }
        }

        public static string AppDescriptionShortText
        {
            get
            {
                return GetAppDescription(false);
            }
        }

        public static string AppInstanceText { get { return GetInstanceDescription(false); } }

        /// <summary>
        /// With a version this gives "Name, v.Version"; without a description it gives the
        /// translated "Unknown application".
        /// </summary>
        public static string GetAppDescription(bool withVersion)
        {
            if (AppDescription == null)
                return TR.Translate("AV4LkQ-60", "Unknown application");
            if (withVersion)
            {
                return string.Format("{0}, v.{1}", AppDescription.AppName, AppDescription.AppVersion);
            }
            else
            {
                return string.Format("{0}", AppDescription.AppName);
            }
        }

        /// <summary>
        /// The version is appended only when it is requested and a description is available.
        /// </summary>
        public static string GetInstanceDescription(bool withVersion)
        {
            if (Instance == null)
                return TR.Translate("AV4LnA-62", "Unknown database");
            var t = new StringBuilder();
            t.AppendFormat(TR.Translate("AtNq4Q-1838", "Database «{0}»"), Instance.Name);
            if (withVersion && AppDescription != null)
                t.AppendFormat(", v. {0}", AppDescription.AppVersion);
            return t.ToString();
        }

        /// <summary>
        /// Cached under its own lock; a missing instance gives null, which is not cached.
        /// </summary>
        public static AppInstanceSettings AppSettings
        {
            get
            {
                lock (lockAppSetingsObj)
                {
                    if (appSettings != null)
                        return appSettings;

                    var inst = Instance;
                    if (inst == null)
                        return null;
                    appSettings = inst.GetSettings();
                    return appSettings;
                }
            }
        }


        /// <summary>
        /// Soft mode clears the settings cache only if more than 3000 ms have passed since the last
        /// clear. Example: two soft calls one second apart, and the second does nothing. Hard mode
        /// always clears it.
        /// </summary>
        public static void Refresh(bool soft = true)
        {

            var now = DateTime.Now;
            if (soft)
            {
                if((now - lastRefresh).TotalMilliseconds > 3000)
                {
                    appSettings = null;
                    lastRefresh = now;
                }
            }
            else
            {
                appSettings = null;
                lastRefresh = now;
            }
           
        }

        /// <summary>
        /// Raised with a null sender and null arguments.
        /// </summary>
        public static void RaiseOnRefresh()
        {
            OnRefresh?.Invoke(null, null);
        }
        public static event EventHandler OnRefresh;


        /// <summary>
        /// Uses Instance.Folder directly, so an instance must be resolved before this is called.
        /// </summary>
        public static string Get1CBaseFolder()
        {
            return Path.Combine(Instance.Folder, AdditionalBasesDefaultFolderName);
        }

        /// <summary>
        /// True when the connected-base setting is non-empty and ExchangeType is exactly "OneC".
        /// Unlike the other mode flags, any exception here returns true.
        /// </summary>
        public static bool OneCMode
        {
            get
            {
                try
                {
                    var connectionString = AppSettings.TryGetValue("ПодключеннаяБазаСтрокаСоединения", "") as string;

                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    if (!string.IsNullOrEmpty(connectionString) && exchageType == "OneC")
                    {
                        return true;
                    }


                    return false;
                }
                catch { return true; }
            }
        }

        /// <summary>
        /// True если база в режиме CSV или xls
        /// </summary>
        public static bool XlsCsvMode
        {
            get
            {
                try
                {
                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    // Suffix match is case-sensitive, so "XlsCsv" or anything ending in "CSV"
                    // counts. A non-string value gives null, and the resulting exception returns
                    // false.
                    if (exchageType == "XlsCsv" || exchageType.EndsWith("CSV"))
                    {
                        return true;
                    }


                    return false;
                }
                catch
                { }

                return false;
            }
        }

        /// <summary>
        /// Exact match on "FRONTOL"; any exception, including missing settings, returns false.
        /// </summary>
        public static bool FrontolMode
        {
            get
            {
                try
                {
                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    if (exchageType == "FRONTOL")
                    {
                        return true;
                    }


                    return false;
                }
                catch
                { }

                return false;
            }
        }

        public static bool NeedDosTSD
        {
            get
            {
                try
                {
                    var inst = Instance;
                    if (inst == null)
                        return false;

                    // Decided only by whether a DOSTUP folder exists in the instance folder.
                    var needDosTSD = System.IO.Directory.Exists(Path.Combine(inst.Folder, "DOSTUP"));
                    return needDosTSD;
                }

                catch
                { }

                return false;
            }
        }

        public static bool BitrixMode
        {
            get
            {
                try
                {
                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    if (exchageType == "BITRIX")
                    {
                        return true;
                    }


                    return false;
                }
                catch
                { }

                return false;
            }
        }

        public static bool OleComMode
        {
            get
            {
                try
                {
                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    // Any ExchangeType ending in "COM" counts; the match is case-sensitive.
                    if (exchageType.EndsWith("COM"))
                    {
                        return true;
                    }
                    return false;
                }
                catch { }
                return false;
            }
        }


        public static bool RESTMode
        {
            get
            {
                try
                {
                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    // Any ExchangeType ending in "REST" counts; the match is case-sensitive.
                    if (exchageType.EndsWith("REST"))
                    {
                        return true;
                    }
                    return false;
                }
                catch { }
                return false;
            }
        }
        public static bool SelfOneCMode
        {
            get
            {
                try
                {
                    var exchageType = AppSettings.TryGetValue("ExchangeType", "") as string;
                    if (exchageType == "SELF_ONEC")
                    {
                        return true;
                    }


                    return false;
                }
                catch
                { }

                return false;
            }
        }


        static System.Resources.ResourceManager resourceManager = null;
        /// <summary>
        /// Loads appres.resources from the instance folder, or from the program's own folder when
        /// there is no instance. The manager is created only if the file exists, and a null result
        /// is retried on the next read. Exceptions are swallowed.
        /// </summary>
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                try
                {
                    if (resourceManager == null)
                    {
                        var inst = Instance;
                        if (inst != null)
                        {
                            var file = System.IO.Path.Combine(inst.Folder, "appres.resources");
                            Log.Write("init Resource manager from " + inst.Folder);
                            if (System.IO.File.Exists(file))
                                resourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager("appres", inst.Folder, null);
                        }
                        else
                        {
                            // Если инстанс нет, пробуем задействовать res из бинарника самого суппорта.
                            var file = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
                            var file2 = System.IO.Path.Combine(file, "appres.resources");
                            Log.Write("init Resource manager from " + file);
                            if (System.IO.File.Exists(file2))
                                resourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager("appres", file, null);
                        }
                    }
                }
                catch
                {
                }
                return resourceManager;
            }
        }

        public static System.Drawing.Icon AppIcon
        {
            get
            {
                // Gives null when resources are missing, or when the "app" entry is absent or not
                // an Icon.
                if (ResourceManager == null)
                    return null;
                try
                {
                    var btm = ResourceManager.GetObject("app") as System.Drawing.Icon;
                    return btm;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The "logo" bitmap is re-encoded as PNG into a memory stream, which is rewound and loaded
        /// into a BitmapImage. An empty BitmapImage replaces null in every failure case, so
        /// bindings always get an image.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage LogoImage
        {
            get
            {
                if (ResourceManager == null)
                    return new BitmapImage();
                try
                {
                    var btm = ResourceManager.GetObject("logo") as System.Drawing.Image;
                    if (btm == null)
                        return new BitmapImage();
                    var stream = new MemoryStream();
                    btm.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.StreamSource = stream;
                    img.EndInit();

                    return img;
                }
                catch (Exception e)
                {
                    return new BitmapImage();
                }
            }
        }

        /// <summary>
        /// Same conversion as LogoImage, using the "fulllogo" resource entry.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage FullLogoImage
        {
            get
            {
                if (ResourceManager == null)
                    return new BitmapImage();
                try
                {
                    var btm = ResourceManager.GetObject("fulllogo") as System.Drawing.Image;
                    if (btm == null)
                        return new BitmapImage();
                    var stream = new MemoryStream();
                    btm.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.StreamSource = stream;
                    img.EndInit();

                    return img;
                }
                catch (Exception e)
                {
                    return new BitmapImage();
                }
            }
        }

        public static bool OnlineCallsSupportedByApp
        {
            get
            {
                return AppDescription == null || AppDescription.OnlineCallsSupported;//то считаем что поддерживает, иначе честно пробуем 
            }
        }

        /// <summary>
        /// True only when online calls are not supported, a description exists and it names a
        /// versions link.
        /// </summary>
        public static bool VersionsLinkAvaible
        {
            get
            {
                return
                    !OnlineCallsSupportedByApp
                    && AppDescription != null
                    && !string.IsNullOrEmpty(AppDescription.AppVersionsLink);
            }
        }

        /// <summary>
        /// Arguments are used only for targets ending in "exe" (case-sensitive). Example: "C:\docs"
        /// becomes explorer.exe with "\"C:\docs\"". Any failure to start a process is swallowed.
        /// </summary>
        public static void OpenPage(string url, string args = "")
        {
            try
            {
                System.Diagnostics.ProcessStartInfo psi = null;
                if (url.EndsWith("exe"))//для запуска exe указываем полный путь и аргументы запуска этого Exe
                {
                    psi = new System.Diagnostics.ProcessStartInfo(url, args);
                }
                else
                {
                    if (!url.StartsWith("http"))//для запуска по ссылке на файл или папку
                    {
                        url = $"\"{url}\"";
                        psi = new System.Diagnostics.ProcessStartInfo("explorer.exe", url);
                    }
                    else  //для перехода по сетевой ссылке
                    {
                        psi = new System.Diagnostics.ProcessStartInfo(url);
                    }
                }
                System.Diagnostics.Process.Start(psi);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Logs only when logging is ready, and clears any busy cursor before showing the message,
        /// adding the inner message when one exists. Marking the exception handled keeps the app
        /// running.
        /// </summary>
        private static void app_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (Log.IsInitialized)
                Log.Write(TR.Translate("AtNnOw-1837", "Unhandled error"), e.Exception);
            System.Windows.Input.Mouse.OverrideCursor = null;
            MessageBox.Show(string.Format(TR.Translate("AV4L7w-68", "Unknown error!\r\n{0}{1}"), e.Exception.Message, e.Exception.InnerException != null ? "\r\n" + e.Exception.InnerException.Message : ""), TR.Translate("AV4LPA-51", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
            e.Handled = true;
        }
    }
}
