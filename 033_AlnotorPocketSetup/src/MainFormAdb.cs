/*
 * Runs a Windows Forms setup window that prepares a connected Windows Mobile device and writes the
 * client's .exe.config file. After the first activation, a worker thread waits one second and then
 * moves all startup work onto the UI thread. That work checks the sync host's user and the admin
 * rights, loads saved settings into the controls, lists presets and configurations, sets a device
 * security policy and matches the device against preset model rules. Shared fields cache device
 * system info, hold the loaded configuration and collect extra config sections. SaveAppSettings
 * later writes those sections back, mapping each control to the keys LoadAppSettings read.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Alnotor.Warehouse;
using Alnotor.DataCollection.Xml;
using System;
using System.Devices;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Alnotor.PocketSetup;
using Alnotor.Infrastructure;
using Special.Configuration;
using MultiLang;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Management;
using System.Xml;

namespace Alnotor.PocketSetup
{
	public partial class MainFormAdb : System.Windows.Forms.Form
	{
        /// <summary>
        /// Its meaning follows _mode. FillConfigs treats it as an application instance id in AppId
        /// mode and as a folder or server path in the other modes.
        /// </summary>
        private string	_strPath;
		private Mode	_mode;
        private string oemInfoValue;
        private string platformTypeValue;
        private string platformNameValue;
        private Special.Configuration.ConfigurationFile config;
        private const string HKLM = "\\HKLM\\";
        private Regex goodFiles;
        private Regex badFiles;
        private DataStorage service;
        private Alnotor.Infrastructure.AppInstance selectedInstance;
        private Alnotor.Warehouse.Environment currentEnvironment;
        private Alnotor.Warehouse.Authorization currentAutorization;
        private bool terminalAvaible;
        private DynamicLinksProvider linksProvider;
        private static XmlSerializer _xmlSerializer;
        private bool stopCheckAndroidDevice;
        private string packageNameApk;
        private ProcessFormAdb processForm;
        private WebClientTimeout webClient;
        private ManualResetEventSlim eventM;
        private bool cancelled;
        private CancellationTokenSource cancel;
        private ManualResetEvent mre = new ManualResetEvent(false);

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel waitPanel;
        private MRG.Controls.UI.LoadingCircle loadingCircle1;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Panel installPanel;
        private System.Windows.Forms.Panel infoPanel;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ComboBox presetsBox;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.Button copyToBufferButton;
        private System.Windows.Forms.TextBox deviceCodeTextBox;
        private System.Windows.Forms.Button getDeviceCodeButton;
        private System.Windows.Forms.Label waitLabel;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.Panel configPropsPanel;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Panel configSelectPanel;
        private System.Windows.Forms.ComboBox chooseConfigComboBox;
        private System.Windows.Forms.Label configDescrLabel;
        private System.Windows.Forms.Label configDateLabel;
        private System.Windows.Forms.Label configAuthorLabel;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.Button setupButton;
        private System.Windows.Forms.Button exitButton;
        private System.Windows.Forms.PictureBox tsdPictureBox;
        private System.Windows.Forms.Panel simplePropsPanel;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.RadioButton modPathButton;
        private System.Windows.Forms.RadioButton defaultPathButton;
        private System.Windows.Forms.ComboBox whdocsBox;
        private System.Windows.Forms.Button advOpsButton;
        private System.Windows.Forms.GroupBox serverConfigBox;
        private System.Windows.Forms.ComboBox webServiceUrlTextBox;
        private System.Windows.Forms.Button checkConnectionButton;
        private System.Windows.Forms.CheckBox nomenuBox;
        private System.Windows.Forms.CheckBox kioskBox;
        private System.Windows.Forms.Panel advPropsPanel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel advServerPropsPanel;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.NumericUpDown delayConnectionBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.NumericUpDown syncOnlineBox;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox checkConnectionBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox syncTimeBox;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox networkNameBox;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox domainTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox userTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox pswdTextBox;
        private System.Windows.Forms.TextBox proxyTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox butGroup;
        private System.Windows.Forms.ComboBox changeUserBox;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.ComboBox enterComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox blockWindowBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox escComboBox;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox soundsBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.NumericUpDown vibrateDeviceBox;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.CheckBox vibrateBox;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox processLogBox;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.ComboBox versionBox;
        private System.Windows.Forms.CheckBox blockBox;
        private System.Windows.Forms.CheckBox autorunBox;
        private MRG.Controls.UI.LoadingCircle loadConfigCircle;
        private System.Windows.Forms.Label notFoundDeviceLabel;
        private System.Windows.Forms.Panel noactiveSyncPanel;
        private System.Windows.Forms.LinkLabel activeSyncLinkLabel;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.LinkLabel deviceManager64LinkLabel;
        private System.Windows.Forms.LinkLabel deviceManager32LinkLabel;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Button addinsButton;
        private System.Windows.Forms.CheckBox gzipBox;
        private System.Windows.Forms.ComboBox msServerIpBox;
        private System.Windows.Forms.Label msIpLabel;
        private System.Windows.Forms.Panel androidPanel;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox pictureBox5;
        private System.Windows.Forms.PictureBox pictureBox4;
        private System.Windows.Forms.LinkLabel linkLabel4;
        private System.Windows.Forms.LinkLabel linkLabel6;
        private System.Windows.Forms.LinkLabel linkLabel5;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.PictureBox pictureBox7;
        private System.Windows.Forms.PictureBox pictureBox6;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.CheckBox checkBoxAutoRun;
        private System.Windows.Forms.CheckBox checkBoxKiosk;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.Panel panelNoAdb;
        private System.Windows.Forms.LinkLabel linkLabelGotoHelpADB;
        private System.Windows.Forms.Button buttonInstallAdb;
        private MRG.Controls.UI.LoadingCircle loadingCircleAdbInstall;

        /// <summary>
        /// Reports whether the current user is an administrator. CheckAdminRights treats an
        /// exception from this call as success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern bool IsUserAnAdmin();

        /// <summary>
        /// InitializeComponent must run first because ManualInitialize configures the loading
        /// circles, panels and button that it creates.
        /// </summary>
        public MainFormAdb(string strPath, Mode mode)
        {
            _strPath = strPath;
            _mode = mode;
            InitializeComponent();
            ManualInitialize();
        }

        #region Serialization
        /// <summary>
        /// Built once on first access and shared by every MainFormAdb. The SerializationContext
        /// registrations are global and run only on that first access, so changes here take effect
        /// once per process.
        /// </summary>
        public static XmlSerializer Serializer
        {
            get
            {
                if (_xmlSerializer == null)
                {
                    SerializationContext.RegisteredAssemblies.Add(typeof(int).Assembly);
                    SerializationContext.RegisteredAssemblies.Add(typeof(Uri).Assembly);

                    SerializationContext.TryOutNamespaces.Add("Alnotor.Warehouse");
                    SerializationContext.TryOutNamespaces.Add("Alnotor.DataCollection");
                    SerializationContext.TryOutNamespaces.Add("System.Collections");
                    SerializationContext.TryOutNamespaces.Add("System.Collections.Specialized");

                    SerializationContext.DefaultReader = new XmlSerializationReader(System.IO.Path.GetTempPath());

                    _xmlSerializer = new XmlSerializer();
                    _xmlSerializer.TypeProvider.AddAssembly(typeof(WarehouseModelReference).Assembly);
                }
                return _xmlSerializer;
            }
        }
        #endregion Serialization

        /// <summary>
        /// Written as the wakeuphandling app setting on save. LoadAppSettings resets it to true
        /// before reading the file, so a missing or unparsable value means true.
        /// </summary>
        private bool wakeuphandling = true;
        /// <summary>
        /// When non-empty, SaveAppSettings asks for confirmation if the chosen documents location
        /// differs from this path. When empty, no documents warning is ever shown.
        /// </summary>
        private string recommendedDocPath = "";

		/// <summary>
		/// Starts with the wait panel in front and the main panel hidden. OnStartedAsync swaps them
		/// only when TerminalAvailable reports a Windows device.
		/// </summary>
		private void ManualInitialize()
		{
            loadingCircle1.InnerCircleRadius = 22;
            loadingCircle1.OuterCircleRadius = 46;
            loadingCircle1.SpokeThickness = 9;

            loadConfigCircle.InnerCircleRadius=12;
            loadConfigCircle.OuterCircleRadius=20;
            loadConfigCircle.SpokeThickness=4;

            mainPanel.Visible = false;
            waitPanel.Visible = true;

            addinsButton.Visible = AddinsAvaible(); 
		}

        /// <summary>
        /// Finds the owner of the sync host process, trying wcescomm first and then wmdc. It asks
        /// WMI's Win32_Process.GetOwner about the first matching process. GetOwner fills the
        /// two-slot args array with user then domain, and only the user part is returned. No
        /// process, no WMI row, a null owner or any exception all yield an empty string.
        /// </summary>
        private string GetActiveSyncUserName()
        {
            string result = "";
            try
            {
                Process[] ps = Process.GetProcessesByName("wcescomm");
                if (ps.Length ==0)
                {
                    ps = Process.GetProcessesByName("wmdc");
                    if (ps.Length==0)
                    {
                        return "";
                    }
                }
                // Only the first process found is checked, even if several instances run under
                // different users.
                Process p = ps[0];
            
                ObjectQuery oquery = new System.Management.ObjectQuery("Select * from Win32_Process Where ProcessID = '" + p.Id.ToString() + "'");
            
                ManagementObjectSearcher mosearcher = new ManagementObjectSearcher(oquery);

                if (mosearcher.Get().Count == 0)
                {
                    return "";
                }
                // The return sits inside the loop, so only the first WMI result is used.
                foreach (ManagementObject moc in mosearcher.Get())
                {
                    string[] args = new string[2];
                    moc.InvokeMethod("GetOwner", args);
                    result = args[0];
                    if (result == null)
                    {
                        result = string.Empty;
                    }
                    return result;
                }
            }
            catch
            {
                return result;
            }
			return result;
        }

        /// <summary>
        /// Declared nullable, but FindDeviceConfig resets it to false before each scan. Within a
        /// scan it only takes the result of the existence check or copy done in
        /// CheckModelElementForDevice.
        /// </summary>
        private bool? getsysinfoExist = false;

        /// <summary>
        /// Raw app-setting values carried from LoadAppSettings to SaveAppSettings without a control
        /// of their own. checkAfterSave and askAboutAutorun are written back only when non-empty.
        /// </summary>
        private string checkAfterSave="";
        private string askAboutAutorun="";
        private string folderBasedExchangeVal="";
        private string storageMemoryAllocationVal = "";
        private string screenMode = "";
        private string memoryWarnings="";
        /// <summary>
        /// Appended as the port by FormatWebServiceAddress when the entered host has no colon and
        /// this value is not empty.
        /// </summary>
        private string defaultPort="";
        private string connectionType="";

        private bool installResources=true;

        private bool alternativeFramework = false;

        private bool commonShowServerPath = false;

        private bool commonInstallResources = false;
        
        private int bytesInSec = 0;

        /// <summary>
        /// Hold the non-appSettings sections read from CommonSettings.config (differentSections)
        /// and from the device config file (differentDeviceSections). SaveAppSettings joins both
        /// lists into the saved file, common sections first.
        /// </summary>
        private List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection> differentSections = new List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection>();
        private List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection> differentDeviceSections = new List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection>();

        /// <summary>
        /// Compares the installer's user, in DOMAIN\name form, with the bare name of the sync
        /// host's owner by a case-insensitive suffix test; for example "CORP\operator" ends with
        /// "operator". On a mismatch, a Yes/No dialog decides. If the sync user could not be found,
        /// its name is empty, EndsWith("") is true, and the check passes after only a log entry.
        /// </summary>
        private bool CompareUsers()
		{
            string activeUserName = "";
            string currentUserName = "";

            try
            {
                activeUserName = GetActiveSyncUserName();
                currentUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AQnqhQ-27", "Comparing users"), ex);
            }
            
            if (String.IsNullOrEmpty(activeUserName) || String.IsNullOrEmpty(currentUserName))
            {
                Log.Write(MultiLang.TR.Translate("AQnqiw-28", "Failed to compare the user who started the program and the user who started ActiveSync (Windows Mobile Device Center)."));
            }

            if (currentUserName.ToLower().EndsWith(activeUserName.ToLower()))
            {
                return true;
            }
            // The dialog shows the full current user name next to the bare sync user name.
            DialogResult res = MessageBox.Show(this, String.Format(MultiLang.TR.Translate("AQnqjQ-29","Installation is started by user {0}, and ActiveSync (Windows Mobile Device Center), by user {1}. User mismatch may lead to an error. Continue installation?"), currentUserName, activeUserName), MultiLang.TR.Translate("AQnqkQ-31","Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for administrators, and also when the native call throws, which is only
        /// logged. Otherwise it asks whether to continue anyway and returns that answer.
        /// </summary>
        private bool CheckAdminRights()
        {
            bool result = false;
            try
            {
                result = IsUserAnAdmin();
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AQnqjw-30","Check of administrator privileges"), ex);
                return true;
            }

            if (result)
            {
                return true;
            }
            DialogResult res = MessageBox.Show(MultiLang.TR.Translate("AQnqlA-32", "Installation started without administrator privileges. This may not be enough for successful installation. Continue installation?"), MultiLang.TR.Translate("AQnqkQ-31", "Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a fixed installer subfolder of the all-users application data folder, creating
        /// it on first use. LoadAppSettings and SaveAppSettings look for the client config here
        /// before falling back to the executable's folder.
        /// </summary>
        private string GetFilesPath()
        {
            string dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Alnotor\\ClientInstaller");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return dir;
        }
        
        /// <summary>
        /// Reads the default value of the App Paths entry for CEAPPMGR.EXE, first in the native
        /// registry view and then under Wow6432Node. An empty result means neither key exists or
        /// the value is missing: a null default value makes ToString throw, and the catch returns
        /// empty. OnStartedAsync treats empty as "no sync software".
        /// </summary>
        private string FindActiveSync()
        {
            RegistryKey key=null;
            try
            {
                key=Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\CEAPPMGR.EXE");
            }
            catch{}
            if (key==null)
            {
                try
                {
                    key=Registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\App Paths\\CEAPPMGR.EXE");
                }
                catch{}
                if (key==null)
                {
                    return "";
                }
            }
            try
            {
                return key.GetValue("").ToString();
            }
            catch
            {
                return "";
            }
            finally
            {
                // The finally closes the key on both the success path and the failing path.
                key.Close();
            }
        }

        /// <summary>
        /// Runs on the worker thread started by OnActivated. It sleeps one second, then does all
        /// startup inside Invoke because every step touches controls. A failure after the user
        /// checks is shown and logged, and the wait panel stays up. Declining either user check
        /// closes the form.
        /// </summary>
        private void OnStartedAsync()
        {
            Thread.Sleep(1000);
            this.Invoke(new ThreadStart(() =>
                {
                    try
                    {
                        TopMost = false;
                        string adb = FindActiveSync();
                        // With no sync software found, the no-sync panel is brought to the front
                        // and startup stops here. timer1 stays disabled.
                        if (String.IsNullOrEmpty(adb))
                        {
                            this.noactiveSyncPanel.Visible = true;
                            noactiveSyncPanel.BringToFront();
                            return;
                        }

                    }
                    catch
                    {
                        MessageBox.Show(this, MultiLang.TR.Translate("AQnqpw-33", "Initialization error. Try reinstalling Active Sync or Mobile Device Center."), this.Text);
                        return;
                    }
                    // These two checks run only after the sync software was found. Answering No to
                    // either warning closes the form.
                    if (!CompareUsers())
                    {
                        Close();
                        return;
                    }
                    if (!CheckAdminRights())
                    {
                        Close();
                        return;
                    }
                    this.Cursor = Cursors.AppStarting;
                    try
                    {
                        // The key lists must be filled before LoadAppSettings sets these boxes'
                        // Text from the saved key names.
                        FillButtonBox(escComboBox);
                        FillButtonBox(enterComboBox);
                        FillButtonBox(blockWindowBox);
                        FillButtonBox(changeUserBox);
                        LoadCommonConfigXml();
                        // The device config file is loaded first and CommonSettings.config second.
                        // LoadAppSettings mostly changes a control only for non-empty settings, so
                        // the common file's values win where present, and it becomes the one held
                        // in this.config.
                        LoadAppSettings("", true);
                        string appcfg = Path.Combine(Application.StartupPath, "CommonSettings.config");
                        if (File.Exists(appcfg))
                        {
                            LoadAppSettings(appcfg, false);
                        }
                        // Presets must be listed before FindDeviceConfig, which selects the
                        // detected preset by its name in presetsBox.
                        FillPresets();
                        FillConfigs();
                        SelectBaseFromList();
                        // The device security policy is written only when TerminalAvailable
                        // reports TSD_Type.Win. The same query is made again below to decide
                        // whether the main panel appears.
                        if (TerminalAvailable() == TSD_Type.Win)
                        {
                            SetSecurityFlags();
                        }

                        FindDeviceConfig();
                        if (presetsBox.Items.Count == 0)
                        {
                            presetsBox.Enabled = false;
                        }

                        if (TerminalAvailable() == TSD_Type.Win)
                        {
                            terminalAvaible = true;
                            UpdateDeviceCode(false);
                            mainPanel.Visible = true;
                            waitPanel.Visible = false;
                            androidPanel.Visible = false;
                            ShowMainState();
                        }
                        // The timer is started whether or not a Windows device was found.
                        timer1.Enabled = true;
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Arrow;
                        MessageBox.Show(this, MultiLang.TR.Translate("AQnqsg-34", "Initialization error:") + ex.Message);
                        if (Log.IsInitialized)
                        {
                            Log.Write(MultiLang.TR.Translate("AQnqtQ-35", "Initialization error."), ex);
                        }
                    }
                    Cursor = Cursors.Arrow;
                }));
        }

        /// <summary>
        /// Writes 1 to value 00001001 under Security\Policies\Policies in the first connected
        /// device's local-machine registry. If that write fails with native error 5, the operator
        /// is told to watch the device screen. A bundled SetSecurityFlag.bin is then copied to the
        /// device root as an executable and run with the path returned by CopyItsUtils, and both
        /// files are deleted afterwards. Other errors are logged, except native error 2 in the
        /// outer block.
        /// </summary>
        private void SetSecurityFlags()
        {
            RemoteDeviceManager devmgr = null;
            RemoteDevice rapi = null;
            RemoteDevice.DeviceRegistryKey policiesKey = null;
            try
            {
                devmgr = new RemoteDeviceManager();
                rapi = devmgr.Devices.FirstConnectedDevice;
                if (rapi == null)
                {
                    throw new Exception(MultiLang.TR.Translate("AQnqtw-36", "RAPI not connected"));
                }
                policiesKey = rapi.DeviceRegistryLocalMachine.OpenSubKey("Security\\Policies\\Policies");
                if (policiesKey != null)
                {
                    try
                    {
                        policiesKey.SetValue("00001001", 1);
                    }
                    catch (RapiException rex)
                    {
                        // Only native error 5 switches to the on-device route. Any other RAPI
                        // error is rethrown here and then logged by the catch just below.
                        if (rex.NativeErrorCode != 5)
                        {
                            throw;
                        }
                        MessageBox.Show(this, MultiLang.TR.Translate("AQnqwA-38", "After this message is closed, look at your mobile device screen!\r\nIf any question appears, answer yes to ensure further successful installation of ZalvaVik client."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                        string localDir = Path.GetDirectoryName(codeBase.LocalPath);
                        string localFile = Path.Combine(localDir, "SetSecurityFlag.bin");
                        string deviceFile = "\\SetSecurityFlag.exe";
                        string utilsPath = CopyItsUtils(rapi);
                        rapi.CopyFileToDevice(localFile, deviceFile, true);
                        rapi.CreateProcess(deviceFile, null, ProcessCreationFlags.None, true, utilsPath);
                        try
                        {
                            rapi.DeleteFile(deviceFile);
                            rapi.DeleteFile(utilsPath);
                        }
                        catch (RapiException deleteEx)
                        {
                            Log.Write(deleteEx);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
            }
            catch (RapiException rex)
            {
                // Native error 2 is dropped silently, and any other RAPI error is logged.
                if (rex.NativeErrorCode != 2)
                {
                    Log.Write(rex);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                // Device and manager are disposed in separate try blocks, so a failure disposing
                // one still disposes the other. The policy key is closed last.
                try
                {
                    if (rapi != null)
                    {
                        rapi.Dispose();
                        rapi = null;
                    }
                }
                catch
                {
                }
                try
                {
                    if (devmgr != null)
                    {
                        devmgr.Dispose();
                        devmgr = null;
                    }
                }
                catch
                {
                }
                if (policiesKey != null)
                {
                    policiesKey.Close();
                }
            }
        }

        /// <summary>
        /// The startup runs only on the first activation. Later activations return without calling
        /// the base method.
        /// </summary>
        bool firstActivate = true;
        protected override void OnActivated(EventArgs e)
        {
            if (firstActivate)
            {
                base.OnActivated(e);

                firstActivate = false;
                // Startup runs on a separate thread so the activation handler returns at once;
                // OnStartedAsync marshals back to the UI thread itself.
                Thread t = new Thread(OnStartedAsync);
                t.Start();
            }
        }

        /// <summary>
        /// Adds an empty entry, meaning no key assigned, then every Keys value. Settings store the
        /// box Text, so these entries show as the enum names that LoadAppSettings puts back into
        /// Text.
        /// </summary>
        private void FillButtonBox(ComboBox box)
        {
            box.Items.Add("");
            Keys[] keys = Enum.GetValues(typeof(Keys)) as Keys[];
            foreach (Keys k in keys)
            {
                box.Items.Add(k);
            }
        }

        /// <summary>
        /// Lists the base names of Presets files whose extension is exactly ".config". The string
        /// comparison is ordinal, so ".CONFIG" files are skipped. A missing Presets folder leaves
        /// the list empty, which makes OnStartedAsync disable the box.
        /// </summary>
        private void FillPresets()
        {
            string presetdir = Path.Combine(Application.StartupPath, "Presets");
            DirectoryInfo di = new DirectoryInfo(presetdir);
            if (!di.Exists)
            {
                return;
            }
            FileInfo[] ffs = di.GetFiles();
            foreach (FileInfo fi in ffs)
            {
                if (fi.Extension == ".config")
                {
                    presetsBox.Items.Add(Path.GetFileNameWithoutExtension(fi.Name));
                }
            }
        }

        private void FindDeviceConfig()
        {
            presetsBox.SelectedItem = null;
            string presetdir = Path.Combine(Application.StartupPath, "Presets");
            // Cached system info is cleared so values from a previously scanned device are not
            // reused by CheckModelElementForDevice.
            oemInfoValue = null;
            platformTypeValue = null;
            platformNameValue = null;
            getsysinfoExist = false;

            DirectoryInfo di = new DirectoryInfo(presetdir);
            if (!di.Exists)
            {
                return;
            }
            FileInfo[] fs = di.GetFiles("*.xml");

            string detectedConfig = null;
            RemoteDeviceManager devmgr = null;
            RemoteDevice rapi = null;
            try
            {
                foreach (FileInfo fi in fs)
                {
                    try
                    {
                        XmlDocument xdoc = new XmlDocument();
                        xdoc.Load(fi.FullName);
                        XmlElement root = xdoc.DocumentElement;
                        XmlElement keys = root["modelKeys"];
                        if (keys != null)
                        {
                            bool match = false;
                            bool and = true;
                            // The device connection is opened lazily, on the first file that has
                            // modelKeys, and reused for the rest of the scan.
                            if (devmgr == null)
                            {
                                devmgr = new RemoteDeviceManager();
                                rapi = devmgr.Devices.FirstConnectedDevice;
                                // With no device connected the method leaves without touching
                                // notFoundDeviceLabel; the finally still disposes the manager.
                                if (rapi == null)
                                {
                                    // No device
                                    return;
                                }
                            }
                            // mode is compared after ToUpper, so "and" and "And" also count as
                            // AND. The first failing AND key rejects the whole file.
                            foreach (XmlElement key in keys)
                            {
                                XmlAttribute mode = key.Attributes["mode"];
                                if (mode != null)
                                {
                                    if (mode.Value.ToUpper() == "AND")
                                    {
                                        and = CheckModelElementForDevice(key, devmgr, rapi);
                                        if (!and)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (!and)
                            {
                                continue;
                            }
                            // Keys without mode, or with any mode other than AND, are tried in
                            // order. The first one that matches selects the file, since the AND
                            // keys were already proven by the first pass.
                            foreach (XmlElement key in keys)
                            {
                                XmlAttribute mode = key.Attributes["mode"];
                                if (mode == null)
                                {
                                    match = CheckModelElementForDevice(key, devmgr, rapi);
                                    if (match)
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    if (mode.Value.ToUpper() == "AND")
                                    {
                                        // already checked
                                    }
                                    else
                                    {
                                        match = CheckModelElementForDevice(key, devmgr, rapi);
                                        if (match)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            if (match)
                            {
                                detectedConfig = Path.GetFileNameWithoutExtension(fi.Name);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(MultiLang.TR.Translate("AQnq2w-39","Error checking the mobile device model:") + fi.Name, ex);
                    }
                }
            }
            finally
            {
                try
                {
                    if (devmgr != null)
                    {
                        devmgr.Dispose();
                        devmgr = null;
                    }
                }
                catch
                {
                }
                try
                {
                    if (rapi != null)
                    {
                        rapi.Dispose();
                        rapi = null;
                    }
                }
                catch
                {
                }
            }

            // The detected name is matched by equality against the names FillPresets listed, so an
            // .xml rule file needs a .config preset with the same base name.
            if (detectedConfig != null)
            {
                presetsBox.SelectedItem = detectedConfig;
                notFoundDeviceLabel.Visible = false;
                return;
            }
            else
            {
                notFoundDeviceLabel.Visible = true;
                notFoundDeviceLabel.BringToFront();
                return;
            }
        }

        /// <summary>
        /// Evaluates one modelKeys element against the device. The path attribute picks the source:
        /// "file:" for a device file, "getsysinfo" for system-info strings, anything else for a
        /// registry key. compareType defaults to StartsWith, and a leading '!' inverts the answer,
        /// so failure paths return reverse. A missing path or an unknown registry hive throws,
        /// which FindDeviceConfig logs as a failed file.
        /// </summary>
        private bool CheckModelElementForDevice(XmlElement keyElmnt, RemoteDeviceManager deviceManager, RemoteDevice rapi)
        {
            XmlAttribute pathAttr = keyElmnt.Attributes["path"];
            XmlAttribute valueNameAttr = keyElmnt.Attributes["valueName"];
            XmlAttribute valueAttr = keyElmnt.Attributes["value"];

            if (pathAttr == null)
                throw new ApplicationException(TR.Translate("AQnzfg-71", "No path attribute in modelKeys."));

            string path = pathAttr.Value;
            string valueName = "";
            if (valueNameAttr != null)
                valueName = valueNameAttr.Value;
            else valueName = null;
            string value = "";
            if (valueAttr != null)
                value = valueAttr.Value;
            // The expected value is uppercased here. The registry branch also uppercases the
            // device value, making that comparison case-insensitive, while getsysinfo attributes
            // are compared exactly as written.
            value = value.ToUpper();
            string compareType;
            XmlAttribute compareTypeAttr = keyElmnt.Attributes["compareType"];
            if (compareTypeAttr == null)
                compareType = "StartsWith";
            else compareType = compareTypeAttr.Value;
            bool reverse = false;
            if (compareType != null && compareType.StartsWith("!"))
            {
                compareType = compareType.Substring(1);
                reverse = true;
            }

            // Without Pattern this is a plain existence test on the path after "file:". With
            // Pattern, the uppercased value is the search pattern inside that path, and any hit
            // counts.
            if (path.StartsWith("file:")) //Работа с файлом
            {
                path = path.Substring(5);
                if (compareType != "Pattern")
                    return rapi.DeviceFileExists(path) ^ reverse;
                else
                {
                    string[] files = rapi.GetFiles(path, value);
                    return (files != null && files.Length > 0) ^ reverse;
                }
            }
            else if (path.ToLower() == "getsysinfo") //Работа с getsysinfo
            {
                // The field only ever holds true or false here, so definedBeforeCheck is true. A
                // false result makes the next getsysinfo key check the device, and try the copy,
                // again.
                bool definedBeforeCheck = getsysinfoExist.HasValue;
                if (!getsysinfoExist.HasValue || !getsysinfoExist.Value)
                {
                    getsysinfoExist = rapi.DeviceFileExists("\\Windows\\getsysinfo.dll");
                    if (getsysinfoExist == false)
                    {
                        string sysInfoLocalPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "getsysinfo.dll");
                        getsysinfoExist = Copy(
                            sysInfoLocalPath, "\\Windows\\getsysinfo.dll", rapi, definedBeforeCheck);
                    }
                }

                if (getsysinfoExist == false)
                    return reverse;

                // Each present attribute must match, in the order oemInfo, platformType,
                // platformName, and the first mismatch returns reverse. Each device string is
                // fetched once per scan and cached, with null or a failed call stored as empty.
                // With none of the three attributes, returnVal stays false. Example: compareType
                // "!Equals", oemInfo "X" and device OEM "X" give true ^ true = false.
                XmlAttribute oemInfoAttr = keyElmnt.Attributes["oemInfo"];
                XmlAttribute platformTypeAttr = keyElmnt.Attributes["platformType"];
                XmlAttribute platformNameAttr = keyElmnt.Attributes["platformName"];

                bool returnVal = false;

                if (oemInfoAttr != null)
                {
                    if (oemInfoValue == null)
                    {
                        try
                        {
                            oemInfoValue = rapi.GetSysInfo(SystemPlatformInformation.SPI_GETOEMINFO);
                            if (oemInfoValue == null)
                                oemInfoValue = "";
                        }
                        catch (Exception)
                        {
                            oemInfoValue = "";
                        }
                    }

                    returnVal = Compare(oemInfoValue, oemInfoAttr.Value, compareType);
                    if (!returnVal)
                        return reverse;
                }

                if (platformTypeAttr != null)
                {
                    if (platformTypeValue == null)
                    {
                        try
                        {
                            platformTypeValue = rapi.GetSysInfo(SystemPlatformInformation.SPI_GETPLATFORMTYPE);
                            if (platformTypeValue == null)
                                platformTypeValue = "";
                        }
                        catch
                        {
                            platformTypeValue = "";
                        }
                    }

                    returnVal = Compare(platformTypeValue, platformTypeAttr.Value, compareType);
                    if (!returnVal)
                        return reverse;
                }

                if (platformNameAttr != null)
                {
                    if (platformNameValue == null)
                    {
                        try
                        {
                            platformNameValue = rapi.GetSysInfo(SystemPlatformInformation.SPI_GETPLATFORMNAME);
                            if (platformNameValue == null)
                                platformNameValue = "";
                        }
                        catch
                        {
                            platformNameValue = "";
                        }
                    }

                    returnVal = Compare(platformNameValue, platformNameAttr.Value, compareType);
                }

                return returnVal ^ reverse;
            }
            else //Работа с реестром
            {
                // The hive comes from the full hive name at the start of path, and the text after
                // the first backslash is opened beneath it. For example,
                // "HKEY_LOCAL_MACHINE\Platform" opens "Platform" under the device's local-machine
                // root. Short forms such as HKLM throw as unknown hives.
                RemoteDevice.DeviceRegistryKey ironedKey = null;
                if (path.StartsWith("HKEY_CLASSES_ROOT"))
                    ironedKey = rapi.DeviceRegistryClassesRoot;
                else if (path.StartsWith("HKEY_CURRENT_USER"))
                    ironedKey = rapi.DeviceRegistryCurrentUser;
                else if (path.StartsWith("HKEY_LOCAL_MACHINE"))
                    ironedKey = rapi.DeviceRegistryLocalMachine;
                else if (path.StartsWith("HKEY_USERS"))
                    ironedKey = rapi.DeviceRegistryUsers;
                else
                    throw new ApplicationException(string.Format(TR.Translate("AQnrOA-42", "Unknown registry hive: '{0}'."), path));
                int sepIdx = path.IndexOf('\\');
                if (sepIdx == -1)
                    throw new ApplicationException(string.Format(TR.Translate("AQnrOg-43", "Wrong registry path: '{0}'."), path));
                string pathSuffix = path.Substring(sepIdx + 1);

                RemoteDevice.DeviceRegistryKey valOpenedKey = null;
                try
                {
                    valOpenedKey = ironedKey.OpenSubKey(pathSuffix);
                }
                catch
                {
                    valOpenedKey = null;
                }

                if (valOpenedKey == null) //Нет нужного нам ключа - возвращаем
                    return reverse;

                //Есть ключ, работаем с ним

                if (valueName != null) //Требуется сравнивать значение
                {
                    // Only string and int values are compared, and an int such as 1 becomes "1".
                    // Other types, a missing value or an empty string make the key fail.
                    string compareValue = "";
                    try
                    {
                        object o = valOpenedKey.GetValue(valueName, "");
                        compareValue = o as string;
                        if (compareValue == null && o is int)
                            compareValue = o.ToString();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        valOpenedKey.Close();
                    }

                    if (string.IsNullOrEmpty(compareValue))
                        return reverse;

                    compareValue = compareValue.ToUpper();

                    return Compare(compareValue, value, compareType) ^ reverse;
                }
                else //Нам существование ключа достаточно
                {
                    valOpenedKey.Close();
                    return !reverse;
                }
            }
        }

        /// <summary>
        /// Returns true only for the four known comparison names. Any other name gives false, so
        /// Pattern used outside the file branch never matches; a null argument also gives false.
        /// StartsWith and IndexOf use the current culture, while Contains and == compare ordinally.
        /// </summary>
        private bool Compare(string val, string presetVal, string cmpType)
        {
            if (val == null || presetVal == null)
                return false;

            if (cmpType == "StartsWith")
            {
                if (val.StartsWith(presetVal))
                    return true;
            }
            else if (cmpType == "IndexOf")
            {
                if (val.IndexOf(presetVal) > -1)
                    return true;
            }
            else if (cmpType == "Equals")
            {
                if (val == presetVal)
                    return true;
            }
            else if (cmpType == "Contains")
            {
                if (val.Contains(presetVal))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// These captions are translated on every access, so they follow the current UI language.
        /// The Select entry, like the no-configuration entry, carries a null path.
        /// </summary>
        private string _strNoConfiguration
        {
            get
            {
                return TR.Translate("AQnrVw-44", "Without configuration");
            }
        }

        private static string _strLocalServerConfiguration
        {
            get
            {
                return TR.Translate("AQnrWA-45", "Local server");
            }
        }

        private static string _strSelectConfiguration
        {
            get
            {
                return TR.Translate("AQnrWQ-46", "Select...");
            }
        }

        /// <summary>
        /// Fills the configuration list according to _mode. Index 0 is always the no-configuration
        /// entry with a null path. AppId, Folder and LocalServer add their single configuration and
        /// select index 1. Common adds an optional server download entry, each configuration
        /// subfolder and a trailing Select entry. Any other mode adds the path and Select entries
        /// without selecting anything.
        /// </summary>
        private void FillConfigs()
        {
            chooseConfigComboBox.Items.Add(new ConfigItem(_strNoConfiguration, ConfigSource.Folder, null));

            if (_mode == Mode.AppId)
            {
                AppsManager appsManager = new AppsManager();

                AppInstance appInstance = appsManager.FindById(_strPath);
                selectedInstance = appInstance;
                // An unknown instance id falls back to the no-configuration entry and leaves
                // selectedInstance null.
                if (appInstance == null)
                {
                    chooseConfigComboBox.SelectedIndex = 0;
                    return;
                }
                var settings = appInstance.GetSettings();

                // A server-mode instance gets its data server address as the source; otherwise it
                // gets the instance's main data folder. Both entries carry the instance id, which
                // SaveAppSettings and FillAdressBox read back.
                if (!settings.ServerMode)
                {
                    chooseConfigComboBox.Items.Add(new ConfigItem(appInstance.Name,
                        ConfigSource.Folder, appInstance.Folders.MainDataFolder) { AppInstanceId = appInstance.Id });
                }
                else
                    chooseConfigComboBox.Items.Add(new ConfigItem(appInstance.Name,
                        ConfigSource.Server, settings.GetDataServerAddress()) { AppInstanceId = appInstance.Id });

                chooseConfigComboBox.SelectedIndex = 1;
            }
            else if (_mode == Mode.Folder)
            {
                chooseConfigComboBox.Items.Add(new ConfigItem(null, ConfigSource.Folder, _strPath));
                chooseConfigComboBox.SelectedIndex = 1;
            }
            else if (_mode == Mode.LocalServer)
            {
                chooseConfigComboBox.Items.Add(new ConfigItem(_strLocalServerConfiguration, ConfigSource.Server, _strPath));
                chooseConfigComboBox.SelectedIndex = 1;
            }
            else if (_mode == Mode.Common)
            {
                if (commonShowServerPath)
                {
                    // The download entry gets a fresh, uniquely named temp folder. The entry is
                    // added even if creating that folder failed.
                    var tempPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                    try
                    {
                        if (!Directory.Exists(tempPath))
                            Directory.CreateDirectory(tempPath);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(TR.Translate("AQnrWg-47", "Failed to create a temp folder for the server configuration"), ex);
                    }
                    chooseConfigComboBox.Items.Add(new ConfigItem(TR.Translate("AQnrWw-48", "Download from the server"), ConfigSource.Server, tempPath));
                }

                // The translated folder name is tried first and the fixed name Configs is the
                // fallback. Each subfolder becomes an entry with an empty caption.
                string configPath = Path.Combine(Application.StartupPath, TR.Translate("AQnrXA-49", "Configurations"));
                if (!Directory.Exists(configPath))
                    configPath = Path.Combine(Application.StartupPath, "Configs");
                if (Directory.Exists(configPath))
                {
                    string[] folders = Directory.GetDirectories(configPath);
                    foreach (string item in folders)
                    {
                        chooseConfigComboBox.Items.Add(new ConfigItem("", ConfigSource.Folder, item));
                    }
                }

                // Index 0 is selected before the Select entry is appended, so that entry stays
                // last.
                chooseConfigComboBox.SelectedIndex = 0;

                chooseConfigComboBox.Items.Add(new ConfigItem(_strSelectConfiguration, ConfigSource.Folder, null));
            }
            else
            {
                // The remaining modes list the given path followed by the Select entry and leave
                // the selection empty.
                chooseConfigComboBox.Items.Add(new ConfigItem(null, ConfigSource.Folder, _strPath));
                chooseConfigComboBox.Items.Add(new ConfigItem(_strSelectConfiguration, ConfigSource.Folder, null));
            }
        }
        private void ExitButton_Click(object sender, EventArgs e) => Close();

        /// <summary>
        /// timer1 is stopped while Setup runs and restarted afterwards, even on failure. Exceptions
        /// go to the log only when it is initialized; otherwise they are discarded.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            try
            {
                timer1.Enabled = false;
                Setup();
            }
            catch (Exception ex)
            {
                if (Log.IsInitialized)
                    Log.Write(ex);
            }
            finally
            {
                timer1.Enabled = true;
            }
        }

        private string FormatWebServiceAddress(bool withZ)
        {
            string webUrl = webServiceUrlTextBox.Text;

            if (webUrl.IndexOf('/') < 0)
            {
                if (webUrl.IndexOf(':') < 0 && defaultPort != "")
                    webUrl = string.Format("{0}:{1}", webUrl, defaultPort);

                webUrl = string.Format("http://{0}/ZalvaVik/DataStorage.asmx", webUrl);
            }

            if (withZ && gzipBox.Checked && webUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                webUrl = "z" + webUrl;

            return webUrl;
        }
        /// <summary>
        /// Loads the client config from the same place LoadAppSettings looks, overwrites the
        /// settings mapped from the controls and saves it. Returns false without saving when the
        /// operator declines a documents-path warning or the card root is missing on the device. An
        /// invalid connection-check interval throws instead.
        /// </summary>
        private bool SaveAppSettings(RemoteDevice rapi)
        {
            //
            // Сохранение конфигурационного файла для ZalvaVik
            //
            string appConfigFilePath = Path.Combine(GetFilesPath(), "ZalvaVik.exe.config");
            if (!File.Exists(appConfigFilePath))
                appConfigFilePath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "ZalvaVik.exe.config");
            var config = new ConfigurationFile(appConfigFilePath);

            // проверяем корректность ввода времени проверки соединения (не должно быть равно 0)
            try
            {
                // Text that is not a whole number, or that is zero, focuses and selects the box
                // and then throws. Negative numbers pass this check.
                var checkConnectionInterval = Convert.ToInt32(checkConnectionBox.Text);
                if (checkConnectionInterval == 0)
                    throw new Exception();
            }
            catch
            {
                checkConnectionBox.Focus();
                checkConnectionBox.SelectAll();
                throw new Exception(TR.Translate("AQnrcA-50", "Incorrect number of seconds to test the connection."));
            }

            // culture
            Thread curThread = Thread.CurrentThread;
            // The culture setting comes from the installer's own UI language, not from a control.
            string culture = curThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
            config.AppSettings["culture"] = culture;

            //  onlineSyncInterval
            string syncInterval = "";
            // Checking checkBox1 writes an empty onlineSyncInterval; otherwise the numeric box
            // value is written.
            if (!checkBox1.Checked)
                syncInterval = syncOnlineBox.Value.ToString();
           
            // webService
            string webUrl = this.FormatWebServiceAddress(true);
            // webService gets the formatted address, including the optional z prefix.
            config.AppSettings["webService"] = webUrl;
            // Прописываем updateService адрес:
            try
            {
                // The update service sits beside the data service:
                // ".../ZalvaVik/DataStorage.asmx" becomes
                // ".../ZalvaVik/UpdateService.asmx", keeping any "z" prefix.
                int idx = webUrl.LastIndexOf("/");
                string updateUrl = webUrl.Substring(0, idx) + "/UpdateService.asmx";
                config.AppSettings["updateService"] = updateUrl;
            }
            catch
            {
            }

            // Зададим Id приложения, если выбран экземпляр приложения
            if (_mode == Mode.AppId)
            {
                // applicationId is written only when the selected entry carries an instance id
                // that AppsManager can still find. Any failure in this block is ignored.
                try
                {
                    ConfigItem item = (ConfigItem)chooseConfigComboBox.SelectedItem;
                    if (!string.IsNullOrEmpty(item.AppInstanceId))
                    {
                        AppsManager appsManager = new AppsManager();
                        AppInstance appInstance = appsManager.FindById(item.AppInstanceId);
                        if (appInstance != null)
                            config.AppSettings["applicationId"] = appInstance.Id;
                    }
                }
                catch { }
            }

            //================================

            ConfigurationFile.ConfigurationSettingsSection section;

            // Пользовательские параметры сети
            if (!config.Sections.TryGetValue("network", out section))
            {
                // Missing sections are created so the writes below always have a target; the keys
                // section gets the same treatment.
                section = new ConfigurationFile.ConfigurationSettingsSection("network");
                config.Sections.Add(section.Name, section);
            }

            section["domainUser"] = userTextBox.Text;
            section["userPassword"] = pswdTextBox.Text;
            section["domain"] = domainTextBox.Text;
            section["proxy"] = proxyTextBox.Text;
            // checkConnectionInterval is written as the text validated above, and useCompression
            // as lowercase true or false.
            section["checkConnectionInterval"] = checkConnectionBox.Text;
            if (gzipBox.Checked)
                section["useCompression"] = "true";
            else
                section["useCompression"] = "false";

            //================================


            // Горячие клавиши
            if (!config.Sections.TryGetValue("keys", out section))
            {
                section = new ConfigurationFile.ConfigurationSettingsSection("keys");
                config.Sections.Add(section.Name, section);
            }
            // Key names are stored as the combo box text, and an empty string means no key
            // assigned.
            section["blockWindowHotKey"] = blockWindowBox.Text;
            section["escapeKey"] = escComboBox.Text;
            section["enterKey"] = enterComboBox.Text;
            section["changeUserKey"] = changeUserBox.Text;

            //================================

            // пишем параметры верхнего уровня
            config.AppSettings["onlineSyncInterval"] = syncInterval;
            // Booleans are written with bool.ToString as True or False, which Convert.ToBoolean
            // reads back in LoadAppSettings.
            config.AppSettings["syncTime"] = syncTimeBox.Checked.ToString();
            config.AppSettings["blockMode"] = blockBox.Checked.ToString();
            config.AppSettings["wakeuphandling"] = this.wakeuphandling.ToString();

            // The default choice stores an empty documentsPath. When a recommended path is known,
            // the operator must confirm this choice first.
            if (defaultPathButton.Checked)
            {
                if (!string.IsNullOrEmpty(recommendedDocPath))
                {
                    // Пользователь выбрал Documents
                    string text = TR.Translate("AQnruA-51", "For your mobile device model, it is recommended to store documents on an SD card! You have opted for \"Documents\" within the program installation folder! This may cause incorrect program operation if a large inventory or large documents are used. Continue installation anyway?");
                    Log.Write(text);

                    DialogResult ret = MessageBox.Show(text, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    if (ret != DialogResult.Yes)
                        return false;
                }
                config.AppSettings["documentsPath"] = "";
            }
            else
            {
                string docsPath = whdocsBox.Text;
                // Both paths are trimmed and lowercased, so "\SD Card " and "\sd card" count as
                // the same path.
                if (!string.IsNullOrEmpty(recommendedDocPath) && docsPath.Trim().ToLower() != recommendedDocPath.Trim().ToLower()) // Пользователь выбрал другую карту памяти
                {
                    string text = string.Format(TR.Translate("AQnrwQ-52", "For your mobile device model, it is recommended to store documents on an SD card! You have chosen another path ({0})! This may cause incorrect program operation if a large inventory or large documents are used. Continue installation anyway?"), docsPath);
                    Log.Write(text);

                    DialogResult ret = MessageBox.Show(text, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                    if (ret != DialogResult.Yes)
                        return false;
                }
                // The first folder of the chosen path must exist on the device. "\Storage
                // Card\Docs" splits into "", "Storage Card" and "Docs", so "\Storage Card" is
                // checked. A path without a backslash skips the check.
                string[] parts = docsPath.Split(new[] { '\\' });
                if (parts.Length > 1)
                {
                    string path = '\\' + parts[1];
                    if (!rapi.DeviceFileExists(path))	// проверка на существование корневого каталога носителя 
                    {
                        string text = string.Format(TR.Translate("AQnryQ-53", "SD card not installed or root path {0} does not exist! Insert an SD card or choose another location to store documents on the mobile device."), path);
                        Log.Write(text);
                        MessageBox.Show(text, "", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        return false;
                    }
                }

                config.AppSettings["documentsPath"] = whdocsBox.Text;
            }

            //================================

            config.AppSettings["folderBasedExchange"] = folderBasedExchangeVal;
            config.AppSettings["storageMemoryAllocation"] = storageMemoryAllocationVal;
            config.AppSettings["memoryWarnings"] = memoryWarnings;
            config.AppSettings["screenMode"] = screenMode;

            // Index 0 stores no OS version and keeps networkName. Index 1 stores the selected text
            // and keeps networkName. Higher indexes store the text and clear networkName.
            // LoadAppSettings maps ce or wince back to index 2 and other values to 1.
            int version = versionBox.SelectedIndex;
            if (version == 0)
            {
                config.AppSettings["osVersion"] = "";
                config.AppSettings["networkName"] = networkNameBox.Text;
            }
            else
            {
                config.AppSettings["osVersion"] = versionBox.SelectedItem.ToString();
                if (version == 1)
                    config.AppSettings["networkName"] = networkNameBox.Text;
                else
                    config.AppSettings["networkName"] = "";
            }

            //================================

            // звуки
            config.AppSettings["playSounds"] = soundsBox.Checked.ToString();

            // вибро
            if (!vibrateBox.Checked)
                config.AppSettings["vibrateNumber"] = "-1";
            else
                config.AppSettings["vibrateNumber"] = vibrateDeviceBox.Value.ToString();

            // лог
            config.AppSettings["processLog"] = processLogBox.Checked.ToString();

            // прикрутка окошка
            if (kioskBox.Checked)
                config.AppSettings["kiosk"] = "true";
            else
                config.AppSettings["kiosk"] = "false";


            // убрать меню и кнопки в шапки окна
            if (nomenuBox.Checked)
                config.AppSettings["nomenu"] = "true";
            else
                config.AppSettings["nomenu"] = "false";


            // Автозапуск после обновления (если не было при сворачивании)
            if (autorunBox.Checked)
                config.AppSettings["autorun"] = "true";
            else
                config.AppSettings["autorun"] = "false";
            //================= Записываем connectionType ========================
            config.AppSettings["connectionType"] = connectionType;

            // These two are written only when non-empty, so an empty field leaves whatever value
            // the loaded file already had.
            if (!string.IsNullOrEmpty(checkAfterSave))
                config.AppSettings["checkaftersave"] = checkAfterSave;


            if (!string.IsNullOrEmpty(askAboutAutorun))
                config.AppSettings["askAboutAutorun"] = askAboutAutorun;

            //
            // Сохранение файлов конфигурации в случае ручных настроек
            //
            
            foreach (ConfigurationFile.ConfigurationSettingsSection section2 in differentSections)
            {
                // Extra sections from CommonSettings.config are joined first and those from the
                // device config file second, both after the control values have been written.
                config.Join(section2);
            }

            foreach (ConfigurationFile.ConfigurationSettingsSection section2 in differentDeviceSections)
            {
                config.Join(section2);
            }

            //Записываем результат

            config.SaveDocument();
            return true;
        }
        /// <summary>
        /// Sets an attribute on the node, creating it through xmlDoc first when missing, so
        /// repeated calls update the value rather than adding another attribute.
        /// </summary>
        private void AssignAttributeValue(XmlDocument xmlDoc, XmlNode node, string attrName, string attrValue)
        {
            XmlAttribute oemInfoAttr = node.Attributes[attrName];
            if (oemInfoAttr == null)
            {
                oemInfoAttr = xmlDoc.CreateAttribute(attrName);
                node.Attributes.Append(oemInfoAttr);
            }

            oemInfoAttr.Value = attrValue;
        }

        /// <summary>
        /// Always hides and clears the server IP picker first. It refills it only for an AppId-mode
        /// instance whose cached settings are server mode with a local server. Addresses are added
        /// without duplicates, real adapters first. The first address starting with 192.168., 10.
        /// or 172. is selected, and none is selected otherwise. The picker is shown unless exactly
        /// one address was found, so an empty list is shown too.
        /// </summary>
        private void FillAdressBox(ConfigurationFile config)
        {
            msServerIpBox.Visible = false;
            msIpLabel.Visible = false;
            msServerIpBox.Items.Clear();
            msServerIpBox.Text = string.Empty;
			
			    ConfigItem item = chooseConfigComboBox.SelectedItem as ConfigItem;
			    if (item == null || string.IsNullOrEmpty(item.AppInstanceId) || _mode != Mode.AppId)
				    return;

			    AppsManager appsManager = new AppsManager();
			    AppInstance appInstance = appsManager.FindById(item.AppInstanceId);
			    var settings = appInstance.CacheSettings;
			    if (!settings.ServerMode)
				    return;
            // Only the local-server case fills the picker; other server modes leave it hidden and
            // empty.
            if (settings.LocalServerMode)
            {
                int ipIndex = -1;
                var adresses = GetIPAdressesRealFirst();
                foreach (var adress in adresses)
                {
                    if (!msServerIpBox.Items.Contains(adress))
                    {
                        int ipItemIndex = msServerIpBox.Items.Add(adress);
                        if (ipIndex < 0)
                        {
                            if (adress.StartsWith("192.168.") ||
                                adress.StartsWith("10.") ||
                                adress.StartsWith("172."))
                                ipIndex = ipItemIndex;
                        }
                    }
                }
                
                msServerIpBox.SelectedIndex = ipIndex;
                    
                if (msServerIpBox.Items.Count != 1)
                {
                    msServerIpBox.Visible = true;
                    msIpLabel.Visible = true;
                }
            }
        }
        
        /// <summary>
        /// Collects IPv4 unicast addresses of adapters that are up, not loopback or tunnel, and at
        /// least 10 Mbit/s; Speed is in bits per second, hence 10 * 1,000,000. Adapters with
        /// "virtual" in their name or description go to a second list appended after the rest. The
        /// named loopback adapter is skipped. Duplicates are kept here, and FillAdressBox removes
        /// them.
        /// </summary>
        static IEnumerable<string> GetIPAdressesRealFirst()
        {
            var virtualAdresses = new List<string>();
            var otherAdresses = new List<string>();

            var nics = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var nic in nics)
            {
                //Если незадействованный или не вписывается в удовлетворительные по скорости - не берем
                if (nic.OperationalStatus != OperationalStatus.Up ||
                    nic.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                    nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel ||
                    nic.Speed < 10 * (long)1000000)
                    continue;

                if (nic.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    nic.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var propertyCurrent = nic.GetIPProperties();
                    foreach (var anicast in propertyCurrent.UnicastAddresses)
                    {
                        if (anicast.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) //IPv4
                        {
                            virtualAdresses.Add(anicast.Address.ToString());
                        }
                    }
                }
                else if (!nic.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
                {
                    var property = nic.GetIPProperties();
                    foreach (var aunicast in property.UnicastAddresses)
                    {
                        if (aunicast.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) //IPv4
                        {
                            otherAdresses.Add(aunicast.Address.ToString());
                        }
                    }
                }
            }

            List<string> allAdresses = new List<string>();
            allAdresses.AddRange(otherAdresses);
            allAdresses.AddRange(virtualAdresses);
            return allAdresses;
        }
        /// <summary>
        /// Reads the client config into this.config and pushes its values into the controls and raw
        /// setting fields. With forDevice, the extra sections replace differentDeviceSections;
        /// otherwise they are appended to differentSections, which is not cleared here. Most
        /// settings change a control only when present and non-empty, so a second call only
        /// overrides what its file defines. A few values are reset on every call instead.
        /// </summary>
        private void LoadAppSettings(string fileName, bool forDevice)
        {            
            //
            // Загрузка конфигурационного файла для ZalvaVik
            //
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.Combine(GetFilesPath(), "ZalvaVik.exe.config");
                if (!File.Exists(fileName))
                    fileName = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "ZalvaVik.exe.config");
            }
            this.config = new ConfigurationFile(fileName);
            if (forDevice)
            {
                differentDeviceSections.Clear();
                foreach (var sec in config.Sections.Values)
                {
                    // The appSettings section is skipped by reference, so only the other sections
                    // are collected.
                    if (!object.ReferenceEquals(sec, config.AppSettings))
                        differentDeviceSections.Add(sec);
                }
            }
            else
            {
                foreach (var sec in config.Sections.Values)
                {
                    if (!object.ReferenceEquals(sec, config.AppSettings))
                        differentSections.Add(sec);
                }
            }

            // FillAdressBox depends on the selected configuration entry and the instance's cached
            // settings, not on the file just loaded.
            FillAdressBox(this.config);

            ConfigurationFile.ConfigurationSettingsSection section;

            if (config.Sections.TryGetValue("network", out section))
            {
                if (!string.IsNullOrEmpty(section["domainUser"]))
                    userTextBox.Text = section["domainUser"];
                if (!string.IsNullOrEmpty(section["userPassword"]))
                    pswdTextBox.Text = section["userPassword"];
                if (!string.IsNullOrEmpty(section["domain"]))
                    domainTextBox.Text = section["domain"];
                if (!string.IsNullOrEmpty(section["proxy"]))
                    proxyTextBox.Text = section["proxy"];
                // checkConnectionInterval falls back to 7 when the network section has no value.
                // The delay is applied only if it parses and fits the box's range, since the catch
                // swallows both failures.
                if (!string.IsNullOrEmpty(section["checkConnectionInterval"]))
                    checkConnectionBox.Text = section["checkConnectionInterval"];
                else
                    checkConnectionBox.Text = "7";
                if (!string.IsNullOrEmpty(section["beginCheckConnectionDelay"]))
                {
                    try
                    {
                        delayConnectionBox.Value = Convert.ToDecimal(section["beginCheckConnectionDelay"]);
                    }
                    catch { }
                }
            }

            // Прочитаем хоткеи
            if (config.Sections.TryGetValue("keys", out section))
            {
                if (!string.IsNullOrEmpty(section["blockWindowHotKey"]))
                    blockWindowBox.Text = section["blockWindowHotKey"];
                // Inside an existing keys section, a missing escape or enter key clears the box.
                // Missing block-window and change-user keys leave their boxes unchanged.
                if (!string.IsNullOrEmpty(section["escapeKey"]))
                    escComboBox.Text = section["escapeKey"];
                else
                    escComboBox.Text = "";
                if (!string.IsNullOrEmpty(section["enterKey"]))
                    enterComboBox.Text = section["enterKey"];
                else
                    enterComboBox.Text = "";
                if (!string.IsNullOrEmpty(section["changeUserKey"]))
                    changeUserBox.Text = section["changeUserKey"];
            }

            // Прочитаем устаревшие параметры для совместимости
            if (!string.IsNullOrEmpty(config.AppSettings["networkName"]))
                networkNameBox.Text = config.AppSettings["networkName"];

            // folderBasedExchange, memoryWarnings and screenMode keep their previous value when
            // missing, while storageMemoryAllocation is reset to empty.
            if (!string.IsNullOrEmpty(config.AppSettings["folderBasedExchange"]))
                folderBasedExchangeVal = config.AppSettings["folderBasedExchange"];

            if (!string.IsNullOrEmpty(config.AppSettings["storageMemoryAllocation"]))
                storageMemoryAllocationVal = config.AppSettings["storageMemoryAllocation"];
            else
                storageMemoryAllocationVal = "";

            if (!string.IsNullOrEmpty(config.AppSettings["memoryWarnings"]))
                memoryWarnings = config.AppSettings["memoryWarnings"];

            if (!string.IsNullOrEmpty(config.AppSettings["screenMode"]))
                screenMode = config.AppSettings["screenMode"];

            // Синхронизация online
            if (!string.IsNullOrEmpty(config.AppSettings["onlineSyncInterval"]))
            {
                // A value that does not parse, or lies outside the box's range, checks checkBox1
                // instead; SaveAppSettings then writes an empty interval.
                string syncTmp = config.AppSettings["onlineSyncInterval"];
                try
                {
                    syncOnlineBox.Value = Convert.ToDecimal(syncTmp);
                    checkBox1.Checked = false;
                }
                catch
                {
                    checkBox1.Checked = true;
                }

            }

            // Режим блокировки
            if (!string.IsNullOrEmpty(config.AppSettings["blockMode"]))
            {
                try
                {
                    blockBox.Checked = Convert.ToBoolean(config.AppSettings["blockMode"]);
                }
                catch { }
            }

            // Обработка пробуждения
            this.wakeuphandling = true;
            if (!string.IsNullOrEmpty(config.AppSettings["wakeuphandling"]))
            {
                try
                {
                    wakeuphandling = Convert.ToBoolean(config.AppSettings["wakeuphandling"]);
                }
                catch { }
            }


            // Синхронизация времени
            if (!string.IsNullOrEmpty(config.AppSettings["syncTime"]))
            {
                try
                {
                    syncTimeBox.Checked = Convert.ToBoolean(config.AppSettings["syncTime"]);
                }
                catch { }
            }

            // место на карточке (path documents)
            whdocsBox.Text = config.AppSettings["documentsPath"];
            // documentsPath is assigned on every call, so a file without it selects the
            // default-location option.
            defaultPathButton.Checked = string.IsNullOrEmpty(whdocsBox.Text);


            // версия платформы
            if (!string.IsNullOrEmpty(config.AppSettings["osVersion"]))
            {
                // ce or wince, in any case, selects index 2; every other non-empty value selects
                // index 1.
                string osVer = config.AppSettings["osVersion"];

                if (string.IsNullOrEmpty(osVer))
                    versionBox.SelectedIndex = 0;
                else if (string.Compare(osVer, "ce", true) == 0 || string.Compare(osVer, "wince", true) == 0)
                    versionBox.SelectedIndex = 2;
                else //2.5 3.0 3.5 PE
                    versionBox.SelectedIndex = 1;
            }

            // играть звуки
            if (!string.IsNullOrEmpty(config.AppSettings["playSounds"]))
            {
                try
                {
                    soundsBox.Checked = Convert.ToBoolean(config.AppSettings["playSounds"]);
                }
                catch { }
            }

            // вибро
            if (!string.IsNullOrEmpty(config.AppSettings["vibrateNumber"]))
            {
                try
                {
                    // -1 means vibration off, matching what SaveAppSettings writes. Other numbers
                    // set the count and must fit the box's range, or the catch turns vibration
                    // off. A missing value turns it off and resets the count to the box minimum.
                    decimal num = Convert.ToDecimal(config.AppSettings["vibrateNumber"]);
                    if (num == decimal.MinusOne)
                    {
                        vibrateBox.Checked = false;
                    }
                    else
                    {
                        vibrateDeviceBox.Value = num;
                        vibrateBox.Checked = true;
                    }
                }
                catch
                {
                    vibrateBox.Checked = false;
                }
            }
            else
            {
                vibrateBox.Checked = false;
                vibrateDeviceBox.Value = vibrateDeviceBox.Minimum;
            }

            // лог отладочный
            if (!string.IsNullOrEmpty(config.AppSettings["processLog"]))
            {
                try
                {
                    processLogBox.Checked = Convert.ToBoolean(config.AppSettings["processLog"]);
                }
                catch { }
            }

            // прикрутка окошка
            if (!string.IsNullOrEmpty(config.AppSettings["kiosk"]))
            {
                // Only "true" in any case checks the box; any other non-empty text unchecks it. A
                // missing value leaves the box as it was, and nomenu and autorun follow the same
                // rule.
                if (config.AppSettings["kiosk"].ToLower() == "true")
                    kioskBox.Checked = true;
                else
                    kioskBox.Checked = false;
            }

            // убрать меню и кнопки в шапки окна
            if (!string.IsNullOrEmpty(config.AppSettings["nomenu"]))
            {
                if (config.AppSettings["nomenu"].ToLower() == "true")
                    nomenuBox.Checked = true;
                else
                    nomenuBox.Checked = false;
            }

            // Автозапуск после обновления (если не было при сворачивании)
            if (!string.IsNullOrEmpty(config.AppSettings["autorun"]))
            {
                if (config.AppSettings["autorun"].ToLower() == "true")
                    autorunBox.Checked = true;
                else
                    autorunBox.Checked = false;
            }
			
            //======================  Читаем параметр connectionType ========
			
            if (!string.IsNullOrEmpty(config.AppSettings["connectionType"]))
            {	connectionType = (config.AppSettings["connectionType"]);
            }
            else
            {
                // connectionType is cleared when missing, so SaveAppSettings then writes an empty
                // value.
                connectionType = "";
            }
			
            // Действие после сохранения
            if (!string.IsNullOrEmpty(config.AppSettings["checkaftersave"]))
            {
                // These two stay unchanged when missing, so a value from the earlier of the two
                // startup loads survives the later one.
                checkAfterSave = config.AppSettings["checkaftersave"];
            }

            if (!string.IsNullOrEmpty(config.AppSettings["askAboutAutorun"]))
            {
                askAboutAutorun = config.AppSettings["askAboutAutorun"];
            }
        }
    }
}
