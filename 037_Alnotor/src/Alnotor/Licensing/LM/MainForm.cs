/*
 * Drives the license manager's main window. It gathers license records for mobile devices from the
 * selected instance's storage and from license files on disk. It shows them in one of two grids: a
 * simple grid merged per device, or a full grid with one row per license file. It also reports
 * whether the terminal now connected is licensed. On first activation OnFirstActivated makes sure
 * an instance is chosen, then starts a worker thread for OnStartedAsync, which moves the user and
 * admin checks, config loading, FillDevices and EnableSimpleView onto the UI thread. A two-second
 * timer then polls TerminalsManager for connects and disconnects, fetching the device code and
 * repainting the grids. simpleView, fullView, isSimpleView and the device code held in
 * Program.CurrentDeviceCode are shared by the formatting, status, context-menu and export
 * handlers, and code that may run off the UI thread touches controls through Invoke.
 */
using Alnotor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using static Special.Configuration.ConfigurationFile;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Globalization;
using System.Management;
using System.Threading;
using System.Runtime.InteropServices;
using System.Devices;
using Alnotor.Infrastructure;
using static Alnotor.Infrastructure.Apps;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Com.Security;
using Alnotor.Security;
using System.Security;
using System.Security.Principal;
using Alnotor.Warehouse.Com;
using Environment = System.Environment;

namespace Alnotor.Licensing.LM
{
    /// <summary>
    /// Holds both license grids, the connected-device panel and the waiting panel. Which of the
    /// simple and complex panels is in front is decided only by EnableSimpleView and
    /// EnableFullView, which also set isSimpleView to match.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Cached result of GetRAPIManager. It stays null when the one attempt to get the default
        /// manager threw.
        /// </summary>
        private System.Devices.RemoteDeviceManager _rapiManager;
        /// <summary>
        /// Set before the first attempt, so a failed attempt is never repeated. Together with a
        /// null _rapiManager it tells SetWaitText that initialization failed, as opposed to never
        /// having been tried.
        /// </summary>
        private bool _rapiWasTriedToInitialized;

        /// <summary>
        /// A shared blank 16x16 image that CellFormatting puts into image cells meaning "no" or
        /// "empty". The copy-value handler compares against this same instance by reference to turn
        /// it back into "No", so it must not be replaced per cell.
        /// </summary>
        public static Bitmap emptyBmp = new Bitmap(16, 16);
        public string[] ListOfLicence;

        public enum ProcessorArchitecture
        {
            Unknown = 0,
            Bit32 = 1,
            Bit64 = 2,
            Itanium64 = 3
        }

        /// <summary>
        /// Result type of OSBits. Unknown is returned only when the pointer size is neither 32 nor
        /// 64 bits.
        /// </summary>
        public enum SoftwareArchitecture
        {
            Unknown = 0,
            Bit32 = 1,
            Bit64 = 2,
        }

        /// <summary>
        /// Used by CheckAdminRights. If this call throws, the method treats the user as an
        /// administrator.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern bool IsUserAnAdmin();

        /// <summary>
        /// Together with GetProcAddress, this looks up IsWow64Process at run time. A missing export
        /// then yields a null delegate instead of a failure at the call site.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string libraryName);

        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr GetProcAddress(IntPtr hwnd, string procedureName);

        //Список всех лицензий с терминалов
        List<DeviceLicensingInfo> allDevices = new List<DeviceLicensingInfo>();

        /// <summary>
        /// simpleView has one row per device, merging storage and file records. fullView has one
        /// row per license file plus devices known only from storage. FillDevices replaces both
        /// wholesale with SortableLVList wrappers, and the grids see the new lists only when
        /// EnableSimpleView or EnableFullView rebinds DataSource.
        /// </summary>
        SortableBindingList<LicensingView> simpleView = new SortableBindingList<LicensingView>();
        SortableBindingList<LicensingView> fullView = new SortableBindingList<LicensingView>();

        /// <summary>
        /// Stays true until the first FillDevices finishes. While it is true,
        /// ChangeDeviceMainStatusLabel keeps the status label blank, so a half-built simpleView
        /// never reports a device as missing.
        /// </summary>
        private bool dataNotFilled = true;

        /// <summary>
        /// Chooses the grid that selection lookup, CSV export and the copy handlers work on. Only
        /// EnableSimpleView and EnableFullView change it.
        /// </summary>
        private bool isSimpleView = true;

        /// <summary>
        /// Terminal availability seen on the previous timer tick. timer1_Tick compares against it
        /// so the device code is fetched and the grid refreshed once per connect or disconnect, not
        /// on every tick.
        /// </summary>
        private bool terminalAvaible;
        private int bytesInSec;
        /// <summary>
        /// Set to true by LoadCommonConfigXml whenever the common XML file exists, whatever its
        /// installResources attribute says.
        /// </summary>
        private bool installResources = true;
        /// <summary>
        /// Set only when the common XML root has showServerPath equal to "true", compared
        /// case-insensitively.
        /// </summary>
        private bool commonShowServerPath;
        /// <summary>
        /// Taken from the installResources attribute of the common XML root, true only for a
        /// case-insensitive "true".
        /// </summary>
        private bool commonInstallResources;
        /// <summary>
        /// The simple-mode handlers set this to 1 and the complex-mode handlers set it to 2.
        /// </summary>
        private int needUpdate;

        /// <summary>
        /// Настройки
        /// </summary>
        private List<ConfigurationSettingsSection> differentSections = new List<ConfigurationSettingsSection>();
        private List<ConfigurationSettingsSection> differentDeviceSections = new List<ConfigurationSettingsSection>();

        private int simpleModetoolTip;

        private int complexModetoolTip;

        /// <summary>
        /// Lets OnActivated run the startup sequence exactly once, on the first activation.
        /// </summary>
        private bool firstActivate = true;

        /// <summary>
        /// Height of the status label before it was expanded on hover. resizeString restores it and
        /// then resets it to 0.
        /// </summary>
        private int defaultHeightOfLabel;
        /// <summary>
        /// In the context-menu handlers, true picks the complex-mode buttons and false the
        /// simple-mode ones.
        /// </summary>
        private bool selectedMode;

        private Point currentLocation = new Point(0, 0);

        /// <summary>
        /// Gates the collapse of an expanded label on mouse leave. The context-menu handlers set it
        /// back to true when they finish.
        /// </summary>
        private bool hideString = true;

