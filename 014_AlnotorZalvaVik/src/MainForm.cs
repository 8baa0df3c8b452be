/*
 * Hosts a Windows Forms utility that exchanges data in Excel, CSV or XML form through a
 * Synchronizer, either from toolbar clicks or unattended from command-line switches. Main parses
 * the switches into static fields, shows a usage prompt when no /id is given, and keeps a second
 * copy from starting. It then runs the form. OnLoad calls Init, which selects the application
 * instance, authenticates, loads options and wires the synchronizer events, and then starts the
 * exchange the switches asked for. Synchronizer progress and completion events arrive off the UI
 * thread and are marshalled back with Invoke. In console mode, OnWorkCompleted decides whether to
 * close, and its error flag becomes the process exit code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Alnotor.Data.Convertion;
using Alnotor.Win;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Special.Configuration;
using Alnotor.Common;
using MultiLang;

namespace Alnotor.ZalvaVik
{
	public class MainForm : System.Windows.Forms.Form
	{
        #region Console Parameters

        /// <summary>
        /// Selected by the full, upload and download switches; None means the form waits for the
        /// user to press a toolbar button.
        /// </summary>
        public enum ConsoleMode
        {
            None,
            FullExchange,
            OnlyUpload,
            OnlyDownload,
        }

        /// <summary>
        /// Set by Init once SelectSyncingApplication returns an instance; menuItem8_Click reads its
        /// license folder.
        /// </summary>
        public static AppInstance App = null;
#endregion

        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.MainMenu mainMenu;

        /// <summary>
        /// Process exit code returned by Main. It is set to 1 by a progress error or a failed
        /// completion in console mode and is never reset to 0, so one error marks the whole run.
        /// </summary>
        private static int returnConsoleValue = 0;
        /// <summary>
        /// Parsed once in Main before the form exists; OnLoad, Init, the message writers and
        /// OnWorkCompleted all branch on it.
        /// </summary>
        private static ConsoleMode consoleMode = ConsoleMode.None;
        /// <summary>
        /// Defaults apply when a switch is absent: the tray icon is shown, the window closes after
        /// a successful exchange, and it stays open after an error.
        /// </summary>
        private static bool consoleShowInTray = true;
        private static bool consoleCloseAfterExchange = true;
        private static bool consoleCloseAfterError = false;

        public static ConsoleMode ConsoleModeProp
        {
            get { return consoleMode; }
        }

        /// <summary>
        /// Database identifier taken from the argument after /id or id; Init passes it to
        /// SelectSyncingApplication.
        /// </summary>
        private static string StrId = "";

        /// <summary>
        /// Each argument is lowercased and must equal the switch exactly, bare or with a leading
        /// slash. "Upload" and "/UPLOAD" match "upload", but "noclose" does not match "close",
        /// because no substring test is made.
        /// </summary>
        private static bool ContainsArgument(string[] args, string value)
        {
            foreach (string s in args)
            {
                string ss = s.ToLower();
                if (ss == value || ss == "/" + value)
                    return true;
            }

            return false;
        }

        [DllImport("Kernel32.dll", EntryPoint = "AllocConsole")]
        public static extern bool AllocConsole();

        [DllImport("Kernel32.dll", EntryPoint = "FreeConsole")]
        public static extern bool FreeConsole();

        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(int hWnd, int nCmdShow);

        /// <summary>
        /// Show command value passed to ShowWindow to make an existing instance's window visible
        /// again.
        /// </summary>
        private const int SW_SHOW = 5;

        [STAThread]
		static int Main(string[] args)
		{
            // Reading LR.Loaded before any TR.Translate call; the value itself is not used
            // afterwards.
            bool localized = LR.Loaded;
			AssemblyCommonPathResolver.Register();
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

			if (args != null && args.Length > 0)
			{
				for (int i = 0; i < args.Length; i++)
				{
					// This test is case-sensitive, unlike ContainsArgument, so "/ID" is not
					// recognised; the index is advanced past the value so it is not examined as a
					// switch.
					if (args[i] == "/id" || args[i] == "id")
					{
						i++;
						if (i < args.Length)
							StrId = args[i];
					}
				}

				// Only one mode is taken, in the order full, upload, download. With "/id X upload
				// download" the mode is OnlyUpload.
				if (ContainsArgument(args, "full"))
					consoleMode = ConsoleMode.FullExchange;
				else if (ContainsArgument(args, "upload"))
					consoleMode = ConsoleMode.OnlyUpload;
				else if (ContainsArgument(args, "download"))
					consoleMode = ConsoleMode.OnlyDownload;

				// The close and tray switches are only read when a mode was chosen. Each negative
				// switch is tested before its positive one, so passing both "noclose" and "close"
				// leaves closing enabled. For "/id X upload notray" the result is OnlyUpload, no
				// tray icon, close after success, stay open after error.
				if (consoleMode != ConsoleMode.None)
				{
					if (ContainsArgument(args, "noclose"))
						consoleCloseAfterExchange = false;
					if (ContainsArgument(args, "close"))
						consoleCloseAfterExchange = true;

					if (ContainsArgument(args, "nocloseerr"))
						consoleCloseAfterError = false;
					if (ContainsArgument(args, "closeerr"))
						consoleCloseAfterError = true;

					if (ContainsArgument(args, "notray"))
						consoleShowInTray = false;
					if (ContainsArgument(args, "tray"))
						consoleShowInTray = true;
				}
			}

			// Any arguments without a usable id, including a bare "upload", lead here; answering
			// No exits with code 0, and Yes continues into normal interactive mode.
			if (args.Length > 0 && string.IsNullOrEmpty(StrId))
			{
				var sb = new StringBuilder();
				sb.AppendLine(
					MultiLang.TR.Translate("AU0IDg-142","Wrong command line parameters!")
				);
				sb.AppendLine(
					MultiLang.TR.Translate("AU0IDw-143", "Example: XlsCsvUtil /id 7a05d8eb-a672-4151-9def-2337d643505d upload notray")
				);
                sb.AppendLine(
                    MultiLang.TR.Translate("AU0IEQ-144", "Possible parameters:")
                );
                sb.AppendLine(
                    MultiLang.TR.Translate("AU0IEg-145", "/id <database ID>")
                );
				sb.AppendLine(
					MultiLang.TR.Translate("AU0IFA-146", "The following parameters are specified if a database ID is selected:")
				);
                sb.AppendLine(
                    MultiLang.TR.Translate("AU0IFA-147", "full - full exchange")
                );
                sb.AppendLine(
                    MultiLang.TR.Translate("AU0IFQ-148", "upload - upload only")
                );
                sb.AppendLine(
                    MultiLang.TR.Translate("AU0IFw-149", "download - download only")
                );
				sb.AppendLine(
					MultiLang.TR.Translate("AU0IGA-150", "The following parameters are specified if one of the exchange types is selected:")
				);
                sb.AppendLine(MultiLang.TR.Translate("AU0IGA-151", "noclose – do not close after exchange completion"));
                sb.AppendLine(MultiLang.TR.Translate("AU0IGQ-152", "close – close the window after exchange completion"));
                sb.AppendLine(MultiLang.TR.Translate("AU0IGg-153", "nocloseerr – do not close in case of error"));
                sb.AppendLine(
					MultiLang.TR.Translate("AU0IHA-154", "notray – do not display the icon in the system tray")
				);
                sb.AppendLine(MultiLang.TR.Translate("AU0IHA-155", "tray – display the icon in the system tray"));
                sb.AppendLine(MultiLang.TR.Translate("AU0IHQ-156", "Continue downloading the app?"));
                if (MessageBox.Show(null, sb.ToString(), MultiLang.TR.Translate("AU0IHg-157", "Command line parameters!"), MessageBoxButtons.YesNo,
                    MessageBoxIcon.Information) == DialogResult.No)
                {
                    Environment.Exit(0);
                }
            }	
			// ensure single instance application
			int hWndNewInstance = FindWindow(null, MultiLang.TR.Translate("AUzvWw-45","Excel and CSV exchange utility"));
			// A nonzero handle means a window with this exact translated caption already exists;
			// it is shown and this process ends with 0 without running an exchange.
			if (hWndNewInstance != 0)
			{
				ShowWindow(hWndNewInstance, SW_SHOW);
				return 0;
			}

			// Logging is set up before the form is created so that the unhandled-exception handler
			// can write to a file from the first form event onwards.
			Log.Initialize(Alnotor.Infrastructure.FolderInfo.GetLogFilePath(
				Alnotor.Infrastructure.FolderInfo.LevelType.CommonLevel,
				Alnotor.Infrastructure.FolderInfo.LogFunction.XlsCsvUtil,
				"", null));
			Application.EnableVisualStyles();
			Application.DoEvents();
			Application.Run(new MainForm());
			// Returned only after the message loop ends, so OnWorkCompleted and OnProgressChanged
			// have already set the final value.
			return returnConsoleValue;
		}

        /// <summary>
        /// Writes the exception only when Log is ready; on a terminating exception a second line
        /// records that the utility stopped.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (Log.IsInitialized)
                Log.Write(TR.Translate("AU0IIw-158", "Unknown error"), e.ExceptionObject as Exception);

            if (e.IsTerminating)
                Log.Write(TR.Translate("AU0IKA-159", "Xls CSV utility halted."));
        }



        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem exitItem;
        private System.Windows.Forms.ToolBarButton uploadButton;
        private System.Windows.Forms.ToolBarButton downloadButton;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.MenuItem codeMenuItem;
        private System.Windows.Forms.StatusBar statusBar;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label resultLabel;
        private System.Windows.Forms.PictureBox resultPictureBox;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenu trayMenu;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem exchangeParamsItem;
        private System.Windows.Forms.RichTextBox richTextBox;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label appInstLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbUserLabel;
        private System.Windows.Forms.Label lbUserName;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the five converters and performs instance selection, authentication and option
        /// loading; the converter properties below create it on first set if Init has not yet done
        /// so.
        /// </summary>
        private SynchronizerConfigurer sConfig;

        /// <summary>
        /// Options document returned by LoadOptions; SaveOptions and exchangeParamsItem_Click write
        /// keys into its AppSettings and save it.
        /// </summary>
        private Special.Configuration.ConfigurationFile cf;
        /// <summary>
        /// Check line value for the CSV converters, filled by ProcessConfiguration and changed
        /// through the exchange parameters dialog.
        /// </summary>
        private string checkLine;
        private bool firstStart = true;
        /// <summary>
        /// UTF-8 is only the starting value; Init replaces it with the encoding read by
        /// LoadOptions, and the parameters dialog can change it again.
        /// </summary>
        private Encoding encoding = Encoding.UTF8;

        public MainForm()
		{
			InitializeComponent();

			// Either image may be null when the embedded resource is missing, in which case
			// ShowInfoPanel shows no picture.
			errorImage = LoadImageFromResource("ErrorCircle.png");
			okImage = LoadImageFromResource("OKShield.png");

			HideInfoPanel();
            // Mono raises Load inside the first CreateHandle, before InvokeRequired can see the UI thread: create it here
            CreateHandle();

            // When Utils.IsRDPSession reports a remote session, a dot is appended to the window
            // caption.
            if (Utils.IsRDPSession())
                this.Text += ".";
        }

        /// <summary>
        /// Attached by AttachToEvents to the active data converter and to every output converter,
        /// so their progress goes through synchronizer.OnProgress instead of straight to the form.
        /// </summary>
        private void OnProgressConv(object sender, ProgressInfo args)
        {
            synchronizer.OnProgress(args.Progress, args.Message, args.IsError);
        }

        /// <summary>
        /// The five converter properties below read through sConfig and return null while it is
        /// null; a setter creates sConfig first. The CurrentFormat setter picks one of them as the
        /// synchronizer's DataConverter.
        /// </summary>
        private Alnotor.Data.Convertion.XmlConverter xmlConverter
        {
            get { return sConfig?.xmlConverter; }
            set
            {
                if (sConfig == null) sConfig = new SynchronizerConfigurer();
                sConfig.xmlConverter = value;
            }
        }
        private XlsConverterNPOI xlsConverter
        {
            get { return sConfig?.xlsConverter; }
            set
            {
                if (sConfig == null) sConfig = new SynchronizerConfigurer();
                sConfig.xlsConverter = value;
            }
        }
        private XlsxConverter xlsxConverter
        {
            get { return sConfig?.xlsxConverter; }
            set
            {
                if (sConfig == null) sConfig = new SynchronizerConfigurer();
                sConfig.xlsxConverter = value;
            }
        }
        private CsvConverter csvConverter
        {
            get { return sConfig?.csvConverter; }
            set
            {
                if (sConfig == null) sConfig = new SynchronizerConfigurer();
                sConfig.csvConverter = value;
            }
        }
        private CsvConverter csvCommaConverter
        {
            get { return sConfig?.csvCommaConverter; }
            set
            {
                if (sConfig == null) sConfig = new SynchronizerConfigurer();
                sConfig.csvCommaConverter = value;
            }
        }

        /// <summary>
        /// Runs from OnLoad, so the handle already exists and the controls can be changed. It
        /// returns false and closes the application when no instance is chosen or authentication
        /// fails. On an exception it returns false after a message box without calling
        /// Application.Exit, so the window stays open and no console exchange starts.
        /// </summary>
        public bool Init()
		{
            string strId = StrId;

			try
			{
                // Log is initialized again here, now with a file named errors.log.txt in the
                // startup folder; SecondFilePath adds the instance-specific log once the instance
                // is known.
                Log.Initialize(Path.Combine(Application.StartupPath, "errors.log.txt"));
                // The synchronizer must exist before SelectSyncingApplication and before the
                // CurrentFormat setter runs, since both use it.
                synchronizer = new Synchronizer();

                AppInstance app = null;
                if (sConfig == null)
                    sConfig = new SynchronizerConfigurer();
                app = sConfig.SelectSyncingApplication(synchronizer, strId, Application.StartupPath);

                if (app == null)
                {
                    Application.Exit();
                    return false;
                }

                App = app;

                Log.SecondFilePath = FolderInfo.GetLogFilePath(FolderInfo.LevelType.SpecificLevel, FolderInfo.LogFunction.XlsCsvUtil,"",app);

                // Captions follow the first true flag in the order device, folder, server; if none
                // is set, the designer captions stay.
                if (app.CacheSettings.DeviceMode)
                {
                    uploadButton.Text = TR.Translate("AUzvWw-34", "To mobile device");
                    downloadButton.Text = TR.Translate("AUzvWw-35", "From mobile device");
                }
                else if (app.CacheSettings.FolderMode)
                {
                    uploadButton.Text = TR.Translate("AU0Hzw-137", "To folder");
                    downloadButton.Text = TR.Translate("AU0H0Q-138", "From folder");
                }
                else if(app.CacheSettings.ServerMode)
                {
                    uploadButton.Text = TR.Translate("AU0H0w-139", "To server");
                    downloadButton.Text = TR.Translate("AU0H1A-140", "From server");
                }
                
                bool isResult = false;
                string userName = sConfig.DoAuthentification(synchronizer, app, out isResult);
                if (!isResult)
                {
                    Application.Exit();
                    return false;
                }

                appInstLabel.Text = App.Name;
                // Showing the user labels makes the header panel taller. It grows by the bottom
                // edge of appInstLabel, and every other top-level control moves down by the same
                // amount. If appInstLabel sits at Y 20 with height 15, panel2 grows by 35 and the
                // toolbar, text box and the rest each move 35 down.
                if (!String.IsNullOrEmpty(userName))
                {
                    lbUserLabel.Visible = true;
                    lbUserName.Visible = true;
                    lbUserName.Text = userName;
                    var height = appInstLabel.Location.Y + appInstLabel.Height;
                    panel2.Height += height;
                    foreach (Control control in this.Controls)
                    {
                        if (control != panel2)
                        {
                            control.Location = new Point(control.Location.X, control.Location.Y + height);
                        }
                    }
                    panel2.ResumeLayout(true);
                    this.ResumeLayout(true);
                }

				// LoadOptions also sets the encoding field through its out parameter, and
				// ProcessConfiguration then uses it.
				cf = sConfig.LoadOptions(app, Application.ExecutablePath, Application.ExecutablePath, out encoding); ;
                // This writes the currentFormat field directly, without the property setter, so no
                // DataConverter is assigned here; SetExchangeFormat below does that through the
                // CurrentFormat callback.
                sConfig.ProcessConfiguration(app, synchronizer, cf, out checkLine, out currentFormat, encoding);

                // Handlers are attached before any exchange can start; OnLoad may start one right
                // after Init returns.
                synchronizer.ProgressChanged += synchronizer_ProgressChanged;
				synchronizer.WorkCompleted += synchronizer_WorkCompleted;

                sConfig.SetExchangeFormat(cf, ef => CurrentFormat = ef);
                sConfig.SetOutputFormat(cf, synchronizer);

                // Minimizing here also raises Resize, and MainForm_Resize hides the form; in
                // console mode only the tray icon, if enabled, remains.
                if (consoleMode != ConsoleMode.None)
				{
					this.ShowInTaskbar = false;
					this.WindowState = FormWindowState.Minimized;
					notifyIcon.Visible = consoleShowInTray;
				}
				else
				{
					notifyIcon.Visible = true;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
                MessageBox.Show(TR.Translate("AU0H5A-141", "Error initializing the program. For details, view log:" ) + Log.FilePath + ", " + ex.Message + " " + ex.StackTrace, "",
					MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return false;
			}

			return true;

		}

        /// <summary>
        /// Stores the format as a lowercase key; any value other than Xlsx, Xls, Xml or Csv,
        /// CsvComma included, is written as "csvcomma". The encoding is saved by its header name,
        /// for example "utf-8".
        /// </summary>
        void SaveOptions()
        {
            if (CurrentFormat == ExchangeFormat.Xlsx)
                cf.AppSettings["exchangeformat"] = "xlsx";
            else if (CurrentFormat == ExchangeFormat.Xls)
                cf.AppSettings["exchangeformat"] = "xls";
            else if (CurrentFormat == ExchangeFormat.Xml)
                cf.AppSettings["exchangeformat"] = "xml";
            else if (CurrentFormat == ExchangeFormat.Csv)
                cf.AppSettings["exchangeformat"] = "csv";
            else
                cf.AppSettings["exchangeformat"] = "csvcomma";

            cf.AppSettings["encoding"] = encoding.HeaderName;

            cf.SaveDocument();
        }

        /// <summary>
        /// Setting the format also switches synchronizer.DataConverter to the matching converter,
        /// so synchronizer must already exist. A value outside the five cases updates the field and
        /// leaves the converter as it was.
        /// </summary>
        public ExchangeFormat CurrentFormat
        {
            get { return currentFormat; }
            set
            {
                currentFormat = value;

                switch (value)
                {
                    case ExchangeFormat.Csv:
                        synchronizer.DataConverter = csvConverter;
                        break;
                    case ExchangeFormat.CsvComma:
                        synchronizer.DataConverter = csvCommaConverter;
                        break;
                    case ExchangeFormat.Xls:
                        synchronizer.DataConverter = xlsConverter;
                        break;
                    case ExchangeFormat.Xml:
                        synchronizer.DataConverter = xmlConverter;
                        break;
                    case ExchangeFormat.Xlsx:
                        synchronizer.DataConverter = xlsxConverter;
                        break;
                }
            }
        }

		ExchangeFormat currentFormat;

		Image okImage;
		Image errorImage;

		private Synchronizer synchronizer;

		/// <summary>
		/// Resources are looked up by a fixed prefix plus file name, such as
		/// "Alnotor.ZalvaVik.Images.OKShield.png". A missing resource or a decoding failure returns
		/// null instead of throwing.
		/// </summary>
		private Image LoadImageFromResource(string fileName)
		{
			try
			{
				Stream stream = this.GetType().Assembly.GetManifestResourceStream("Alnotor.ZalvaVik.Images." + fileName);
				if (stream != null)
				{
					return Image.FromStream(stream);
				}
			}
			catch
			{
			}

			return null;
		}
		/// <summary>
		/// Frees the designer container, and with it the image lists and tray icon created with it,
		/// before the base form disposes.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.uploadButton = new System.Windows.Forms.ToolBarButton();
			this.downloadButton = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.codeMenuItem = new System.Windows.Forms.MenuItem();
			this.exchangeParamsItem = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.exitItem = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.resultLabel = new System.Windows.Forms.Label();
			this.resultPictureBox = new System.Windows.Forms.PictureBox();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.trayMenu = new System.Windows.Forms.ContextMenu();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.richTextBox = new System.Windows.Forms.RichTextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lbUserName = new System.Windows.Forms.Label();
			this.lbUserLabel = new System.Windows.Forms.Label();
			this.appInstLabel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			resources.ApplyResources(this.toolBar, "toolBar");
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
			this.uploadButton,
			this.downloadButton});
			this.toolBar.ImageList = this.imageList1;
			this.toolBar.Name = "toolBar";
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// uploadButton
			// 
			resources.ApplyResources(this.uploadButton, "uploadButton");
			this.uploadButton.Name = "uploadButton";
			// 
			// downloadButton
			// 
			resources.ApplyResources(this.downloadButton, "downloadButton");
			this.downloadButton.Name = "downloadButton";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem1,
			this.menuItem5,
			this.menuItem9});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.codeMenuItem,
			this.exchangeParamsItem,
			this.menuItem4,
			this.exitItem});
			resources.ApplyResources(this.menuItem1, "menuItem1");
			// 
			// codeMenuItem
			// 
			this.codeMenuItem.Index = 0;
			resources.ApplyResources(this.codeMenuItem, "codeMenuItem");
			this.codeMenuItem.Click += new System.EventHandler(this.codeMenuItem_Click);
			// 
			// exchangeParamsItem
			// 
			this.exchangeParamsItem.Index = 1;
			resources.ApplyResources(this.exchangeParamsItem, "exchangeParamsItem");
			this.exchangeParamsItem.Click += new System.EventHandler(this.exchangeParamsItem_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			resources.ApplyResources(this.menuItem4, "menuItem4");
			// 
			// exitItem
			// 
			this.exitItem.Index = 3;
			resources.ApplyResources(this.exitItem, "exitItem");
			this.exitItem.Click += new System.EventHandler(this.exitItem_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem6,
			this.menuItem7,
			this.menuItem8});
			resources.ApplyResources(this.menuItem5, "menuItem5");
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 0;
			resources.ApplyResources(this.menuItem6, "menuItem6");
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 1;
			resources.ApplyResources(this.menuItem7, "menuItem7");
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 2;
			resources.ApplyResources(this.menuItem8, "menuItem8");
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 2;
			this.menuItem9.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem10});
			resources.ApplyResources(this.menuItem9, "menuItem9");
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 0;
			resources.ApplyResources(this.menuItem10, "menuItem10");
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			// 
			// statusBar
			// 
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.resultLabel);
			this.panel1.Controls.Add(this.resultPictureBox);
			this.panel1.Name = "panel1";
			// 
			// resultLabel
			// 
			resources.ApplyResources(this.resultLabel, "resultLabel");
			this.resultLabel.Name = "resultLabel";
			// 
			// resultPictureBox
			// 
			resources.ApplyResources(this.resultPictureBox, "resultPictureBox");
			this.resultPictureBox.Name = "resultPictureBox";
			this.resultPictureBox.TabStop = false;
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "");
			this.imageList.Images.SetKeyName(1, "");
			// 
			// notifyIcon
			// 
			this.notifyIcon.ContextMenu = this.trayMenu;
			resources.ApplyResources(this.notifyIcon, "notifyIcon");
			this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
			// 
			// trayMenu
			// 
			this.trayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
			this.menuItem2,
			this.menuItem3});
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			resources.ApplyResources(this.menuItem2, "menuItem2");
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			resources.ApplyResources(this.menuItem3, "menuItem3");
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// richTextBox
			// 
			resources.ApplyResources(this.richTextBox, "richTextBox");
			this.richTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox.Name = "richTextBox";
			this.richTextBox.ReadOnly = true;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lbUserName);
			this.panel2.Controls.Add(this.lbUserLabel);
			this.panel2.Controls.Add(this.appInstLabel);
			this.panel2.Controls.Add(this.label1);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// lbUserName
			// 
			resources.ApplyResources(this.lbUserName, "lbUserName");
			this.lbUserName.Name = "lbUserName";
			// 
			// lbUserLabel
			// 
			resources.ApplyResources(this.lbUserLabel, "lbUserLabel");
			this.lbUserLabel.Name = "lbUserLabel";
			// 
			// appInstLabel
			// 
			resources.ApplyResources(this.appInstLabel, "appInstLabel");
			this.appInstLabel.Name = "appInstLabel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.richTextBox);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.toolBar);
			this.Controls.Add(this.panel2);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.resultPictureBox)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// The log box takes over the result panel's place and stretches down to 8 pixels above the
        /// status bar. With progressBar.Bottom at 60 and statusBar.Top at 300, its height is 232.
        /// </summary>
        private void HideInfoPanel()
		{
			panel1.Visible = false;
			richTextBox.Location = panel1.Location;
			richTextBox.Size = new System.Drawing.Size(panel1.Width, statusBar.Top - progressBar.Bottom - 8);
		}

		/// <summary>
		/// The log box moves to 1 pixel below the result panel and ends 6 pixels above the status
		/// bar. The picture is okImage or errorImage and may be null.
		/// </summary>
		private void ShowInfoPanel(bool success, string message)
		{
			panel1.Visible = true;

			richTextBox.Location = new System.Drawing.Point(panel1.Left, panel1.Bottom + 1);
			richTextBox.Size = new System.Drawing.Size(panel1.Width, statusBar.Top - panel1.Bottom - 6);

            Image image = success ? okImage : errorImage;

            resultPictureBox.Image = image;
			resultLabel.Text = message;
		}

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if (this.firstStart)
            {
                this.firstStart = false;
            }
        }

        /// <devdoc>
        /// Do not override OnLoad() without calling base.OnLoad!
        /// </devdoc>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Init())
            {   
                return;
            }


            switch (consoleMode)
            {
                case ConsoleMode.FullExchange:
                    Synchronize();
                    break;
                case ConsoleMode.OnlyUpload:
                    Upload();
                    break;
                case ConsoleMode.OnlyDownload:
                    Download();
                    break;
            }
        }

        /// <summary>
        /// Returns true when the App Paths key for CEAPPMGR.EXE opens under HKLM, trying the
        /// Wow6432Node path as a fallback. Any exception while opening counts as the key being
        /// absent.
        /// </summary>
        private bool CheckActiveSync()
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion" +
                                                                      @"\App Paths\CEAPPMGR.EXE");
            }
            catch
            {
            }

            if (rk == null)
            {
                try
                {
                    rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\Microsoft\Windows\" +
                                                                          @"CurrentVersion\App Paths\CEAPPMGR.EXE");
                }
                catch
                {
                }
            }

            if (rk == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns at once if an operation is running. Otherwise it disables both buttons until
        /// OnWorkCompleted re-enables them and writes a timestamp line to the log box. The events
        /// the thread raises come off the UI thread and are marshalled by the synchronizer_
        /// handlers.
        /// </summary>
        private void Synchronize()
		{


            if (synchronizer.IsBusy) return;

            AttachToEvents();
            progressBar.Value = 0;
            uploadButton.Enabled = false;
            downloadButton.Enabled = false;
            statusBar.Text = TR.Translate("AU0ILw-160", "Synchronizing...");

            // With text already present, the extra "\r\n" together with the one AddMessage adds
            // leaves a blank line between runs.
            if (richTextBox.TextLength > 0)
                AddMessage("\r\n" + DateTime.Now.ToString("dd.MM.yy HH:mm:ss"), false);
            else
                AddMessage(DateTime.Now.ToString("dd.MM.yy HH:mm:ss"), false);

            HideInfoPanel();

            // Synchronizer ведёт одну операцию за раз: выгрузка, затем загрузка в одном потоке
            new System.Threading.Thread(() => { synchronizer.Upload(); synchronizer.Download(); }).Start();
		}

        /// <summary>
        /// Same guard and UI preparation as Synchronize, but BeginUpload starts the work and no
        /// timestamp header is written. Download below follows the same pattern.
        /// </summary>
        private void Upload()
		{
			if (synchronizer.IsBusy) return;
            AttachToEvents();
			progressBar.Value = 0;
			uploadButton.Enabled = false;
			downloadButton.Enabled = false;
            statusBar.Text = TR.Translate("AU0IOA-161", "Uploading...");

			HideInfoPanel();

            synchronizer.BeginUpload();
		}

        private void Download()
		{
			if (synchronizer.IsBusy) return;

            AttachToEvents();

			progressBar.Value = 0;
			uploadButton.Enabled = false;
			downloadButton.Enabled = false;
            statusBar.Text = TR.Translate("AU0IOQ-162", "Downloading...");

			HideInfoPanel();

            synchronizer.BeginDownload();
		}

		/// <summary>
		/// Removing before adding keeps one subscription per converter when an exchange is started
		/// many times. Without the removal, every run would add one more handler and repeat each
		/// progress line.
		/// </summary>
		private void AttachToEvents()
		{
		    if (synchronizer.DataConverter != null)
            {
                synchronizer.DataConverter.ProgressChanged -= OnProgressConv;
                synchronizer.DataConverter.ProgressChanged += OnProgressConv;
            }

            foreach (IDataConverter converter in synchronizer.OutputDataConverters)
            {
                converter.ProgressChanged -= OnProgressConv;
                converter.ProgressChanged += OnProgressConv;
            }
        }

        /// <summary>
        /// The progress and completion handlers drop events while no handle exists, so one is
        /// created before the exchange starts.
        /// </summary>
        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
            if (!this.IsHandleCreated)
                this.CreateHandle();

			if (e.Button == uploadButton)
			{
				Upload();
			}
			else if (e.Button == downloadButton)
			{
				Download();
			}
		}

		/// <summary>
		/// Error text always goes to the log box in bold red, and also to the console in console
		/// mode and to the log file when it is ready. Unlike AddMessage, it does not reset the
		/// selection colour afterwards.
		/// </summary>
		private void AddException(Exception e)
		{
			string Strint2Display = " " + string.Format(TR.Translate("AU0IPA-163", "Error: {0}"), Log.GetUIExceptionMessage(e));

			if (consoleMode != ConsoleMode.None)
				Console.WriteLine(Strint2Display);

			if (Log.IsInitialized)
				Log.Write(e);

			richTextBox.Select(richTextBox.TextLength, 0);
			richTextBox.SelectionColor = System.Drawing.Color.Red;
			richTextBox.SelectionFont = new System.Drawing.Font(richTextBox.Font, System.Drawing.FontStyle.Bold);
			richTextBox.AppendText(Strint2Display + Environment.NewLine);
			richTextBox.ScrollToCaret();
		}
		/// <summary>
		/// Each line gets the current time and two spaces as a prefix, and a leading line break
		/// unless the box is empty. The colour and font are reset after appending, so the next
		/// plain append is black and regular.
		/// </summary>
		private void AddMessage(string text, bool error)
		{
			text = string.Format("{0}  {1}", DateTime.Now, text);

			if (consoleMode != ConsoleMode.None)
				Console.WriteLine(text);

			if (richTextBox.TextLength > 0)
				text = "\r\n" + text;

			richTextBox.Select(richTextBox.TextLength, 0);
			if (error)
			{
				richTextBox.SelectionColor = Color.Red;
				richTextBox.SelectionFont = new Font(richTextBox.Font, FontStyle.Bold);
			}
			else
			{
				richTextBox.SelectionColor = Color.Black;
				richTextBox.SelectionFont = richTextBox.Font;
			}
			richTextBox.AppendText(text);
			richTextBox.SelectionColor = Color.Black;
			richTextBox.SelectionFont = richTextBox.Font;
			richTextBox.ScrollToCaret();
		}

		/// <summary>
		/// Runs on the UI thread through Invoke. Progress above the bar's maximum is clamped, so
		/// 130 with a maximum of 100 shows 100; an error marks the console exit code.
		/// </summary>
		private void OnProgressChanged(object sender, ProgressInfo e)
		{
			AddMessage(e.Message, e.IsError);

			if (consoleMode != ConsoleMode.None && e.IsError==true)
				returnConsoleValue = 1;

			int progress = e.Progress;
			if (e.Progress > progressBar.Maximum)
				progress = progressBar.Maximum;
			progressBar.Value = progress;
		}

        /// <summary>
        /// Completions described as "GetTerminalId" only report an error. Every other completion
        /// re-enables the buttons, fills the bar and shows success or failure. A result is treated
        /// as a failure only when it is an Exception instance.
        /// </summary>
        private void OnWorkCompleted(object sender, WorkCompleteInfo e)
        {
            if (e.Description == "GetTerminalId")
            {
                if (e.Result != null && typeof(Exception).IsAssignableFrom(e.Result.GetType()))
                {
                    AddException(e.Result as Exception);
                    if (consoleMode != ConsoleMode.None)
                        returnConsoleValue = 1;
                }
            }
            else
            {
                uploadButton.Enabled = true;
                downloadButton.Enabled = true;
                progressBar.Value = 100;
                var args = e;
                if (args.Result != null && typeof(Exception).IsAssignableFrom(args.Result.GetType()))
                {
                    Exception ex = args.Result as Exception;
                    AddException(ex);
                    ShowInfoPanel(false, TR.Translate("AUz6eQ-82", "Synchronization errors"));
                    statusBar.Text = TR.Translate("AUz6dQ-81", "Error");

                    if (consoleMode != ConsoleMode.None)
                    {
                        returnConsoleValue = 1;
                        if (!consoleCloseAfterError)
                        {
                            this.WindowState = FormWindowState.Normal;
                            this.BringToFront();
                        }
                    }
                    else
                    {
                        // Only in interactive mode, a missing device id opens the terminal id
                        // dialog with an explanation of how to request a license.
                        if (args.Result is MissingDeviceIdException)
                        {
                            var form = new TerminalIdForm(synchronizer);
                            form.Description = TR.Translate("AUz6bg-80",
                                "You are not licensed to use data exchange for this mobile device.  " +
                                "To obtain a license, email the device code shown below to your seller " +
                                "and request a license file from them.\r\n" +
                                "If you have several mobile devices, " +
                                "insert them into the cradle one by one, get the device codes, and email all of them to your seller.");
                            form.ShowDialog(this);
                        }
                    }
                }
                else
                {
                    AddMessage(TR.Translate("AUz6ag-79", "Synchronization completed."), false);
                    ShowInfoPanel(true, TR.Translate("AUz6Zg-78", "Synchronization completed successfully."));
                    statusBar.Text = TR.Translate("AUz6Zg-78", "Synchronization completed successfully.");
                }
            }
            // при полном обмене окно закрывает конец загрузки, что идёт за выгрузкой
            if (consoleMode != ConsoleMode.None && !(consoleMode == ConsoleMode.FullExchange && e.Description == "Upload"))
            {
                // Closing depends on the sticky exit code: with no error so far,
                // consoleCloseAfterExchange decides, and after any error, consoleCloseAfterError
                // decides. In both cases a window that stays is restored and brought to the front.
                if (returnConsoleValue == 0)
                {
                    if (consoleCloseAfterExchange)
                        Close();
                    else
                    {
                        WindowState = FormWindowState.Normal;
                        BringToFront();
                    }
                }
                else
                {
                    if (consoleCloseAfterError)
                    {
                        Close();
                    }
                    else
                    {
                        WindowState = FormWindowState.Normal;
                        BringToFront();
                    }
                }
            }
		}

		/// <summary>
		/// Returns quietly when there is no live window to marshal to. Otherwise it invokes
		/// synchronously, so the worker waits until the message is written.
		/// </summary>
		private void synchronizer_ProgressChanged(object sender, ProgressInfo e)
		{
            if (!this.IsHandleCreated || this.IsDisposed) return;

            Invoke(new ProgressEventHandler(OnProgressChanged), new object[] { sender, e});

		}

		/// <summary>
		/// Unlike the progress handler, this checks InvokeRequired, so a completion raised on the
		/// UI thread runs directly.
		/// </summary>
		private void synchronizer_WorkCompleted(object sender, WorkCompleteInfo e)
		{
            if (!this.IsHandleCreated || this.IsDisposed) return;

            if (InvokeRequired)
            {
                Invoke(new WorkCompletedEventHandler(OnWorkCompleted), new object[] { sender, e});
                return;
            }

            OnWorkCompleted(sender, e);
        }

		/// <summary>
		/// Opens the terminal id dialog on the shared synchronizer, the same dialog OnWorkCompleted
		/// shows after a missing device id.
		/// </summary>
		private void codeMenuItem_Click(object sender, System.EventArgs e)
		{
			TerminalIdForm form = new TerminalIdForm(synchronizer);
			form.ShowDialog(this);
		}

		private void exitItem_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Tray menu restore; Show must come first because MainForm_Resize hid the minimized
		/// window.
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			Show();
			WindowState = FormWindowState.Normal;
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Minimizing hides the form, so the window leaves the taskbar and can be brought back only
		/// from the tray icon or its menu.
		/// </summary>
		private void MainForm_Resize(object sender, System.EventArgs e)
		{
			if (FormWindowState.Minimized == WindowState)
				Hide();
		}

		private void notifyIcon_DoubleClick(object sender, System.EventArgs e)
		{
			Show();
			WindowState = FormWindowState.Normal;
		}

		/// <summary>
		/// Starts Setup.exe from the "Client Installer" subfolder of the startup folder.
		/// </summary>
		private void RunClientSetup()
		{
			System.Diagnostics.Process.Start(Path.Combine(Application.StartupPath, @"Client Installer\Setup.exe"));
		}

		/// <summary>
		/// Fills the dialog with the current settings. After OK, each changed value is applied to
		/// the synchronizer or field, written to cf and flagged, and the options are saved once
		/// only if something changed.
		/// </summary>
		private void exchangeParamsItem_Click(object sender, System.EventArgs e)
		{
			ExchangeParamsForm form = new ExchangeParamsForm();
			form.CurrentFormat = this.CurrentFormat;
			form.ToTerminalPath = synchronizer.UploadFolder;
			form.FromTerminalPath = synchronizer.DownloadFolder;
			form.CheckLine = checkLine;
			form.NotDeleteCompletedDocuments = synchronizer.NotDeleteCompletedDocuments;
			form.NotReadFirstString = synchronizer.NotReadFirstString;
			form.OverwriteExistingProducts = synchronizer.OverwriteExistingProducts;
			form.OverwriteExistingCells = synchronizer.OverwriteExistingCells;
			form.OverwriteExistingUsers = synchronizer.OverwriteExistingUsers;
			form.IsGoodBad = synchronizer.IsGoodBad;
			form.OverwriteOutputFiles = synchronizer.OverwriteOutputFiles;
            form.Encoding = encoding;
			form.CreateNamesLookup = synchronizer.CreateProductsNameLookup;
            form.IncorrectRowBehavior = synchronizer.IncorrectRowBehavior;
            

			if (form.ShowDialog() == DialogResult.OK)
			{
				bool fondChange = false;
				if (this.CurrentFormat != form.CurrentFormat)
				{
					this.CurrentFormat = form.CurrentFormat;
					// The format is first written as the enum name. A format change always sets
					// the flag, so SaveOptions later overwrites this key with its lowercase form.
					cf.AppSettings["exchangeformat"] = this.CurrentFormat.ToString();
					fondChange = true;
				}
				if (synchronizer.UploadFolder != form.ToTerminalPath)
				{
					synchronizer.UploadFolder = form.ToTerminalPath;
					cf.AppSettings["uploadFolder"] = form.ToTerminalPath;
					fondChange = true;
				}
				if (synchronizer.DownloadFolder != form.FromTerminalPath)
				{
					synchronizer.DownloadFolder = form.FromTerminalPath;
					cf.AppSettings["downloadFolder"] = form.FromTerminalPath;
					fondChange = true;
				}
				// The check line is used by both CSV converters, so each gets the new value even
				// if another format is active.
				if (checkLine != form.CheckLine)
				{
					checkLine = form.CheckLine;
					csvConverter.CheckLine = checkLine;
					csvCommaConverter.CheckLine = checkLine;
					cf.AppSettings["checkLine"] = checkLine;
					fondChange = true;
				}
				if (synchronizer.NotDeleteCompletedDocuments != form.NotDeleteCompletedDocuments)
				{
					synchronizer.NotDeleteCompletedDocuments = form.NotDeleteCompletedDocuments;
					cf.AppSettings["notDeleteCompletedDocuments"] = form.NotDeleteCompletedDocuments.ToString();
					fondChange = true;
				}
				if (synchronizer.NotReadFirstString != form.NotReadFirstString)
				{
					synchronizer.NotReadFirstString = form.NotReadFirstString;
					cf.AppSettings["notReadFirstString"] = form.NotReadFirstString.ToString();
					fondChange = true;
				}
				if (synchronizer.OverwriteExistingProducts != form.OverwriteExistingProducts)
				{
					synchronizer.OverwriteExistingProducts = form.OverwriteExistingProducts;
					cf.AppSettings["overwriteProducts"] = form.OverwriteExistingProducts.ToString();
					fondChange = true;
				}
				if (synchronizer.CreateProductsNameLookup != form.CreateNamesLookup)
				{
					synchronizer.CreateProductsNameLookup = form.CreateNamesLookup;
					cf.AppSettings["createProductsNameLookup"] = form.CreateNamesLookup.ToString();
					fondChange = true;
				}
				if (synchronizer.OverwriteExistingCells != form.OverwriteExistingCells)
				{
					synchronizer.OverwriteExistingCells = form.OverwriteExistingCells;
					cf.AppSettings["overwriteCells"] = form.OverwriteExistingCells.ToString();
					fondChange = true;
				}
				if (synchronizer.OverwriteExistingUsers != form.OverwriteExistingUsers)
				{
					synchronizer.OverwriteExistingUsers = form.OverwriteExistingUsers;
					cf.AppSettings["overwriteUsers"] = form.OverwriteExistingUsers.ToString();
					fondChange = true;
				}
				// This flag and OverwriteOutputFiles below also go to the current DataConverter.
				// The other converters keep their old value until the synchronizer or
				// configuration passes it on.
				if (synchronizer.IsGoodBad != form.IsGoodBad)
				{
					synchronizer.IsGoodBad = form.IsGoodBad;
                    if (synchronizer.DataConverter != null)
					    synchronizer.DataConverter.IsGoodBad = form.IsGoodBad;
					cf.AppSettings["IsGoodBad"] = form.IsGoodBad.ToString();
					fondChange = true;
				}
				if (synchronizer.OverwriteOutputFiles != form.OverwriteOutputFiles)
				{
					synchronizer.OverwriteOutputFiles = form.OverwriteOutputFiles;
                    if (synchronizer.DataConverter != null)
    					synchronizer.DataConverter.OverwriteOutputFiles = form.OverwriteOutputFiles;
					cf.AppSettings["OverwriteOutputFiles"] = form.OverwriteOutputFiles.ToString();
					fondChange = true;
				}

                // Only the field and the setting change here; already created converters are not
                // given the new encoding in this method.
                if (encoding != form.Encoding)
                {
                    encoding = form.Encoding;
                    cf.AppSettings["encoding"] = form.Encoding.HeaderName;
                    fondChange = true;
                }

                if (synchronizer.IncorrectRowBehavior != form.IncorrectRowBehavior)
                {
                    synchronizer.IncorrectRowBehavior = form.IncorrectRowBehavior;
                    cf.AppSettings["incorrectRowBehavior"] = form.IncorrectRowBehavior.ToString();
                    fondChange = true;
                }

                if (fondChange)
                {
                    SaveOptions();
                }
            }

		}


		/// <summary>
		/// Explorer gets the upload folder in quotes, so paths with spaces open as one argument.
		/// </summary>
		private void menuItem6_Click(object sender, EventArgs e)
		{
			System.Diagnostics.Process.Start("explorer.exe", String.Format("\"{0}\"", synchronizer.UploadFolder));
		}

		private void menuItem7_Click(object sender, EventArgs e)
		{
			// The download setting may list several folders separated by ';' or '|', and each gets
			// its own Explorer window: "A;B" opens two.
			String[] paths = synchronizer.DownloadFolder.Split(new char[] { ';', '|' });
			foreach (var path in paths)
				System.Diagnostics.Process.Start("explorer.exe", String.Format("\"{0}\"", path));
		}

		private void menuItem8_Click(object sender, EventArgs e)
		{
			// Uses the static App set by Init, so it needs a selected instance.
			System.Diagnostics.Process.Start("explorer.exe", String.Format("\"{0}\"", App.Folders.LicenseFolder));
		}

		/// <summary>
		/// Shows the About dialog modally with no owner.
		/// </summary>
		private void menuItem10_Click(object sender, EventArgs e)
		{
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
		}


	}
}
