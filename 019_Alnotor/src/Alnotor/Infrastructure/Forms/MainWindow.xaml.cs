/*
 * Implements the main manager window: it lists the registered database instances in a tree grouped
 * by how they run, lets the user add, edit, remove, open and update them, and carries out the one
 * startup action requested on the command line. The constructor builds configuration and
 * authorization objects, then tries each command-line action in turn; each action returns at once
 * unless the startup type matches it. The tree is built lazily from the shared AppsManager through
 * the TreeContent getter. A file monitor rebuilds the tree when the instance list changes, so
 * editing actions stop the watchers first and restart them afterwards. The selected instance
 * drives many bound properties, and signing in to the personal account pushes local-server
 * databases to a remote service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using Alnotor.Common.AppSettings;
using Alnotor.Connectivity.CloudLite;
using Alnotor.Infrastructure;
using Alnotor.Infrastructure.Forms;
using Alnotor.Infrastructure.Forms.Controls;
using Alnotor.Infrastructure.Forms.WPFControls;
using Alnotor.Infrastructure.Helpers;
using Alnotor.LK;
using Alnotor.LK.Authorization;
using Alnotor.LK.Models;
using Alnotor.Printing;
using Alnotor.Updating;
using Alnotor.Windows.Controls;
using Alnotor.Warehouse;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Gma.QrCodeNet.Encoding.Windows.WPF;
using Alnotor.Infrastructure.Helpers.Config;
using Microsoft.Win32;
using MultiLang;
using System.Xml.Schema;
using Path = System.IO.Path;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Sends database records to the personal account. Edit_Click uses it for a single edited
        /// local-server instance, and SendAllDBsToLK uses it for every local-server instance.
        /// </summary>
        IDatabasesManagementService _databasesManagementService;
        AuthorizationOptions _authorizationOptions;
        LKApiOptions _lkApiOptions;
        CommonConfig _commonConfig;
        /// <summary>
        /// Stays null when building AuthorizationOptions throws UriFormatException. In that case
        /// the constructor also disables the auth button.
        /// </summary>
        AuthorizationService _authorizationService;

        /// <summary>
        /// Created in Window_Loaded. Its RefreshUpdateInfoBarEvent feeds UpdatesInfoBar, and the
        /// reference is set to null again when the window closes.
        /// </summary>
        UpdateChecker _updateChecker;

        /// <summary>
        /// Null until Window_Loaded creates it and again after Window_Unloaded disposes it. Callers
        /// that may run outside that span test it for null.
        /// </summary>
        AppsFilesMonitor _appsMonitor;

        /// <summary>
        /// Registry location of the saved window placement. It holds a multi-string value in the
        /// order state, left, top, height, width, which MainWindow_Closed writes and
        /// RestoreFormData reads back.
        /// </summary>
        const string keyName = @"HKEY_CURRENT_USER\Software\Alnotor Soft\ZalvaVik";
        const string regValueName = @"AppsManager";

        /// <summary>
        /// Win32 calls that ServerAdmin_Click uses to bring an already running server admin process
        /// to the front.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        internal static extern bool SetActiveWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        internal static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Backing fields for the update flags. The first two setters raise PropertyChanged on
        /// every assignment, while UpdateExpired raises it only when the value actually changes.
        /// </summary>
        bool newVersionAvaible;
        bool upgradeVersionAvaible;
        bool updateExpired;

        #region Properties
        public bool NewVersionAvaible
        {
            get => newVersionAvaible;
            set
            {
                newVersionAvaible = value;
                OnPropertyChanged(nameof(NewVersionAvaible));
            }
        }

        public bool UpgradeVersionAvaible
        {
            get => upgradeVersionAvaible;
            set
            {
                upgradeVersionAvaible = value;
                OnPropertyChanged(nameof(UpgradeVersionAvaible));
            }
        }

        public bool UpdateExpired
        {
            get => updateExpired;
            set
            {
                if (updateExpired != value)
                {
                    updateExpired = value;
                    OnPropertyChanged(nameof(UpdateExpired));
                }
            }
        }
        #endregion

        /// <summary>
        /// Single source of instance data for the window. Tree building, adding, removing, saving
        /// the instance list and template lookups all go through this object.
        /// </summary>
        AppsManager manager;

        /// <summary>
        /// A null value means the tree must be rebuilt. Callers set it to null and raise
        /// TreeContent, and the getter then calls FillTree.
        /// </summary>
        ObservableCollection<InstanceGroup> treeContent;

        /// <summary>
        /// Backing field of SelectedInstance. It is also read by
        /// ItemContainerGenerator_ItemsChanged and by the background loading loop in
        /// UpdateSelectedInstanceBaseInfo.
        /// </summary>
        InstanceDisplay selectedInstance;

        /// <summary>
        /// Recreated on every selection change after the previous source is cancelled. The token
        /// passed to new Task only prevents a task that has not started yet; a loop that is already
        /// running does not observe it.
        /// </summary>
        CancellationTokenSource cancellationToken;

        /// <summary>
        /// Maximum wait in milliseconds (60 seconds) for the requirements utility. After the
        /// timeout the caller simply continues.
        /// </summary>
        const int REQUIRMENTS_WAIT_TIMEOUT = 60000;

        #region ctor

        public MainWindow()
        {
            // The manager and the configuration chain (CommonConfig, then LKApiOptions, then the
            // management service) are created first, because every later step reads from them.
            this.manager = new AppsManager();
            this._commonConfig = new CommonConfig();
            this._lkApiOptions = new LKApiOptions(_commonConfig);
            this._databasesManagementService = new DatabasesManagementService(_lkApiOptions);
            StateChanged += MainWindowStateChangeRaised;

            this.AuthButtonEnabled = true;
            // A malformed address in the authorization configuration raises UriFormatException.
            // The sign-in button is then disabled and the stored authorization file is deleted, so
            // no stale sign-in is restored.
            try
            {
                this._authorizationOptions = new AuthorizationOptions(_commonConfig);
                this._authorizationService = new AuthorizationService(_authorizationOptions);
            }
            catch (UriFormatException)
            {
                this.AuthButtonEnabled = false;
                LKConnectionSettings.DeleteAuthorizationFile();
            }
            // Returns the user stored in the authorization file, or null if there is none.
            AlnotorUserInfo cloudLiteUserInfo = LKConnectionSettings.GetUserObject();
            // Both subscriptions are static events, so removing the handler before adding it
            // ensures this window is registered only once.
            LKAuthorizationFileMonitor.AuthorizationFileChanged -= this.OnAuthorizationFileChanged;
            LKAuthorizationFileMonitor.AuthorizationFileChanged += this.OnAuthorizationFileChanged;
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged -= this.OnNetworkAvailabilityChangedAsync;
            System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += this.OnNetworkAvailabilityChangedAsync;
            // A stored user is signed in at once, which starts a background push of the databases.
            // The authorization file is then refreshed.
            if (cloudLiteUserInfo != null)
            {
                this.OnSignIn(cloudLiteUserInfo);
                LKConnectionSettings.RefreshAuthorizationFile();
            }
            SystemInfo.SaveSystemInfoFromSC(FolderInfo.GetLogFilePath(FolderInfo.LevelType.Platform, FolderInfo.LogFunction.Manager, "", null), null);
            // Each command-line action runs in its own try block, so a failure is logged and shown
            // but does not stop the window from being built. Only the action whose StartupType
            // matches does any work.
            try
            {
                AddTemplateFromCommandLine();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPG6g-20", "Error adding ZalvaVik template"), ex);
                MessageBox.Show(TR.Translate("AVPG7A-21", "Error adding template:") + ex.Message, TR.Translate("AVPG7w-22", "Adding ZalvaVik template"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            try
            {
                AttachBase();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPG8Q-23", "Error adding ZalvaVik database"), ex);
                MessageBox.Show(TR.Translate("AVPG9Q-24", "Error adding database:") + ex.Message, TR.Translate("AVPF5w-11", "Adding ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            try
            {
                UpdateDBByTemplate();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPG6g-20", "Error adding ZalvaVik template"), ex);
                MessageBox.Show(TR.Translate("AVPG7A-21", "Error adding template:") + ex.Message, TR.Translate("AVPG7w-22", "Adding ZalvaVik template"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            try
            {
                // DetachBaseById is async void. It returns to this caller at its first await, and
                // it catches removal errors itself, so this catch only sees exceptions thrown
                // before that await.
                DetachBaseById();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPG_g-25", "Error disconnecting ZalvaVik database"), ex);
                MessageBox.Show(TR.Translate("AVPHAQ-26", "Error disconnecting the database:") + ex.Message, TR.Translate("AVPHAw-27", "Disconnecting ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Close is only requested here. The constructor still runs the remaining lines.
            if (App.StartupInfo.AfterInstall == App.AfterInstallAction.Exit)
                Close();

            // When another manager window already exists, that window is shown and the application
            // shuts down. Returning here skips InitializeComponent, so this window is never
            // displayed.
            if (App.AlreadyExistsAppForm)
            {
                App.SHowExistAppForm();
                Application.Current.Shutdown();
                return;
            }

            // Commands and DataContext are set before InitializeComponent, so the XAML bindings
            // resolve against the finished window object.
            DescriptionCommand = new UserCommand(ShowDescription);
            InstallInstanceUpdateCommand = new UserCommand(InstallInstanceUpdate);
            DisableInstanceUpdateCommand = new UserCommand(DisableInstanceUpdate);
            DataContext = this;
            InitializeComponent();
            // Keeps the selected tree item highlighted when the item containers are regenerated.
            appsView.ItemContainerGenerator.ItemsChanged += ItemContainerGenerator_ItemsChanged;
            Closed += new EventHandler(MainWindow_Closed);
            // Runs after InitializeComponent so the saved geometry overrides the sizes set in
            // XAML.
            RestoreFormData();
        }

        #endregion

        /// <summary>
        /// The custom title-bar commands are always enabled.
        /// </summary>
        void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void CommandBinding_Executed_Minimize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        void CommandBinding_Executed_Maximize(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(this);
        }

        void CommandBinding_Executed_Restore(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(this);
        }

        void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Swaps the restore and maximize buttons to match the window state, and sets an 8-pixel
        /// border while maximized and none otherwise.
        /// </summary>
        private void MainWindowStateChangeRaised(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                MainWindowBorder.BorderThickness = new Thickness(8);
                RestoreButton.Visibility = Visibility.Visible;
                MaximizeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                MainWindowBorder.BorderThickness = new Thickness(0);
                RestoreButton.Visibility = Visibility.Collapsed;
                MaximizeButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Callback from the file monitor. It drops the cached main server settings, rebuilds the
        /// tree from disk, and raises TreeContent so the getter refreshes the update bar and
        /// restarts the watchers. FillTree adds groups through the dispatcher, so this callback can
        /// run off the UI thread.
        /// </summary>
        private void OnFileChanged(string fileName, WatcherChangeTypes changeType)
        {
            MainServerSettings.ResetMainServerSettings();
            this.FillTree(true);
            OnPropertyChanged(nameof(TreeContent));
        }

        #region close
        /// <summary>
        /// Detaches from the update checker and saves the placement as invariant-culture integers,
        /// with fractional values truncated. For example, a maximized window at 100.6, 50 sized 800
        /// by 600 is stored as Maximized, 100, 50, 600, 800. Any failure is only logged.
        /// </summary>
        void MainWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                _updateChecker.RefreshUpdateInfoBarEvent -= SetUpdateInfoBar;
                _updateChecker = null;
                List<string> settings = new List<string>();
                var nbi = System.Globalization.NumberFormatInfo.InvariantInfo;
                var ws = this.WindowState.ToString();
                var l = (int)Left;
                var t = (int)Top;
                var h = (int)this.ActualHeight;
                var w = (int)this.ActualWidth;
                settings.Add(ws);
                settings.Add(l.ToString(nbi));
                settings.Add(t.ToString(nbi));
                settings.Add(h.ToString(nbi));
                settings.Add(w.ToString(nbi));

                Registry.SetValue(keyName, regValueName, settings.ToArray());
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Reads back the array written on close. A missing value leaves the XAML defaults. A short
        /// array or an unparsable entry throws, the error is logged, and any values already
        /// assigned before it remain in effect.
        /// </summary>
        void RestoreFormData()
        {
            try
            {
                var settings = (string[])Registry.GetValue(keyName, regValueName, null);
                if (settings == null) return;
                
                var nbi = System.Globalization.NumberFormatInfo.InvariantInfo;

                var wsstr = settings[0];
                if (!string.IsNullOrEmpty(wsstr))
                {
                    // Parses the enum name stored on close, for example Normal or Maximized.
                    var ws = (WindowState)Enum.Parse(typeof(WindowState), wsstr);
                    this.WindowState = ws;
                }
                this.Left = int.Parse(settings[1], nbi);
                this.Top = int.Parse(settings[2], nbi);
                this.Height = int.Parse(settings[3], nbi);
                this.Width = int.Parse(settings[4], nbi);

                // Set last so that Left and Top are honoured instead of the startup location from
                // XAML.
                this.WindowStartupLocation = WindowStartupLocation.Manual;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }
        #endregion

        #region Показ описания обновления
        /// <summary>
        /// Command handler with the bound item as its parameter. Anything other than an
        /// InstanceDisplay is ignored, and the description opens in a non-modal window showing the
        /// instance's current version.
        /// </summary>
        void ShowDescription(object vrDesc)
        {

            var InstDisplay = vrDesc as InstanceDisplay;

            if (InstDisplay != null)
            {
                ShowDescriptionWindow shdw = new ShowDescriptionWindow();

                shdw.SetCurrentVersion(InstDisplay.NewVersionInfo.ProductName, InstDisplay.Instance.GetAppDescription().AppVersion);
                shdw.VersionInfo = InstDisplay.NewVersionInfo;
                shdw.Show();
            }

        }
        #endregion Показ описания обновления

        public ICommand DescriptionCommand { get; set; }

        public ICommand InstallInstanceUpdateCommand { get; set; }
        public ICommand DisableInstanceUpdateCommand { get; set; }
        /// <summary>
        /// The hook is added here because the native window handle exists only from this point on.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var src = PresentationSource.FromVisual(this) as HwndSource;
            src.AddHook(WndProc);
        }

        /// <summary>
        /// When the WM_SHOWME message arrives, the window is restored from minimized and activated.
        /// Exceptions are swallowed, and handled is left false, so the message still goes through
        /// default processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (msg == App.NativeMethods.WM_SHOWME)
                {
                    if (this.WindowState == WindowState.Minimized)
                    {
                        this.WindowState = WindowState.Normal;
                    }
                    Activate();
                }
            }
            catch { }
            return IntPtr.Zero;
        }

        #region // Старт

        /// <summary>
        /// Returns three translated captions. A new array is built on every read.
        /// </summary>
        public string[] OpenButtons
        {
            get { return new[] { TR.Translate("AVPItQ-89", "One"), TR.Translate("AVPItg-90", "Two"), TR.Translate("AVPItg-91", "Three") }; }
        }

        /// <summary>
        /// Looks for a service with exactly this name. The loop does not stop at a match, so every
        /// ServiceController it got is disposed.
        /// </summary>
        private bool IsLocalMSServerInstalled()
        {
            bool found = false;
            foreach (var service in ServiceController.GetServices())
            {
                if (service.ServiceName == "Zalvavikserver")
                {
                    found = true;
                }
                service.Dispose();
            }

            return found;
        }

        /// <summary>
        /// Prepares the settings dialog for a new database: new-database mode, an editable folder,
        /// the instance as DataContext and the given settings.
        /// </summary>
        private SettingsWindow CreateSettingsWindow(AppDescription appDescription, AppInstance appInstance, AppInstanceSettings appInstanceSettings, string title)
        {
            var settingsWindow = new SettingsWindow();
            settingsWindow.NewDBMode = true;
            settingsWindow.AppDescr = appDescription;
            settingsWindow.Title = title;
            settingsWindow.AllowEditFolder();
            settingsWindow.DataContext = appInstance;
            settingsWindow.Settings = appInstanceSettings;
            return settingsWindow;
        }

        /// <summary>
        /// Creates an instance and settings from the template, then applies the startup options and
        /// asks the user to confirm in the settings dialog unless the connection type decides the
        /// mode. It then installs behind a progress form, applies access requirements, registers
        /// the instance, saves its settings and runs the template callbacks. A cancelled dialog
        /// returns before anything is installed.
        /// </summary>
        private void CreateNewDatabaseByTemplate(AppDescriptionTemplateReference adtrNew)
        {
            AppInstanceSettings newSettings = null;
            var newInstance = AppInstance.CreateFromTemplate(manager, adtrNew, out newSettings);

            // Ports are validated only when the template produced server settings.
            if (newSettings != null && newSettings.ServerSettings != null)
            {
                // Валидируем серверный порт
                newSettings.ServerSettings.ValidateServersPorts();
            }

            string title = TR.Translate("AVPHCQ-28", "Creating database");

            // A remote-server startup drops the server settings and switches the dialog title to
            // adding a connection. Any other explicit mode is copied as it is.
            if (App.StartupInfo.HasNewAppMode)
            {
                if (App.StartupInfo.NewAppIsRemoteServer)
                {
                    title = TR.Translate("AVPHDQ-29", "Adding connection to the database ");
                    newSettings.Mode = AppInstanceMode.RemoteServer;
                    newSettings.ServerSettings = null;
                }
                else
                {
                    newSettings.Mode = App.StartupInfo.NewAppMode;
                }
            }
            // The four values are written only when a config id is given. The other options below
            // are written one by one, each only when it is non-empty.
            if (!String.IsNullOrEmpty(App.StartupInfo.OneCconfigId))
            {
                newSettings.SetValue("OneCconfigId", App.StartupInfo.OneCconfigId);
                newSettings.SetValue("OneCconfigName", App.StartupInfo.OneCconfigName);
                newSettings.SetValue("OneCconfigVersion", App.StartupInfo.OneCconfigVersion);
                newSettings.SetValue("ConfigName", App.StartupInfo.ConfigName);
            }
            if (!String.IsNullOrEmpty(App.StartupInfo.WorkScheme))
            {
                newSettings.SetValue("WorkScheme", App.StartupInfo.WorkScheme);
            }
            if (!String.IsNullOrEmpty(App.StartupInfo.TsdWorkMode))
            {
                newSettings.SetValue("TsdWorkMode", App.StartupInfo.TsdWorkMode);
            }
            if (!String.IsNullOrEmpty(App.StartupInfo.InternetGateOption))
            {
                newSettings.SetValue("InternetGateOption", App.StartupInfo.InternetGateOption);
            }
            if (!String.IsNullOrEmpty(App.StartupInfo.Marking))
            {
                newSettings.SetValue("Marking", App.StartupInfo.Marking);
            }
            if (!String.IsNullOrEmpty(App.StartupInfo.OptionName))
            {
                newSettings.SetValue("OptionName", App.StartupInfo.OptionName);
            }
            if (!String.IsNullOrEmpty(App.StartupInfo.ProductName))
            {
                newSettings.SetValue("ProductName", App.StartupInfo.ProductName);
            }
            // Local-server mode needs the local server service. When it is not installed, the
            // database falls back to stand-alone.
            if (newSettings.LocalServerMode)
            {
                if (!IsLocalMSServerInstalled())
                {
                    newSettings.Mode = AppInstanceMode.StandAlone;
                }
            }

            // пользовательские параметры
            var customParameters = App.StartupInfo.GetCustomParameters();
            // Custom parameters are applied before the dialog so the user sees them. They are
            // applied again after installation, so the saved settings carry the command-line
            // values.
            foreach (var name in customParameters.Keys)
            {
                var value = customParameters[name];
                newSettings.SetValue(name, value);
            }

            // The connection type decides the mode. Wire becomes StandAlone with no dialog.
            // WireRemote becomes RemoteClient and shows the dialog with mode selection locked.
            // Both NoWire values become RemoteServer with no dialog. An unknown value keeps the
            // current mode and shows no dialog.
            if (!String.IsNullOrEmpty(App.StartupInfo.TsdConnectionType))
            {
                newSettings.SetValue("TsdConnectionType", App.StartupInfo.TsdConnectionType);
                switch (App.StartupInfo.TsdConnectionType)
                {
                    case "Wire":
                        {
                            newSettings.Mode = AppInstanceMode.StandAlone;
                            break;
                        }
                    case "WireRemote":
                        {
                            newSettings.Mode = AppInstanceMode.RemoteClient;
                            var wnd = CreateSettingsWindow(adtrNew.AppDescription, newInstance, newSettings, title);
                            wnd.ModeSelectionAvaible = false;
                            var dlgWireRemote = wnd.ShowDialog();
                            if (!dlgWireRemote.HasValue || !dlgWireRemote.Value)
                                return;
                            break;
                        }
                    case "NoWireOffline":
                        {
                            newSettings.Mode = AppInstanceMode.RemoteServer;
                            break;
                        }
                    case "NoWireOnline":
                        {
                            newSettings.Mode = AppInstanceMode.RemoteServer;
                            break;
                        }
                }
            }
            else
            {
                var wnd = CreateSettingsWindow(adtrNew.AppDescription, newInstance, newSettings, title);
                var dlgResult = wnd.ShowDialog();
                if (!dlgResult.HasValue || !dlgResult.Value)
                    return;
            }

            // The progress form runs on its own thread, and the finally block closes it on every
            // path.
            ProgressForm.OpenInThread(true);

            try
            {
                TemplateInstallCallbacks callbacks = null;
                // A false result means the template's rules refused the installation, and no
                // instance is registered.
                if (adtrNew.InstallByTemplate(newInstance, newSettings, ProgressForm.InstallationProcessCallBack, out callbacks))
                {
                    this.ProcessRequirements(newInstance);

                    if (customParameters != null)
                        foreach (var parameter in customParameters.Keys)
                             newSettings.SetValue(parameter, customParameters[parameter]);
                    manager.AddInstance(newInstance);
                    newInstance.SaveSettings(newSettings);

                    if (callbacks != null)
                        callbacks.OnAfterInstall(newInstance, newSettings, false);
                }
                else
                {
                    // The progress form is closed before the warning so the message box is not
                    // hidden behind it.
                    ProgressForm.CloseInThread();
                    if (!App.StartupInfo.IsSilentInstallTemplate)
                        MessageBox.Show(TR.Translate("AVPF3g-9", "Installation overridden by template rules.\r\nFor details, view the log"), TR.Translate("AVPF1Q-6", "Installing ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            finally
            {
                ProgressForm.CloseInThread();
            }
        }

        /// <summary>
        /// Поиск установленного шаблона
        /// </summary>
        /// <param name="adtrNew"></param>
        /// <returns></returns>
        private AppDescriptionTemplateReference GetSameInstalledTemplate(AppDescriptionTemplateReference adtrNew)
        {
            // Delegates the lookup by app id, update id, version and name. A null result means no
            // matching template is installed yet.
            return UpdateHelper.GetSameInstalledTemplate(
                adtrNew.AppDescription.AppId,
                adtrNew.AppDescription.UpdateId,
                adtrNew.AppDescription.AppVersion,
                manager, adtrNew.AppDescription.AppName);
        }

        /// <summary>
        /// Отсоединяет базу ZalvaVik - запуск из командной строки
        /// </summary>
        private async void DetachBaseById()
        {
            // Acts only for the DetachBase startup type. The instance is looked up by id in a list
            // refreshed from disk.
            if (App.StartupInfo.StartupType != App.ManagerStartupType.DetachBase)
                return;

            if (string.IsNullOrEmpty(App.StartupInfo.InstanceId))
            {
                MessageBox.Show(TR.Translate("AVPHJw-30", "Database ID for disconnection not specified!"), TR.Translate("AVPHAw-27", "Disconnecting ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            var instanceDefToRemove = manager.GetAppInstances(true).Where(i => i.Id == App.StartupInfo.InstanceId).FirstOrDefault();
            if (instanceDefToRemove == null)
            {
                MessageBox.Show(string.Format(TR.Translate("AVPHKQ-31", "Database with ID '{0}’ not found for disconnection!"), App.StartupInfo.InstanceId), TR.Translate("AVPHAw-27", "Disconnecting ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            try
            {
                // Any error during removal is logged and shown here, because the constructor
                // cannot catch it after this await.
                await manager.RemoveInstanceAsync(instanceDefToRemove);
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPG_g-25", "Error disconnecting ZalvaVik database"), ex);
                MessageBox.Show(TR.Translate("AVPHAQ-26", "Error disconnecting the database:") + ex.Message, TR.Translate("AVPHAw-27", "Disconnecting ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Присоединяет базу ZalvaVik - запуск из командной строки
        /// </summary>
        private void AttachBase()
        {
            AppDescription appDescription = null;
            // Handles the attach startup type in two ways: with no remote base given it attaches a
            // local folder, and otherwise it creates a remote connection. Errors are thrown to the
            // constructor, which shows them.
            if (App.StartupInfo.StartupType != App.ManagerStartupType.AttachExistingFolder)
                return;

            AppInstance newInstance = null;
            var remoteBase = App.StartupInfo.RemoteBase;
            if (String.IsNullOrEmpty(remoteBase))
            {
                var existingFolder = App.StartupInfo.LocalFolder;
                // Compared case-insensitively through ToLower, so a folder that is already
                // registered under different casing is rejected.
                existingFolder = existingFolder.Replace("\"", "");//иначе не сравнится в AttachBase() и он добавит базу еще раз

                var existingAi = manager.GetAppInstances(true).Where(q => q.Folder.ToLower() == existingFolder.ToLower()).FirstOrDefault();
                if (existingAi != null)
                    throw new Exception(String.Format(TR.Translate("AVPHPA-33", "Folder {0} is already connected to database {1}"), existingFolder, existingAi.Name));

                try
                {
                    appDescription = AppDescription.LoadFromFolder(existingFolder);
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(TR.Translate("AVPHPg-34", "Database connection error: description cannot be downloaded from {0}"), existingFolder), ex);
                }

                // Проверяем установку всех зависимостей
                AppInstance.CheckRequirements(appDescription);

                // Готовим объект, описывающий экземпляр
                newInstance = new AppInstance();
                // Gets a fresh GUID id and a generated unique name. The folder's last segment then
                // replaces that name when no instance already uses it; for example, folder
                // Bases\Shop is named Shop if that name is free.
                newInstance.Id = Guid.NewGuid().ToString();
                if (appDescription != null)
                {
                    newInstance.AppId = appDescription.AppId;
                    newInstance.Name = manager.GenerateUniqueAppInstanceName(appDescription.AppName);
                }
                newInstance.Folder = existingFolder;
                var lastPathPart = new System.IO.DirectoryInfo(existingFolder).Name;
                if (!String.IsNullOrEmpty(lastPathPart))
                {
                    var foundApps = manager.GetAppInstances(true).FindByName(lastPathPart);
                    if (foundApps.Count == 0)
                        newInstance.Name = lastPathPart;
                }

                string outLog = "";
                // A null result means the settings could not be loaded or created, and nothing is
                // registered.
                var newSettings = AddNewWindow.LoadSettingsOrCreateNew(true, existingFolder, false,
                    null, false, appDescription, out outLog);
                if (newSettings == null)
                    return;

                if (newSettings.ServerSettings != null)
                {
                    // Валидируем серверный порт
                    newSettings.ServerSettings.ValidateServersPorts();
                }

                // The callback throws when the template rules forbid adding the folder, so the
                // attach is aborted before anything is saved.
                AddNewWindow.CheckTemplateRules(newInstance, newSettings, appDescription, manager.GetAppTemplateList(),
                    () => { throw new Exception(TR.Translate("AVPF5A-10", "Adding overridden by template rules.\r\nFor details, view the log")); } );

                try
                {
                    newInstance.SaveSettings(newSettings);
                }
                catch (Exception ex)
                {
                    Log.Write(TR.Translate("AVPHRQ-35", "Error saving settings!"), ex);
                    throw;
                }

                // Access rights are applied only after the settings file is written, because the
                // requirements utility reads the serialized instance.
                ProcessRequirements(newInstance);
            }
            else
            {
                //Коннектимся к Серверу в облаке

                string connString = remoteBase;
                Uri connStringUri = null;
                try
                {
                    // An invalid link is rethrown with a message that names it.
                    connStringUri = new Uri(connString);
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format(TR.Translate("AVPHSA-36", "Wrong link to remote database {0}"), connString), ex);
                }

                // проставляем уникальное имя базы данных для удаленного подключения
                AppInstanceSettings newSettings = null;
                // Builds the remote instance and its settings from the URI. The local folder
                // created next holds its configuration file.
                newInstance = AppInstance.CreateRemoteConnection(manager, connStringUri, out newSettings, false, true);

                //Делаем папку
                if (!System.IO.Directory.Exists(newInstance.Folder))
                    System.IO.Directory.CreateDirectory(newInstance.Folder);

                try
                {
                    AppInstance.TemplateProcessingForRemoteConnection(newInstance, newSettings, false);
                }
                catch (Exception ex)
                {
                    throw new Exception(TR.Translate("AVPHTw-37", "Remote database connection overridden by template rules.\r\nFor details, view the log"), ex);
                }

                try
                {
                    newInstance.SaveSettings(newSettings);
                }
                catch (Exception ex)
                {
                    throw new Exception(TR.Translate("AVPHVQ-38", "Error: failed to save remote database configuration file."), ex);
                }
            }

            // In both branches the instance is registered only after its settings were saved.
            if (newInstance != null)
                manager.AddInstance(newInstance);
        }

        /// <summary>
        /// Добавляет базу ZalvaVik по шаблону - запуск из командной строки
        /// </summary>
        private void AddTemplateFromCommandLine()
        {
            if (App.StartupInfo.StartupType != App.ManagerStartupType.NewAppByTemplate)
                return;

            // When no installed template matches, the template file is copied into the store and
            // reloaded from the copy, so later steps use the stored copy.
            AppDescriptionTemplateReference adtrNew = new AppDescriptionTemplateReference(App.StartupInfo.TemplatePath);
            AppDescriptionTemplateReference nextInstalledTemplate = GetSameInstalledTemplate(adtrNew);
            if (nextInstalledTemplate == null)
            {
                var templateString = UpdateHelper.CopyTemplate(App.StartupInfo.TemplatePath, adtrNew.AppDescription.AppVersion, manager);
                adtrNew = new AppDescriptionTemplateReference(templateString);
            }
            string templateId = adtrNew.AppDescription.AppId;
            string templateUpdateId = adtrNew.AppDescription.UpdateId;
            Mutex templateMut = null;
            try
            {
                bool isNew;
                // A named mutex per AppId, requested as initially owned. If it already existed,
                // another process is installing the same template, so this one reports that unless
                // silent and shuts down.
                templateMut = new Mutex(true, string.Format("InstallByTemplate-{0}", templateId), out isNew);
                if (!isNew)
                {
                    if (!App.StartupInfo.IsSilentInstallTemplate)
                        MessageBox.Show(string.Format(TR.Translate("AVPHWw-39", "Template installation and/or creation of ZalvaVik database with AppId {0} already in progress. Installation process duplicate will be terminated."), templateId));
                    Application.Current.Shutdown();
                    return;
                }

                string mboBoxMessageFormat;
                // When a matching installed template exists, it replaces the one from the command
                // line. Both branches use the same prompt text.
                if (nextInstalledTemplate != null)
                {
                    mboBoxMessageFormat =
                        TR.Translate("AVPHZw-43", @"{0}, version {1}' installed! Create a new database?");
                    adtrNew = nextInstalledTemplate;
                }
                else
                {
                    mboBoxMessageFormat =
                        TR.Translate("AVPHZw-43", @"{0}, version {1}' installed! Create a new database?");
                }
                // In silent mode no confirmation is asked. Otherwise anything other than Yes stops
                // before the database is created.
                if (!App.StartupInfo.IsSilentInstallTemplate)
                    if (MessageBox.Show(string.Format(mboBoxMessageFormat, adtrNew.AppDescription.AppName, adtrNew.AppDescription.AppVersion),
                        string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                CreateNewDatabaseByTemplate(adtrNew);
            }
            finally
            {
                // The mutex handle is closed whether creation succeeded, failed or was declined.
                if (templateMut != null)
                    templateMut.Close();
            }
        }

        /// <summary>
        /// Обновляет базу ZalvaVik по шаблону - запуск из командной строки
        /// </summary>
        private void UpdateDBByTemplate(AppDescriptionTemplateReference adtr = null, AppInstance instance = null)
        {
            // With no template argument it acts only for the UpdateDBByTemplate startup type.
            // Callers that pass a template skip that check.
            if (adtr == null && App.StartupInfo.StartupType != App.ManagerStartupType.UpdateDBByTemplate)
                return;

            // Stops when the user cancels while the desktop or control panel processes are still
            // running.
            if (!this.CheckProcess())
            {
                return;
            }

            if (adtr == null)
            {
                var templatePath = App.StartupInfo.TemplatePath;
                adtr = new AppDescriptionTemplateReference(templatePath);
                if (adtr == null)
                    throw new Exception(String.Format(TR.Translate("AVPHaQ-44", "Failed to download template for updating in path '{0}'"), templatePath));
            }

            // When no instance is passed, the id from the command line is required and is looked
            // up in a list refreshed from disk. A missing id or an unknown id is reported unless
            // silent, and the method returns.
            if (instance == null)
            {
                if (String.IsNullOrEmpty(App.StartupInfo.InstanceId))
                {
                    if (!App.StartupInfo.IsSilentInstallTemplate)
                        MessageBox.Show(TR.Translate("AVPHbA-45", "Database ID for updating not transmitted to a command line!"), TR.Translate("AVPHbg-46", "Update ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                instance = manager.GetAppInstances(true).Where(i => i.Id == App.StartupInfo.InstanceId).FirstOrDefault();
                if (instance == null)
                {
                    if (!App.StartupInfo.IsSilentInstallTemplate)
                        MessageBox.Show(String.Format(TR.Translate("AVPHcQ-47", "Database with ID '{0}’ not found for updating!"), App.StartupInfo.InstanceId), TR.Translate("AVPHbg-46", "Update ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            var log = "";
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            // Runs the update under a wait cursor. The returned log text is shown to the user
            // afterwards unless silent.
            bool result = adtr.UpdateByTemplate(instance, true, App.StartupInfo.IsSilentInstallTemplate, null, out log);
            System.Windows.Input.Mouse.OverrideCursor = null;
            if (!App.StartupInfo.IsSilentInstallTemplate)
            {
                if (result)
                    MessageBox.Show(String.Format(TR.Translate("AVPHdQ-48", "ZalvaVik database {1} updated!\r\n{0}"), log, "\"" + instance.Name + "\""), TR.Translate("AVPHeA-49", "Updating ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Information);

                else
                    MessageBox.Show(String.Format(TR.Translate("AVPHew-50", "ZalvaVik database NOT updated!\r\n{0}"), log), TR.Translate("AVPHeA-49", "Updating ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion // Старт

        #region // Общие методы

        /// <summary>
        /// Восстанавливает выделение выбранной базы после изменения элементов дерева
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            if (this.selectedInstance == null)
                return;
            // FindItem searches only the containers that already exist. IsSelected is set only
            // when it is false, to avoid raising the selection event again.
            var twi = this.FindItem(appsView, this.selectedInstance);
            if (twi != null)
            {
                if (!(bool)twi.GetValue(TreeViewItem.IsSelectedProperty))
                {
                    twi.SetValue(TreeViewItem.IsSelectedProperty, true);
                }
            }
        }

        /// <summary>
        /// Every read has side effects. It stops watching the instance list, builds the tree if it
        /// is null, refreshes the update bar with an id-to-display map, and restarts the watchers.
        /// Errors in the stop and refresh steps are swallowed, so a binding read never throws from
        /// them.
        /// </summary>
        public ObservableCollection<InstanceGroup> TreeContent
        {
            get
            {
                //Stop watching apps tree
                try
                {
                    _appsMonitor?.StopWatchers(new List<string> { manager.GetAppInstancesListPath() });
                }
                catch { }

                if (this.treeContent == null)
                {
                    this.FillTree();
                }
                //Update tree info and start monitoring
                try
                {
                    var appViews = this.GetAppInstanceViewsFromTree(this.treeContent);
                    _updateChecker?.RefreshUpdateInfoBar(appViews);
                    StartWatchers();
                }
                catch { }
                return this.treeContent;
            }
        }

        public bool IsSelected
        {
            get { return this.SelectedInstance != null; }
        }

        /// <summary>
        /// True for a selected local server or remote server instance.
        /// </summary>
        public bool IsSelectedServer
        {
            get { return this.SelectedInstance != null && (this.SelectedInstance.IsServer || this.SelectedInstance.IsRemoteServer); }
        }

        public bool IsSelectedInDeviceMode
        {
            get { return (this.SelectedInstance != null && this.SelectedInstance.IsDeviceMode); }
        }

        public InstanceDisplay SelectedInstance
        {
            get { return this.selectedInstance; }
            set
            {
                this.SetSelectedInstance(value, false);
            }
        }

        /// <summary>
        /// fromRealEvent is true when the TreeView itself raised the change. Only programmatic
        /// changes push the selection back to the TreeViewItem. Server instances start a background
        /// task that loads base info, and every property that depends on the selection is raised at
        /// the end.
        /// </summary>
        private void SetSelectedInstance(InstanceDisplay value, bool fromRealEvent = false)
        {
            try
            {
                selectedInstance = value;

                this.OnPropertyChanged(nameof(ShowLoading));
                this.OnPropertyChanged(nameof(ShowQRCode));
                // Cancels the loader for the previous selection before a new source is created for
                // this one.
                cancellationToken?.Cancel();
                cancellationToken = new CancellationTokenSource();
                if (this.selectedInstance != null && this.selectedInstance.IsServer)
                {
                    new Task(UpdateSelectedInstanceBaseInfo, cancellationToken.Token).Start();
                }

                //Устанавливает фокус на выбранной базе после перезагрузки списка баз
                if (!fromRealEvent && value != null)
                {
                    var twi = this.FindItem(appsView, value);
                    if (twi != null)
                    {
                        if (!(bool)twi.GetValue(TreeViewItem.IsSelectedProperty))
                        {
                            twi.SetValue(TreeViewItem.IsSelectedProperty, true);
                        }
                    }
                }

                this.OnPropertyChanged(nameof(IsSelected));
                this.OnPropertyChanged(nameof(IsSelectedServer));
                this.OnPropertyChanged(nameof(IsSelectedInDeviceMode));
                this.OnPropertyChanged(nameof(SelectedInstance));
                this.OnPropertyChanged(nameof(QRConnectionString));
                this.OnPropertyChanged(nameof(AppInstanceSelected));
                this.OnPropertyChanged(nameof(AnyInstanceSelected));
                this.OnPropertyChanged(nameof(IsControlPanelAvaible));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Runs on a pool thread and calls UpdateBaseInfo repeatedly until the info is loaded or
        /// the selection is cleared. The field is read again on each pass, so changing the
        /// selection retargets the loop. ShowLoading and ShowQRCode are raised before and after, so
        /// the loading indicator shows while the loop runs.
        /// </summary>
        private void UpdateSelectedInstanceBaseInfo()
        {
            this.OnPropertyChanged(nameof(ShowQRCode));
            this.OnPropertyChanged(nameof(ShowLoading));
            //Необходимо дождаться, пока будет загружена информация о базе
            while (this.selectedInstance != null && !this.selectedInstance.BaseInfoLoaded)
            {
                this.selectedInstance?.UpdateBaseInfo();
            }
            this.OnPropertyChanged(nameof(ShowLoading));
            this.OnPropertyChanged(nameof(ShowQRCode));
            this.OnPropertyChanged(nameof(QRConnectionString));
            this.OnPropertyChanged(nameof(SelectedInstance));
            this.OnPropertyChanged("HasWebApp");
        }

        /// <summary>
        /// The QR code is hidden while the info is loading. For example, a server whose
        /// BaseInfoLoaded is false gives ShowLoading true and ShowQRCode false.
        /// </summary>
        public bool ShowQRCode { get { return (this.SelectedInstance != null && this.SelectedInstance.Instance != null) ? this.SelectedInstance.ShowQRCode && !this.ShowLoading : false; } }

        public bool ShowLoading { get { return (this.SelectedInstance != null && this.SelectedInstance.Instance != null) ? this.SelectedInstance.IsServer && !this.SelectedInstance.BaseInfoLoaded : false; } }

        /// <summary>
        /// True only when the selection has at least one web app access string. Open_Click uses it
        /// to choose between the web page and the desktop client.
        /// </summary>
        public bool HasWebApp { get { return (this.selectedInstance != null && this.selectedInstance.Instance != null) ? SelectedInstance.WebAppAccessStrings != null && SelectedInstance.WebAppAccessStrings.Length > 0 : false; } }

        public string QRConnectionString { get { return (this.SelectedInstance != null && this.SelectedInstance.Instance != null) ? this.SelectedInstance.QRConnectionString : String.Empty; } }

        /// <summary>
        /// Matches by Id because a rebuilt tree holds new InstanceDisplay objects. When the tree is
        /// null or no instance matches, the selection is cleared.
        /// </summary>
        private void SelectInstance(AppInstance inst)
        {
            // выделение выбранного экземпляра после обновления дерева
            if (this.treeContent == null)
            {
                this.SelectedInstance = null;
                return;
            }
            foreach (var instGroup in this.treeContent)
            {
                foreach (var item in instGroup.AppInstances)
                {
                    if (item.Instance.Id == inst.Id)
                    {
                        this.SelectedInstance = item;
                        return;
                    }
                }
            }
            this.SelectedInstance = null;
        }

        /// <summary>
        /// Depth-first search through the generated containers. Items whose containers have not
        /// been created, such as children of collapsed groups, are not found, and the method
        /// returns null.
        /// </summary>
        private TreeViewItem FindItem(ItemsControl root, object val)
        {
            var item = root.ItemContainerGenerator.ContainerFromItem(val);
            if (item != null)
            {
                return (item as TreeViewItem);
            }
            for (int i = 0; i < root.Items.Count; i++)
            {
                var subroot = root.ItemContainerGenerator.ContainerFromItem(root.Items[i]) as ItemsControl;
                if (subroot != null)
                {
                    var titem = this.FindItem(subroot, val);
                    if (titem != null)
                        return titem;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds an InstanceDisplay for each instance the rule accepts. When reading settings
        /// throws, an error display is added once per instance, checked by reference across all
        /// passes, and a log entry is written each time.
        /// </summary>
        private List<InstanceDisplay> GetCustomInstances(AppInstanceCollection instances, SelectCustomInstance selectRule, List<InstanceDisplay> errorInstances)
        {
            var currentList = new List<InstanceDisplay>();
            foreach (AppInstance inst in instances)
            {
                try
                {
                    var instSettings = inst.GetSettings();
                    if (!selectRule(inst, instSettings))
                        continue;

                    currentList.Add(new InstanceDisplay(inst));
                }
                catch (Exception ex)
                {
                    if (errorInstances.Find(err => err.Instance == inst) == null)
                        errorInstances.Add(new InstanceDisplay(inst, ex.Message));

                    Log.Write(String.Format(TR.Translate("AVPHpw-51", "Error downloading the '{0}' database settings."), inst.Name), ex);
                }
            }
            return currentList;
        }

        /// <summary>
        /// Filter used by GetCustomInstances. It receives an instance and its loaded settings and
        /// returns true to include the instance.
        /// </summary>
        private delegate bool SelectCustomInstance(AppInstance inst, AppInstanceSettings instSettings);

        /// <summary>
        /// Builds a new collection in three filtered passes: no server mode, local server, and
        /// remote connection, followed by a group of instances that failed. Empty groups are left
        /// out. Groups are added through the dispatcher so a background caller is safe. An instance
        /// whose settings always throw is logged three times but shown once under the error group.
        /// </summary>
        private void FillTree(bool refresh = false)
        {
            this.treeContent = new ObservableCollection<InstanceGroup>();
            // A refresh value of true makes the manager reread the instance list from disk. False
            // may return its current list.
            var instances = manager.GetAppInstances(refresh);
            List<InstanceDisplay> errorInstances = new List<InstanceDisplay>();

            // без сервера
            var currentList = GetCustomInstances(instances, (inst, instSettings) => !instSettings.ServerMode, errorInstances);
            if (currentList.Count() > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.treeContent.Add(new InstanceGroup()
                    {
                        Name = TR.Translate("AVPGUw-16", "Without a server"),
                        AppInstances = currentList
                    });
                });
            }

            // локальный сервер
            currentList = GetCustomInstances(instances, (inst, instSettings) => instSettings.LocalServerMode, errorInstances);
            if (currentList.Count() > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.treeContent.Add(new InstanceGroup()
                    {
                        Name = TR.Translate("AVPGVA-17", "Local server"),
                        AppInstances = currentList
                    });
                });
            }

            // удаленное подключение
            currentList = GetCustomInstances(instances, (inst, instSettings) => instSettings.RemoteServerMode, errorInstances);
            if (currentList.Count() > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.treeContent.Add(new InstanceGroup()
                    {
                        Name = TR.Translate("AVPGVQ-18", "Remote connection"),
                        AppInstances = currentList
                    });
                });
            }

            if (errorInstances.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    this.treeContent.Add(new InstanceGroup()
                    {
                        Name = TR.Translate("AVPHsg-52", "Uploaded with errors"),
                        AppInstances = errorInstances
                    });
                });
            }

        }

        /// <summary>
        /// AppInstanceSelected excludes entries that failed to load. AnyInstanceSelected also
        /// counts them, so a failed entry can still be deleted.
        /// </summary>
        public bool AppInstanceSelected => (this.selectedInstance != null && !this.selectedInstance.IsError);
        public bool AnyInstanceSelected => (this.selectedInstance != null);

        async void Remove_Click(object sender, RoutedEventArgs e)
        {
            await DeleteSelectedDB();
        }

        /// <summary>
        /// The window is disabled for the whole operation and re-enabled in finally, including on
        /// the early returns. After removal the tree is cleared and rebuilt through the TreeContent
        /// getter.
        /// </summary>
        async Task DeleteSelectedDB()
        {
            this.IsEnabled = false;
            try
            {

                if (this.SelectedInstance == null)
                    return;

                if (MessageBox.Show(String.Format(TR.Translate("AVPHtQ-53", "Disconnect database {0}?"), this.SelectedInstance.Instance.Name), TR.Translate("AVPHtg-54", "Delete database"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                await manager.RemoveInstanceAsync(this.SelectedInstance.Instance);
                this.treeContent = null;
                OnPropertyChanged(nameof(TreeContent));
            }
            catch (Exception ex)
            {
                ConfigFormUtils.ProcessFormException(TR.Translate("AVPHvQ-55", "Error disconnecting database."), ex);
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        void Open_Click(object sender, RoutedEventArgs e)
        {
            // if no WebApp then app folder
            if (!HasWebApp)
            {
                OpenDesctop_Click(sender, e);
                e.Handled = true;
                return;
            }

            this.Cursor = Cursors.Wait;

            if (this.SelectedInstance.IsRemoteServer)
            {

                App.OpenPage(this.SelectedInstance.Instance.ConnectionString + "/www/index.html", string.Empty);

            }
            else
            {
                var uri = new Uri(this.SelectedInstance.Instance.ConnectionString);
                App.OpenPage(String.Format("{0}://localhost:{1}{2}/www/index.html", uri.Scheme, uri.Port, uri.AbsolutePath), string.Empty);
            }

            this.Cursor = null;
        }

        /// <summary>
        /// An unreadable description is ignored. An empty MainModule first tries the desktop
        /// utility and stops if that ran. A MainModule path that is a folder is opened in the
        /// shell. A missing file opens the popup menu instead. Otherwise the executable is started
        /// with the instance id and this window closes.
        /// </summary>
        void OpenDesctop_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;

            AppDescription appDesc = null;
            try
            {
                appDesc = this.SelectedInstance.Instance.GetAppDescription();
            }
            catch
            {
            }
            var desktopExePath = "";
            if (appDesc != null)
            {
                if (string.IsNullOrEmpty(appDesc.MainModule))
                {
                    // если утилиту удалось запустить
                    if (PlatformComponents.RunDesktopUtility(this.SelectedInstance.Instance))
                        return;
                }
                else
                {
                    desktopExePath = Path.Combine(this.SelectedInstance.Instance.Folder, appDesc.MainModule);
                }
            }
            try
            {
                if (Directory.Exists(desktopExePath))
                {
                    App.OpenPage(desktopExePath, string.Empty);
                    return;
                }
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(desktopExePath) || !File.Exists(desktopExePath))
            {
                openPopupBox.OpenContextMenu();
                return;
            }

            App.OpenPage(desktopExePath, string.Format("/id {0}", this.SelectedInstance.Instance.Id));
            this.Close();
        }


        /// <summary>
        /// Passes null so the support utility starts with its default settings and no particular
        /// database.
        /// </summary>
        private void TechSupport_Click(object sender, RoutedEventArgs e)
        {
            // из настроек по умолчанию, так как конкретную базу выбирать не надо
            PlatformComponents.RunSupportUtility(null, String.Empty);
        }

        /// <summary>
        /// Selects the instance by id in a new connector and uploads its database. The catch resets
        /// the cursor before the error box appears, and finally resets it again on success.
        /// </summary>
        void UploadBase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.SelectedInstance == null)
                    return;

                Mouse.OverrideCursor = Cursors.Wait;
                var adc = new StorageConnector();
                adc.SelectCurrentApp(this.SelectedInstance.Instance.Id);
                adc.UploadBase();
                MessageBox.Show(TR.Translate("AVPHxA-56", "Database uploaded successfully!"), TR.Translate("AVPHxQ-57", "Success"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPHxw-58", "Batch database upload to a mobile device failed"), ex);
                Mouse.OverrideCursor = null;
                MessageBox.Show(String.Format(TR.Translate("AVPHyA-59", "Failed to upload database to the device!\r\n{0}"), ex.Message), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

        }

        #endregion // Общие методы

        void Instance_Selected(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The TreeView raised this change itself, so the selection is not pushed back to the
            // tree.
            SetSelectedInstance(e.NewValue as InstanceDisplay, true);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used both for property names and for string literals. Names must match the bound
        /// property names exactly, or the binding is not refreshed.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Edits a clone, so cancelling leaves the original untouched. Afterwards the cached
        /// settings are compared with the new ones to decide whether requirements must run again.
        /// Local-server databases are pushed to the personal account; when the id changed, the old
        /// record is replaced. Id, name and comment are then copied back, the list is saved, and
        /// the tree is rebuilt.
        /// </summary>
        async void Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // при редактировании могут открыться порты своей базы (в пределах отведенного диапазона в мастере),
                // будем их также открывать автоматически
                Alnotor.Infrastructure.SettingsToFirewallRuleHelper.ProcessRules = true;

                // Watching stops while editing so that saving does not fire the file monitor
                // mid-edit.
                _appsMonitor.StopWatchers(new List<string> { manager.GetAppInstancesListPath() });

                var oldSelected = this.SelectedInstance.Instance;
                var settingsWindow = new SettingsWindow();
                var cloned = this.SelectedInstance.Instance.Clone();
                try
                {
                    settingsWindow.AppDescr = cloned.GetAppDescription();
                }
                catch
                {
                }
                settingsWindow.DataContext = cloned;
                var dlgResult = settingsWindow.ShowDialog();
                if (dlgResult.HasValue && dlgResult.Value)
                {
                    var newSettings = settingsWindow.Settings;
                    var settingsInProxy = this.SelectedInstance.Instance.CacheSettings;

                    // Require need process settings after save to application instance
                    bool needProcessSettings = false;
                    // Requirements run again only when the print service state or port, the data
                    // service HTTPS flag or port, or the mode changed. Other edits skip that step.
                    if (settingsInProxy.ServerSettings != null)
                    {
                        if (settingsInProxy.ServerSettings.PrintService.Enabled != newSettings.ServerSettings.PrintService.Enabled ||
                             settingsInProxy.ServerSettings.PrintService.Port != newSettings.ServerSettings.PrintService.Port ||
                             settingsInProxy.ServerSettings.DataService.UseHttps != newSettings.ServerSettings.DataService.UseHttps ||
                             settingsInProxy.ServerSettings.DataService.Port != newSettings.ServerSettings.DataService.Port)
                        {
                            needProcessSettings = true;
                        }
                    }
                    if (settingsInProxy.Mode != newSettings.Mode)
                        needProcessSettings = true;

                    // Сохраняем настройки
                    if (newSettings != null)
                        this.SelectedInstance.Instance.SaveSettings(newSettings);

                    if (newSettings.LocalServerMode)
                    {
                        //Обновляем БД на сайте
                        DatabaseDTO database = DatabaseManagementServiceHelper.FillDatabaseDTO(cloned);
                        try
                        {
                            if (this.SelectedInstance.Instance.Id != cloned.Id)
                            {
                                //id был изменен - надо удалить старую БД на сайте и подключить новую
                                DatabaseForDeletionDTO databaseIdForDeletion = DatabaseManagementServiceHelper.FillDatabaseForDeletionDTO(this.SelectedInstance.Instance.Id);
                                // When the id changed, the record under the old id is replaced by
                                // the new one. Failures are only logged and do not undo the local
                                // save.
                                await _databasesManagementService.ChangeDatabaseIfIdIsNew(databaseIdForDeletion, database);
                            }
                            else
                                await _databasesManagementService.CreateOrChangeDatabase(database);
                        }
                        catch (Exception ex0)
                        {
                            Log.Write(string.Format(TR.Translate("LKAuth-3", "Editing database with ID '{0}' in personal account."), this.SelectedInstance.Instance.Id), ex0);
                        }
                    }
                    // oldSelected refers to this same object, so after the id is copied
                    // SelectInstance still finds it in the rebuilt tree, even when the id changed.
                    this.SelectedInstance.Instance.Id = cloned.Id;
                    this.SelectedInstance.Instance.Name = cloned.Name;
                    this.SelectedInstance.Instance.Comment = cloned.Comment;
                    if (needProcessSettings)
                        ProcessRequirements(cloned);
                    // write changes
                    this.manager.SaveAppInstances();

                    this.treeContent = null;
                    this.FillTree(false);
                    OnPropertyChanged(nameof(TreeContent));
                    // select instance
                    this.SelectInstance(oldSelected);
                    StartWatchers();
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Write(TR.Translate("AVPH0Q-60", "Unauthorized Access Exception"), ex);
                // Offers to run the rights utility.
                OnAuthErrorAskRequirements();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPH1Q-61", "Edit_Click"), ex);
                MessageBox.Show(TR.Translate("AVPH2w-62", "Error editing settings.") + ex.Message, TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// Disables the window while the wizard runs. Firewall rule processing stays off during the
        /// wizard and is turned on again once requirements were applied. The new instance is saved,
        /// registered, passed to the template's after-install callback, and selected in the rebuilt
        /// tree.
        /// </summary>
        void Add_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;
            try
            {
                // не нужен селектор для портов своей базы во время мастера
                Alnotor.Infrastructure.SettingsToFirewallRuleHelper.ProcessRules = false;

                _appsMonitor.StopWatchers(new List<string> { manager.GetAppInstancesListPath() });

                var wAddNew = new AddNewWindow();
                wAddNew.ShowDialog();

                var newInstance = wAddNew.ResultAppInstance;
                var newSettings = wAddNew.ResultSettings;
                // A wizard closed without a result leaves both values null, and nothing is added.
                if (newInstance == null || newSettings == null)
                    return;

                try
                {
                    // Сохраняем настройки
                    newInstance.SaveSettings(newSettings);
                }
                catch (UnauthorizedAccessException ex)
                {
                    Log.Write(TR.Translate("AVPHRQ-35", "Error saving settings!"), ex);
                    this.OnAuthErrorAskRequirements();
                    return;
                }
                catch (SaveSettingsProxyCacheException ex)
                {
                    Log.Write(TR.Translate("AVPHRQ-35", "Error saving settings!"), ex);
                    MessageBox.Show(TR.Translate("AVPH2w-62", "Error editing settings.") + ex.Message, TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                    // для удаленного подключения продолжаем, потому что файл конфигурации на удаленном сервере поправлен
                    if (newInstance.CacheSettings != null && !newInstance.CacheSettings.RemoteServerMode)
                        return;
                }
                catch (Exception)
                {
                    MessageBox.Show(TR.Translate("AVPHRQ-35", "Error saving settings!"), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (newSettings.RemoteServerMode)
                {
                    // сохраняем описание для работы, если внезапно сервер недоступен
                    try
                    {
                        // A description that can be read locally needs nothing more. Otherwise it
                        // is fetched from the server into the instance folder.
                        var appDesc = newInstance.GetAppDescription();
                    }
                    catch
                    {
                        AppDescription.SaveFromServer(newInstance.Folder, newSettings.MSServerAddress, newSettings.ServerAppInstanceId);
                    }
                }

                ProcessRequirements(newInstance);

                // правила для своих портов нужны теперь
                Alnotor.Infrastructure.SettingsToFirewallRuleHelper.ProcessRules = true;
                
                manager.AddInstance(newInstance);

                if (wAddNew.Tic != null)
                    wAddNew.Tic.OnAfterInstall(newInstance, newSettings, false);

                this.treeContent = null;
                this.FillTree(false);
                OnPropertyChanged(nameof(TreeContent));
                // выбираем новый экземпляр в списке
                this.SelectInstance(newInstance);
                StartWatchers();
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Write(TR.Translate("AVPH0Q-60", "Unauthorized Access Exception"), ex);
                this.OnAuthErrorAskRequirements();
                return;
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPH1Q-61", "Edit_Click"), ex);
                MessageBox.Show(TR.Translate("AVPIBA-63", "Error adding database."), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs the folder-rights utility only when the user agrees, then asks them to retry the
        /// failed action themselves.
        /// </summary>
        private void OnAuthErrorAskRequirements()
        {
            if (MessageBox.Show(
                TR.Translate("AVPICQ-64", "Error writing settings. Insufficient privileges.\r\nRun a utility to obtain privileges?"),
                TR.Translate("AVPIDA-65", "No access"), MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                return;
            this.ProcessBaseFolderRequirements();
            MessageBox.Show(TR.Translate("AVPIEQ-66", "Utility operation complete. Retry.\r\nIf the operation fails again, you may need to manually edit privileges."));
        }

        /// <summary>
        /// Корректировка прав доступов на папку с базами
        /// </summary>
        private void ProcessBaseFolderRequirements()
        {
            // Runs the requirements utility with silent mode and common-folder validation as its
            // arguments.
            RunRequirementsApp("/s /validate_common_folders");
        }

        /// <summary>
        /// Serializes the instance to a fixed temp file in the infrastructure folder and passes
        /// that path to the requirements utility, together with certificate creation and no visual
        /// actions. Failures are logged at debug level only, so the caller carries on regardless.
        /// </summary>
        private void ProcessRequirements(AppInstance resInstance)
        {
            try
            {
                // устанавливаем доступы к экземпляру
                var appInstStringPath = Path.Combine(FolderInfo.GetPlatformInfrastructureDir(), "tempApp.xml");
                var appInstString = AppsManager.SaveObjectToString(resInstance);
                File.WriteAllText(appInstStringPath, appInstString);
                RunRequirementsApp($"/temp path=\"{appInstStringPath}\" createCert=1 isVisualAction=false");
            }
            catch (Exception ex)
            {
                Log.Write(ex, Log.LogType.Debug);
            }
        }

        /// <summary>
        /// запускаем последнюю установленную утилиту c параметрами
        /// </summary>
        private void RunRequirementsApp(string parameters)
        {
            var appToRun = string.Empty;
            try
            {
                //Looking for Requirements utility in installation folder
                var root = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                appToRun = Path.Combine(root, "Alnotor.Requirements.exe");
                using (var process = Process.Start(appToRun, parameters))
                    process.WaitForExit(REQUIRMENTS_WAIT_TIMEOUT);
            }
            catch (Exception ex)
            {
                Log.Write(appToRun, ex, Log.LogType.Debug);
            }
        }


        void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        /// The server admin process launched last. Repeated clicks bring it to the front instead of
        /// starting another copy while it is still running.
        /// </summary>
        Process pr;
        public bool IsServerInstalled { get { return PlatformComponents.IsServerInstalled; } }
        /// <summary>
        /// Does nothing when the admin executable is missing. Otherwise it starts the process if
        /// none is running and then brings its main window forward; a show command of 1 is
        /// SW_SHOWNORMAL.
        /// </summary>
        void ServerAdmin_Click(object sender, RoutedEventArgs e)
        {
            string path = FolderInfo.GetPlatformServerAdminExe();
            if (!File.Exists(path))
                return;
            if (pr == null || pr.HasExited)
                pr = App.OpenPage(path, string.Empty);
            if (pr == null)
                return;
            SetForegroundWindow(pr.MainWindowHandle);
            SetActiveWindow(pr.MainWindowHandle);
            ShowWindow(pr.MainWindowHandle, 1);
        }

        /// <summary>
        /// True only for a loaded entry whose folders define a control panel executable. This keeps
        /// the control panel button in step with ControlPanel_Click.
        /// </summary>
        public bool IsControlPanelAvaible =>  this.SelectedInstance != null && !this.SelectedInstance.IsError && !string.IsNullOrEmpty(this.SelectedInstance.Instance.Folders.FavoriteControlPanelExePath);

        void ControlPanel_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;
            var controlPanelExePath = this.SelectedInstance.Instance.Folders.FavoriteControlPanelExePath;
            if (!string.IsNullOrEmpty(controlPanelExePath))
                App.OpenPage(controlPanelExePath, string.Format("/id {0}", this.SelectedInstance.Instance.Id));
        }

        /// <summary>
        /// Открыть установщик по выбранной базе
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenInstall_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;
            // An empty path means no mobile client installer is registered, and a warning is
            // shown.
            var installExePath = this.SelectedInstance.Instance.Folders.FavoriteClientInstallExePath;
            if (string.IsNullOrEmpty(installExePath))
            {
                MessageBox.Show(TR.Translate("AVPIJw-67", "Mobile device client installer not installed!"), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            App.OpenPage(installExePath, string.Format("/id {0}", this.SelectedInstance.Instance.Id));
        }

        void OpenWinclient_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;

            var isOpen = PlatformComponents.RunWinClient(this.SelectedInstance.Instance);
            if (!isOpen)
            {
                MessageBox.Show(TR.Translate("AVPILw-68", "ZalvaVik client for PC not installed!"), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Remote connections cannot be updated from here. On days when CanUpdate is false, a
        /// warning that defaults to Cancel must be confirmed before the update window opens.
        /// </summary>
        void UpdateDB_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;

            if (this.SelectedInstance.Instance.CacheSettings.RemoteServerMode)
            {
                MessageBox.Show(TR.Translate("AVPINA-69", "Update not available for remote connection to the database! Perform the update procedure directly on the PC hosting the database!"), TR.Translate("AVPINg-70", "Update impossible"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!CanUpdate())
                if (MessageBox.Show(weekEndChecker.GetWarningUpdate(), TR.Translate("AVPIOg-71", "Warning"), MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                    return;

            UpdateDB(this.SelectedInstance);
        }

        /// <summary>
        /// Opens the update window modally, optionally preset to a template. Afterwards the
        /// settings are reloaded, because the update may have changed them.
        /// </summary>
        private void UpdateDB(InstanceDisplay instance, AppDescriptionTemplateReference adtr = null)
        {
            if (instance == null || instance.IsError)
                return;

            UpdateDBWindow wAddNew = new UpdateDBWindow();
            wAddNew.DataContext = instance.Instance;
            if (adtr != null)
            {
                wAddNew.SetActiveUpdate(adtr);
            }
            wAddNew.ShowDialog();

            instance.Instance.GetSettings();
        }

        /// <summary>
        /// Модуль управления лицензиями
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenLicManager_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;
            var isOpen = PlatformComponents.RunLicenseManager(this.SelectedInstance.Instance);
            if (!isOpen)
            {
                MessageBox.Show(TR.Translate("AVPIPQ-72", "License manager not installed!"), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || String.IsNullOrEmpty(this.SelectedInstance.Instance.Folder))
                return;
            App.OpenPage(this.SelectedInstance.Instance.Folder, string.Empty);
        }

        void OpenLogFolder_Click(object sender, RoutedEventArgs e)
        {
            App.OpenPage(FolderInfo.GetPlatformLogsDir(), string.Empty);
        }

        /// <summary>
        /// Creates the update checker from the current tree's id map, subscribes once, and starts a
        /// check only on days when updates are allowed. It then creates the file monitor with
        /// OnFileChanged as its callback and starts watching.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var appViews = this.GetAppInstanceViewsFromTree(this.treeContent);
            _updateChecker = new UpdateChecker(appViews);
            _updateChecker.RefreshUpdateInfoBarEvent -= SetUpdateInfoBar;
            _updateChecker.RefreshUpdateInfoBarEvent += SetUpdateInfoBar;
            if (CanUpdate())
                _updateChecker.CheckForUpdates();

            _appsMonitor = new AppsFilesMonitor(manager.GetAppInstancesListPath(), null, 3000);
            _appsMonitor.SetOnChanged(OnFileChanged);

            StartWatchers();

        }

        private void SetUpdateInfoBar(UpdatesInfoBarView updateInfoBar)
        {
            this.UpdatesInfoBar = updateInfoBar;
        }

        /// <summary>
        /// Watches the server settings file and the instance list. Before the window has loaded, or
        /// after it has unloaded, this does nothing.
        /// </summary>
        private void StartWatchers()
        {
            if (_appsMonitor != null)
            {
                _appsMonitor.StartWatcher(AppsManager.GetServerSettingsPath());
                _appsMonitor.StartAppsWatcher();
            }
        }

        /// <summary>
        /// Loads the calendar embedded for the current year, named after this type's namespace with
        /// a calendar suffix. It returns null when the resource is missing or reading fails, so the
        /// checker then gets null.
        /// </summary>
        private string GetHolyDayResource()
        {
            try
            {
                var thisAssm = Assembly.GetExecutingAssembly();
                var today = DateTime.Today;
                var year = today.Year;
                var resourceName = this.GetType().Namespace + $".calendar{year}.xml";
                var resStream = thisAssm.GetManifestResourceStream(resourceName);
                if (resStream == null)
                {
                    Log.Write(string.Format(TR.Translate("AVPISg-73", "GetHolyDayResource, '{0}' resource not found"), resourceName));
                    return null;
                }
                resStream.Position = 0;
                var resBytes = new byte[resStream.Length];
                resStream.Read(resBytes, 0, resBytes.Length);
                resStream.Close();
                return Encoding.UTF8.GetString(resBytes);
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPIUQ-74", "GetHolyDayResource"), ex);
            }
            return null;
        }

        private WeekEndChecker weekEndCheckerField;

        /// <summary>
        /// Built on first use and then kept, so the calendar year is fixed when it is first
        /// created.
        /// </summary>
        private WeekEndChecker weekEndChecker
        {
            get
            {
                if (weekEndCheckerField == null)
                {
                    var calendarXlml = GetHolyDayResource();
                    weekEndCheckerField = new WeekEndChecker(calendarXlml);
                }

                return weekEndCheckerField;
            }
        }

        /// <summary>
        /// Returns true when the checker throws, so a broken calendar never blocks updates.
        /// </summary>
        private bool CanUpdate()
        {
            try
            {
                return weekEndChecker.CanUpdate();
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AVPIVA-75", "CanUpdate"), ex);
            }
            return true;
        }

        /// <summary>
        /// Result shared between CheckProcess and the nested calls made on Retry. The outermost
        /// call returns whatever value the last scan left here.
        /// </summary>
        private bool _check = true;

        /// <summary>
        /// Scans for the desktop and control panel processes and prompts for each one still
        /// running. Retry rescans from the start. For example, with the desktop running, the user
        /// closes it and clicks Retry; the nested scan finds nothing and sets true, and the outer
        /// loop finds no control panel and returns true. Cancel leaves false.
        /// </summary>
        private bool CheckProcess()
        {
            _check = true;

            string[] ProcessesName = new string[]
                {"Alnotor.ZalvaVik.DesktopMain", "Alnotor.ZalvaVik.ControlPanel"};

            foreach (var name in ProcessesName)
            {
                if (Process.GetProcesses().FirstOrDefault(x => x.ProcessName == name) != null)
                {
                    _check = false;

                    _processName = (name == "Alnotor.ZalvaVik.DesktopMain"
                        ? "Настройки базы ZalvaVik - "
                        : "Панель управления ZalvaVik - ") + name;

                    ShowMessageBoxProcess();
                }
            }

            return _check;
        }

        string _processName;

        private void ShowMessageBoxProcess()
        {
            if (System.Windows.Forms.MessageBox.Show("Для корректной установки необходимо закрыть \t " + _processName, "Information" , System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Information)
                == System.Windows.Forms.DialogResult.Retry)
            {
                CheckProcess();
            }
        }
        /// <summary>
        /// Runs only after the process check passes and when the entry has a download path. If the
        /// target version's template is already installed, the update window opens directly.
        /// Otherwise the file is downloaded: a template is stored and applied, while anything else
        /// is run as an installer with the instance parameters, and this window closes.
        /// </summary>
        private void InstallInstanceUpdate(object obj)
        {
            if (!this.CheckProcess())
            {
                return;
            }

            InstanceDisplay instDisp = obj as InstanceDisplay;

            if (instDisp != null && instDisp.NewVersionInfo != null && !string.IsNullOrEmpty(instDisp.NewVersionInfo.FilePath))
            {
                var appDescription = instDisp.Instance.GetAppDescription();
                var nextInstalledTemplate = UpdateHelper.GetSameInstalledTemplate(appDescription.AppId, appDescription.UpdateId, instDisp.NewVersionInfo.Version, manager, "");
                if (nextInstalledTemplate == null)
                {
                    DownloadProgressForm formDownload = new DownloadProgressForm();
                    if (instDisp.NewVersionInfo != null)
                        { formDownload.ServerPath = instDisp.NewVersionInfo.FilePath; }
                    var downloadedFileName = instDisp.NewVersionInfo.FilePath;
                    // A zip download is saved under the template extension, so a template file is
                    // recognised after download.
                    if (Path.GetExtension(instDisp.NewVersionInfo.FilePath) == ".zip")
                    {
                        downloadedFileName = downloadedFileName.Replace(".zip", ".mstmpl");
                    }
                    formDownload.DownloadedFileName = Path.GetFileName(downloadedFileName);
                    formDownload.SetHeaderText(TR.Translate("AVPIdA-80", "Downloading") + instDisp.Instance.GetAppDescription().AppName);
                    var dlgRes = formDownload.ShowDialog();
                    if (dlgRes.HasValue && dlgRes.Value)
                    {
                        if (Path.GetExtension(formDownload.DownloadPath) == ".mstmpl")
                        {
                            var adtr = new AppDescriptionTemplateReference(formDownload.DownloadPath);
                            UpdateHelper.CopyTemplate(formDownload.DownloadPath, adtr.AppDescription.AppVersion, manager);
                            this.UpdateDB(instDisp, adtr);
                            instDisp.UpdateAvailable = false;
                        }
                        else
                        {
                            var exePath = formDownload.DownloadPath;
                            var parameters = UpdateHelper.CreateParams(instDisp.Instance);
                            App.OpenPage(exePath, parameters);
                            this.Close();
                        }
                    }

                }
                else
                {
                    this.UpdateDB(instDisp, nextInstalledTemplate);
                    instDisp.UpdateAvailable = false;
                }
            }
        }

        /// <summary>
        /// Same stop, rebuild and restart sequence as the editing actions, but rereads the instance
        /// list from disk.
        /// </summary>
        void Refresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Stop watching apps tree
            _appsMonitor.StopWatchers(new List<string> { manager.GetAppInstancesListPath() });

            treeContent = null;
            FillTree(true);
            OnPropertyChanged("TreeContent");
            StartWatchers();
        }


        void Refresh_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// With nothing selected the event is left unhandled and CanExecute stays false, so Delete
        /// is disabled.
        /// </summary>
        void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (AnyInstanceSelected)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        async void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!AnyInstanceSelected)
                return;

            await this.DeleteSelectedDB();

            e.Handled = true;
        }

        void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link with the shell's default handler.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        void OpenXlsCsv_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectedInstance == null || this.SelectedInstance.IsError)
                return;

            var isOpen = PlatformComponents.RunXlsCsvUtility(SelectedInstance.Instance);

            if (!isOpen)
            {
                MessageBox.Show(TR.Translate("AVPIeA-81", "Excel and CSV exchange utility is not installed!"), TR.Translate("AVPGjQ-19", "Error"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Encodes the connection string at error correction level M and renders it at two pixels
        /// per module with a two-module quiet zone. The PNG is written at 96 dpi, scaled to 200 by
        /// 200, saved to the temp folder under the AppId, and opened with the default viewer.
        /// </summary>
        private void UIElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (SelectedInstance == null || SelectedInstance.Instance == null)
            {
                return;
            }

            QrCode qrCode;
            QrEncoder qrEncoder = new QrEncoder(ErrorCorrectionLevel.M);
            qrEncoder.TryEncode(QRConnectionString, out qrCode);

            var renderer = new DrawingBrushRenderer(
                new FixedModuleSize(2, QuietZoneModules.Two),
                Brushes.Black,
                Brushes.White);

            var drawingBrush = renderer.DrawBrush(qrCode.Matrix);

            var rect = new Rectangle
            {
                Width = 150,
                Height = 150,
                Fill = drawingBrush
            };
            using (var memoryStream = new MemoryStream())
            {
                renderer.WriteToStream(qrCode.Matrix, Gma.QrCodeNet.Encoding.Windows.Render.ImageFormatEnum.PNG, memoryStream, new Point(96, 96));
                using (var image = System.Drawing.Image.FromStream(memoryStream))
                using (var bitmap = new System.Drawing.Bitmap(
                    image, new System.Drawing.Size(new System.Drawing.Point(200, 200))))
                {
                    var tempFilePath = Path.Combine(Path.GetTempPath(), SelectedInstance.Instance.AppId + ".png");
                    bitmap.Save(tempFilePath, System.Drawing.Imaging.ImageFormat.Png);
                    Process.Start(new ProcessStartInfo(tempFilePath))?.Dispose();
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then records the offered version for this instance id so that
        /// version is no longer offered, and hides the update marker. Cancel changes nothing.
        /// </summary>
        private void DisableInstanceUpdate(object obj)
        {
            InstanceDisplay instDisp = obj as InstanceDisplay;
            if (instDisp != null && instDisp.NewVersionInfo != null && !string.IsNullOrEmpty(instDisp.NewVersionInfo.FilePath))
            {
                MessageBoxResult dlgRes = MessageBox.Show(
                    string.Format(TR.Translate("AVPIlg-85", "Do not show information about update {1} for database \"{0}” again?"),
                        instDisp.Instance.Name,
                        instDisp.NewVersionInfo.Version.ToString()),
                    TR.Translate("AVPImQ-86", "Updating database"),
                    MessageBoxButton.OKCancel, 
                    MessageBoxImage.Question);

                string newVersion = "";
                if (dlgRes == MessageBoxResult.OK)
                {
                    newVersion = instDisp.NewVersionInfo.Version.ToString();
                }
                else
                {
                    return;
                }

                UpdateRequestor.Instance.DisableAppInstanceUpdate(instDisp.Instance.Id, newVersion);
                instDisp.UpdateAvailable = false;
            }
        }

        void Info_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new ShowSmartsInfoWindow(this);

            wnd.Title = TR.Translate("AVS93A-173", "Information about ZalvaVik and .NET Framework");

            wnd.Show();
        }

        /// <summary>
        /// Lists connection strings, Swagger links and web app links, each as a deduplicated group
        /// followed by a blank line. The order inside a group follows the HashSet and is not
        /// guaranteed to match the source. The no-server string is added as its own group.
        /// </summary>
        void ConnectionString_More(object sender, RoutedEventArgs e)
        {
            void AppendStrings(StringBuilder builder, IEnumerable<string> strings)
            {
                foreach (var str in strings)
                {
                    builder.AppendLine(str);
                }
                builder.AppendLine(string.Empty);
            }

            var wnd = new ShowSmartsInfoWindow(this);

            wnd.Title = TR.Translate("AVPInA-87", "Connection strings");

            StringBuilder sb = new StringBuilder();

            if (SelectedInstance.ConnectionStrings != null && SelectedInstance.ConnectionStrings.Length > 0)
            {
                var hashSetConnectStrings = new HashSet<string>(SelectedInstance.ConnectionStrings);
                if (hashSetConnectStrings.Count > 0)
                {
                    sb.AppendLine(TR.Translate("AVPInw-88", "Connection string options:"));
                    AppendStrings(sb, hashSetConnectStrings.ToArray());
                }
            }

            if (SelectedInstance.SwaggerAccessStrings != null && SelectedInstance.SwaggerAccessStrings.Length > 0)
            {
                var hashSetSwagger = new HashSet<string>(SelectedInstance.SwaggerAccessStrings);
                if (hashSetSwagger.Count > 0)
                {
                    sb.AppendLine(TR.Translate("BSnLFg-291", "Swagger access:"));
                    AppendStrings(sb, hashSetSwagger.ToArray());
                }
            }

            if (SelectedInstance.WebAppAccessStrings != null && SelectedInstance.WebAppAccessStrings.Length > 0)
            {
                var hashSetWebApp = new HashSet<string>(SelectedInstance.WebAppAccessStrings);
                if (hashSetWebApp.Count > 0)
                {
                    sb.AppendLine(TR.Translate("BSnLGg-292", "Web application access:"));
                    AppendStrings(sb, hashSetWebApp.ToArray());
                }
            }

            // для варианта без Сервера
            if (!String.IsNullOrEmpty(SelectedInstance.NoServerAccessString))
            {
                sb.AppendLine(TR.Translate("AVPInw-88", "Connection string options:"));
                sb.AppendLine(SelectedInstance.NoServerAccessString);
            }


            wnd.Info = sb.ToString();

            wnd.Show();
        }

        /// <summary>
        /// Disposes the file monitor and clears the field, so StartWatchers and TreeContent skip it
        /// afterwards. Errors are ignored.
        /// </summary>
        void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //Stop watching apps tree
                if (_appsMonitor != null)
                {
                    _appsMonitor.Dispose();
                    _appsMonitor = null;
                }
            }
            catch { }
        }

        private UpdatesInfoBarView _updatesInfoBar = null;

        /// <summary>
        /// Raises PropertyChanged only when a different info bar object is assigned.
        /// </summary>
        public UpdatesInfoBarView UpdatesInfoBar
        {
            get => _updatesInfoBar;
            set
            {
                if (_updatesInfoBar != value)
                {
                    _updatesInfoBar = value;
                    OnPropertyChanged("UpdatesInfoBar");
                }
            }
        }

        /// <summary>
        /// Flattens the groups into a list of instances. Null groups and entries without an
        /// instance are skipped.
        /// </summary>
        private IEnumerable<AppInstance> GetAppInstancesFromTree(IEnumerable<InstanceGroup> appsTree)
        {
            var appInstances = new List<AppInstance>();
            foreach (var group in appsTree)
            {
                if (group == null) continue;

                foreach (var item in group.AppInstances)
                {
                    if (item == null || item.Instance == null) continue;

                    appInstances.Add(item.Instance);
                }
            }
            return appInstances;
        }

        /// <summary>
        /// Maps instance id to its display. A duplicate id keeps the entry found last; for example,
        /// the same id in two groups maps to the display in the later group.
        /// </summary>
        private IDictionary<string, InstanceDisplay> GetAppInstanceViewsFromTree(IEnumerable<InstanceGroup> appsTree)
        {
            var appInstances = new Dictionary<string, InstanceDisplay>();
            foreach (var group in appsTree)
            {
                if (group == null) continue;

                foreach (var item in group.AppInstances)
                {
                    if (item == null || item.Instance == null) continue;

                    appInstances[item.Instance.Id] = item;
                }
            }
            return appInstances;
        }

        /// <summary>
        /// When the network returns, the push of all databases is started without awaiting it, so
        /// this catch sees only synchronous errors such as a failing refresh of the authorization
        /// file.
        /// </summary>
        private void OnNetworkAvailabilityChangedAsync(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                try
                {
                    Task.Run(async () => await this.SendAllDBsToLK());
                    LKConnectionSettings.RefreshAuthorizationFile();
                }
                catch (Exception ex0)
                {
                    Log.Write(TR.Translate("LKAuth-4", "Failed to synchronize data with the account after restoring internet connection."), ex0);
                }
            }
        }

        public bool AuthButtonEnabled { get; set; }
        public string AuthButtonText => _authButtonText;
        public AlnotorUserInfo LKUserInfo { get; set; }
        /// <summary>
        /// Chooses the test page when the configured auth address contains the stage marker and the
        /// production page otherwise. It is empty when authorization options were not built.
        /// </summary>
        public string LKUrl
        {
            get
            {
                if (this._authorizationOptions != null && !string.IsNullOrEmpty(_authorizationOptions.LKAuthUrl))
                {
                    if (_authorizationOptions.LKAuthUrl.Contains(STAGE_ADDRESS_ATTRIBUTE))
                    {
                        return STAGE_LK_BASES_URL;
                    }
                    else
                    {
                        return PROD_LK_BASES_URL;
                    }
                }
                return string.Empty;
            }
        }
        public string AuthTextBlockText => TR.Translate("LKAuth-1", "Sign in to manage databases, devices and licenses from the Alnotor website!");
        public bool SignedInLK => _signedInLK;
        public bool SignedOutLK => !_signedInLK;

        /// <summary>
        /// Base pages of the personal account's database list for the test and production sites.
        /// </summary>
        const string STAGE_LK_BASES_URL = "https://stage.lk-portal.example/personal-new/lk/bases/";
        const string PROD_LK_BASES_URL = "https://lk-portal.example/personal-new/lk/bases/";
        const string STAGE_ADDRESS_ATTRIBUTE = "stage";

        /// <summary>
        /// Sign-in state shown by the bound properties above. OnSignIn and OnSignOut change it and
        /// raise the matching notifications.
        /// </summary>
        string _authButtonText = TR.Translate("LKAuth-0", "Sign in");
        bool _signedInLK = false;

        private void AuthButton_Click(object sender, RoutedEventArgs e)
        {
            this.lkPopup.IsOpen = true;
        }
        /// <summary>
        /// Closes the popup, then waits for authorization, which returns a token or null. With a
        /// token it fetches the user info, stores it in the authorization file and signs in. A null
        /// result means the connection failed, and the user is told so.
        /// </summary>
        private async void SignInButton_Click(object sender, RoutedEventArgs e)
        {
            this.lkPopup.IsOpen = false;
            string authResult = await _authorizationService.Authorize();
            if (authResult != null)
            {
                Task<AlnotorUserInfo> getUserInfoTask = this._authorizationService.GetUserInformation(authResult);
                await getUserInfoTask;
                AlnotorUserInfo userInfo = getUserInfoTask.Result;
                LKConnectionSettings.SaveAlnotorUserInfoFile(userInfo);
                this.OnSignIn(userInfo);
            }
            else
            {
                System.Windows.MessageBox.Show(TR.Translate("ClMsg-1", "Failed to connect to lk-portal.example. Please check the status of your internet connection and try again later."));
            }
        }
        /// <summary>
        /// Signs out through the service, then resets the local state and the bound button text.
        /// </summary>
        private void SignOutButton_Click(object sender, RoutedEventArgs e)
        {
            this.lkPopup.IsOpen = false;
            _authorizationService.SignOut();
            this.OnSignOut();
        }
        /// <summary>
        /// Updates the bound state with the user's name, raises the dependent properties, and
        /// starts a push of all local-server databases without waiting for it.
        /// </summary>
        private void OnSignIn(AlnotorUserInfo userInfo)
        {
            this.LKUserInfo = userInfo;
            _authButtonText = userInfo.UserName;
            _signedInLK = true;
            this.OnPropertyChanged("AuthButtonText");
            this.OnPropertyChanged("SignedInLK");
            this.OnPropertyChanged("SignedOutLK");
            this.OnPropertyChanged("LKUserInfo");

            Task.Run(async () => await this.SendAllDBsToLK());
        }
        private void OnSignOut()
        {
            this.LKUserInfo = null;
            _authButtonText = TR.Translate("LKAuth-0", "Sign in");
            _signedInLK = false;
            this.OnPropertyChanged("AuthButtonText");
            this.OnPropertyChanged("SignedInLK");
            this.OnPropertyChanged("SignedOutLK");
            this.OnPropertyChanged("LKUserInfo");
        }

        /// <summary>
        /// Rereads the instance list from disk and sends only local-server instances. A failure for
        /// one database is logged and the loop moves on to the next.
        /// </summary>
        private async Task SendAllDBsToLK()
        {
            var appInstances = manager.GetAppInstances(true);

            foreach (AppInstance instance in appInstances)
            {
                if (instance.CacheSettings.LocalServerMode)
                {
                    DatabaseDTO database = DatabaseManagementServiceHelper.FillDatabaseDTO(instance);
                    try
                    {
                        await _databasesManagementService.CreateOrChangeDatabase(database);
                    }
                    catch (Exception ex0)
                    {
                        Log.Write(string.Format(TR.Translate("LKAuth-3", "Editing database with ID '{0}' in personal account."), instance.Id), ex0);
                    }
                }
            }
        }

        /// <summary>
        /// The wait indicator is hidden after the catch, so it goes away on both success and
        /// failure.
        /// </summary>
        private async void SyncWithLK_Click(object sender, RoutedEventArgs e)
        {
            this.lkWait.Visibility = Visibility.Visible;
            try
            {
                await this.SendAllDBsToLK();
                LKConnectionSettings.RefreshAuthorizationFile();
            }
            catch (Exception ex0)
            {
                Log.Write(TR.Translate("LKAuth-2", "Failed to synchronize data with the account."), ex0);
            }
            this.lkWait.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Raised when the authorization file changes. A readable user signs in again. An empty or
        /// missing file does not sign out.
        /// </summary>
        private void OnAuthorizationFileChanged()
        {
            var userObject = LKConnectionSettings.GetUserObject();
            if (userObject != null)
            {
                this.OnSignIn(userObject);
            }
        }
    }
}