        /// <summary>
        /// InitializeComponent must run first, because ManualInitialize configures the grids, timer
        /// and panels it creates. The unhandled-exception hook is attached before any startup work,
        /// so failures from then on are logged.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            ManualInitialize();
        }

        /// <summary>
        /// Logs every exception no other code handled in the application domain, with its runtime
        /// type name. A ThreadAbortException gets ResetAbort first, and when the runtime says the
        /// process is terminating, a second line records that.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject as Exception is System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
            }
            Alnotor.Log.Write(string.Format(MultiLang.TR.Translate("AU5ZtQ-174", "Unhandled exception ({0}):"), e.ExceptionObject.GetType().FullName), e.ExceptionObject as Exception);

            if (e.IsTerminating)
            {
                Alnotor.Log.Write(MultiLang.TR.Translate("AU5ZuA-175", "Service process would be terminated."));
            }
        }

        /// <summary>
        /// Lazy, single attempt: the first call tries RemoteDeviceManager.Dflt and logs any
        /// exception. Every later call returns the cached value, which may be null.
        /// </summary>
        private System.Devices.RemoteDeviceManager GetRAPIManager()
        {
            if (_rapiWasTriedToInitialized) return _rapiManager;
            _rapiWasTriedToInitialized = true;
            try
            {
                _rapiManager = System.Devices.RemoteDeviceManager.Dflt;
            }
            catch (Exception exc)
            {
                Alnotor.Log.Write(exc);
            }
            return _rapiManager;
        }

        /// <summary>
        /// Forwards to Program.CurrentDeviceCode, so the code is shared with the rest of the
        /// program. It can also hold a translated error text, or be null after a disconnect.
        /// ChangeDeviceMainStatusLabel, CheckForCurrentDevice and AutoGetLicense all read it.
        /// </summary>
        public string currentDeviceCode { get { return Program.CurrentDeviceCode; } set { Program.CurrentDeviceCode = value; } }

        /// <summary>
        /// Основная ф-я для заполнения списка устройств
        /// </summary>
        private void FillDevices()
        {
            // Builds the two row lists. storageViewList becomes simpleView and fileViewList
            // becomes fullView. Only the status update at the end goes through Invoke, because
            // RefreshAll calls this from worker threads.
            List<LicensingView> storageViewList = new List<LicensingView>();
            List<LicensingView> fileViewList = new List<LicensingView>();

            DeviceInfoCollection devicesFromStorage = null;
            bool checkRemoteServer = false;
            // Storage is read only when an instance is selected. Without one, both views come from
            // license files alone.
            if (Program.CurrentInstance != null)
            {
                // Copied into RemoteData of every row made from storage, so those rows can tell
                // they came from a remote server.
                checkRemoteServer = Program.CurrentInstance.CacheSettings.RemoteServerMode;

                var sc = new StorageConnector(false);
                sc.SelectCurrentApp(Program.CurrentInstance.ConnectionString);

                var uc = new UserAuthFileForm(Program.CurrentInstance.Folder);
                // Requires authentication in the admin role against the instance's storage. On
                // failure the application exits, and the views and dataNotFilled stay as they
                // were.
                if (!uc.Authenticate(sc, RoleUserGroup.Admin, true))
                {
                    Application.Exit();
                    return;
                }

                // Any storage error is swallowed, leaving devicesFromStorage null, so the license
                // files still load and the storage-only step later is skipped.
                try
                {
                    devicesFromStorage = sc.GetDevices();
                }
                catch { }

                if (devicesFromStorage != null)
                    foreach (DeviceInfo d in devicesFromStorage)
                    {

                        // At first, every storage device becomes one simple-view row. File records
                        // found below are merged into these rows by cleaned device id.
                        storageViewList.Add(new LicensingView(d) { RemoteData = checkRemoteServer });
                    }
            }

            //пройдем еще раз по всем возможным папкам контейнера, вдруг еще обнаружим бд
            if (Program.CurrentInstance == null)
            {
                // With no instance, only the platform-wide license folder is scanned.
                allDevices = LicenseManager.GetAllDevices(new[] { FolderInfo.GetPlatformLicenseDir() }, LicenseManager.DeviceType.None, true);
            }
            else
            {
                // In remote server mode no local files are scanned, so both views are built from
                // storage only.
                if (Program.CurrentInstance.CacheSettings.RemoteServerMode)
                {
                    allDevices = new List<DeviceLicensingInfo>();
                }
                else
                {
                    // Otherwise both the platform license folder and the instance's own license
                    // folder are scanned.
                    allDevices = LicenseManager.GetAllDevices(new[] { FolderInfo.GetPlatformLicenseDir(), Program.CurrentInstance.Folders.LicenseFolder }, LicenseManager.DeviceType.None, true);
                }
            }

            // Every file record gets its own full-view row. For the simple view it is merged by
            // CleanDeviceId. Because storageViewList grows inside this loop, later files for the
            // same device merge into the row the first one created. Example: storage holds device
            // A, and the files are A(app1), A(app2), B(app1), B(app2). The simple view then has A
            // carrying two file entries and one new B row carrying B(app2), and the full view has
            // four rows.
            foreach (var dli in allDevices)
            {
                fileViewList.Add(new LicensingView(dli));

                //для простого отображения, нужно все объединить по id устройства
                var entries = storageViewList.Where(r => r.CleanDeviceId == dli.CleanDeviceId);
                if (entries.ToList().Count > 0)
                {
                    //если такое устройство уже есть в общем списке, то нужно обновить его лицензируемые системы.
                    foreach (var item in entries)
                        item.Devices.Add(dli);
                }
                else
                {
                    //если такого устройства нет, его можно добавить в общий список для простого отображения
                    storageViewList.Add(new LicensingView(dli));
                }
            }
            //в случае, если БД с лицензиями доступна, добавим список, если из него не находятся существующие терминалы
            if (devicesFromStorage != null)
                foreach (DeviceInfo d in devicesFromStorage)
                {
                    var findFileTerminal = fileViewList.Where(r => r.CleanDeviceId == DeviceIdHelper.CleanAndNormalizeDeviceId(d.DeviceId)).FirstOrDefault();
                    if (findFileTerminal == null)
                    {
                        fileViewList.Add(new LicensingView(d) { RemoteData = checkRemoteServer });
                    }
                }

            // dataNotFilled is cleared only after both lists are in place, so the status label
            // never reads an empty simpleView as final data.
            simpleView = new SortableLVList(storageViewList);
            fullView = new SortableLVList(fileViewList);
            dataNotFilled = false;

            // Marshalled because this method can run on a worker thread, while the status label
            // reads the simpleView just built.
            this.Invoke((Action)(() =>
            {
                ChangeDeviceMainStatusLabel();
            }));
        }

        /// <summary>
        /// Reads Program.CurrentInstance without a null check. OnFirstActivated calls it only after
        /// an instance exists.
        /// </summary>
        private void ChangeViewForSomeProducts()
        {
            this.Invoke((Action)(() =>
            {
                // For these three application ids the grids show the auto-exchange columns and
                // hide the external-systems and online columns. For any other application,
                // auto-exchange is hidden, online is shown, and external systems keep their
                // designer visibility.
                if (Program.CurrentInstance.AppId == Apps.Driver1C.Id || Program.CurrentInstance.AppId == Apps.Driver1CWiFi.Id || Program.CurrentInstance.AppId == Apps.Driver1CWiFiProf.Id)
                {
                    sExtSysColumn.Visible = false;
                    fExtSysColumn.Visible = false;
                    sAutoExchColumn.Visible = true;
                    fAutoExchColumn.Visible = true;
                    sOnlineColumn.Visible = false;
                    fOnlineColumn.Visible = false;
                }
                else
                {
                    sAutoExchColumn.Visible = false;
                    fAutoExchColumn.Visible = false;
                    sOnlineColumn.Visible = true;
                    fOnlineColumn.Visible = true;
                }

            }));
        }

        /// <summary>
        /// Rebinding DataSource drops the grid's sort, so the column and direction are captured
        /// first and applied again. With no previous sort, rows go in descending device id order.
        /// </summary>
        private void EnableSimpleView()
        {
            this.Invoke((Action)(() =>
            {
                var prevSortColumn = simpleGridView.SortedColumn;
                var prevSortDirection = simpleGridView.SortOrder;

                simpleGridView.DataSource = simpleView;
                if (prevSortColumn != null && prevSortDirection != SortOrder.None)
                    simpleGridView.Sort(prevSortColumn, prevSortDirection == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                else
                    simpleGridView.Sort(simpleGridView.Columns["sDeviceIdColumn"], ListSortDirection.Descending);

                simpleModePanel.BringToFront();
                simpleModePanel.Visible = true;
                complexModePanel.Visible = false;
                // The menu item for the mode already shown is disabled, so only the switch to the
                // other mode stays clickable.
                goToSimpleMenuStrip.Enabled = false;
                goToComplexMenuStrip.Enabled = true;

                isSimpleView = true;

                // Refreshes the status bar from the first selected row of the newly bound list.
                SelectLine(simpleGridView);
            }));
        }

        /// <summary>
        /// Mirror of EnableSimpleView for the full grid. Same sort handling, with fDeviceIdColumn
        /// as the default.
        /// </summary>
        private void EnableFullView()
        {
            this.Invoke((Action)(() =>
            {
                var prevSortColumn = fullGridView.SortedColumn;
                var prevSortDirection = fullGridView.SortOrder;

                fullGridView.DataSource = fullView;
                if (prevSortColumn != null && prevSortDirection != SortOrder.None)
                    fullGridView.Sort(prevSortColumn, prevSortDirection == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                else
                    fullGridView.Sort(fullGridView.Columns["fDeviceIdColumn"], ListSortDirection.Descending);

                complexModePanel.BringToFront();
                simpleModePanel.Visible = false;
                complexModePanel.Visible = true;
                goToSimpleMenuStrip.Enabled = true;
                goToComplexMenuStrip.Enabled = false;


                isSimpleView = false;

                SelectLine(fullGridView);
            }));
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. When that is the UI thread, RefreshAll's
        /// Invoke calls run inline.
        /// </summary>
        private void RefreshListOfLicense()
        {
            RefreshAll();
        }

        #region Работа с кнопками рассширенного режима
        /// <summary>
        /// Returns the bound row of the active grid's first selected row. It returns null when
        /// nothing is selected or the row is not a LicensingView. Both grids have MultiSelect off,
        /// so at most one row qualifies.
        /// </summary>
        private LicensingView GetSelectedLicensingView()
        {

            DataGridView currentGrid = null;
            if (isSimpleView)
                currentGrid = simpleGridView;
            else
                currentGrid = fullGridView;

            if (currentGrid.SelectedRows.Count == 0)
                return null;
            else
                return currentGrid.SelectedRows[0].DataBoundItem as LicensingView;
        }

        #region Открытие страниц

        /// <summary>
        /// Paths ending in "exe" are started directly with args. Anything else is handed to
        /// explorer.exe, and anything not starting with "http" is quoted so a folder path with
        /// spaces stays one argument. Example: a folder path with spaces becomes the single
        /// argument "\"&lt;path&gt;\"". Start failures are swallowed.
        /// </summary>
        public static void OpenPage(string url, string args = "")
        {
            try
            {
                ProcessStartInfo processInfo = null;
                if (url.EndsWith("exe"))
                {
                    processInfo = new ProcessStartInfo(url, args);
                }
                else
                {
                    if (!url.StartsWith("http"))
                    {
                        url = "\"" + url + "\"";
                    }
                    processInfo = new ProcessStartInfo("explorer.exe", url);
                }
                Process.Start(processInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gives "32" or "64" only when GetActiveSyncOrMobile reports "Mobile", choosing by OSBits.
        /// Every other result gives "active": null, and the capitalized "Active" returned for XP or
        /// 2003 products. Example: a ProductName containing "XP" gives "Active", which is not
        /// "Mobile", so the result is "active".
        /// </summary>
        public static string GetNameAndVercionForLinkLabel()
        {
            var adesion = null as string;
            if (GetActiveSyncOrMobile() == "Mobile")
            {
                // OSBits reports the operating system's bitness, so a 32-bit process on a 64-bit
                // system takes the "64" branch.
                if (OSBits == SoftwareArchitecture.Bit32)
                {
                    adesion = "32"; //по-хорошему другой тут не может быть
                }
                else
                {
                    adesion = "64";
                }

            }
            else
                adesion = "active";

            return adesion;
        }

        /// <summary>
        /// Maps the string from GetNameAndVercionForLinkLabel to the translated link caption. It
        /// returns null for any value other than the three handled here.
        /// </summary>
        public static string GetNameForLinkLabel()
        {
            string label = null;
            string version = GetNameAndVercionForLinkLabel();
            if (version == "32")
                return MultiLang.TR.Translate("AU5XyQ-158", "32-bit Windows Mobile Device Center");
            else if (version == "64")
                return MultiLang.TR.Translate("AU5Xzw-159", "64-bit Windows Mobile Device Center");
            else if (version == "active")
                return MultiLang.TR.Translate("AU4Thw-40", "ActiveSync 4.5");
            else return label;
        }

        /// <summary>
        /// Classifies the OS by the ProductName registry value: an empty name gives null, a name
        /// containing "XP" or "2003" gives "Active", and any other name gives "Mobile". A missing
        /// key gives null, and so does a missing value, because ToString on null throws and the
        /// catch returns null.
        /// </summary>
        private static string GetActiveSyncOrMobile()
        {
            string keyName = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            using (var key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (key != null)
                {
                    try
                    {
                        string productName = (key.GetValue("ProductName")).ToString();
                        if (productName == "") return null;
                        if (productName.Contains("XP")) return "Active";
                        else if (productName.Contains("2003")) return "Active";
                        else return "Mobile";
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A 4-byte pointer means a 32-bit process, which is then checked for WOW64 to find the OS
        /// bitness. An 8-byte pointer already implies a 64-bit OS.
        /// </summary>
        public static SoftwareArchitecture OSBits
        {
            get
            {
                SoftwareArchitecture bit;
                switch (IntPtr.Size * 8)
                {
                    case 32:
                        if (Is32BitProcessOn64BitProcessor())
                            bit = SoftwareArchitecture.Bit64;
                        else
                            bit = SoftwareArchitecture.Bit32;
                        break;
                    case 64:
                        bit = SoftwareArchitecture.Bit64;
                        break;
                    default:
                        bit = SoftwareArchitecture.Unknown;
                        break;
                }
                return bit;
            }
        }

        /// <summary>
        /// Matches the native IsWow64Process signature, so GetDelegateForFunctionPointer can wrap
        /// the export found at run time.
        /// </summary>
        private delegate bool IsWow64ProcessDelegate([In] IntPtr handle, [Out] out bool isWow64Process);

        /// <summary>
        /// Returns null when kernel32 cannot be loaded or does not export IsWow64Process.
        /// Is32BitProcessOn64BitProcessor then treats the system as not 64-bit.
        /// </summary>
        private static IsWow64ProcessDelegate GetIsWow64ProcessDelegate()
        {
            IntPtr handle = LoadLibrary("kernel32");

            if (handle != IntPtr.Zero)
            {
                IntPtr fnPtr = GetProcAddress(handle, "IsWow64Process");

                if (fnPtr != IntPtr.Zero)
                {
                    return (IsWow64ProcessDelegate)Marshal.GetDelegateForFunctionPointer((IntPtr)fnPtr, typeof(IsWow64ProcessDelegate));
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when the function is missing or the native call reports failure. Otherwise
        /// it returns the WOW64 flag for the current process.
        /// </summary>
        private static bool Is32BitProcessOn64BitProcessor()
        {
            IsWow64ProcessDelegate fnDelegate = GetIsWow64ProcessDelegate();

            if (fnDelegate == null)
                return false;

            bool isWow64;
            bool retVal = fnDelegate.Invoke(Process.GetCurrentProcess().Handle, out isWow64);

            if (retVal == false)
                return false;

            return isWow64;
        }
        #endregion

        /// <summary>
        /// Открытие папки с лицензией
        /// </summary>
        /// <param name="currentButton"></param>
        private void OpenLicenseFolder(Button currentButton)
        {
            // Opens, in the shell, the folder containing the selected row's license file. Rows
            // with an empty FilePath, a missing folder or a malformed path do nothing, since the
            // exceptions are swallowed.
            var licensingView = GetSelectedLicensingView();

            if (licensingView != null && !string.IsNullOrEmpty(licensingView.FilePath))
            {
                try
                {
                    var dirInfo = new DirectoryInfo(Path.GetDirectoryName(licensingView.FilePath));
                    if (dirInfo.Exists)
                        OpenPage(dirInfo.FullName);
                }
                catch { }
            }
        }
        #endregion

        /// <summary>
        /// Добавление новой лицензии
        /// </summary>
        private void AddNewLicense()
        {
            // FileManager returns the messages to show. If it throws, an error dialog appears,
            // licenseMessages stays null and the method returns without uploading or refreshing.
            string[] licenseMessages = null;
            try
            {
                licenseMessages = LicenseManagerProgram.FileManager.AddNewLicenseFile();
            }
            catch (Exception exc)
            {
                MessageBox.Show(string.Format(MultiLang.TR.Translate("AU5ZwQ-176", "Error copying the license file: \"{0}\"."), exc.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            if (licenseMessages == null)
                return;

            // Licenses go to the device before the messages are shown. The refresh comes last, so
            // the grids include the newly added file.
            UploadLicensesToDevice();
            foreach (var message in licenseMessages)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    MessageBox.Show(message, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            RefreshListOfLicense();
        }

        /// <summary>
        /// Pushes licenses to the connected device. It is skipped in server mode or when no
        /// connector exists. UpdateDeviceCode also runs it on a background thread, and any
        /// exception, including a missing instance, ends up in the empty catch.
        /// </summary>
        private void UploadLicensesToDevice()
        {
            try
            {
                if (Program.CurrentInstance.CacheSettings.ServerMode) return;
                if (Program.Connector == null) return;
                Program.Connector.UploadLicenses();
                
            }
            catch { } // не требуется ничего обрабатывать, так как в любом случае требуется обновление программы и перефрешь лицензий
        }

        private void button3_Click(object sender, EventArgs e)
        {

        }

        private void MainForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Копирует на ремоут устройство dll-ку в папку ОС и возвращает путь
        /// </summary>
        /// <param name="dev">Устройство</param>
        /// <returns>Путь к файлу на ремоут устройстве</returns>
        private string CopyItsUtils(RemoteDevice dev)
        {
            // The target starts in the device's \Windows folder. If a file already exists there,
            // the copy goes to the device root instead, so an existing system copy is not
            // overwritten.
            var destination = @"\Windows\ItsUtils.dll";
            try
            {
                if (dev.DeviceFileExists(destination))
                {
                    destination = @"\ItsUtils.dll";
                }

                // CodeBase is a URI, so it is turned into a local path to find the folder the
                // assembly was loaded from.
                var uri = new Uri(GetType().Assembly.CodeBase);
                var tempFilePath = Path.Combine(Path.GetDirectoryName(uri.LocalPath),
                    "itsutils.dl_");
                // The embedded resource is extracted next to the assembly only when no extracted
                // copy exists yet. Later calls reuse that file.
                if (!File.Exists(tempFilePath))
                {
                    var stream = GetType().Assembly.GetManifestResourceStream(
                        "Alnotor.PocketSetup.DeviceFiles.itsutils.dl_");
                    var assemblyByteArray = new Byte[stream.Length];
                    stream.Read(assemblyByteArray, 0, (int)stream.Length);
                    stream.Close();

                    var tempFile = Path.GetTempFileName();
                    using (FileStream fs =
                        new FileStream(tempFilePath, FileMode.Create))
                    {
                        fs.Write(assemblyByteArray, 0, assemblyByteArray.Length);
                        fs.Close();
                    }
                    Thread.Sleep(500);
                }
                // Overwrites any file already at the destination. Errors anywhere above are
                // swallowed, and the chosen destination path is returned whether or not the copy
                // worked.
                dev.CopyFileToDevice(tempFilePath, destination, true);
            }
            catch { }
            return destination;
        }

        private static void InitializeLog()
        {
            // Logs go under the machine-wide application data folder. Log.Initialize runs even if
            // the directory could not be created.
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Alnotor\Logs");

            try
            {
                if (!Directory.Exists(logPath)) Directory.CreateDirectory(logPath);
            }
            catch { }

            Log.Initialize(Path.Combine(logPath, "licensemanager_errors.log"), false, "All");
            //если не сможем сделать запись в доступн место, пишем рядом с экзешником
            Log.SecondFilePath = Path.Combine(Application.StartupPath, "licensemanager_errors.log");
        }


        /// <summary>
        /// Функция сранения строк 
        /// </summary>
        /// <param name="val">Большая строка</param>
        /// <param name="presetVal">Маленькая строка</param>
        /// <param name="cmpType">Соответствующий тайп</param>
        /// <returns></returns>
        private bool Compare(string val, string presetVal, string cmpType)
        {
            // A null on either side always gives false. cmpType chooses one of four tests, and an
            // unrecognized type also gives false. Example: val "ABC123" and presetVal "C1" give
            // true for IndexOf and Contains, and false for StartsWith and Equals.
            if (val == null || presetVal == null)
                return false;
            if (cmpType == "StartsWith")
                if (val.StartsWith(presetVal))
                    return true;
            if (cmpType == "IndexOf")
                if (val.IndexOf(presetVal) > -1)
                    return true;
            if (cmpType == "Equals")
                if (val == presetVal)
                    return true;
            if (cmpType == "Contains")
                if (val.Contains(presetVal))
                    return true;

            return false;
        }

        /// <summary>
        /// Создает все директории, для указанного пути
        /// </summary>
        /// <param name="dir">Путь</param>
        /// <param name="rapi">Устройство</param>
        /// <returns></returns>
        private bool CreateAllDirectories(string dir, RemoteDevice rapi)
        {
            // Recursive. The device-side existence check runs first, then the empty or root path
            // ends the recursion, and parents are created before the child. Example: for \A\B\C
            // with only \A present, the recursion returns at \A, then creates \A\B and \A\B\C. A
            // failure is logged, and its false return passes up through every level.
            if (rapi.DeviceFileExists(dir))
                return true;
            if (string.IsNullOrEmpty(dir) || dir == @"\")
                return true;
            string parent = Path.GetDirectoryName(dir);
            if (!CreateAllDirectories(parent, rapi)) return false;
            try
            {
                rapi.CreateDirectory(dir);
                return true;
            }
            catch (Exception exc)
            {
                Alnotor.Log.Write(string.Format(MultiLang.TR.Translate("AU4bug-124", "Failed to create directory {0}"), dir), exc);
                return false;
            }
        }

        /// <summary>
        /// Ищет запущенный процесс ActiveSync, берет путь
        /// </summary>
        /// <returns>Путь к ActiveSync</returns>
        private string FindActiveSync()
        {
            // Looks for CEAPPMGR.EXE under App Paths, first in the native registry view and then
            // under Wow6432Node for 32-bit registrations on 64-bit systems. It returns the key's
            // default value, or "" when neither key or value is found.
            RegistryKey reg = null;
            try
            {
                reg = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE");
            }
            catch { }
            if (reg == null)
            {
                try
                {
                    reg = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE");
                }
                catch { }
                if (reg == null)
                    return "";
            }
            try
            {
                return reg.GetValue("").ToString();
            }
            catch { return ""; }
        }

        /// <summary>
        /// Узнает пользователя, запущенного актив-синк
        /// </summary>
        /// <returns>Пользователь</returns>
        private string GetActiveSyncUserName()
        {
            // Finds the running sync process under either of two process names and asks WMI for
            // its owner. Any failure along the way gives "".
            string u = "";
            try
            {
                Process[] appSearch = Process.GetProcessesByName("wcescomm");
                if (appSearch.Length == 0)
                {
                    appSearch = Process.GetProcessesByName("wmdc");
                    if (appSearch.Length == 0)
                        return "";
                }
                var p = appSearch[0];
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_Process Where ProcessID = '" + p.Id.ToString() + "'");
                var mos = searcher.Get();

                if (mos.Count == 0)
                    return "";

                foreach (ManagementObject mo in searcher.Get())
                {
                    string[] o = new String[2];
                    // GetOwner writes its out-parameters into the array: index 0 receives the user
                    // name and index 1 the domain.
                    mo.InvokeMethod("GetOwner", (object[])o);
                    u = o[0];
                    if (u == null) u = string.Empty;
                    return u;
                }
            }
            catch { return u; }
            return u;
        }

        /// <summary>
        /// Сравниваем пользователя, запустившего ПО, с юзером Актив-синка
        /// </summary>
        /// <returns>совпадают или нет</returns>
        private bool CompareUsers()
        {
            string activeSyncUser = "";
            string thisUser = "";
            try
            {
                activeSyncUser = GetActiveSyncUserName();
                thisUser = WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception exc)
            {
                Alnotor.Log.Write(MultiLang.TR.Translate("AU4cHA-125", "Comparing users"), exc);
            }
            if (string.IsNullOrEmpty(activeSyncUser) || string.IsNullOrEmpty(thisUser))
            {
                Alnotor.Log.Write(MultiLang.TR.Translate("AU4cIA-126", "Failed to compare the user who started the program and the user who started ActiveSync (Windows Mobile Device Center)."));
            }
            if (thisUser.ToLower().EndsWith(activeSyncUser.ToLower()))
                return true;
            if (MessageBox.Show(string.Format(MultiLang.TR.Translate("AU4vww-127", "Installation is started by user {0}, and ActiveSync (Windows Mobile Device Center), by user {1}. User mismatch may lead to an error. Continue installation?"), thisUser, activeSyncUser),
                MultiLang.TR.Translate("AU4Zfg-99", "Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                return true;
            return false;
        }

        /// <summary>
        /// Провер на наличие админских прав
        /// </summary>
        /// <returns>Да или нет</returns>
        private bool CheckAdminRights()
        {
            // An exception from the native check is logged and treated as admin rights. A
            // non-admin user is asked whether to continue, and a false return makes OnStartedAsync
            // close the form.
            bool isAdmin = false;
            try
            {
                isAdmin = IsUserAnAdmin();
            }
            catch (Exception exc)
            {
                Alnotor.Log.Write(MultiLang.TR.Translate("AU4vyQ-128", "Check of administrator privileges"), exc);
                return true;
            }
            if (isAdmin)
                return true;
            if (MessageBox.Show(MultiLang.TR.Translate("AU4vyw-129", "The license manager is running without administrator rights. This may be not enough for a successful use. Continue?"),
                MultiLang.TR.Translate("AU4Zfg-99", "Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                return true;
            return false;
        }

        /// <summary>
        /// Загружаем общий конфиг
        /// </summary>
        private void LoadCommonConfigXml()
        {
            // Reads two attributes of the root element of an XML file next to the executable,
            // accepting "true" case-insensitively. Errors are logged only when the log is already
            // initialized, since this can run before it is.
            try
            {
                string commonConfigPath = Path.Combine(Application.StartupPath, "ZalvaVik.exe.xml");
                if (File.Exists(commonConfigPath))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(commonConfigPath);
                    var val = doc.DocumentElement.Attributes["showServerPath"];
                    if (val != null && string.Compare(val.Value, "true", true) == 0)
                        commonShowServerPath = true;
                    val = doc.DocumentElement.Attributes["installResources"];
                    installResources = true;
                    if (val != null && string.Compare(val.Value, "true", true) == 0)
                        commonInstallResources = true;
                }
            }
            catch (Exception exc)
            {
                if (Log.IsInitialized)
                    Log.Write("LoadCommonConfigXml", exc);
            }
        }

        /// <summary>
        /// Returns the installer files folder under the machine-wide application data folder and
        /// creates it when missing. Exceptions from creation reach the caller.
        /// </summary>
        private string GetFilesPath()
        {
            string filesPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Alnotor\ClientInstallerSimple");
            if (!Directory.Exists(filesPath))
                Directory.CreateDirectory(filesPath);
            return filesPath;
        }

        private void LoadAppSettings(string fileName, bool forDevice)
        {

        }

        /// <summary>
        /// Returns at once when there is no Presets folder next to the executable.
        /// </summary>
        private void FillPresets()
        {
            DirectoryInfo Dir = new DirectoryInfo(Path.Combine(Application.StartupPath, "Presets"));
            if (!Dir.Exists)
                return;
            foreach (FileInfo file in Dir.GetFiles())
            {
            }
        }

        /// <summary>
        /// Chooses one of four waiting texts. If the sync software is not found, the text suggests
        /// reinstalling it (on error) or installing it. If it is found, the text shows an
        /// account-settings hint when the remote device manager failed to initialize, and a plain
        /// connect hint otherwise. It sets a control, so it must run on the UI thread.
        /// </summary>
        void SetWaitText(bool activeSyncInstalled, bool activeSyncError)
        {
            if (!activeSyncInstalled)
            {
                if (activeSyncError)
                    waitLabel.Text = MultiLang.TR.Translate("AU4v5Q-130", "Connect the device to PC... \r\n If you are using a Windows Mobile/CE device, try reinstalling Windows Mobile Device Center (ActiveSync).");
                else
                    waitLabel.Text = MultiLang.TR.Translate("AU4v5w-131", "Connect the device to PC... \r\n If you are using a Windows Mobile/CE device, install Windows Mobile Device Center (ActiveSync) on your PC.");
            }
            else
            {
                if (_rapiWasTriedToInitialized && _rapiManager == null)
                {
                    waitLabel.Text = MultiLang.TR.Translate("AU4v6A-132", "Connect the device to PC...\r\nIf you are using a Windows Mobile/CE device, try to select System Account in Windows Mobile Device Connectivity and\r\nWindows Mobile 2003 Device Connectivity login settings");
                }
                else
                    waitLabel.Text = MultiLang.TR.Translate("AU4v7Q-133", "Connect the device to PC... \r\nFor a Windows Mobile/CE device, connect using Windows Mobile Device Center (ActiveSync).");
            }
        }

        /// <summary>
        /// Runs on the worker thread started by OnFirstActivated. After a short pause, the whole
        /// body is run on the UI thread with Invoke, so the dialogs, config loading and FillDevices
        /// all block the UI thread until done.
        /// </summary>
        void OnStartedAsync()
        {
            Thread.Sleep(300);
            this.Invoke(new ThreadStart(delegate
            {
                bool activeSyncInstalled = false;
                bool activeSyncError = false;
                try
                {
                    if (string.IsNullOrEmpty(FindActiveSync()))
                        activeSyncInstalled = false;
                    else
                        activeSyncInstalled = true;
                }
                catch
                {
                    activeSyncError = true;
                }
                SetWaitText(activeSyncInstalled, activeSyncError);

                // Either refusal closes the form before any configuration or license data is
                // loaded.
                if (!CompareUsers())
                {
                    this.Close();
                    return;
                }
                if (!CheckAdminRights())
                {
                    this.Close();
                    return;
                }

                this.Cursor = Cursors.AppStarting;
                try
                {
                    LoadCommonConfigXml();
                    LoadAppSettings("", true);
                    string fileName = Path.Combine(Application.StartupPath, "CommonSettings.config");
                    if (File.Exists(fileName))
                        LoadAppSettings(fileName, false);

                    // When a terminal is already present, terminalAvaible is set first, so the
                    // next timer tick does not treat it as a new connection and fetch the code a
                    // second time.
                    if (TerminalsManager.Instance.IsAvailable())
                    {
                        // сразу код
                        terminalAvaible = true;
                        UpdateDeviceCode(false);
                        waitPanel.Visible = false;
                    }

                    FillDevices();
                    EnableSimpleView();                    
                }
                catch (Exception exc)
                {
                    this.Cursor = Cursors.Arrow;
                    MessageBox.Show(MultiLang.TR.Translate("AU4v8w-134", "Initialization error:") + " " + exc.Message);
                    if (Log.IsInitialized)
                        Log.Write(MultiLang.TR.Translate("AU4v9g-135", "Initialization error."), exc);
                }
                this.Cursor = Cursors.Arrow;
            }));
        }

        /// <summary>
        /// Returns false after logging the failure and showing its message in an error box.
        /// </summary>
        private bool InitializeRemoteDeviceManager()
        {
            try
            {
                RemoteDeviceManager.Initialize();
                return true;
            }
            catch (Exception exc)
            {
                Log.Write(MultiLang.TR.Translate("AU5Zyg-177", "RemoteDeviceManager initialization failed"), exc);
                MessageBox.Show(exc.Message, MultiLang.TR.Translate("AU4ZgQ-100", "Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// base.OnActivated, which raises the Activated event, is called only on the first
        /// activation. Later activations reach neither base nor event subscribers.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            if (firstActivate)
            {
                base.OnActivated(e);
                firstActivate = false;
                OnFirstActivated();
            }
        }

        /// <summary>
        /// A database instance must exist before anything else. If the selection dialog is
        /// cancelled, the application exits, because ChangeViewForSomeProducts and the storage work
        /// both need an instance.
        /// </summary>
        private void OnFirstActivated()
        {
            if (Program.CurrentInstance == null)
            {
                SelectInstance();
                if (Program.CurrentInstance == null)
                {
                    //прав не хватило для WorkingFolder, не выбираем базу
                    Application.Exit();
                    return;
                }
            }

            ChangeViewForSomeProducts();

            // Startup runs on a separate thread so this activation handler returns at once.
            // OnStartedAsync brings its UI work back to this thread.
            Thread line_nas = new Thread(new ThreadStart(OnStartedAsync));
            line_nas.Start();
        }

        /// <summary>
        /// Shows the instance chooser modally. Cancelling leaves Program.CurrentInstance unchanged,
        /// and choosing stores the instance and updates the header.
        /// </summary>
        private void SelectInstance()
        {
            var form = new AppSelectForm();
            form.ShowDialog();
            if (form.SelectedAppInstance == null) return;
            Program.CurrentInstance = form.SelectedAppInstance;

            SetHeader();
        }

        private void ManualInitialize()
        {
            // LicensingView reads this static image list to build the status images its rows
            // expose, so it must be set before any rows are bound.
            LicensingView.images = imageList1;

            // With auto-generation off, only the designer columns appear, each bound through its
            // DataPropertyName.
            simpleGridView.AutoGenerateColumns = false;
            fullGridView.AutoGenerateColumns = false;

            // Starts the two-second polling that moves between the waiting panel and the device
            // panel.
            timer1.Enabled = true;
            waitPanel.Show();

            // These values override the loading circle's designer settings.
            loadingCircle1.InnerCircleRadius = 5;
            loadingCircle1.OuterCircleRadius = 12;
            loadingCircle1.SpokeThickness = 2;
            loadingCircle1.RotationSpeed = 650;

            labelHeader.Text = GetNameForLabelHead();
            activeSyncLinkLabel.Text = GetNameForLinkLabel();

            devicePanel.Visible = false;
            waitPanel.Visible = true;

            // labelHeader may have been set just above. SetHeader overwrites it only when an
            // instance is already selected.
            SetHeader();
        }

        /// <summary>
        /// Takes the name from the app description, or else from the App object. If it differs from
        /// the instance name, both are shown, with "unknown application" when no name was found.
        /// Example: instance "Store1" with app "Inventory" gives: Licenses for the "Store1"
        /// database ("Inventory").
        /// </summary>
        private void SetHeader()
        {
            if (Program.CurrentInstance != null)
            {
                string appName = Program.CurrentInstance?.GetAppDescription()?.AppName;
                if (string.IsNullOrEmpty(appName))
                    appName = Program.CurrentInstance?.App?.Name;
                if (appName != Program.CurrentInstance.Name)
                    labelHeader.Text = string.Format(MultiLang.TR.Translate("AU4wAw-138", "Licenses for the \"{0}\" database (\"{1}\")"), Program.CurrentInstance.Name, !string.IsNullOrEmpty(appName) ? appName : MultiLang.TR.Translate("AU4wCQ-139", "unknown application"));
                else
                    labelHeader.Text = string.Format(MultiLang.TR.Translate("AU4wDg-140", "Licenses for the \"{0}\" database"), appName);
            }
        }

        //полностью обновляет грид и устройство
        private void RefreshAll()
        {
            // Built to run from any thread: the cursor changes go through Invoke, and FillDevices
            // and the Enable methods marshal their own control work. The short sleep comes between
            // showing the wait cursor and starting the reload.
            this.Invoke((Action)(() =>
            {
                this.Cursor = Cursors.WaitCursor;

            }));
            System.Threading.Thread.Sleep(50);
            FillDevices();
            // Rebinds whichever view is active, so the user stays in the same mode after a
            // refresh.
            if (isSimpleView)
                EnableSimpleView();
            else
                EnableFullView();

            this.Invoke((Action)(() =>
            {
                this.Cursor = Cursors.Arrow;
            }));
        }

        /// <summary>
        /// Stores the code in the shared property even when it is an error text. Such text matches
        /// no row, so the status label then shows "Absent or not found".
        /// </summary>
        private void UpdateDeviceLicenseInfo(string deviceCode)
        {
            currentDeviceCode = deviceCode;

            deviceCodeTextBox.Text = "";
            deviceStatusLabel.Text = "";
            deviceStatusLabel.ForeColor = Control.DefaultForeColor;

            if (deviceCode == MultiLang.TR.Translate("AU4wFA-141", "The code not obtained! Install the program on the mobile device and run it."))
            {
                deviceCodeTextBox.Font = new Font("Trebuchet MS", 13.25F);
            }
            else
            {
                deviceCodeTextBox.Font = new Font("Trebuchet MS", 13.25F);
            }

            deviceCodeTextBox.Text = deviceCode;

            ChangeDeviceMainStatusLabel();
        }

        /// <summary>
        /// Three outcomes. An empty code gives the "not obtained" text. One fixed code, treated as
        /// not unique per the note below, gives a warning. Any other code is valid. An exception
        /// gives a different "not obtained" text, and with showErrors set, a dialog that maps the
        /// OS "file not found" message, in English or Russian, to a friendlier explanation.
        /// </summary>
        private void UpdateDeviceCode(bool showErrors)
        {
            string deviceCode, displayCode;
            bool validCode = false;
            try
            {
                deviceCode = TerminalsManager.Instance.GetDeviceCode();
                if (string.IsNullOrEmpty(deviceCode))
                {
                    displayCode = MultiLang.TR.Translate("AU4wFA-141", "The code not obtained! Install the program on the mobile device and run it.");
                }
                else if (deviceCode.Trim() == "43004500480054000000-00")
                {
                    // Phantom code for Mivanix H-15 (not really unique)
                    displayCode = MultiLang.TR.Translate("AU4wHw-142", "Non-unique code for Mivanix H-15 mobile device! Install the program on the mobile device with the correct profile and run it.");
                }
                else
                {
                    displayCode = deviceCode;
                    validCode = true;
                }
            }
            catch (Exception exc)
            {
                deviceCode = displayCode = MultiLang.TR.Translate("AU4wKA-143", "The code not obtained! The code can be obtained after installing and running the program on the mobile device.");
                if (showErrors)
                {
                    string errorMsg = exc.Message == "The system cannot find the file specified" || exc.Message == "Не удается найти указанный файл" ? MultiLang.TR.Translate("AU5ZMw-173", "the program is not installed or has never been run.") : exc.Message;
                    MessageBox.Show(MultiLang.TR.Translate("AU5Ybg-172", "Error obtaining the mobile device code:") + errorMsg, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // Without an instance there is nothing to upload or compare against, so the panel is
            // left as it was.
            if (Program.CurrentInstance == null)
                return;

            // The upload runs on a background thread so a slow device transfer does not hold up
            // the timer tick or startup. The thread is marked background so it does not keep the
            // process alive.
            if (validCode && !Program.CurrentInstance.CacheSettings.ServerMode)
            {
                // Upload licenses from storage to device on the background
                new Thread(UploadLicensesToDevice) { IsBackground = true }.Start();
            }
            UpdateDeviceLicenseInfo(displayCode);
        }

        /// <summary>
        /// Выводит на лейбл статус для текущего устройства
        /// </summary>
        private void ChangeDeviceMainStatusLabel()
        {
            // Blank while there is no code or the data is still loading. This is also reached on
            // disconnect, when the timer clears the code.
            if (string.IsNullOrEmpty(currentDeviceCode) || dataNotFilled)
            {
                deviceStatusLabel.Text = "";
                return;
            }
            // Only the code side is normalized here; rows already expose CleanDeviceId.
            var equalDevice = simpleView.Where(i => i.CleanDeviceId == DeviceIdHelper.CleanAndNormalizeDeviceId(currentDeviceCode)).FirstOrDefault();

            // A row counts as found only when it is licensed. Otherwise the first matching reason
            // below wins, in the order missing or no file, banned, other product, expired,
            // unknown. So a row that is both banned and expired shows "Device is banned".
            if (equalDevice != null && equalDevice.Licensed)
            {
                deviceStatusLabel.ForeColor = Color.Green;
                deviceStatusLabel.Text = MultiLang.TR.Translate("AU5Yag-171", "Found");
                supportLink.Visible = false;
            }
            else
            {
                try
                {
                    supportLink.Visible = true;

                    if (equalDevice == null || equalDevice.NoFile)
                    {
                        deviceStatusLabel.ForeColor = Color.Red;
                        deviceStatusLabel.Text = MultiLang.TR.Translate("AU5YaA-170", "Absent or not found");
                    }
                    else if (equalDevice.Banned)
                    {
                        deviceStatusLabel.ForeColor = Color.Red;
                        deviceStatusLabel.Text = MultiLang.TR.Translate("AU5YaA-178", "Device is banned");
                    }
                    else if (equalDevice.DifferentApp)
                    {
                        deviceStatusLabel.ForeColor = Color.Red;
                        deviceStatusLabel.Text = MultiLang.TR.Translate("AU5YYg-169", "Found, but for another product");
                    }
                    else if (equalDevice.OutOfDate)
                    {
                        deviceStatusLabel.ForeColor = Color.Red;
                        deviceStatusLabel.Text = MultiLang.TR.Translate("AU5YYA-168", "Expired temporary license");
                    }
                    else
                    {
                        deviceStatusLabel.ForeColor = Color.Red;
                        deviceStatusLabel.Text = MultiLang.TR.Translate("AU5YXg-167", "Unknown error");
                    }
                }
                finally
                {
                    // Done in finally so the support link moves to 10 pixels right of the label's
                    // new text even if reading a row property throws.
                    supportLink.Left = deviceStatusLabel.Right + 10;
                }
            }
        }

        /// <summary>
        /// The timer is stopped for the whole tick and restarted in finally, so a slow device query
        /// or dialog cannot start a second tick on top of this one. On losing the terminal it shows
        /// the waiting panel, clears the code, and repaints only when the terminal had been
        /// available. On gaining it, it fetches the code silently, shows the device panel and
        /// repaints.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
            try
            {
                if (!TerminalsManager.Instance.IsAvailable())
                {
                    waitPanel.Visible = true;
                    devicePanel.Visible = false;
                    currentDeviceCode = null;
                    if (terminalAvaible)
                        RefreshCurrentGrid();
                    terminalAvaible = false;
                    return;
                }
                if (!terminalAvaible)
                {
                    this.Cursor = Cursors.WaitCursor;
                    terminalAvaible = true;
                    UpdateDeviceCode(false);
                    devicePanel.Visible = true;
                    waitPanel.Visible = false;
                    RefreshCurrentGrid();
                }
                else
                {
                    devicePanel.Visible = true;
                    waitPanel.Visible = false;
                }

            }
            catch (ThreadAbortException)
            {
                // Cancels an abort raised on this thread during the tick, so the finally block can
                // restart the timer.
                System.Threading.Thread.ResetAbort();
            }
            catch (Exception exc)
            {
                Log.Write(exc);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
                timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Обновляет текущий грид без рефреша всего
        /// </summary>
        private void RefreshCurrentGrid()
        {
            // Recomputes the status and then sorts and repaints again, so CellFormatting rechecks
            // which row matches the current device and highlights it. The full grid is only
            // repainted.
            ChangeDeviceMainStatusLabel();
            if (isSimpleView)
            {
                if (simpleGridView.SortedColumn != null && simpleGridView.SortOrder != SortOrder.None)
                    simpleGridView.Sort(simpleGridView.SortedColumn, simpleGridView.SortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                else
                    simpleGridView.Sort(simpleGridView.Columns["sDeviceIdColumn"], ListSortDirection.Descending);
                simpleGridView.Refresh();
            }
            else
                fullGridView.Refresh();
        }

        #region Работа с комплексным режимом

        private void toComplexMode_Click(object sender, EventArgs e)
        {
            ToComplexMode();
        }

        private void ToComplexMode()
        {

        }

        private void RefreshcomplexModeList()
        {
            RefreshAll();
        }

        private void toSimpleMode_Click(object sender, EventArgs e)
        {
            EnableSimpleView();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            EnableFullView();
        }
        #endregion

        #region блок кода результатом которого является простой менеджер (рассширенный режим)


        /// <summary>
        /// Кнопка для расширенного режима, добавляет лицензию
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // The help dialog is always shown first. The license file is added however the dialog
            // was closed.
            needUpdate = 2;
            var form = new LicenseManagerProgram.helpInformation();
            form.ShowDialog();
            AddNewLicense();
            ToComplexMode();
        }

        /// <summary>
        /// Кнопка для обычного режима, добавляет лицензию
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Simple-mode variant of the add-license button. It does the same, without the
            // complex-mode call that follows there.
            needUpdate = 1;
            var form = new LicenseManagerProgram.helpInformation();
            form.ShowDialog();
            AddNewLicense();
        }

        /// <summary>
        /// Кнопка для рассширенного режима, открывает папку лицензий
        /// </summary>
        private void button3_Click_1(object sender, EventArgs e)
        {
            needUpdate = 2;
            OpenLicenseFolder(sender as Button);
        }

        /// <summary>
        /// Кнопка для обычного режима, открывает папку с лицензиями
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            needUpdate = 1;
            OpenLicenseFolder(sender as Button);
        }
        #endregion

        #region Блок кода №2 (получение лицензий)

        /// <summary>
        /// Получить надпись для основного лейбла
        /// </summary>
        private string GetNameForLabelHead()
        {
            return "";
        }
        #endregion


        #region
        private void MainForm_Resize(object sender, EventArgs e)
        {
        }
        #endregion
        #region Работа со списками простого и комплексного режимов
        private string GetStringForToolTip(ListView currentList, ListViewItem curLicense)
        {
            return "";
        }

        private void SetModeString(ListView currentList)
        {
        }

        private void complexModeList_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetModeString(sender as ListView);
        }



        /// <summary>
        /// Кнопка копирования текущего ид в буфер обмена
        /// </summary>
        private void copyToBufferButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(deviceCodeTextBox.Text);
        }


        #region Отвечает за появление строки внизу с любой длиной
        private void simpleModeList_ItemMouseHover(object sender, EventArgs e)
        {
        }

        private void simpleModeList_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void complexModeList_ItemMouseHover(object sender, ListViewItemMouseHoverEventArgs e)
        {
        }

        private void complexModeList_MouseMove(object sender, MouseEventArgs e)
        {
          
        }

        /// <summary>
        /// Line breaks are flattened to spaces, and the width is estimated as font points times
        /// character count. Example: Tahoma 9 has 9 points, so 50 characters give 450. If
        /// GetPreferBound leaves the box unchanged, the flattened text is returned as one line.
        /// Otherwise it is wrapped. Any exception returns the original text with its line breaks.
        /// </summary>
        private string CheckSizeForToolTip(string income)
        {
            var temp = income;
            income = income.Replace("\r\n", " ");
            string result = null;
            try
            {
                var preferFont = new Font("Tahoma", 9);
                var Bounds = new Rectangle();
                Bounds.Width = (int)preferFont.SizeInPoints * income.Length;
                Bounds.Height = preferFont.Height;
                var preferBound = GetPreferBound(income, preferFont, Bounds);
                //xa если не сможем расширить 
                if (preferBound.Height == Bounds.Height && preferBound.Width == Bounds.Width)
                {
                    result = income;
                }
                else
                {
                    var finalBound = GetRealBound(income, preferFont, Bounds, preferBound);
                    result = DrawToolTipText(income, preferFont, finalBound);
                }
            }
            catch
            {
                result = temp;
            }
            return result;
        }

        /// <summary>
        /// Each line ends with CRLF. The first line is the rectangle width divided by font points
        /// in characters. If its last space falls before half that window, the line is cut hard at
        /// the full width. Later lines use the first line's length as their window. Example: width
        /// 90 at 9 points gives 10 characters, and "aaaa bbbbbbbbbb cc" becomes "aaaa bbbbb" and
        /// "bbbbb cc", because the space at index 4 lies before the halfway mark.
        /// </summary>
        private string DrawToolTipText(string income, Font f, Rectangle incomeRectangle)
        {
            string toolTipString = "";
            int firsIndex = 0;
            string substr = "";
            string temp = null;
            while (firsIndex < income.Length)
            {
                var substrSize = 0;
                if (temp != null)
                {
                    substrSize = temp.Length;
                }
                else
                {
                    substrSize = (int)((incomeRectangle.Width) / f.SizeInPoints);
                }
                while (substrSize > income.Length)
                    substrSize--;

                while (substrSize + firsIndex > income.Length)
                    substrSize = substrSize - 1;
                int space = 0;
                // The final piece is taken whole, with no search for a space.
                if (substrSize + firsIndex == income.Length)
                {
                    space = substrSize;
                }
                else
                    space = income.Substring(firsIndex, substrSize).LastIndexOf(" ");
                if (temp == null && space < 0.5 * substrSize)
                    space = substrSize;
                if (space != -1)
                {
                    substr = income.Substring(firsIndex, space);
                    toolTipString += substr + "\r\n";
                    if (temp == null)
                        temp = substr;
                    // A space found at index 0 moves forward by one character, so a line that
                    // starts with its breaking space cannot loop forever. The space a line breaks
                    // at becomes the first character of the next line.
                    if (space != 0)
                        firsIndex += space;
                    else
                        firsIndex++;
                }
                else
                {
                    substr = income.Substring(firsIndex, substrSize);
                    if (temp == null)
                        temp = substr;
                    toolTipString += substr + "\r\n";
                    firsIndex = firsIndex + substrSize;
                }

            }
            return toolTipString;
        }

        /// <summary>
        /// Looks at the first 1.1 times the preferred width in characters, plus one. If the last
        /// space there lies past the halfway mark, the width becomes that space's position times
        /// font points, and the height becomes length divided by that position, plus one, times the
        /// font height. Example: preferred width 451 at 9 points examines 56 characters. Otherwise
        /// the preferred box is kept.
        /// </summary>
        private Rectangle GetRealBound(string income, Font f, Rectangle Bounds, Rectangle preferBound)
        {
            var result = preferBound;
            int subLength = (int)(1.1 * preferBound.Width / f.SizeInPoints) + 1;
            if (subLength > income.Length)
                subLength = income.Length;
            if (income.Substring(0, subLength).LastIndexOf(" ") != -1 && income.Substring(0, subLength).LastIndexOf(" ") > subLength * 0.5)
            {
                result.Width = (int)(income.Substring(0, subLength).LastIndexOf(" ") * f.SizeInPoints);
                result.Height = (income.Length / (income.Substring(0, subLength).LastIndexOf(" ")) + 1) * f.Height;
            }
            return result;
        }

        /// <summary>
        /// The estimated width already equals font points times length. If it is under half the
        /// form width, the box is returned unchanged and the text stays on one line. Otherwise the
        /// width becomes half the form width plus one when the text fits within the form width, or
        /// three quarters plus one when it does not. Example: form 800 and 60 characters at 9
        /// points give 540, so width 401 and two rows of font height.
        /// </summary>
        private Rectangle GetPreferBound(string income, Font f, Rectangle Bounds)
        {
            var result = Bounds;
            double check = Bounds.Width;
            double multiplayer = 0.5;
            if ((Bounds.Width) < multiplayer * this.Bounds.Width)
                return Bounds;
            int length = (int)f.SizeInPoints * income.Length;
            if (length <= this.Bounds.Width)
            {
                result.Width = (int)(0.5 * this.Bounds.Width) + 1;
                result.Height = ((length / result.Width) + 1) * f.Height;
            }
            else
            {
                result.Width = (int)(0.75 * this.Bounds.Width) + 1;
                result.Height = ((length / result.Width) + 1) * f.Height;
            }
            return result;
        }

        #endregion
        #endregion

        #region Работа с полем ввода
        /// <summary>
        /// Функция поиска лицензий по ид терминала в введеном тексте
        /// </summary>
        /// <param name="sender">Текствое поле</param>
        private void GetOldLicenseForId(object sender)
        {
        }
        #endregion

        #region Функционал кнопки получить лицензию

        private void GetOldLicense()
        {
        }

        /// <summary>
        /// The wizard gets the device code of the connected terminal. When the code could not be
        /// read, the user may instead pick one of the unlicensed simple-view devices. The static
        /// LicenseWizardState.SuccessLicenseObtained decides whether licenses are uploaded and the
        /// grids reloaded afterwards.
        /// </summary>
        private void AutoGetLicense()
        {
            string id = null;
            // The match against the translated text works only because UpdateDeviceCode stores the
            // same translation key's text in the shared code.
            if (currentDeviceCode != null && currentDeviceCode != MultiLang.TR.Translate("AU4wFA-141", "The code not obtained! Install the program on the mobile device and run it."))
            {
                id = currentDeviceCode;
            }
            else if (currentDeviceCode == MultiLang.TR.Translate("AU4wFA-141", "The code not obtained! Install the program on the mobile device and run it."))
            {
                if (MessageBox.Show(MultiLang.TR.Translate("AU5YQw-162", "Code of the connected mobile device not obtained. Try selecting another mobile device from the list?")
                    , "", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
                {
                    id = null;
                    return;
                }
                var terminalList = new LicenseManagerProgram.terminalWithoutLicense(simpleView.Where(v => !v.Licensed).Select(v => new LicenseManagerProgram.License { terminalId = v.DeviceId, isLicensed = false }).ToList());
                terminalList.ShowDialog();

                if (terminalList.TerminalId != null)
                {
                    id = terminalList.TerminalId;
                }
            }
            else if (currentDeviceCode == null && MessageBox.Show(MultiLang.TR.Translate("AU5YRg-163", "Mobile device not connected to PC. Try selecting another mobile device from the list?"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Information) != DialogResult.Yes)
            {
                id = null;
                return;
            }

            bool needRefresh = false;
            if (id != null)
            {
                var lw = new Alnotor.LicenseWizard(this.Handle, id);
                lw.ShowDialog();
                if (Alnotor.LicenseWizardState.SuccessLicenseObtained)
                    needRefresh = true;
            }

            if (needRefresh)
            {
                UploadLicensesToDevice();
                RefreshAll();
            }
        }

        private void AutoGetLicenseForId(object sender)
        {
            string deviceId = null;
            // The simple grid's selection takes priority, even in full mode. Without one, the text
            // box holding the connected device's code is used.
            if (simpleGridView.SelectedRows.Count > 0)
                deviceId = simpleGridView.SelectedRows[0].Cells[sDeviceIdColumn.Index].Value as string;
            else
                deviceId = deviceCodeTextBox.Text.Trim();

            LicensingView device = null;
            // An empty id falls back to the active grid's selected row, and with nothing selected
            // the user is told to connect or select a device.
            if (string.IsNullOrEmpty(deviceId))
            {
                device = GetSelectedLicensingView();
                if (device == null)
                {
                    MessageBox.Show(MultiLang.TR.Translate("AU5YSA-164", "No mobile device to obtain a license! Connect the mobile device to PC or select from the list."));
                    return;
                }
                deviceId = device.DeviceId;
            }
            else
                device = simpleView.Where(i => i.DeviceId == deviceId).FirstOrDefault();

            // An already licensed device only gets a notice. The wizard still opens for it, and
            // licenses are always uploaded and the grid refreshed afterwards.
            if (device != null && device.Licensed)
            {
                MessageBox.Show(MultiLang.TR.Translate("AU5YSw-165", "Mobile device already licensed! License recovery not required."));
            }
            var lw = new Alnotor.LicenseWizard(this.Handle, deviceId);
            lw.ShowDialog();
            UploadLicensesToDevice();
            RefreshAll();
        }
        #endregion
        private void GetLicense_Click(object sender, EventArgs e)
        {
            AutoGetLicense();
        }

        private void MainForm_Activated(object sender, EventArgs e)
        {
            // The refresh runs on its own thread, and RefreshAll sends its control changes back
            // through Invoke.
            var myThread = new Thread(new ThreadStart(RefreshAll));
            myThread.Start();
        }

        private void button2_Click_1(object sender, EventArgs e)
        {
            AutoGetLicenseForId(sender);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            AutoGetLicenseForId(sender);
        }


        /// <summary>
        /// Нарисовать итем в обычном режиме
        /// </summary>
        private void simpleModeList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // A cell whose text is "4" is drawn as image 4 of imageList1, the "ok" icon, centred
            // horizontally. Example: cell width 60 and icon width 16 give an offset of 22. A
            // selected row is filled with the highlight color when the list has focus and the menu
            // color when not, and every other cell uses default drawing.
            if (e.SubItem.Text == "4")
            {
                ListView curLV = sender as ListView;
                //если колонка см центру, то выравниваем
                if (curLV.Columns[e.ColumnIndex].TextAlign != HorizontalAlignment.Center)
                {
                    // The column's alignment is forced to centre the first time such a cell is
                    // drawn, and stays that way.
                    curLV.Columns[e.ColumnIndex].TextAlign = HorizontalAlignment.Center;
                }

                Image icon = null;
                icon = this.imageList1.Images[4];
                //опредиляем центр
                int bias = (e.Bounds.Width - icon.Width) / 2;
                //рисуем итем
                if (curLV.SelectedItems.Count != 0 && curLV.SelectedItems[0] == e.Item)//Если выделен итем, то рисуем его на выделеном задний фоне
                {
                    //если фокус 
                    if (curLV.Focused)
                    {
                        Rectangle BackRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        e.Graphics.FillRectangle(new SolidBrush(SystemColors.Highlight), BackRect);
                    }
                    //если не в фокусе
                    else
                    {
                        Rectangle BackRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        e.Graphics.FillRectangle(new SolidBrush(SystemColors.Menu), BackRect);
                    }
                }
                //в ином случае просто стандартизованный фон
                else
                {
                    e.DrawBackground();
                }
                var bounds = new Rectangle(e.Bounds.X + bias, e.Bounds.Y, icon.Width, icon.Height);
                //рисуем итем
                e.Graphics.DrawImage(icon, bounds);
            }
            else
                e.DrawDefault = true;
        }

        private void simpleModeList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Same owner drawing as the simple list: "4" becomes the centred "ok" icon, with the same
        /// selection backgrounds.
        /// </summary>
        private void complexModeList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.SubItem.Text == "4")
            {
                ListView curLV = sender as ListView;
                //если колонка см центру, то выравниваем
                if (curLV.Columns[e.ColumnIndex].TextAlign != HorizontalAlignment.Center)
                {
                    curLV.Columns[e.ColumnIndex].TextAlign = HorizontalAlignment.Center;
                }

                Image icon = null;
                icon = this.imageList1.Images[4];
                //опредиляем центр
                int bias = (e.Bounds.Width - icon.Width) / 2;
                //рисуем итем
                if (curLV.SelectedItems.Count != 0 && curLV.SelectedItems[0] == e.Item)//Если выделен итем, то рисуем его на выделеном задний фоне
                {
                    //если фокус 
                    if (curLV.Focused)
                    {
                        Rectangle BackRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        e.Graphics.FillRectangle(new SolidBrush(SystemColors.Highlight), BackRect);
                    }
                    //если не в фокусе
                    else
                    {
                        Rectangle BackRect = new Rectangle(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
                        e.Graphics.FillRectangle(new SolidBrush(SystemColors.Menu), BackRect);
                    }
                }
                //в ином случае просто стандартизованный фон
                else
                {
                    e.DrawBackground();
                }
                //рисуем итем
                var bounds = new Rectangle(e.Bounds.X + bias, e.Bounds.Y, icon.Width, icon.Height);
                //рисуем итем
                e.Graphics.DrawImage(icon, bounds);
            }
            else
                e.DrawDefault = true;
        }

        private void complexModeList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        private void button3_Click_2(object sender, EventArgs e)
        {
            // Sets a static flag on LicenseManagerProgram.License before the full refresh.
            LicenseManagerProgram.License.getTerminalsFromServer = true;
            RefreshAll();
        }

        #region CSV Export
        private void refreshInSimpleMode_Click(object sender, EventArgs e)
        {
            RefreshAll();
        }

        //Метод схоранения грида в csv
        private void WriteToCsv(string filename, DataGridView grid)
        {
            // Uses the current culture's list separator, for example "," under en-US and ";" under
            // many European cultures, so spreadsheet software in that locale splits the columns.
            // Every column is written, visible or not, with each header and raw cell value wrapped
            // in double quotes. Encoding.Default is the system ANSI code page on .NET Framework.
            try
            {
                StringBuilder sb = new StringBuilder();
                string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                IEnumerable<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>();
                sb.AppendLine(string.Join(separator, columns.Select(column => "\"" + column.HeaderText + "\"").ToArray()));

                foreach (DataGridViewRow row in grid.Rows)
                {
                    if (!row.IsNewRow)
                    {
                        IEnumerable<DataGridViewCell> cells = row.Cells.Cast<DataGridViewCell>();
                        sb.AppendLine(string.Join(separator, cells.Select(cell => "\"" + cell.Value + "\"").ToArray()));
                    }
                }

                File.WriteAllText(filename, sb.ToString(), Encoding.Default);
            }
            catch (Exception exc)
            {
                // A failure is logged with the target file name and reported to the user. No
                // partial file is written, because the text is written only after it is fully
                // built.
                Log.Write(string.Format(MultiLang.TR.Translate("AU5XVA-144", "Failed to save .csv file of license description '{0}'"), filename), Log.LogType.Error);
                MessageBox.Show(MultiLang.TR.Translate("AU5XWA-145", "Failed to save .csv file of license description.") + exc.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void activeSyncLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Any value other than "active" and "32" takes the last branch.
            string linkLabelType = GetNameAndVercionForLinkLabel();

            if (linkLabelType == "active")
                System.Diagnostics.Process.Start(MultiLang.TR.Translate("AU5XYw-146", "https://www.microsoft.com/en-us/download/details.aspx?id=15"));
            else if (linkLabelType == "32")
                System.Diagnostics.Process.Start(MultiLang.TR.Translate("AU5XZg-147","https://www.microsoft.com/ru-ru/download/details.aspx?id=14"));
            else //если 64
                System.Diagnostics.Process.Start(MultiLang.TR.Translate("AU5XZw-148", "https://www.microsoft.com/ru-ru/download/details.aspx?id=3182"));
        }

        public void OpenFolder(string filePath)
        {
            // The /select switch opens the containing folder with the file highlighted.
            Process.Start("explorer.exe", string.Format("/select,\"{0}\"", filePath));
        }

        private void simpleModeList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The clicked column index comes from hit-testing the current cursor position, not
            // from the event's coordinates.
            if (e.Button == MouseButtons.Left)
            {
                var lw = sender as ListView;
                //ищем координаты мыши
                var point = lw.PointToClient(Cursor.Position);
                //ищем выбранный айтем
                var info = lw.HitTest(point);
                //сабитем
                int columnIndex = info.Item.SubItems.IndexOf(info.SubItem);
                //если не пустой
                if (lw.SelectedItems[0].SubItems[columnIndex].Text != "")
                {
                }
            }
        }
        #endregion

        private void complexModePanel_MouseClick(object sender, MouseEventArgs e)
        {
            // Copies the text of the right-clicked sub-item, turning "4" into "Yes" and three
            // spaces into "No". Any exception is swallowed, so nothing is copied.
            if (e.Button == MouseButtons.Right)
            {
                try
                {
                    var lw = sender as ListView;
                    //ищем координаты мыши
                    var point = lw.PointToClient(Cursor.Position);
                    //ищем выбранный айтем
                    var info = lw.HitTest(point);
                    //сабитем
                    int columnIndex = info.Item.SubItems.IndexOf(info.SubItem);
                    string val = lw.SelectedItems[0].SubItems[columnIndex].Text;
                    if (val == "4")
                        val = MultiLang.TR.Translate("AU5XgA-149", "Yes");
                    if (val == "   ")
                        val = MultiLang.TR.Translate("AU4Yww-72", "No");
                    Clipboard.SetText(val);
                }
                catch
                {
                }
            }
        }

        private void button3_Click_3(object sender, EventArgs e)
        {
            AutoGetLicense();
        }

        private void SetButtonVisible(bool flag)
        {
        }

        /// <summary>
        /// A left click opens the label's context menu at the cursor position in label coordinates.
        /// </summary>
        private void complexModeString_MouseClick(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            if (e.Button == MouseButtons.Left)
            {
                label.ContextMenuStrip.Show(label, label.PointToClient(Control.MousePosition));
            }
        }

        private void complexModeString_MouseLeave(object sender, EventArgs e)
        {
            if (hideString)
                resizeString(sender as Label);
        }

        /// <summary>
        /// Name of the one label currently expanded, or "" when none is. Only that label can be
        /// collapsed by resizeString.
        /// </summary>
        string needChangeSizeOfLabelName = "";

        /// <summary>
        /// Moves the label down by the height it gained and restores the saved height, which keeps
        /// its bottom edge in place, then clears the saved state. Example: saved 20 and current 45
        /// move it down 25.
        /// </summary>
        private void resizeString(Label currentLabel)
        {
            if (needChangeSizeOfLabelName != "" && needChangeSizeOfLabelName == currentLabel.Name)
            {
                currentLabel.Location = new Point(currentLabel.Location.X, currentLabel.Location.Y + (currentLabel.Height - defaultHeightOfLabel));
                currentLabel.Height = defaultHeightOfLabel;
                defaultHeightOfLabel = 0;
                needChangeSizeOfLabelName = "";
            }
        }

        /// <summary>
        /// When the text needs more height than the label has, the label grows to the preferred
        /// height plus 5 and moves up by the same amount, so it expands upward over the grid.
        /// Example: 20 high with preferred 40 becomes 45 high and 25 pixels higher. Recording the
        /// name stops further mouse moves from growing it again.
        /// </summary>
        private void complexModeString_MouseMove(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            bool needMouseTip = false;
            if (label.GetPreferredSize(new System.Drawing.Size(label.Width, 0)).Height > label.Height)
                needMouseTip = true;
            if (needChangeSizeOfLabelName != label.Name && needMouseTip)
            {
                defaultHeightOfLabel = label.Height;
                label.Height = label.GetPreferredSize(new System.Drawing.Size(label.Width, 0)).Height + 5;
                label.Location = new Point(label.Location.X, label.Location.Y - (label.Height - defaultHeightOfLabel));
                needChangeSizeOfLabelName = label.Name;
            }
        }

        /// <summary>
        /// Same collapse on leave as the complex-mode label.
        /// </summary>
        private void simpleModeString_MouseLeave(object sender, EventArgs e)
        {
            if (hideString)
                resizeString(sender as Label);
        }

        private void simpleModeString_MouseClick(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            if (e.Button == MouseButtons.Left)
            {
                label.ContextMenuStrip.Show(label, label.PointToClient(Control.MousePosition));
            }
        }

        /// <summary>
        /// Same upward expansion as complexModeString_MouseMove, sharing the same saved height and
        /// name.
        /// </summary>
        private void simpleModeString_MouseMove(object sender, MouseEventArgs e)
        {
            var label = sender as Label;
            bool needMouseTip = false;
            if (label.GetPreferredSize(new System.Drawing.Size(label.Width, 0)).Height > label.Height)
                needMouseTip = true;
            if (needChangeSizeOfLabelName != label.Name && needMouseTip)
            {
                defaultHeightOfLabel = label.Height;
                label.Height = label.GetPreferredSize(new System.Drawing.Size(label.Width, 0)).Height + 5;
                label.Location = new Point(label.Location.X, label.Location.Y - (label.Height - defaultHeightOfLabel));
                needChangeSizeOfLabelName = label.Name;
            }
        }

        private void contextMenuForLists_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Opens the selected row's license folder, using the complex-mode button when selectedMode
        /// is true and the simple-mode one otherwise.
        /// </summary>
        private void открытьРасположениеФайлаToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (selectedMode)
            {
                needUpdate = 2;
                OpenLicenseFolder(OpenFolderInComplexMode);
            }
            else
            {
                needUpdate = 1;
                OpenLicenseFolder(OpenFolderInSimpleMode);
            }
        }

        /// <summary>
        /// Restores the license for the selected device. Only the button passed differs between the
        /// two modes.
        /// </summary>
        private void восстановитьЛицензиюToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (selectedMode)
                AutoGetLicenseForId(button2);
            else
                AutoGetLicenseForId(button1);
        }

        /// <summary>
        /// Получение строк из полей лицензии
        /// </summary>
        /// <param name="currentLicense">Текущая лицензия</param>
        /// <returns></returns>
        private List<string> getStringFromFields(LicenseManagerProgram.License currentLicense)
        {
            // Builds the lines in fixed order: validity, auto module, RDP, RFID, printing, banned.
            // Only the dated validity line carries its own CRLF.
            var fieldList = new List<string>();
            if (currentLicense.isDated)
            {
                fieldList.Add(MultiLang.TR.Translate("AU5XhQ-150", "License:") + currentLicense.endDate.ToString() + "\r\n");
            }
            else
            {
                fieldList.Add(MultiLang.TR.Translate("AU5XiQ-151", "License: perpetual"));
            }

            if (currentLicense.auto)
            {
                fieldList.Add(MultiLang.TR.Translate("AU5Xiw-152", "Auto module: Yes"));
            }
            if (currentLicense.rdpEnabled)
            {
                fieldList.Add(MultiLang.TR.Translate("AU5XlA-153", "RDP: Yes"));
            }
            if (currentLicense.rfidEnabled)
            {
                fieldList.Add(MultiLang.TR.Translate("AU5XlQ-154", "RFID: Yes"));
            }
            if (currentLicense.printEnabled)
            {
                fieldList.Add(MultiLang.TR.Translate("AU5Xlw-155", "Mobile printing: Yes"));
            }
            if (currentLicense.banned)
                fieldList.Add(MultiLang.TR.Translate("AU5Xmg-156", "Banned"));
            return fieldList;
        }


        /// <summary>
        /// Информация о симтемах из списка
        /// </summary>
        /// <param name="sender">Список лицензий</param>
        private string getTsdInformationFromListView(object sender, EventArgs e)
        {
            return "";
        }


        /// <summary>
        /// Копирует в буффер обмена подробную инофрмацию о лицензии из контекстного меню обычного представления
        /// </summary>
        private void копироватьСообщениеToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies the selected row's full description from the active grid. With no selection
            // or a foreign row, nothing happens.
            DataGridView currentGrid = null;
            if (isSimpleView)
                currentGrid = simpleGridView;
            else
                currentGrid = fullGridView;

            if (currentGrid.SelectedRows.Count == 0)
                return;
            var item = currentGrid.SelectedRows[0].DataBoundItem as LicensingView;
            if (item == null)
                return;
            Clipboard.SetText(item.FullInfoForCopy);
        }

        private void contextMenuForString_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Копирует в буффер обме строку о текущей лицензии из строки под списком
        /// </summary>
        private void копироватьСообщениеToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Both branches copy the status bar text. Copying also sets hideString back to true.
            if (selectedMode)
            {
                Clipboard.SetText(statusLabel.Text);
            }
            else
            {
                Clipboard.SetText(statusLabel.Text);
            }
            hideString = true;
        }

        /// <summary>
        /// Переводит в комплексный режим
        /// </summary>
        private void перейтиВРасширенныйРежимToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToComplexMode();
            hideString = true;
        }

        private void contextMenuForString_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            hideString = true;
        }

        /// <summary>
        /// Копирует в буфер обмена значение ячейки, по которой щелкнули правой кнопкой
        /// </summary>
        private void копироватьЗначениеToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the hit test saved by the grid's MouseDown. Clicks on headers or empty space
            // have index -1 and are ignored.
            if (lastRightClick == null || lastRightClick.RowIndex == -1 || lastRightClick.ColumnIndex == -1)
                return;

            DataGridView currentGrid = null;
            if (isSimpleView)
                currentGrid = simpleGridView;
            else
                currentGrid = fullGridView;

            // Value is the bound property value, not the image CellFormatting put in its place. So
            // image columns bound to bool or string reach the bool or ToString branches below.
            var value = currentGrid.Rows[lastRightClick.RowIndex].Cells[lastRightClick.ColumnIndex].Value;
            if (value == null)
                return;

            string text = "";
            if (value is Image)
            {
                // Images are mapped back to words by comparing with the image list entries and
                // with the shared blank bitmap.
                if (value == (object)imageList1.Images["attention"])
                    text = MultiLang.TR.Translate("AU4Zfg-99", "Warning");
                else if (value == (object)imageList1.Images["error"])
                    text = MultiLang.TR.Translate("AU4ZgQ-100", "Error");
                else if (value.Equals(imageList1.Images["ok"]))
                    text = MultiLang.TR.Translate("AU5Xqw-157", "Yes");
                else if (value == (object)emptyBmp)
                    text = MultiLang.TR.Translate("AU4Yww-72", "No");
            }
            else if (value is bool)
            {
                if ((bool)value)
                    text = MultiLang.TR.Translate("AU5Xqw-157", "Yes");
                else
                    text = MultiLang.TR.Translate("AU4Yww-72", "No");
            }
            else
                text = value.ToString();

            // An empty result is not copied.
            if (!string.IsNullOrEmpty(text))
                Clipboard.SetText(text);
        }

        /// <summary>
        /// Перейти к расширенному режиму
        /// </summary>
        private void перейтиВОбычныйРежимToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Wired to goToComplexMenuStrip; switches to the full grid.
            EnableFullView();
        }

        /// <summary>
        /// Перейти к обычному режиму из того же
        /// </summary>
        private void перейтиВОбычныйРежимToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Wired to goToSimpleMenuStrip; switches to the simple grid.
            EnableSimpleView();
        }

        private void helpMenuStrip_Click(object sender, EventArgs e)
        {
            Process.Start(MultiLang.TR.Translate("AU5X8w-160", "http://www.vendor.example/techsupport/licenses-manager.htm"));
        }

        /// <summary>
        /// Shared by both grids. The current device's row gets green backgrounds and then still
        /// goes through the value conversion below. Image cells: null, empty or "ok" give the blank
        /// bitmap, "attention" or "error" in English or Russian give their icons, true gives the
        /// "ok" icon, and false or any other string give the blank one. Text cells: null gives "",
        /// DateTime.MaxValue gives "perpetual", MinValue gives "", and any other date is written as
        /// "EXP" with a day.month.year date.
        /// </summary>
        private void simpleGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (CheckForCurrentDevice(sender as DataGridView, e.RowIndex))
            {
                e.CellStyle.BackColor = Color.PaleGreen;
                e.CellStyle.SelectionBackColor = Color.Green;
                e.FormattingApplied = true;
            }

            if (e.DesiredType == typeof(Image))
            {
                if (e.Value == null)
                {
                    e.Value = emptyBmp;
                    e.FormattingApplied = true;
                    return;
                }

                if (e.Value is string)
                {
                    var s = e.Value.ToString().ToLower();
                    if (string.IsNullOrEmpty(s) || s == "ок" || s == "ok")
                    {
                        e.Value = emptyBmp;
                        e.FormattingApplied = true;
                        return;
                    }
                    else if (s == "attention" || s == "предупреждение")
                    {
                        e.Value = imageList1.Images["attention"];
                        e.FormattingApplied = true;
                        return;
                    }
                    else if (s == "error" || s == "ошибка")
                    {
                        e.Value = imageList1.Images["error"];
                        e.FormattingApplied = true;
                        return;
                    }
                    else
                    {
                        e.Value = emptyBmp;
                        e.FormattingApplied = true;
                        return;
                    }
                }
                else if (e.Value is bool)
                {
                    if ((bool)e.Value)
                    {
                        e.Value = imageList1.Images["ok"];
                        e.FormattingApplied = true;
                    }
                    else
                    {
                        e.Value = emptyBmp;
                        e.FormattingApplied = true;
                    }
                    return;
                }
            }
            else if (e.DesiredType == typeof(string))
            {
                if (e.Value == null)
                {
                    e.Value = "";
                    e.FormattingApplied = true;
                    return;
                }

                if (e.Value is DateTime)
                {
                    var dt = (DateTime)e.Value;
                    if (dt == DateTime.MaxValue)
                    {
                        e.Value = MultiLang.TR.Translate("AU4Yzg-73", "perpetual");
                        e.FormattingApplied = true;
                        return;
                    }

                    if (dt == DateTime.MinValue)
                    {
                        e.Value = "";
                        e.FormattingApplied = true;
                        return;
                    }
                    e.Value = string.Format(MultiLang.TR.Translate("AU5YJQ-161", "EXP {0:dd.MM.yyyy}"), dt);
                    e.FormattingApplied = true;
                }

            }
        }

        /// <summary>
        /// Exact string equality between the row's DeviceId and the current code, with no
        /// normalization, unlike the lookup in ChangeDeviceMainStatusLabel. Indexes past the last
        /// row give false instead of throwing.
        /// </summary>
        private bool CheckForCurrentDevice(DataGridView dataGridView, int p)
        {
            if (dataGridView == null)
                return false;

            if (string.IsNullOrEmpty(currentDeviceCode))
                return false;

            if (dataGridView.Rows.Count <= p)
                return false;

            var item = dataGridView.Rows[p].DataBoundItem as LicensingView;

            if (item == null)
                return false;

            if (item.DeviceId == currentDeviceCode)
                return true;

            return false;
        }

        private void simpleGridView_SelectionChanged(object sender, EventArgs e)
        {
            SelectLine(simpleGridView);
        }

        private void fullGridView_SelectionChanged(object sender, EventArgs e)
        {
            SelectLine(fullGridView);
        }

        /// <summary>
        /// Shows the selected row's detail status in the status bar and clears it when nothing is
        /// selected. A row that is not a LicensingView leaves the text as it was.
        /// </summary>
        private void SelectLine(System.Windows.Forms.DataGridView gv)
        {
            if (gv.SelectedRows.Count == 0)
            {
                statusLabel.Text = "";
                return;
            }

            var item = gv.SelectedRows[0].DataBoundItem as LicensingView;

            if (item != null)
                statusLabel.Text = item.DetailStatusString;

        }
        /// <summary>
        /// Saves the hit test for the copy-value menu item and selects the row under the cursor.
        /// The context-menu actions then work on the clicked row, since they read the selection.
        /// </summary>
        private void fullGridView_MouseDown(object sender, MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Right)
            {
                lastRightClick = fullGridView.HitTest(e.X, e.Y);

                int currentRow = fullGridView.HitTest(e.X, e.Y).RowIndex;
                if (currentRow >= 0)
                    fullGridView.Rows[currentRow].Selected = true;
            }
        }

        /// <summary>
        /// Written by both grids' MouseDown handlers. The copy handler indexes the active grid with
        /// it.
        /// </summary>
        DataGridView.HitTestInfo lastRightClick = null;

        private void simpleGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lastRightClick = simpleGridView.HitTest(e.X, e.Y);

                int currentRow = simpleGridView.HitTest(e.X, e.Y).RowIndex;
                if (currentRow >= 0)
                    simpleGridView.Rows[currentRow].Selected = true;
            }
        }

        /// <summary>
        /// A tooltip is given only for the first column, the status image, and shows the row's
        /// detail status text.
        /// </summary>
        private void simpleGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            var dataGrid = sender as DataGridView;
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            if (e.ColumnIndex == 0)
            {
                var data = dataGrid.Rows[e.RowIndex].DataBoundItem as LicensingView;
                if (data == null)
                    return;

                e.ToolTipText = data.DetailStatusString;
            }
        }

        private void simpleGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {

        }

        private void supportLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Falls back to a translated default address when the instance has no support link.
            // OpenPage sends "http" addresses to explorer.exe unquoted.
            OpenPage(Program.CurrentInstance?.GetAppDescription()?.AppSupportLink ?? MultiLang.TR.Translate("AU4asw-123", "https://vendor.example/sd"));
        }

        private void ToCSVButton_Click(object sender, EventArgs e)
        {
            // The dialog asks before overwriting an existing file. Cancelling exports nothing.
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.OverwritePrompt = true;
            dialog.Filter = MultiLang.TR.Translate("AU4arw-122","CSV files (*.csv)|*.csv|All files (*.*)|*.*");
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            DataGridView currentGrid = null;
            if (isSimpleView)
                currentGrid = simpleGridView;
            else
                currentGrid = fullGridView;

            WriteToCsv(dialog.FileName, currentGrid);
        }

        /// <summary>
        /// TerminalsManager.DisposeInstance runs whether or not disposing is true, so the shared
        /// terminal manager is released together with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            TerminalsManager.DisposeInstance();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Owns the timer, image list, tooltips and context menus created with it, which Dispose
        /// releases together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel simpleModePanel;
        private System.Windows.Forms.Label labelHeader;
        private System.Windows.Forms.Panel devicePanel;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Panel waitPanel;
        private System.Windows.Forms.Label waitLabel;
        private MRG.Controls.UI.LoadingCircle loadingCircle1;
        private MRG.Controls.UI.LoadingCircle loadConfigCircle;
        private System.Windows.Forms.Panel noactiveSyncPanel;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Panel complexModePanel;
        private System.Windows.Forms.Button toSimpleMode;
        private System.Windows.Forms.Button GetLicense;
        private System.Windows.Forms.Button OpenFolderInComplexMode;
        private System.Windows.Forms.Button AddLicenseInComplexMode;
        private System.Windows.Forms.Button GoToComplex;
        private System.Windows.Forms.Button OpenFolderInSimpleMode;
        private System.Windows.Forms.Button AddLicenseInSimpleMode;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Label deviceLicenseStatus;
        private System.Windows.Forms.Label deviceCode;
        private System.Windows.Forms.TextBox deviceCodeTextBox;
        private System.Windows.Forms.Label deviceStatusLabel;
        private System.Windows.Forms.Button copyToBufferButton;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button refreshInSimpleMode;
        private System.Windows.Forms.Button refreshInComplexMode;
        private System.Windows.Forms.LinkLabel activeSyncLinkLabel;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ContextMenuStrip contextMenuForLists;
        private System.Windows.Forms.ToolStripMenuItem открытьРасположениеФайлаToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem копироватьСообщениеToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem восстановитьЛицензиюToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuForString;
        private System.Windows.Forms.ToolStripMenuItem копироватьСообщениеToolStripMenuItem1;
        private System.Windows.Forms.ToolTip toolTip2;
        private System.Windows.Forms.ToolStripMenuItem копироватьЗначениеToolStripMenuItem;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem рассширеToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem goToComplexMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem goToSimpleMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem helpMenuStrip;
        private System.Windows.Forms.DataGridView simpleGridView;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.DataGridView fullGridView;
        private System.Windows.Forms.DataGridViewImageColumn sCommonStateColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sDeviceIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sActivationCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn sEndDateColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sSupportUntilColumn;
        private System.Windows.Forms.DataGridViewImageColumn sRDPColumn;
        private System.Windows.Forms.DataGridViewImageColumn sOnlineColumn;
        private System.Windows.Forms.DataGridViewImageColumn sRfidColumn;
        private System.Windows.Forms.DataGridViewImageColumn Checkmark;
        private System.Windows.Forms.DataGridViewImageColumn Print;
        private System.Windows.Forms.DataGridViewImageColumn KKMEnabled;
        private System.Windows.Forms.DataGridViewImageColumn sAutoExchColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sStateColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sExtSysColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sFilePathColumn;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn fDeviceIdColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn fActivationCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn fAppColumn;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn2;
        private System.Windows.Forms.DataGridViewImageColumn fOnlineColumn;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn4;
        private System.Windows.Forms.DataGridViewImageColumn dataGridViewImageColumn3;
        private System.Windows.Forms.DataGridViewImageColumn fPrintCol;
        private System.Windows.Forms.DataGridViewImageColumn fKkmEnabled;
        private System.Windows.Forms.DataGridViewImageColumn fAutoExchColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn fExtSysColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.LinkLabel supportLink;
        private System.Windows.Forms.Button toCSVButton;
        private System.Windows.Forms.Button toCSV2Button;

        /// <summary>
        /// Wires handlers by the designer's names, which do not always match a control's role.
        /// OpenFolderInComplexMode uses the simple-mode button5_Click, AddLicenseInComplexMode uses
        /// button2_Click, refreshInComplexMode uses button3_Click_2, and both CSV buttons share
        /// ToCSVButton_Click. Both grids share CellFormatting and contextMenuForLists, and only the
        /// simple grid has the tooltip and DataError handlers. Image list keys run 0 to 4, with
        /// "ok" at index 4.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.simpleModePanel = new System.Windows.Forms.Panel();
            this.toCSVButton = new System.Windows.Forms.Button();
            this.simpleGridView = new System.Windows.Forms.DataGridView();
            this.sCommonStateColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.sDeviceIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sActivationCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sEndDateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sSupportUntilColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sRDPColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.sOnlineColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.sRfidColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.Checkmark = new System.Windows.Forms.DataGridViewImageColumn();
            this.Print = new System.Windows.Forms.DataGridViewImageColumn();
            this.KKMEnabled = new System.Windows.Forms.DataGridViewImageColumn();
            this.sAutoExchColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.sStateColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sExtSysColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sFilePathColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuForLists = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.открытьРасположениеФайлаToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.восстановитьЛицензиюToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.копироватьЗначениеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.копироватьСообщениеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.refreshInSimpleMode = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.GoToComplex = new System.Windows.Forms.Button();
            this.OpenFolderInSimpleMode = new System.Windows.Forms.Button();
            this.AddLicenseInSimpleMode = new System.Windows.Forms.Button();
            this.contextMenuForString = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.копироватьСообщениеToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.labelHeader = new System.Windows.Forms.Label();
            this.devicePanel = new System.Windows.Forms.Panel();
            this.supportLink = new System.Windows.Forms.LinkLabel();
            this.button3 = new System.Windows.Forms.Button();
            this.copyToBufferButton = new System.Windows.Forms.Button();
            this.deviceStatusLabel = new System.Windows.Forms.Label();
            this.deviceCodeTextBox = new System.Windows.Forms.TextBox();
            this.deviceLicenseStatus = new System.Windows.Forms.Label();
            this.deviceCode = new System.Windows.Forms.Label();
            this.noactiveSyncPanel = new System.Windows.Forms.Panel();
            this.activeSyncLinkLabel = new System.Windows.Forms.LinkLabel();
            this.label22 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.waitPanel = new System.Windows.Forms.Panel();
            this.waitLabel = new System.Windows.Forms.Label();
            this.loadingCircle1 = new MRG.Controls.UI.LoadingCircle();
            this.complexModePanel = new System.Windows.Forms.Panel();
            this.toCSV2Button = new System.Windows.Forms.Button();
            this.fullGridView = new System.Windows.Forms.DataGridView();
            this.dataGridViewImageColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.fDeviceIdColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fActivationCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fAppColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewImageColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.fOnlineColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.dataGridViewImageColumn4 = new System.Windows.Forms.DataGridViewImageColumn();
            this.dataGridViewImageColumn3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.fPrintCol = new System.Windows.Forms.DataGridViewImageColumn();
            this.fKkmEnabled = new System.Windows.Forms.DataGridViewImageColumn();
            this.fAutoExchColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.fExtSysColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.refreshInComplexMode = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.OpenFolderInComplexMode = new System.Windows.Forms.Button();
            this.AddLicenseInComplexMode = new System.Windows.Forms.Button();
            this.toSimpleMode = new System.Windows.Forms.Button();
            this.GetLicense = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.рассширеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.goToComplexMenuStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.goToSimpleMenuStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenuStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.simpleModePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.simpleGridView)).BeginInit();
            this.contextMenuForLists.SuspendLayout();
            this.contextMenuForString.SuspendLayout();
            this.devicePanel.SuspendLayout();
            this.noactiveSyncPanel.SuspendLayout();
            this.waitPanel.SuspendLayout();
            this.complexModePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fullGridView)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // simpleModePanel
            // 
            resources.ApplyResources(this.simpleModePanel, "simpleModePanel");
            this.simpleModePanel.Controls.Add(this.toCSVButton);
            this.simpleModePanel.Controls.Add(this.simpleGridView);
            this.simpleModePanel.Controls.Add(this.refreshInSimpleMode);
            this.simpleModePanel.Controls.Add(this.button1);
            this.simpleModePanel.Controls.Add(this.GoToComplex);
            this.simpleModePanel.Controls.Add(this.OpenFolderInSimpleMode);
            this.simpleModePanel.Controls.Add(this.AddLicenseInSimpleMode);
            this.simpleModePanel.Name = "simpleModePanel";
            // 
            // toCSVButton
            // 
            this.toCSVButton.BackColor = System.Drawing.Color.Transparent;
            this.toCSVButton.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.toCSVButton, "toCSVButton");
            this.toCSVButton.Name = "toCSVButton";
            this.toCSVButton.UseVisualStyleBackColor = false;
            this.toCSVButton.Click += new System.EventHandler(this.ToCSVButton_Click);
            // 
            // simpleGridView
            // 
            this.simpleGridView.AllowUserToAddRows = false;
            this.simpleGridView.AllowUserToDeleteRows = false;
            this.simpleGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.simpleGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.simpleGridView, "simpleGridView");
            this.simpleGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.simpleGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.simpleGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.simpleGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.sCommonStateColumn,
            this.sDeviceIdColumn,
            this.sActivationCode,
            this.sEndDateColumn,
            this.sSupportUntilColumn,
            this.sRDPColumn,
            this.sOnlineColumn,
            this.sRfidColumn,
            this.Checkmark,
            this.Print,
            this.KKMEnabled,
            this.sAutoExchColumn,
            this.sStateColumn,
            this.sExtSysColumn,
            this.sFilePathColumn});
            this.simpleGridView.ContextMenuStrip = this.contextMenuForLists;
            this.simpleGridView.MultiSelect = false;
            this.simpleGridView.Name = "simpleGridView";
            this.simpleGridView.ReadOnly = true;
            this.simpleGridView.RowHeadersVisible = false;
            this.simpleGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.simpleGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.simpleGridView_CellFormatting);
            this.simpleGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.simpleGridView_CellToolTipTextNeeded);
            this.simpleGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.simpleGridView_DataError);
            this.simpleGridView.SelectionChanged += new System.EventHandler(this.simpleGridView_SelectionChanged);
            this.simpleGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.simpleGridView_MouseDown);
            // 
            // sCommonStateColumn
            // 
            this.sCommonStateColumn.DataPropertyName = "StatusImage";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.sCommonStateColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.sCommonStateColumn.Frozen = true;
            resources.ApplyResources(this.sCommonStateColumn, "sCommonStateColumn");
            this.sCommonStateColumn.Name = "sCommonStateColumn";
            this.sCommonStateColumn.ReadOnly = true;
            // 
            // sDeviceIdColumn
            // 
            this.sDeviceIdColumn.DataPropertyName = "DeviceId";
            this.sDeviceIdColumn.Frozen = true;
            resources.ApplyResources(this.sDeviceIdColumn, "sDeviceIdColumn");
            this.sDeviceIdColumn.Name = "sDeviceIdColumn";
            this.sDeviceIdColumn.ReadOnly = true;
            // 
            // sActivationCode
            // 
            this.sActivationCode.DataPropertyName = "ActivationCode";
            this.sActivationCode.Frozen = true;
            resources.ApplyResources(this.sActivationCode, "sActivationCode");
            this.sActivationCode.Name = "sActivationCode";
            this.sActivationCode.ReadOnly = true;
            // 
            // sEndDateColumn
            // 
            this.sEndDateColumn.DataPropertyName = "EndDate";
            this.sEndDateColumn.Frozen = true;
            resources.ApplyResources(this.sEndDateColumn, "sEndDateColumn");
            this.sEndDateColumn.Name = "sEndDateColumn";
            this.sEndDateColumn.ReadOnly = true;
            // 
            // sSupportUntilColumn
            // 
            this.sSupportUntilColumn.DataPropertyName = "SupportUntilDate";
            this.sSupportUntilColumn.Frozen = true;
            resources.ApplyResources(this.sSupportUntilColumn, "sSupportUntilColumn");
            this.sSupportUntilColumn.Name = "sSupportUntilColumn";
            this.sSupportUntilColumn.ReadOnly = true;
            // 
            // sRDPColumn
            // 
            this.sRDPColumn.DataPropertyName = "RDP";
            this.sRDPColumn.Frozen = true;
            resources.ApplyResources(this.sRDPColumn, "sRDPColumn");
            this.sRDPColumn.Name = "sRDPColumn";
            this.sRDPColumn.ReadOnly = true;
            this.sRDPColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sRDPColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // sOnlineColumn
            // 
            this.sOnlineColumn.DataPropertyName = "Online";
            this.sOnlineColumn.Frozen = true;
            resources.ApplyResources(this.sOnlineColumn, "sOnlineColumn");
            this.sOnlineColumn.Name = "sOnlineColumn";
            this.sOnlineColumn.ReadOnly = true;
            this.sOnlineColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sOnlineColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // sRfidColumn
            // 
            this.sRfidColumn.DataPropertyName = "RFID";
            this.sRfidColumn.Frozen = true;
            resources.ApplyResources(this.sRfidColumn, "sRfidColumn");
            this.sRfidColumn.Name = "sRfidColumn";
            this.sRfidColumn.ReadOnly = true;
            this.sRfidColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.sRfidColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // Checkmark
            // 
            this.Checkmark.DataPropertyName = "Checkmark";
            this.Checkmark.Frozen = true;
            resources.ApplyResources(this.Checkmark, "Checkmark");
            this.Checkmark.Name = "Checkmark";
            this.Checkmark.ReadOnly = true;
            this.Checkmark.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Checkmark.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // Print
            // 
            this.Print.DataPropertyName = "Print";
            this.Print.Frozen = true;
            resources.ApplyResources(this.Print, "Print");
            this.Print.Name = "Print";
            this.Print.ReadOnly = true;
            this.Print.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Print.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // KKMEnabled
            // 
            this.KKMEnabled.DataPropertyName = "KkmEnabled";
            this.KKMEnabled.Frozen = true;
            resources.ApplyResources(this.KKMEnabled, "KKMEnabled");
            this.KKMEnabled.Name = "KKMEnabled";
            this.KKMEnabled.ReadOnly = true;
            this.KKMEnabled.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.KKMEnabled.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // sAutoExchColumn
            // 
            this.sAutoExchColumn.DataPropertyName = "AutoExchange";
            resources.ApplyResources(this.sAutoExchColumn, "sAutoExchColumn");
            this.sAutoExchColumn.Name = "sAutoExchColumn";
            this.sAutoExchColumn.ReadOnly = true;
            // 
            // sStateColumn
            // 
            this.sStateColumn.DataPropertyName = "StateString";
            resources.ApplyResources(this.sStateColumn, "sStateColumn");
            this.sStateColumn.Name = "sStateColumn";
            this.sStateColumn.ReadOnly = true;
            // 
            // sExtSysColumn
            // 
            this.sExtSysColumn.DataPropertyName = "AvaibleExtSystems";
            this.sExtSysColumn.FillWeight = 350F;
            resources.ApplyResources(this.sExtSysColumn, "sExtSysColumn");
            this.sExtSysColumn.Name = "sExtSysColumn";
            this.sExtSysColumn.ReadOnly = true;
            // 
            // sFilePathColumn
            // 
            this.sFilePathColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.sFilePathColumn.DataPropertyName = "FilePath";
            resources.ApplyResources(this.sFilePathColumn, "sFilePathColumn");
            this.sFilePathColumn.Name = "sFilePathColumn";
            this.sFilePathColumn.ReadOnly = true;
            // 
            // contextMenuForLists
            // 
            this.contextMenuForLists.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.открытьРасположениеФайлаToolStripMenuItem,
            this.восстановитьЛицензиюToolStripMenuItem,
            this.копироватьЗначениеToolStripMenuItem,
            this.копироватьСообщениеToolStripMenuItem});
            this.contextMenuForLists.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuForLists, "contextMenuForLists");
            this.contextMenuForLists.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuForLists_Opening);
            // 
            // открытьРасположениеФайлаToolStripMenuItem
            // 
            resources.ApplyResources(this.открытьРасположениеФайлаToolStripMenuItem, "открытьРасположениеФайлаToolStripMenuItem");
            this.открытьРасположениеФайлаToolStripMenuItem.Name = "открытьРасположениеФайлаToolStripMenuItem";
            this.открытьРасположениеФайлаToolStripMenuItem.Click += new System.EventHandler(this.открытьРасположениеФайлаToolStripMenuItem_Click);
            // 
            // восстановитьЛицензиюToolStripMenuItem
            // 
            resources.ApplyResources(this.восстановитьЛицензиюToolStripMenuItem, "восстановитьЛицензиюToolStripMenuItem");
            this.восстановитьЛицензиюToolStripMenuItem.Name = "восстановитьЛицензиюToolStripMenuItem";
            this.восстановитьЛицензиюToolStripMenuItem.Click += new System.EventHandler(this.восстановитьЛицензиюToolStripMenuItem_Click);
            // 
            // копироватьЗначениеToolStripMenuItem
            // 
            resources.ApplyResources(this.копироватьЗначениеToolStripMenuItem, "копироватьЗначениеToolStripMenuItem");
            this.копироватьЗначениеToolStripMenuItem.Name = "копироватьЗначениеToolStripMenuItem";
            this.копироватьЗначениеToolStripMenuItem.Click += new System.EventHandler(this.копироватьЗначениеToolStripMenuItem_Click);
            // 
            // копироватьСообщениеToolStripMenuItem
            // 
            resources.ApplyResources(this.копироватьСообщениеToolStripMenuItem, "копироватьСообщениеToolStripMenuItem");
            this.копироватьСообщениеToolStripMenuItem.Name = "копироватьСообщениеToolStripMenuItem";
            this.копироватьСообщениеToolStripMenuItem.Click += new System.EventHandler(this.копироватьСообщениеToolStripMenuItem_Click);
            // 
            // refreshInSimpleMode
            // 
            this.refreshInSimpleMode.BackColor = System.Drawing.Color.Transparent;
            this.refreshInSimpleMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.refreshInSimpleMode, "refreshInSimpleMode");
            this.refreshInSimpleMode.Name = "refreshInSimpleMode";
            this.refreshInSimpleMode.UseVisualStyleBackColor = false;
            this.refreshInSimpleMode.Click += new System.EventHandler(this.refreshInSimpleMode_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.Transparent;
            this.button1.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // GoToComplex
            // 
            this.GoToComplex.BackColor = System.Drawing.Color.Transparent;
            this.GoToComplex.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.GoToComplex, "GoToComplex");
            this.GoToComplex.Name = "GoToComplex";
            this.GoToComplex.UseVisualStyleBackColor = false;
            this.GoToComplex.Click += new System.EventHandler(this.button6_Click);
            // 
            // OpenFolderInSimpleMode
            // 
            this.OpenFolderInSimpleMode.BackColor = System.Drawing.Color.Transparent;
            this.OpenFolderInSimpleMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.OpenFolderInSimpleMode, "OpenFolderInSimpleMode");
            this.OpenFolderInSimpleMode.Name = "OpenFolderInSimpleMode";
            this.OpenFolderInSimpleMode.UseVisualStyleBackColor = false;
            this.OpenFolderInSimpleMode.Click += new System.EventHandler(this.button5_Click);
            // 
            // AddLicenseInSimpleMode
            // 
            this.AddLicenseInSimpleMode.BackColor = System.Drawing.Color.Transparent;
            this.AddLicenseInSimpleMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.AddLicenseInSimpleMode, "AddLicenseInSimpleMode");
            this.AddLicenseInSimpleMode.Name = "AddLicenseInSimpleMode";
            this.AddLicenseInSimpleMode.UseVisualStyleBackColor = false;
            this.AddLicenseInSimpleMode.Click += new System.EventHandler(this.button4_Click);
            // 
            // contextMenuForString
            // 
            this.contextMenuForString.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.копироватьСообщениеToolStripMenuItem1});
            this.contextMenuForString.Name = "contextMenuForString";
            resources.ApplyResources(this.contextMenuForString, "contextMenuForString");
            this.contextMenuForString.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuForString_Closing);
            this.contextMenuForString.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuForString_Opening);
            // 
            // копироватьСообщениеToolStripMenuItem1
            // 
            resources.ApplyResources(this.копироватьСообщениеToolStripMenuItem1, "копироватьСообщениеToolStripMenuItem1");
            this.копироватьСообщениеToolStripMenuItem1.Name = "копироватьСообщениеToolStripMenuItem1";
            this.копироватьСообщениеToolStripMenuItem1.Click += new System.EventHandler(this.копироватьСообщениеToolStripMenuItem1_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "clear");
            this.imageList1.Images.SetKeyName(1, "infor");
            this.imageList1.Images.SetKeyName(2, "attention");
            this.imageList1.Images.SetKeyName(3, "error");
            this.imageList1.Images.SetKeyName(4, "ok");
            // 
            // labelHeader
            // 
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this.labelHeader.Name = "labelHeader";
            // 
            // devicePanel
            // 
            resources.ApplyResources(this.devicePanel, "devicePanel");
            this.devicePanel.Controls.Add(this.supportLink);
            this.devicePanel.Controls.Add(this.button3);
            this.devicePanel.Controls.Add(this.copyToBufferButton);
            this.devicePanel.Controls.Add(this.deviceStatusLabel);
            this.devicePanel.Controls.Add(this.deviceCodeTextBox);
            this.devicePanel.Controls.Add(this.deviceLicenseStatus);
            this.devicePanel.Controls.Add(this.deviceCode);
            this.devicePanel.Name = "devicePanel";
            // 
            // supportLink
            // 
            resources.ApplyResources(this.supportLink, "supportLink");
            this.supportLink.Name = "supportLink";
            this.supportLink.TabStop = true;
            this.supportLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.supportLink_LinkClicked);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.BackColor = System.Drawing.SystemColors.Window;
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click_3);
            // 
            // copyToBufferButton
            // 
            resources.ApplyResources(this.copyToBufferButton, "copyToBufferButton");
            this.copyToBufferButton.Name = "copyToBufferButton";
            this.copyToBufferButton.UseVisualStyleBackColor = true;
            this.copyToBufferButton.Click += new System.EventHandler(this.copyToBufferButton_Click);
            // 
            // deviceStatusLabel
            // 
            resources.ApplyResources(this.deviceStatusLabel, "deviceStatusLabel");
            this.deviceStatusLabel.Name = "deviceStatusLabel";
            // 
            // deviceCodeTextBox
            // 
            resources.ApplyResources(this.deviceCodeTextBox, "deviceCodeTextBox");
            this.deviceCodeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.deviceCodeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.deviceCodeTextBox.Name = "deviceCodeTextBox";
            this.deviceCodeTextBox.ReadOnly = true;
            // 
            // deviceLicenseStatus
            // 
            resources.ApplyResources(this.deviceLicenseStatus, "deviceLicenseStatus");
            this.deviceLicenseStatus.Name = "deviceLicenseStatus";
            // 
            // deviceCode
            // 
            resources.ApplyResources(this.deviceCode, "deviceCode");
            this.deviceCode.Name = "deviceCode";
            // 
            // noactiveSyncPanel
            // 
            resources.ApplyResources(this.noactiveSyncPanel, "noactiveSyncPanel");
            this.noactiveSyncPanel.Controls.Add(this.activeSyncLinkLabel);
            this.noactiveSyncPanel.Controls.Add(this.label22);
            this.noactiveSyncPanel.Name = "noactiveSyncPanel";
            // 
            // activeSyncLinkLabel
            // 
            this.activeSyncLinkLabel.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.activeSyncLinkLabel, "activeSyncLinkLabel");
            this.activeSyncLinkLabel.LinkColor = System.Drawing.Color.Blue;
            this.activeSyncLinkLabel.Name = "activeSyncLinkLabel";
            this.activeSyncLinkLabel.TabStop = true;
            this.activeSyncLinkLabel.VisitedLinkColor = System.Drawing.Color.Blue;
            this.activeSyncLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.activeSyncLinkLabel_LinkClicked);
            // 
            // label22
            // 
            resources.ApplyResources(this.label22, "label22");
            this.label22.ForeColor = System.Drawing.Color.Red;
            this.label22.Name = "label22";
            // 
            // timer1
            // 
            this.timer1.Interval = 2000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // waitPanel
            // 
            resources.ApplyResources(this.waitPanel, "waitPanel");
            this.waitPanel.Controls.Add(this.waitLabel);
            this.waitPanel.Controls.Add(this.loadingCircle1);
            this.waitPanel.Name = "waitPanel";
            // 
            // waitLabel
            // 
            resources.ApplyResources(this.waitLabel, "waitLabel");
            this.waitLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.waitLabel.ForeColor = System.Drawing.Color.DodgerBlue;
            this.waitLabel.Name = "waitLabel";
            // 
            // loadingCircle1
            // 
            this.loadingCircle1.Active = true;
            resources.ApplyResources(this.loadingCircle1, "loadingCircle1");
            this.loadingCircle1.BackColor = System.Drawing.Color.Transparent;
            this.loadingCircle1.Color = System.Drawing.Color.DimGray;
            this.loadingCircle1.InnerCircleRadius = 5;
            this.loadingCircle1.Name = "loadingCircle1";
            this.loadingCircle1.NumberSpoke = 12;
            this.loadingCircle1.OuterCircleRadius = 11;
            this.loadingCircle1.RotationSpeed = 100;
            this.loadingCircle1.SpokeThickness = 2;
            this.loadingCircle1.StylePreset = MRG.Controls.UI.LoadingCircle.StylePresets.MacOSX;
            // 
            // complexModePanel
            // 
            resources.ApplyResources(this.complexModePanel, "complexModePanel");
            this.complexModePanel.Controls.Add(this.toCSV2Button);
            this.complexModePanel.Controls.Add(this.fullGridView);
            this.complexModePanel.Controls.Add(this.refreshInComplexMode);
            this.complexModePanel.Controls.Add(this.label1);
            this.complexModePanel.Controls.Add(this.button2);
            this.complexModePanel.Controls.Add(this.OpenFolderInComplexMode);
            this.complexModePanel.Controls.Add(this.AddLicenseInComplexMode);
            this.complexModePanel.Controls.Add(this.toSimpleMode);
            this.complexModePanel.Name = "complexModePanel";
            this.complexModePanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.complexModePanel_MouseClick);
            // 
            // toCSV2Button
            // 
            this.toCSV2Button.BackColor = System.Drawing.Color.Transparent;
            this.toCSV2Button.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.toCSV2Button, "toCSV2Button");
            this.toCSV2Button.Name = "toCSV2Button";
            this.toCSV2Button.UseVisualStyleBackColor = false;
            this.toCSV2Button.Click += new System.EventHandler(this.ToCSVButton_Click);
            // 
            // fullGridView
            // 
            this.fullGridView.AllowUserToAddRows = false;
            this.fullGridView.AllowUserToDeleteRows = false;
            this.fullGridView.AllowUserToResizeRows = false;
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.WhiteSmoke;
            this.fullGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            resources.ApplyResources(this.fullGridView, "fullGridView");
            this.fullGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.fullGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.fullGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.fullGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewImageColumn1,
            this.fDeviceIdColumn,
            this.fActivationCode,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3,
            this.fAppColumn,
            this.dataGridViewImageColumn2,
            this.fOnlineColumn,
            this.dataGridViewImageColumn4,
            this.dataGridViewImageColumn3,
            this.fPrintCol,
            this.fKkmEnabled,
            this.fAutoExchColumn,
            this.dataGridViewTextBoxColumn4,
            this.fExtSysColumn,
            this.dataGridViewTextBoxColumn6});
            this.fullGridView.ContextMenuStrip = this.contextMenuForLists;
            this.fullGridView.MultiSelect = false;
            this.fullGridView.Name = "fullGridView";
            this.fullGridView.ReadOnly = true;
            this.fullGridView.RowHeadersVisible = false;
            this.fullGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.fullGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.simpleGridView_CellFormatting);
            this.fullGridView.SelectionChanged += new System.EventHandler(this.fullGridView_SelectionChanged);
            this.fullGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.fullGridView_MouseDown);
            // 
            // dataGridViewImageColumn1
            // 
            this.dataGridViewImageColumn1.DataPropertyName = "StatusImage";
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewImageColumn1.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewImageColumn1.Frozen = true;
            resources.ApplyResources(this.dataGridViewImageColumn1, "dataGridViewImageColumn1");
            this.dataGridViewImageColumn1.Name = "dataGridViewImageColumn1";
            this.dataGridViewImageColumn1.ReadOnly = true;
            // 
            // fDeviceIdColumn
            // 
            this.fDeviceIdColumn.DataPropertyName = "DeviceId";
            this.fDeviceIdColumn.Frozen = true;
            resources.ApplyResources(this.fDeviceIdColumn, "fDeviceIdColumn");
            this.fDeviceIdColumn.Name = "fDeviceIdColumn";
            this.fDeviceIdColumn.ReadOnly = true;
            // 
            // fActivationCode
            // 
            this.fActivationCode.DataPropertyName = "ActivationCodeFull";
            this.fActivationCode.Frozen = true;
            resources.ApplyResources(this.fActivationCode, "fActivationCode");
            this.fActivationCode.Name = "fActivationCode";
            this.fActivationCode.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "EndDateFull";
            this.dataGridViewTextBoxColumn2.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "SupportUntilDateFull";
            this.dataGridViewTextBoxColumn3.Frozen = true;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            // 
            // fAppColumn
            // 
            this.fAppColumn.DataPropertyName = "Application";
            this.fAppColumn.Frozen = true;
            resources.ApplyResources(this.fAppColumn, "fAppColumn");
            this.fAppColumn.Name = "fAppColumn";
            this.fAppColumn.ReadOnly = true;
            // 
            // dataGridViewImageColumn2
            // 
            this.dataGridViewImageColumn2.DataPropertyName = "RDPFull";
            this.dataGridViewImageColumn2.Frozen = true;
            resources.ApplyResources(this.dataGridViewImageColumn2, "dataGridViewImageColumn2");
            this.dataGridViewImageColumn2.Name = "dataGridViewImageColumn2";
            this.dataGridViewImageColumn2.ReadOnly = true;
            this.dataGridViewImageColumn2.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewImageColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // fOnlineColumn
            // 
            this.fOnlineColumn.DataPropertyName = "OnlineFull";
            this.fOnlineColumn.Frozen = true;
            resources.ApplyResources(this.fOnlineColumn, "fOnlineColumn");
            this.fOnlineColumn.Name = "fOnlineColumn";
            this.fOnlineColumn.ReadOnly = true;
            this.fOnlineColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.fOnlineColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewImageColumn4
            // 
            this.dataGridViewImageColumn4.DataPropertyName = "RFIDFull";
            this.dataGridViewImageColumn4.Frozen = true;
            resources.ApplyResources(this.dataGridViewImageColumn4, "dataGridViewImageColumn4");
            this.dataGridViewImageColumn4.Name = "dataGridViewImageColumn4";
            this.dataGridViewImageColumn4.ReadOnly = true;
            this.dataGridViewImageColumn4.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.dataGridViewImageColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewImageColumn3
            // 
            this.dataGridViewImageColumn3.DataPropertyName = "CheckmarkFull";
            this.dataGridViewImageColumn3.Frozen = true;
            resources.ApplyResources(this.dataGridViewImageColumn3, "dataGridViewImageColumn3");
            this.dataGridViewImageColumn3.Name = "dataGridViewImageColumn3";
            this.dataGridViewImageColumn3.ReadOnly = true;
            this.dataGridViewImageColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // fPrintCol
            // 
            this.fPrintCol.DataPropertyName = "PrintFull";
            this.fPrintCol.Frozen = true;
            resources.ApplyResources(this.fPrintCol, "fPrintCol");
            this.fPrintCol.Name = "fPrintCol";
            this.fPrintCol.ReadOnly = true;
            this.fPrintCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // fKkmEnabled
            // 
            this.fKkmEnabled.DataPropertyName = "KkmEnabledFull";
            this.fKkmEnabled.Frozen = true;
            resources.ApplyResources(this.fKkmEnabled, "fKkmEnabled");
            this.fKkmEnabled.Name = "fKkmEnabled";
            this.fKkmEnabled.ReadOnly = true;
            this.fKkmEnabled.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // fAutoExchColumn
            // 
            this.fAutoExchColumn.DataPropertyName = "AutoExchangeFull";
            resources.ApplyResources(this.fAutoExchColumn, "fAutoExchColumn");
            this.fAutoExchColumn.Name = "fAutoExchColumn";
            this.fAutoExchColumn.ReadOnly = true;
            this.fAutoExchColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.DataPropertyName = "StateString";
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            // 
            // fExtSysColumn
            // 
            this.fExtSysColumn.DataPropertyName = "AvaibleExtSystemsFull";
            this.fExtSysColumn.FillWeight = 350F;
            resources.ApplyResources(this.fExtSysColumn, "fExtSysColumn");
            this.fExtSysColumn.Name = "fExtSysColumn";
            this.fExtSysColumn.ReadOnly = true;
            // 
            // dataGridViewTextBoxColumn6
            // 
            this.dataGridViewTextBoxColumn6.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn6.DataPropertyName = "FilePath";
            resources.ApplyResources(this.dataGridViewTextBoxColumn6, "dataGridViewTextBoxColumn6");
            this.dataGridViewTextBoxColumn6.Name = "dataGridViewTextBoxColumn6";
            this.dataGridViewTextBoxColumn6.ReadOnly = true;
            // 
            // refreshInComplexMode
            // 
            this.refreshInComplexMode.BackColor = System.Drawing.Color.Transparent;
            this.refreshInComplexMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.refreshInComplexMode, "refreshInComplexMode");
            this.refreshInComplexMode.Name = "refreshInComplexMode";
            this.refreshInComplexMode.UseVisualStyleBackColor = false;
            this.refreshInComplexMode.Click += new System.EventHandler(this.button3_Click_2);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.label1.Name = "label1";
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.button2, "button2");
            this.button2.FlatAppearance.BorderSize = 0;
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = false;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // OpenFolderInComplexMode
            // 
            this.OpenFolderInComplexMode.BackColor = System.Drawing.Color.Transparent;
            this.OpenFolderInComplexMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.OpenFolderInComplexMode, "OpenFolderInComplexMode");
            this.OpenFolderInComplexMode.Name = "OpenFolderInComplexMode";
            this.OpenFolderInComplexMode.UseVisualStyleBackColor = false;
            this.OpenFolderInComplexMode.Click += new System.EventHandler(this.button5_Click);
            // 
            // AddLicenseInComplexMode
            // 
            this.AddLicenseInComplexMode.BackColor = System.Drawing.Color.Transparent;
            this.AddLicenseInComplexMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.AddLicenseInComplexMode, "AddLicenseInComplexMode");
            this.AddLicenseInComplexMode.Name = "AddLicenseInComplexMode";
            this.AddLicenseInComplexMode.UseVisualStyleBackColor = false;
            this.AddLicenseInComplexMode.Click += new System.EventHandler(this.button2_Click);
            // 
            // toSimpleMode
            // 
            this.toSimpleMode.BackColor = System.Drawing.Color.Transparent;
            this.toSimpleMode.FlatAppearance.BorderSize = 0;
            resources.ApplyResources(this.toSimpleMode, "toSimpleMode");
            this.toSimpleMode.Name = "toSimpleMode";
            this.toSimpleMode.UseVisualStyleBackColor = false;
            this.toSimpleMode.Click += new System.EventHandler(this.toSimpleMode_Click);
            // 
            // GetLicense
            // 
            this.GetLicense.BackColor = System.Drawing.Color.DodgerBlue;
            resources.ApplyResources(this.GetLicense, "GetLicense");
            this.GetLicense.ForeColor = System.Drawing.Color.White;
            this.GetLicense.Name = "GetLicense";
            this.GetLicense.UseVisualStyleBackColor = false;
            this.GetLicense.Click += new System.EventHandler(this.GetLicense_Click);
            // 
            // toolTip2
            // 
            this.toolTip2.AutoPopDelay = 1;
            this.toolTip2.InitialDelay = 5000000;
            this.toolTip2.ReshowDelay = 1000000;
            // 
            // menuStrip1
            // 
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.рассширеToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // рассширеToolStripMenuItem
            // 
            this.рассширеToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.goToComplexMenuStrip,
            this.goToSimpleMenuStrip,
            this.helpMenuStrip});
            resources.ApplyResources(this.рассширеToolStripMenuItem, "рассширеToolStripMenuItem");
            this.рассширеToolStripMenuItem.Name = "рассширеToolStripMenuItem";
            // 
            // goToComplexMenuStrip
            // 
            resources.ApplyResources(this.goToComplexMenuStrip, "goToComplexMenuStrip");
            this.goToComplexMenuStrip.Name = "goToComplexMenuStrip";
            this.goToComplexMenuStrip.Click += new System.EventHandler(this.перейтиВОбычныйРежимToolStripMenuItem_Click);
            // 
            // goToSimpleMenuStrip
            // 
            resources.ApplyResources(this.goToSimpleMenuStrip, "goToSimpleMenuStrip");
            this.goToSimpleMenuStrip.Name = "goToSimpleMenuStrip";
            this.goToSimpleMenuStrip.Click += new System.EventHandler(this.перейтиВОбычныйРежимToolStripMenuItem1_Click);
            // 
            // helpMenuStrip
            // 
            resources.ApplyResources(this.helpMenuStrip, "helpMenuStrip");
            this.helpMenuStrip.Name = "helpMenuStrip";
            this.helpMenuStrip.Click += new System.EventHandler(this.helpMenuStrip_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.ContextMenuStrip = this.contextMenuForString;
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.Color.Transparent;
            this.statusLabel.Name = "statusLabel";
            resources.ApplyResources(this.statusLabel, "statusLabel");
            // 
            // MainForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.complexModePanel);
            this.Controls.Add(this.simpleModePanel);
            this.Controls.Add(this.devicePanel);
            this.Controls.Add(this.waitPanel);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.noactiveSyncPanel);
            this.Controls.Add(this.labelHeader);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.GetLicense);
            this.Name = "MainForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.simpleModePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.simpleGridView)).EndInit();
            this.contextMenuForLists.ResumeLayout(false);
            this.contextMenuForString.ResumeLayout(false);
            this.devicePanel.ResumeLayout(false);
            this.devicePanel.PerformLayout();
            this.noactiveSyncPanel.ResumeLayout(false);
            this.waitPanel.ResumeLayout(false);
            this.complexModePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fullGridView)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
