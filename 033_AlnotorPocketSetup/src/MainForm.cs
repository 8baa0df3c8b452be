/*
 * Sets up a client on a connected mobile device from this form. After the first activation, a
 * background thread waits one second and then runs all startup work on the UI thread. That work
 * checks that ActiveSync or Windows Mobile Device Center is installed, that its process owner
 * matches the current user, and that the user is an administrator. It then fills the key-binding
 * boxes, loads settings and presets, and for a Windows terminal writes a device security policy
 * over RAPI. FindDeviceConfig picks a preset by testing each XML preset's modelKeys against the
 * device's files, registry and system-info strings, which are cached in fields during one
 * detection pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using System.Devices;
using System.Net;
using System.Net.Sockets;
using Alnotor.Warehouse;
using System.Text.RegularExpressions;
using System.Web.Services.Protocols;
using Alnotor.Infrastructure;
using Alnotor.DataCollection.DataAccess;
using Alnotor.DataCollection.Xml;
using Special.Configuration;

namespace Alnotor.PocketSetup
{
	public partial class MainForm : Form
	{    
        private string	_strPath;
		private Mode	_mode;
        /// <summary>
        /// System-info strings read from the device by CheckModelElementForDevice. Null means not
        /// queried yet in the current FindDeviceConfig pass; an empty string means the query failed
        /// or returned nothing. FindDeviceConfig resets all three to null before each pass.
        /// </summary>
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
        /// <summary>
        /// Set to true only when startup finds a Windows terminal through TerminalAvaible;
        /// otherwise it stays false.
        /// </summary>
        private bool terminalAvaible;
        private DynamicLinksProvider linksProvider;

        /// <summary>
        /// The remaining fields hold the form's controls; ManualInitialize and OnStartedAsync
        /// adjust their sizes, visibility and contents after InitializeComponent has created them.
        /// </summary>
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
        /// Win32 shell check for whether the current user is an administrator; CheckAdminRights
        /// wraps it so that a failing call does not stop setup.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern bool IsUserAnAdmin();

        /// <summary>
        /// ManualInitialize must run after InitializeComponent because it sets properties on
        /// controls that InitializeComponent creates.
        /// </summary>
        public MainForm(string strPath, Mode mode)
        {
            _strPath = strPath;
            _mode = mode;
            InitializeComponent();
            ManualInitialize();
        }

        #region Serialization
        /// <summary>
        /// Lazily builds the shared serializer. On the first access, while the cached instance is
        /// null, it registers the core and Uri assemblies, adds the namespaces to TryOutNamespaces,
        /// sets a default reader rooted in the temp folder, and adds the warehouse model assembly
        /// to the type provider. Later accesses return the same instance and skip registration, so
        /// the static SerializationContext lists are filled only once.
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

        private bool wakeuphandling = true;
        private string recommendedDocPath = "";

		/// <summary>
		/// Sizes the large wait spinner and the small config-loading spinner, then starts with the
		/// wait panel shown and the main panel hidden; OnStartedAsync swaps them once a Windows
		/// terminal is found.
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
        /// Returns the account name that owns the ActiveSync (wcescomm) or Device Center (wmdc)
        /// process. It returns an empty string if neither process runs, WMI finds no row, or any
        /// step throws. Only the first process found is queried.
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
                Process p = ps[0];
            
                // The query selects the Win32_Process row whose ProcessID equals the chosen
                // process id.
                ObjectQuery oquery = new System.Management.ObjectQuery("Select * from Win32_Process Where ProcessID = '" + p.Id.ToString() + "'");
            
                ManagementObjectSearcher mosearcher = new ManagementObjectSearcher(oquery);

                if (mosearcher.Get().Count == 0)
                {
                    return "";
                }
                foreach (ManagementObject moc in mosearcher.Get())
                {
                    // WMI Win32_Process.GetOwner fills its out parameters into this array, and
                    // index 0 receives the user name without the domain. That is why CompareUsers
                    // matches it against the end of the full Windows identity.
                    string[] args = new string[2];
                    moc.InvokeMethod("GetOwner", args);
                    result = args[0];
                    if (result == null)
                    {
                        result = string.Empty;
                    }
                    // Returns inside the loop, so only the first WMI result counts; a null owner
                    // becomes an empty string.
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
        /// Tri-state flag for the getsysinfo.dll helper on the device. FindDeviceConfig resets it
        /// to false so that each detection pass checks the device again. CheckModelElementForDevice
        /// sets it from the file check or from the result of Copy.
        /// </summary>
        private bool? getsysinfoExist = false;

        private string checkAfterSave="";
        private string askAboutAutorun="";
        private string folderBasedExchangeVal="";
        private string storageMemoryAllocationVal = "";
        private string screenMode = "";
        private string memoryWarnings="";
        private string defaultPort="";
        private string connectionType="";

        private bool installResources=true;

        private bool alternativeFramework = false;

        private bool commonShowServerPath = false;

        private bool commonInstallResources = false;
        
        private int bytesInSec = 0;

        private List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection> differentSections = new List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection>();
        private List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection> differentDeviceSections = new List<Special.Configuration.ConfigurationFile.ConfigurationSettingsSection>();

        /// <summary>
        /// Returns true when the installing user matches the owner of the sync process; otherwise
        /// it asks whether to continue. The comparison is case-insensitive and suffix-based: a
        /// current user of 'DOMAIN\Operator' and an owner of 'operator' match, because
        /// 'domain\operator' ends with 'operator'.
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
            
            // A failed lookup is only logged. When only the owner name is empty, EndsWith of an
            // empty string is true, so the method returns true without asking.
            if (String.IsNullOrEmpty(activeUserName) || String.IsNullOrEmpty(currentUserName))
            {
                Log.Write(MultiLang.TR.Translate("AQnqiw-28", "Failed to compare the user who started the program and the user who started ActiveSync (Windows Mobile Device Center)."));
            }

            if (currentUserName.ToLower().EndsWith(activeUserName.ToLower()))
            {
                return true;
            }
            DialogResult res = MessageBox.Show(this, String.Format(MultiLang.TR.Translate("AQnqjQ-29","Installation is started by user {0}, and ActiveSync (Windows Mobile Device Center), by user {1}. User mismatch may lead to an error. Continue installation?"), currentUserName, activeUserName), MultiLang.TR.Translate("AQnqkQ-31","Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (res == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the user is an administrator or when the check itself throws (the
        /// error is logged). Otherwise the user decides whether to continue without privileges.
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
        /// Returns the installer folder under the all-users application data folder, creating it
        /// first if it does not exist.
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
        /// Locates the device application manager through its App Paths registry entry. It tries
        /// the native view first, then the Wow6432Node view that holds 32-bit entries on 64-bit
        /// Windows. It returns the entry's default value, or an empty string when neither key opens
        /// or the value is absent (ToString on null throws and is caught).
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
                // Once a key has been opened, it is closed on every path, including the
                // empty-string return.
                key.Close();
            }
        }

        /// <summary>
        /// Runs on the thread started by OnActivated. It waits one second, then does all remaining
        /// startup inside Invoke so that every control access happens on the UI thread; Invoke
        /// blocks this thread until that work ends.
        /// </summary>
        private void OnStartedAsync()
        {
            Thread.Sleep(1000);
            this.Invoke(new ThreadStart(() =>
                {
                    try
                    {
                        // TopMost is cleared first, before any dialog below is shown.
                        TopMost = false;
                        string adb = FindActiveSync();
                        // Without the sync software, the no-ActiveSync panel is raised over the
                        // still-visible wait panel and startup stops here; the form stays open.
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
                    // Declining either the user-mismatch prompt or the administrator prompt closes
                    // the form before any device work begins.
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
                        FillButtonBox(escComboBox);
                        FillButtonBox(enterComboBox);
                        FillButtonBox(blockWindowBox);
                        FillButtonBox(changeUserBox);
                        LoadCommonConfigXml();
                        // Settings load in two steps: first with an empty path and true, then,
                        // only if it exists, CommonSettings.config beside the executable with
                        // false.
                        LoadAppSettings("", true);
                        string appcfg = Path.Combine(Application.StartupPath, "CommonSettings.config");
                        if (File.Exists(appcfg))
                        {
                            LoadAppSettings(appcfg, false);
                        }
                        // Presets must be listed before FindDeviceConfig, which selects the
                        // detected preset in presetsBox by name.
                        FillPresets();
                        FillConfigs();
                        SelectBaseFromList();
                        // SetSecurityFlags runs only when TerminalAvaible reports a Windows
                        // terminal, and before FindDeviceConfig opens its own device connection.
                        if (TerminalAvaible() == TSD_Type.Win)
                        {
                            SetSecurityFlags();
                        }

                        FindDeviceConfig();
                        // An empty preset list disables the box, so no preset can be picked by
                        // hand.
                        if (presetsBox.Items.Count == 0)
                        {
                            presetsBox.Enabled = false;
                        }

                        // Only for a Windows terminal does the main panel replace the wait panel;
                        // otherwise the wait panel stays up while timer1 runs.
                        if (TerminalAvaible() == TSD_Type.Win)
                        {
                            terminalAvaible = true;
                            UpdateDeviceCode(false);
                            mainPanel.Visible = true;
                            waitPanel.Visible = false;
                            androidPanel.Visible = false;
                            ShowMainState();
                        }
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
        /// Writes a value into the device's Security\Policies\Policies registry key over RAPI. If
        /// the write fails with native error code 5, it warns the user to watch the device and
        /// copies SetSecurityFlag.bin from the assembly folder to the device root as
        /// SetSecurityFlag.exe. It then copies utilities with CopyItsUtils, runs the program with
        /// the utilities path, and deletes both files.
        /// </summary>
        private void SetSecurityFlags()
        {
            RemoteDeviceManager devmgr = null;
            RemoteDevice rapi = null;
            RemoteDevice.DeviceRegistryKey policiesKey = null;
            try
            {
                devmgr = new RemoteDeviceManager();
                // Only the first connected device is used; if there is none, the exception thrown
                // here is logged by the outer handler.
                rapi = devmgr.Devices.FirstConnectedDevice;
                if (rapi == null)
                {
                    throw new Exception(MultiLang.TR.Translate("AQnqtw-36", "RAPI not connected"));
                }
                policiesKey = rapi.DeviceRegistryLocalMachine.OpenSubKey("Security\\Policies\\Policies");
                // A missing policies key skips the write without any message.
                if (policiesKey != null)
                {
                    try
                    {
                        policiesKey.SetValue("00001001", 1);
                    }
                    catch (RapiException rex)
                    {
                        if (rex.NativeErrorCode != 5)
                        {
                            throw;
                        }
                        MessageBox.Show(this, MultiLang.TR.Translate("AQnqwA-38", "After this message is closed, look at your mobile device screen!\r\nIf any question appears, answer yes to ensure further successful installation of ZalvaVik client."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // The local program is found beside the executing assembly, through its
                        // code base URI converted to a local path.
                        Uri codeBase = new Uri(Assembly.GetExecutingAssembly().CodeBase);
                        string localDir = Path.GetDirectoryName(codeBase.LocalPath);
                        string localFile = Path.Combine(localDir, "SetSecurityFlag.bin");
                        string deviceFile = "\\SetSecurityFlag.exe";
                        string utilsPath = CopyItsUtils(rapi);
                        rapi.CopyFileToDevice(localFile, deviceFile, true);
                        rapi.CreateProcess(deviceFile, null, ProcessCreationFlags.None, true, utilsPath);
                        // Delete failures are only logged, so leftover files on the device do not
                        // abort setup.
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
        /// Startup runs only on the first activation, on a new thread, and later activations do
        /// nothing. Because base.OnActivated is called only in this branch, Activated handlers run
        /// only once.
        /// </summary>
        bool firstActivate = true;
        protected override void OnActivated(EventArgs e)
        {
            if (firstActivate)
            {
                base.OnActivated(e);

                firstActivate = false;
                Thread t = new Thread(OnStartedAsync);
                t.Start();
            }
        }

        /// <summary>
        /// Index 0 is an empty string, so a box can show no key. The remaining items are Keys enum
        /// values, not strings.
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
        /// Adds the name, without extension, of each file in the Presets folder beside the
        /// executable whose extension is exactly '.config'. The comparison is case-sensitive, so
        /// '.CONFIG' files are skipped; a missing folder leaves the list empty.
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

        /// <summary>
        /// Chooses the preset whose XML file in Presets describes the connected device. It first
        /// clears the selection and the cached device info, then opens the RAPI connection on the
        /// first file that has modelKeys. It selects the name of the first matching file, or shows
        /// notFoundDeviceLabel when no file matches.
        /// </summary>
        private void FindDeviceConfig()
        {
            presetsBox.SelectedItem = null;
            string presetdir = Path.Combine(Application.StartupPath, "Presets");
            oemInfoValue = null;
            platformTypeValue = null;
            platformNameValue = null;
            getsysinfoExist = false;

            DirectoryInfo di = new DirectoryInfo(presetdir);
            if (!di.Exists)
            {
                return;
            }
            // Only *.xml files are tested; the detected name is the file name without extension,
            // matched against the .config names listed by FillPresets.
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
                        // Files without a modelKeys element are skipped without touching the
                        // device.
                        if (keys != null)
                        {
                            bool match = false;
                            bool and = true;
                            // The connection is opened once and reused for all files. With no
                            // connected device, the method returns through the finally block and
                            // leaves notFoundDeviceLabel unchanged.
                            if (devmgr == null)
                            {
                                devmgr = new RemoteDeviceManager();
                                rapi = devmgr.Devices.FirstConnectedDevice;
                                if (rapi == null)
                                {
                                    // No device
                                    return;
                                }
                            }
                            // First pass: every key whose mode is 'AND' (in any case) must match,
                            // and one failure skips the whole file.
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
                            // Second pass: keys with no mode or any other mode are alternatives,
                            // and the first one that matches selects the file. A file needs at
                            // least one such match, so a file with only AND keys is never
                            // selected. Example: an AND key on OEM info passes, then a plain
                            // registry key matches, so the file is detected.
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
        /// Tests one modelKeys element against the device and returns the result XORed with a
        /// leading '!' on compareType. The path attribute is required: a 'file:' prefix tests
        /// device files, 'getsysinfo' (in any case) tests system-info strings, and any other path
        /// is read as a registry path. Example: '!Equals' with a mismatching value returns true.
        /// </summary>
        private bool CheckModelElementForDevice(XmlElement keyElmnt, RemoteDeviceManager deviceManager, RemoteDevice rapi)
        {

            XmlAttribute pathAttr = keyElmnt.Attributes["path"];
            XmlAttribute valueNameAttr = keyElmnt.Attributes["valueName"];
            XmlAttribute valueAttr = keyElmnt.Attributes["value"];

            if (pathAttr == null)
            {
                throw new ApplicationException(MultiLang.TR.Translate("AQnzfg-71", "No path attribute in modelKeys."));
            }
            string path = pathAttr.Value;
            string valueName = "";
            if (valueNameAttr != null)
            {
                valueName = valueNameAttr.Value;
            }
            else
            {
                // A missing valueName stays null, so the registry branch tests only that the key
                // exists.
                valueName = null;
            }
            string value = "";
            if (valueAttr != null)
            {
                value = valueAttr.Value;
            }
            // The expected value is upper-cased, and registry values are upper-cased too.
            // System-info strings are instead compared with the raw oemInfo, platformType and
            // platformName attribute values.
            value = value.ToUpper();

            string compareType;
            XmlAttribute compareTypeAttr = keyElmnt.Attributes["compareType"];
            if (compareTypeAttr == null)
            {
                // The default comparison is StartsWith. A leading '!' is stripped and inverts the
                // final result, so '!Contains' becomes Contains with negation.
                compareType = "StartsWith";
            }
            else
            {
                compareType = compareTypeAttr.Value;
            }
            bool compareTypeNot = false;
            if (compareType != null && compareType.StartsWith("!"))
            {
                compareType = compareType.Substring(1);
                compareTypeNot = true;
            }

            if (path.StartsWith("file:"))
            {
                path = path.Substring(5);

                // Pattern passes the upper-cased value as a search pattern to rapi.GetFiles for
                // the given path and matches when anything is found. Any other type only checks
                // that the path exists as a file.
                if (compareType == "Pattern")
                {
                    string[] found = rapi.GetFiles(path, value);
                    return (found != null && found.Length > 0) ^ compareTypeNot;
                }
                else
                {
                    return rapi.DeviceFileExists(path) ^ compareTypeNot;
                }
            }
            else if (path.ToLower() == "getsysinfo")
            {
                // While the flag is not true, the helper DLL is looked for in \Windows on the
                // device and, when absent, copied there from the startup folder with Copy. If it
                // is still false, the key fails, or passes when negated.
                bool Prev_getsysinfoExist = getsysinfoExist.HasValue;
                if (!getsysinfoExist.HasValue || !getsysinfoExist.Value)
                {
                    getsysinfoExist = rapi.DeviceFileExists(@"\Windows\getsysinfo.dll");

                    if (getsysinfoExist == false)
                    {
                        getsysinfoExist = Copy(Path.Combine(Application.StartupPath, "getsysinfo.dll"), @"\Windows\getsysinfo.dll", rapi, Prev_getsysinfoExist);
                    }
                }
                if (getsysinfoExist == false)
                {
                    return compareTypeNot;
                }
                // Each of the oemInfo, platformType and platformName attributes that is present
                // must match. Each device value is fetched once per detection pass, cached in its
                // field, and becomes an empty string on null or failure. With none of the three
                // attributes present, the key does not match before negation.
                XmlAttribute oemInfo = keyElmnt.Attributes["oemInfo"];
                XmlAttribute platformType = keyElmnt.Attributes["platformType"];
                XmlAttribute platformName = keyElmnt.Attributes["platformName"];
                bool keyMatch = false;
                if (oemInfo != null)
                {
                    if (oemInfoValue == null)
                    {
                        try
                        {
                            oemInfoValue = rapi.GetSysInfo(SystemPlatformInformation.SPI_GETOEMINFO);
                            if (oemInfoValue == null)
                            {
                                oemInfoValue = "";
                            }
                        }
                        catch (Exception)
                        {
                            oemInfoValue = "";
                        }
                    }
                    keyMatch = Compare(oemInfoValue, oemInfo.Value, compareType);

                    // A mismatch returns compareTypeNot at once, so later attributes are never
                    // fetched.
                    if (!keyMatch) return compareTypeNot;
                }
                if (platformType != null)
                {
                    if (platformTypeValue == null)
                    {
                        try
                        {
                            platformTypeValue = rapi.GetSysInfo(SystemPlatformInformation.SPI_GETPLATFORMTYPE);
                            if (platformTypeValue == null)
                            {
                                platformTypeValue = "";
                            }
                        }
                        catch
                        {
                            platformTypeValue = "";
                        }
                    }
                    keyMatch = Compare(platformTypeValue, platformType.Value, compareType);

                    if (!keyMatch) return compareTypeNot;
                }
                if (platformName != null)
                {
                    if (platformNameValue == null)
                    {
                        try
                        {
                            platformNameValue = rapi.GetSysInfo(SystemPlatformInformation.SPI_GETPLATFORMNAME);
                            if (platformNameValue == null)
                            {
                                platformNameValue = "";
                            }
                        }
                        catch
                        {
                            platformNameValue = "";
                        }
                    }
                    keyMatch = Compare(platformNameValue, platformName.Value, compareType);
                }
                return keyMatch ^ compareTypeNot;
            }
            else
            {
                // The hive is picked by the path's prefix, and the rest after the first backslash
                // is the subkey; 'HKEY_LOCAL_MACHINE\Platform' opens 'Platform' in the device's
                // local machine hive. An unknown prefix or a path without a backslash throws, and
                // FindDeviceConfig logs that for the file.
                RemoteDevice.DeviceRegistryKey hive = null;
                if (path.StartsWith("HKEY_CLASSES_ROOT"))
                {
                    hive = rapi.DeviceRegistryClassesRoot;
                }
                else if (path.StartsWith("HKEY_CURRENT_USER"))
                {
                    hive = rapi.DeviceRegistryCurrentUser;
                }
                else if (path.StartsWith(@"HKEY_LOCAL_MACHINE"))
                {
                    hive = rapi.DeviceRegistryLocalMachine;
                }
                else if (path.StartsWith(@"HKEY_USERS"))
                {
                    hive = rapi.DeviceRegistryUsers;
                }
                else
                {
                    throw new ApplicationException(String.Format(MultiLang.TR.Translate("AQnrOA-42", "Unknown registry hive: '{0}'."), path));
                }
                int sepIdx = path.IndexOf('\\');
                if (sepIdx == -1)
                {
                    throw new ApplicationException(String.Format(MultiLang.TR.Translate("AQnrOg-43", "Wrong registry path: '{0}'."), path));
                }
                string regPath = path.Substring(sepIdx + 1);

                // A key that cannot be opened counts as no match and falls through to the final
                // return.
                RemoteDevice.DeviceRegistryKey key;
                try
                {
                    key = hive.OpenSubKey(regPath);
                }
                catch
                {
                    key = null;
                }
                if (key != null)
                {
                    try
                    {
                    if (valueName != null)
                    {
                        string regValue = "";
                        try
                        {
                            // Missing values default to an empty string. String values are used as
                            // they are and int values as their decimal text; other types become
                            // null and, like empty strings, fail the key.
                            object val = key.GetValue(valueName, "");
                            regValue = val as string;
                            if (regValue == null && val is int)
                            {
                                regValue = val.ToString();
                            }
                        }
                        catch
                        {
                        }
                        if (String.IsNullOrEmpty(regValue))
                        {
                            return compareTypeNot;
                        }
                        regValue = regValue.ToUpper();
                        return Compare(regValue, value, compareType) ^ compareTypeNot;
                    }
                    else
                    {
                        // With no valueName, an existing key is enough to match.
                        return !compareTypeNot;
                    }
                    }
                    finally
                    {
                        key.Close();
                    }
                }
            }
            // Reached only when the registry key could not be opened; every other branch returns
            // earlier.
            return compareTypeNot;
        }

        /// <summary>
        /// Compares a device value with a preset value using StartsWith, IndexOf, Equals or
        /// Contains. Null on either side, or any other type such as Pattern, returns false.
        /// Example: 'ABC-100' against 'ABC' is true for StartsWith, IndexOf and Contains, and false
        /// for Equals.
        /// </summary>
        private bool Compare(string val, string presetVal, string cmpType)
        {
            if (val == null || presetVal == null) return false;

            if (cmpType == "StartsWith")
            {
                if (val.StartsWith(presetVal))
                {
                    return true;
                }
            }
            else if (cmpType == "IndexOf")
            {
                if (val.IndexOf(presetVal) > -1)
                {
                    return true;
                }
            }
            else if (cmpType == "Equals")
            {
                if (val == presetVal)
                {
                    return true;
                }
            }
            else if (cmpType == "Contains")
            {
                if (val.Contains(presetVal))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
