/*
 * Hosts the main window of the warehouse client and drives its startup chain: load, application
 * selection, login, warehouse selection, the main form and finally exit and shutdown. Most steps
 * show a form through FormStack and then return, and FormStack_Closed picks the next step by the
 * exact type of the form that closed. Optional start, login and exit workflows can be inserted
 * into this chain, and the startOn flags record which workflow is running. Shared state passes
 * through FormStack.Session keys such as selectedApp, currentUser, EndApp and ChangeApp. A splash
 * screen runs on its own thread from construction until RemoveSplashScreen tears it down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using System.Net;
using System.Threading;
using System.IO;
using Alnotor.Warehouse;
using Microsoft.Win32;
using Alnotor.Infrastructure;
using Alnotor.Diagnostics;
using Alnotor.Printing.Labels;
using FormStack = Alnotor.CompactForms.FormStack;

namespace Alnotor.Warehouse.Compact
{
	/// <summary>
	/// Summary description for BaseForm.
	/// </summary>
	public class BaseForm : System.Windows.Forms.Form, Alnotor.CompactForms.IBaseForm
	{
		/// <summary>
		/// Cleared in Login's finally block, so TryAutologin is attempted only during the first
		/// Login call.
		/// </summary>
		private bool firstLogin = true;
		/// <summary>
		/// Window state seen at the last client-size change; OnClientSizeChanged compares against
		/// it to detect a restore from minimized.
		/// </summary>
		private FormWindowState lastState;
		/// <summary>
		/// Result of MainApp.StartupInitialize in OnLoad; it decides whether AfterOnLoad continues,
		/// what closing the error form does, and whether OnClosing disposes MainApp.
		/// </summary>
		private bool startupInitialized;

		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		/// <summary>
		/// Each flag is set just before its workflow starts, so handlers that run when an
		/// ActionForm closes can tell which workflow that form belonged to.
		/// </summary>
		private bool startOnLoginHandler;
		private bool startOnStartHandler;
		private bool startOnStartLoginHandler;
		private bool startOnExitHandler;

		/// <summary>
		/// Created on the splash thread and read on the UI thread; splashReady is signalled once
		/// this field is assigned or construction has failed.
		/// </summary>
		private Splash splash;
		private ManualResetEvent splashReady;
		private Alnotor.CompactForms.Label waitLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public BaseForm()
		{
			// The icon is read from an embedded manifest resource, and the stream is disposed once
			// the Icon has been built from it.
			using (Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("WHClient.ms-pc2.ico"))
			{
				this.Icon = new Icon(s);
			}
			this.lastState = this.WindowState;
			InitializeComponent();
			this.WindowState = FormWindowState.Normal;
			this.StartPosition = FormStartPosition.CenterScreen;
			Text = "ZalvaVik PC";
			
			// Only the first user login registers resources and shows a splash screen; later
			// logins skip both, and splashReady then stays null, so RemoveSplashScreen does not
			// wait.
			if (MultiUserManager.IsFirstUserLogin)
			{
				ResourcesManager.RegisterEmbedded("Alnotor.Warehouse.Compact.Resources.CoreResources", typeof(MainApp).Assembly);
			}
			MainApp.InitPaths();
			if (MultiUserManager.IsFirstUserLogin)
			{
				splashReady = new ManualResetEvent(false);
				// The splash runs its own message loop on a separate thread, so it stays
				// responsive while the constructor and OnLoad do slow initialization.
				Thread t = new Thread(ShowSplashScreen);
				NightWatch.AddThreadRef(t);
				t.Start();
			}
		
			// Making this form the FormStack owner and subscribing to FormStack.Closed is what
			// lets FormStack_Closed react to every form closed during the session.
			Alnotor.CompactForms.FormStack.OwnerForm = this;
			Alnotor.CompactForms.FormStack.Closed += new EventHandler(FormStack_Closed);
			MainApp.OnCloseRequested += MainApp_CloseRequest;
			Alnotor.CompactForms.TextBlock.OnUrlDirection +=
				new Alnotor.CompactForms.OnDirectionCallback(OnUrlDirection);
		}

		/// <summary>
		/// Opens a link from a TextBlock in the default handler, but only an absolute http or https
		/// URI; anything else is logged and ignored, and any exception from Process.Start is logged
		/// rather than thrown.
		/// </summary>
		private void OnUrlDirection(string strDirection, string actionType)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(strDirection, UriKind.Absolute, out uri)
					|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
				{
					Log.Write("OnUrlDirection: unsupported link " + strDirection);
					return;
				}
				System.Diagnostics.Process.Start(uri.AbsoluteUri);
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}


		/// <summary>
		/// Runs startup initialization, sets the window chrome for kiosk or windowed mode, and then
		/// hands off to AfterOnLoad once the base load event has fired.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			startupInitialized = MainApp.StartupInitialize();
			Debugger debugger = new Debugger();
			MainApp.Debugger = debugger;

			// In kiosk mode the form is borderless and maximized and shows no control box;
			// otherwise it is a fixed-size window sized from configuration.
			if (Alnotor.CompactForms.FormOptions.Kiosk)
			{
				this.FormBorderStyle = FormBorderStyle.None;
				this.WindowState = FormWindowState.Maximized;
				this.MinimizeBox = false;
				this.ControlBox = false;
				this.MaximizeBox = false;
			}
			else
			{
				this.FormBorderStyle = FormBorderStyle.FixedSingle;
				this.WindowState = FormWindowState.Normal;
				this.MinimizeBox = true;
				this.ControlBox = true;
				this.MaximizeBox = false;
				// These defaults stay unless the screenwidth or screenheight setting parses as an
				// int, so a value such as "abc" leaves 240 or 320 in place.
				int screenWidth = 240;
				int screenHeight = 320;

				int parsedValue;
				string strScreenWidth = MainApp.Configuration.AppSettings["screenwidth"];
				if (!string.IsNullOrEmpty(strScreenWidth) && int.TryParse(strScreenWidth, out parsedValue))
					screenWidth = parsedValue;
				string strScreenHeight = MainApp.Configuration.AppSettings["screenheight"];
				if (!string.IsNullOrEmpty(strScreenHeight) && int.TryParse(strScreenHeight, out parsedValue))
					screenHeight = parsedValue;
				this.Size = new Size(screenWidth, screenHeight);
			}
			

			TopMost = !MainApp.ArgumentsNotTopMost;
			base.OnLoad(e);
			AfterOnLoad();

			// With multi-login allowed, a hide command is sent through MultiUserManager once this
			// instance has loaded.
			if (MainApp.AllowMultiLogin)
			{
				MultiUserManager.SendHideCommand();
			}
		}

		protected override void OnClosed(EventArgs e)
		{			
			FormClosedEventArgs fc = e as FormClosedEventArgs;
			ActionsApplication actapp = ActionsApplication.Current;
			// Keeps stopping the current ActionsApplication until none is left, unless the current
			// one is not working and the user closed the window; that case ends the loop and
			// leaves that application in place.
			while (actapp != null && !(!actapp.Working && (fc != null) && (fc.CloseReason == CloseReason.UserClosing)))
			{
				actapp.StopSilent();
				actapp = ActionsApplication.Current;
			}

			RemoveSplashScreen();
			base.OnClosed(e);

			// The autorun question is skipped when an update is pending, because closing then
			// hands over to the updater.
			if (MainApp.Configuration != null && Alnotor.CompactForms.FormStack.Session["NeedUpdateApp"] == null)
			{
				if (MainApp.Configuration.AppSettings.GetBoolean("askAboutAutorun", false))
				{
					// The three custom captions map onto Yes, No and Cancel, so the third button
					// "No, and don't ask again" comes back as DialogResult.Cancel.
					DialogResult res = Alnotor.CompactForms.MessageBox.Show(
								LR.Get("Disable app autorun?"),
								"",
								MessageBoxButtons.YesNoCancel,
								new string[] { LR.Get("Yes"), LR.Get("No"), LR.Get("No, and don't ask again") },
								MessageBoxDefaultButton.Button2);
					if (res != DialogResult.Cancel)
					{
						// Yes turns autorun off in configuration, removes the Startup-folder
						// shortcut, and deletes the Launch94 value under HKLM\Init if that key
						// exists. No changes nothing.
						if (res == DialogResult.Yes)
						{
							MainApp.Configuration.AppSettings["askAboutAutorun"] = "false";
							MainApp.Configuration.AppSettings["autorun"] = "false";
							if (File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "ZalvaVik.lnk")))
							{
								File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "ZalvaVik.lnk"));
							}
							if (File.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "ZalvaVik.lnk")))
							{
								File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup), "ZalvaVik.lnk"));
							}
							using (RegistryKey rk = Registry.LocalMachine.OpenSubKey("Init", true))
							{
								if (rk != null)
									rk.DeleteValue("Launch94", false);
							}
						}						
					}
					else
					{
						// The "don't ask again" choice keeps autorun on and stops the question
						// from appearing again.
						MainApp.Configuration.AppSettings["askAboutAutorun"] = "false";
						MainApp.Configuration.AppSettings["autorun"] = "true";
					}					
				}
			}
			// The first domain to close while ClosedDomainId is still 0 records its own id and
			// raises CloseAllDomains; later closings keep the recorded id.
			if (MultiUserManager.ClosedDomainId == 0)
			{
				MultiUserManager.ClosedDomainId = AppDomain.CurrentDomain.Id;
				MultiUserManager.CloseAllDomains = true;
			}
		}

		/// <summary>
		/// When the window comes back from minimized, the current ActionForm, if there is one, lays
		/// out its controls again; lastState is updated on every state change.
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);

			if (lastState != this.WindowState)
			{
				if (lastState == FormWindowState.Minimized)
				{
					var af = FormStack.Current as ActionForm;
					if (af != null)
						af.LocateControls();
				}
				lastState = WindowState;
			}
		}

		/// <summary>
		/// Writes the embedded PrinterModels.xml next to the executable only when no such file
		/// exists, so an existing file is never overwritten. A missing resource writes nothing, and
		/// any I/O error is only logged.
		/// </summary>
		private void CheckPrinterModels()
		{
			try
			{
				string startupPath = System.Windows.Forms.Application.StartupPath;
				string resourceName = "Alnotor.Warehouse.Compact.PrintingLblLabels.PrinterModels.xml";
				string destPath = System.IO.Path.Combine(startupPath, "PrinterModels.xml");
				
				if (!File.Exists(destPath))
				{
					Type resType = typeof(PrinterSetting);
					var assembl = resType.Assembly;
					var resNames = assembl.GetManifestResourceNames();

					using (var stream = assembl.GetManifestResourceStream(resourceName))
					{
						if (stream != null)
						{
							using (FileStream destFile = File.Create(destPath))
							{
								stream.CopyTo(destFile);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
		}

		/// <summary>
		/// Continues startup after the form has loaded: either it shows the error form, or it
		/// starts a given app instance directly, or it goes through app selection.
		/// </summary>
		private void AfterOnLoad()
		{
			System.Threading.Thread.Sleep(100);

			var infrastructurePath = FolderInfo.GetPlatformInfrastructureDir();

			Alnotor.CompactForms.TextMarkup.CssStyleFolderCommon = infrastructurePath;

			// On failed initialization, a startupExit session flag closes the form at once;
			// otherwise the error form is shown, and closing it leads FormStack_Closed to Exit
			// because startupInitialized is false.
			if (!startupInitialized)
			{
				if (Convert.ToBoolean(Alnotor.CompactForms.FormStack.Session["startupExit"]))
				{
					this.Close();
					return;
				}

				// Инициализация не прошла.
				Alnotor.CompactForms.FormStack.Show(typeof(ShowErrorForm));
				RemoveSplashScreen();
				return;
			}
			

			if (!Alnotor.CompactForms.FormControl.NoMenuMode)
			{
				CreateMainMenu();
			}

			// Adds the border size once more in each direction. Example: Width 240 with
			// ClientSize.Width 232 becomes 240 + 240 − 232 = 248.
			this.Size = new Size(this.Width + this.Width - this.ClientSize.Width, this.Height + this.Height - this.ClientSize.Height);
			// A non-null result means an app instance id was passed on the command line, so app
			// selection is skipped.
			Alnotor.Infrastructure.AppInstanceInfo arg = AppInstanceInfoWinHelper.SearchApplicationInfoById(MainApp.ArgumentsAppInstanceId);

			CheckPrinterModels();

			if (arg != null)
			{
				string docsPath = "";
				AppsManager manager = new AppsManager();
				Alnotor.Infrastructure.AppInstance appInstance = manager.FindById(arg.Id);
				if (appInstance != null)
				{
					// A working-documents folder argument overrides the folder of both the stored
					// instance and the info object, before the documents path for the logo is
					// read.
					if (!string.IsNullOrEmpty(MainApp.ArgumentsWorkingDocumentsFolder))
					{
						appInstance.Folder = MainApp.ArgumentsWorkingDocumentsFolder;
						if (arg.AppInstance != null)
						{
							arg.AppInstance.Folder = MainApp.ArgumentsWorkingDocumentsFolder;
						}
					}
					docsPath = appInstance.Folders.WinClientDocumentsDir;
				}

				Splash.SetLogo(arg.AppId, docsPath);
				RunApp(arg);
			}
			else
			{
				if (SelectApp(true))
				{
					if (!BeginOnStartHandler())
						Login();
				}
			}
		}

		/// <summary>
		/// Opens the given app and, on success, runs the global start workflow; when there is none,
		/// it goes straight to Login.
		/// </summary>
		private void RunApp(AppInstanceInfo appInfo)
		{
			if (CallSelectApp(appInfo))
			{
				if (!BeginOnStartHandler())
					Login();
			}
		}

		/// <summary>
		/// Returns true only when an app was opened; false means a selection or error form is now
		/// shown, or opening failed, and the chain continues from FormStack_Closed.
		/// </summary>
		private bool SelectApp(bool autoSelectIfOne)
		{
			// Clearing EndApp and ChangeApp makes EndingAppFlag and ChangingAppFlag false for the
			// new app.
			FormStack.Session["ChangeApp"] = null;
			FormStack.Session["EndApp"] = null;

			AppInstanceInfoList avaibleApps = AppInstanceInfoWinHelper.SearchEarlyConnectedApps();
			DiagnosticsHelper.SetNewLog();

			// A forced app id is used once and then cleared; if it matches a known app, that app
			// is opened and Login is called here.
			string strAppId = FormStack.Session["forceSelectAppId"] as string;
			if (!string.IsNullOrEmpty(strAppId))
			{
				FormStack.Session["forceSelectAppId"] = null;
				if (avaibleApps != null)
				{
					AppInstanceInfo appInfo = avaibleApps.FindById(strAppId);
					if (appInfo != null)
					{
						if (CallSelectApp(appInfo))
						{
							Login();
							return true;
						}
						return false;
					}
				}
			}

			// With no known apps the selection form is shown without a list; with several, the
			// list goes into Session["avaibleApps"] for that form. With exactly one app and
			// autoSelectIfOne, it is opened without asking.
			if (avaibleApps == null || avaibleApps.Count == 0)
			{
				FormStack.Show(typeof(Alnotor.Compact.Infrastucture.AppSelectionForm));
				RemoveSplashScreen();
				return false;
			}
			else if (avaibleApps.Count == 1 && autoSelectIfOne)
			{
				AppInstanceInfo appInfo = avaibleApps[0].AppInstance.CreateAppInstanceInfo(true, false);
				if (CallSelectApp(appInfo))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				FormStack.Session["avaibleApps"] = avaibleApps;
				FormStack.Show(typeof(Alnotor.Compact.Infrastucture.AppSelectionForm));
				RemoveSplashScreen();
				return false;
			}
		}

		private void ShowAdScreens()
		{
		}
        
		/// <summary>
		/// Builds a one-item main menu at runtime; AfterOnLoad calls it only when NoMenuMode is
		/// off.
		/// </summary>
		private void CreateMainMenu()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = LR.Get("Menu");
			this.Menu = this.mainMenu1;
			this.ResumeLayout();
		}

		/// <summary>
		/// Hides the menu from callers by returning null in no-menu or kiosk mode, even when
		/// base.Menu has been set.
		/// </summary>
		public new MainMenu Menu
		{
			get
			{
				if (Alnotor.CompactForms.FormControl.NoMenuMode || Alnotor.CompactForms.FormOptions.Kiosk)
					return null;
				else
					return base.Menu;
			}
			set
			{
				base.Menu = value;
			}
		}
      
		/// <summary>
		/// True only when Session["EndApp"] holds boolean true; a missing key counts as false.
		/// </summary>
		bool EndingAppFlag
		{
			get
			{
				return ((FormStack.Session["EndApp"] != null && (bool)FormStack.Session["EndApp"]));
			}
		}
        
		bool ChangingAppFlag
		{
			get
			{
				return ((FormStack.Session["ChangeApp"] != null && (bool)FormStack.Session["ChangeApp"]));
			}
		}

		/// <summary>
		/// Called on MainApp.OnCloseRequested; a non-null CheckUpdate session value routes the
		/// close through NeedUpdate.
		/// </summary>
		private void MainApp_CloseRequest(object sender, EventArgs e)
		{
			var notifyAre = FormStack.Session["CheckUpdate"];
			if (notifyAre != null)
			{
				NeedUpdate();
			}
		}

		/// <summary>
		/// Picks the next startup step from the exact runtime type of the form that closed;
		/// subclasses of these forms match no branch. The warehouse and error branches act only
		/// when FormStack.StackCount is 0.
		/// </summary>
		private void FormStack_Closed(object sender, EventArgs e)
		{
			if (sender.GetType() == typeof(WaitScreenWindow))
			{
				if (MainApp.AllowMultiLogin && MainApp.CurrentApp != null)
				{
					MultiUserManager.AfterBlock = true;
					Login();
				}
			}
			else if (sender.GetType() == typeof(BarcodeLoginForm) || sender.GetType() == typeof(LoginForm))
			{
				PostLogin();
			}
			else if (sender.GetType() == typeof(Alnotor.Compact.Infrastucture.AppSelectionForm))
			{
				if (FormStack.Session["NeedUpdateApp"] != null)
					return;
				PostSelectApp();
			}
			else if (sender.GetType() == typeof(WarehouseSelectionForm) && FormStack.StackCount == 0)
			{
				if (MainApp.CurrentWarehouseWithNull == null)
					Login();
				else
					StartMainForm();
			}
			else if (sender.GetType() == typeof(MainForm))
			{
				// After the main form closes with an end or change request, the exit workflow runs
				// unless one is already running; with no exit workflow, a change reopens app
				// selection without auto-select and an end exits.
				if (EndingAppFlag || ChangingAppFlag)
				{
					if (startOnExitHandler)
						return;

					if (!BeginOnExitHandler())
					{
						if (ChangingAppFlag)
						{
							MainApp.CurrentApp = null;
							SelectApp(false);
						}
						else
							Exit(false);
					}
				}
				else
				{
					// Closing the main form without an end or change request returns to login,
					// which works as logging out.
					if (MainApp.AllowMultiLogin)
					{
						MultiUserManager.AfterBlock = true;
					}
					Login();
				}
			}
			else if (sender.GetType() == typeof(ShowErrorForm) && FormStack.StackCount == 0)
			{
				if (!startupInitialized)
				{
					Exit(false);
				}
				else
				{
					// After a startup error, the app stored in Session["selectedApp"] is tried
					// again; with none, the selection list is shown.
					if (FormStack.Session["selectedApp"] is AppInstanceInfo)
					{
						AppInstanceInfo appInfo = FormStack.Session["selectedApp"] as AppInstanceInfo;
						RunApp(appInfo);
					}
					else
					{
						SelectApp(false);
					}
				}
			}
			else if (sender.GetType() == typeof(ActionForm))
			{
				// When an ActionForm closes, the startOn flags tell whether it belonged to the
				// login or start workflow, and an EndApp request found then exits instead of
				// continuing.
				if (startOnLoginHandler)
				{
					startOnLoginHandler = false;
					if (FormStack.Session["EndApp"] != null && (bool)FormStack.Session["EndApp"])
					{
						Exit(false);
						return;
					}
					ShowAdScreens();
					FormStack.Show(typeof(MainForm));
					RemoveSplashScreen();
					HideWaitMessage();
				}
				else if (startOnStartHandler)
				{
					startOnStartHandler = false;
					if (FormStack.Session["EndApp"] != null && (bool)FormStack.Session["EndApp"])
					{
						Exit(false);
						return;
					}
					Login();
				}
				else if (startOnExitHandler)
				{
					if (ChangingAppFlag)
					{						
						MainApp.CurrentApp = null;
						SelectApp(false);
					}
					else
					Exit(false);
				}
			}
		}

		/// <summary>
		/// Reached when the app selection form closes; a missing selectedApp means the user chose
		/// nothing, so the client exits.
		/// </summary>
		private void PostSelectApp()
		{
			AppInstanceInfo appInfo = FormStack.Session["selectedApp"] as AppInstanceInfo;
			if (appInfo == null)
			{
				Exit(false);
			}
			else
			{
				RunApp(appInfo);
			}
		}

		/// <summary>
		/// Loads the app's language, refreshes its info and opens it, showing a progress text
		/// before each slow step. An UnauthorizedAccessException turns on forced authorization and
		/// goes to Login. Other failures end in either the updater or the error form, and every
		/// failure returns false.
		/// </summary>
		private bool CallSelectApp(AppInstanceInfo info)
		{
			LR.LoadLanguageIfNeeded(info.GetDocumentsPath());

			ShowWaitMessage(LR.Get("...updating database information...") + "\r\n" + LR.Get("...Please wait..."));
			info = MainApp.RefreshAppInfo(info, false);            

			ShowWaitMessage(LR.Get("...opening the database...") + "\r\n" + LR.Get("...Please wait..."));
			bool bSuccess = false;
			try
			{
				bSuccess = MainApp.SelectApp(info);
			}
			catch (UnauthorizedAccessException)
			{
				AuthorizationService.IsForceAuth = true;

				HideWaitMessage();
				Login();
				RemoveSplashScreen();

				return false;
			}

			if (bSuccess)
			{
				return true;
			}
			else
			{
				if (NeedUpdate()) return false;

				FormStack.Show(typeof(ShowErrorForm));
				RemoveSplashScreen();
				return false;
			}
		}

		/// <summary>
		/// When Session["NeedUpdateApp"] is set, it starts the update client from MainPath with the
		/// update service URL as its argument and exits this client.
		/// </summary>
		private bool NeedUpdate()
		{
			if (FormStack.Session["NeedUpdateApp"] != null)
			{
				System.Diagnostics.Process.Start(System.IO.Path.Combine(Alnotor.Warehouse.PathConfiguration.MainPath, "Alnotor.UpdateClient.exe"), MainApp.DataStorageService.UpdateServiceUrl);
				Exit(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Runs MainApp.ProcessLogin through FormStack.Invoke and then clears the splash and wait
		/// text; with multi-login off it does nothing.
		/// </summary>
		public void ShowChangeUserUI()
		{
			if (MainApp.AllowMultiLogin)
			{
				FormStack.Invoke(new ThreadStart(delegate(){ MainApp.ProcessLogin(); }));
				RemoveSplashScreen();
				HideWaitMessage();
			}
		}

		/// <summary>
		/// Tries silent logins in a fixed order and stops at the first that works: forced second
		/// login, temporary uid, a user id from the arguments, a single passwordless user, standard
		/// autologin, combined server credentials, and the stored multi-domain user. Only when all
		/// of these fail does MainApp.ProcessLogin show interactive login.
		/// </summary>
		private void Login()
		{
			try
			{
				if (AuthorizationService.TryForceAuthSecondLogin())
				{
					PostLogin();
					return;
				}

				if (AuthorizationService.TryAutomaticAuthorizationByTempUid())
				{
					PostLogin();
					return;
				}

				if (!String.IsNullOrEmpty(MainApp.ArgumentsAutoLoginUserId))
				{
					User testUser = Environment.Users.FindById(MainApp.ArgumentsAutoLoginUserId);
					if (testUser != null)
					{
						this.Text = "AUTO USER=" + testUser.Id + " " + this.Text;
						FormStack.Session["currentUser"] = testUser;
						PostLogin();
						return;
					}
				}

				if (Environment.Users.Count == 1 && MainApp.CurrentApp.HasServerAuth == false)
				{
					// The single-user shortcut applies only to an empty password, stored either as
					// "" or as the MD5 of an empty string.
					if (Environment.Users[0].Password == "" || MD5.IsMD5FromEmptyString(Environment.Users[0].Password))
					{
						FormStack.Session["currentUser"] = Environment.Users[0];
						PostLogin();
						return;
					}
				}

				if (firstLogin)
				{
					// Try standard ZalvaVik autologin
					bool autoLogined = AuthorizationService.TryAutologin();
					if (autoLogined)
					{
						PostLogin();
						return;
					}
				}

				// Enable combined login through server credentials.
				if (String.Compare(MainApp.Configuration["network"]["loginMode"], "combined", true) == 0)
				{
					var webDataStorageService = MainApp.DataStorageService as DefaultDataStorageService;
					if (webDataStorageService != null)
					{
						var dataStorage = webDataStorageService.DataStorage;
						if (dataStorage != null && dataStorage.Credentials is NetworkCredential)
						{
							var credentialLogin = (dataStorage.Credentials as NetworkCredential).UserName;
							var credentialPassword = (dataStorage.Credentials as NetworkCredential).Password;
							// The credential password is matched against stored passwords first in
							// the ComputeMD5HashFromString form and then in the Digest ToString
							// form; a matching user must also have an Id equal to the credential
							// user name.
							UserCollection users = Environment.Users.FindByPassword(MD5.ComputeMD5HashFromString(credentialPassword));
							if (users == null || users.Count == 0)
								users = Environment.Users.FindByPassword(MD5.Digest(credentialPassword).ToString());
							foreach (User user in users)
							{
								if (user.Id == credentialLogin)
								{
									FormStack.Session["currentUser"] = user;
									PostLogin();
									return;
								}
							}
						}
					}
				}

				// Enable idle user login from previous multi-apps
				if (MainApp.AllowMultiLogin && MultiUserManager.AfterBlock == false)
				{
					MultiUserManager.AfterBlock = false;

					string user = MultiUserManager.DomainUsername;
					string password = MultiUserManager.DomainPasswordHash;

					// Read multidomain user info
					if (!(String.IsNullOrEmpty(user) || String.IsNullOrEmpty(password)))
					{
						if (Environment.Users.FindByBarcode(password) is User autoUser)
						{
							FormStack.Session["currentUser"] = autoUser;
							PostLogin();
							return;
						}
					}
				}

				// Usual login
				MainApp.ProcessLogin();
				RemoveSplashScreen();
				HideWaitMessage();
			}
			finally
			{
				firstLogin = false;
			}
		}

		/// <summary>
		/// Exits the client when CheckLogin finds no usable user.
		/// </summary>
		private void PostLogin()
		{
			if (!CheckLogin())
			{
				Exit(false);
			}
		}

		/// <summary>
		/// Turns the session's currentUser into the current user, records it with MultiUserManager
		/// and moves on to warehouse selection. In forced-auth mode it instead reopens the current
		/// app. It returns false only when no user is set.
		/// </summary>
		private bool CheckLogin()
		{
			if (FormStack.Session.Contains("alreadyLogined")
				&& (bool)(FormStack.Session["alreadyLogined"]) == true)
				FormStack.Session["alreadyLogined"] = false;

			if (AuthorizationService.IsForceAuth && !BarcodeLoginForm.CloseBarcodeLoginForm && MainApp.CurrentApp != null)
			{
				RunApp(MainApp.CurrentApp);
				return true;
			}

			User user = FormStack.Session["currentUser"] as User;
			if (user == null)
			{
				return false;
			}
			// When multi-login is on and a user is already current, the new user is not applied
			// and no warehouse is selected.
			if (MainApp.AllowMultiLogin && MainApp.CurrentUser != null)
			{
				return true;
			}

			// Сохраним имя юзера
			// Если мы запустились не из главного приложения
			// то его имя будет неизвестно
			if (MultiUserManager.MainDomain.Id == AppDomain.CurrentDomain.Id)
			{
				MultiUserManager.MainDomainUsername = user.Name;
			}
			MultiUserManager.UpdateUserInfo(user.Name, user.Id, MainApp.CurrentApp.AppId);
			MultiUserManager.SetDomainUserInfo(user.Name, user.Password);

			MainApp.CurrentUser = user;
			MainApp.CurrentWarehouse = null;

			SelectWarehouse();
			return true;
		}

		/// <summary>
		/// A user with no warehouses is told so and the form closes; with one, it is selected and
		/// the main form starts; with several, the selection form is shown and FormStack_Closed
		/// continues.
		/// </summary>
		private void SelectWarehouse()
		{
			if (MainApp.CurrentUser == null)
			{
				return;
			}
			if (MainApp.CurrentUser.WarehouseIds.Count == 0)
			{
				Alnotor.CompactForms.MessageBox.Show(LR.Get("No warehouse is available for this user."));
				this.Close();
			}
			else if (MainApp.CurrentUser.WarehouseIds.Count == 1)
			{
				MainApp.CurrentWarehouse = MainApp.CurrentUser.GetWarehouse(0);
				StartMainForm();
			}
			else
			{
				FormStack.Show(typeof(WarehouseSelectionForm));
				RemoveSplashScreen();
				HideWaitMessage();
			}
		}

		private void PostSelectWarehouse()
		{
			
		}

		/// <summary>
		/// Refreshes document descriptions for the current group and returns false if that throws;
		/// the error is always logged and shown in a message box only when silent is false.
		/// </summary>
		private bool PreloadDocs(bool silent)
		{
			bool bRes = true;

			try
			{
				if (MainApp.CurrentGroup != null)
				{
					ShowWaitMessage(LR.Get("...loading data...") + "\r\n" + LR.Get("...Please wait..."));
					DocumentStorage.UpdateDescriptions(MainApp.CurrentGroup.GetDocumentTypes(
						MainApp.Configuration.AppSettings.GetBoolean("hideDemoDocumentTypes")));
					HideWaitMessage();
				}
			}
			catch (Exception outerException)
			{
				Log.Write(LR.Get("Error in document files"), outerException);
				if (silent == false)
				{
					Alnotor.CompactForms.MessageBox.Show(LR.Get("Error in document files") + ". " + outerException.Message);
				}
				bRes = false;
			}

			return bRes;
		}		

		private void StartMainForm()
		{
			try
			{
				PreloadDocs(true);
			}
			catch(Exception exc)
			{
				Log.Write("MainForm.Login", exc);
				Alnotor.CompactForms.MessageBox.Show(LR.Get("Data preloading error.") + exc.Message);
				this.Close();
				return;
			}
			// A group login workflow replaces showing the main form directly;
			// OnLoginUserWorkflow_Ended then shows it once the workflow ends.
			if (!BeginOnLoginUserHandler())
			{
				ShowAdScreens();
				FormStack.Show(typeof(MainForm));
				RemoveSplashScreen();
				HideWaitMessage();
			}
		}

		/// <summary>
		/// Starts the workflow named by the current group's OnStartHandlerName and returns true;
		/// with no name, no such operation, or no actions, it returns false so the caller shows the
		/// main form itself.
		/// </summary>
		private bool BeginOnLoginUserHandler()
		{
			if (MainApp.CurrentGroup == null || string.IsNullOrEmpty(MainApp.CurrentGroup.OnStartHandlerName))
			{
				return false;
			}
			
			// Load operation
			Operation operation = Environment.Operations.FindByName(MainApp.CurrentGroup.OnStartHandlerName);
			if (operation == null || operation.Actions == null || operation.Actions.Count == 0)
			{
				return false;
			}
			
			// Show virtual progress bar
			// do not show if first action is interactive (device can only have one virtual progress marquee)
			bool startProgress = false;
			// startProgress becomes true as soon as any action reports Interactive, or when asking
			// throws; then no wait text is shown.
			foreach (Action act in operation.Actions)
			{
				try
				{
					if (act.Interactive)
					{
						startProgress = true;
						break;
					}
				}
				catch (Exception e)
				{
					Log.Write("BeginOnStartHandler", e);
					startProgress = true;
					break;
				}
			}
			operation.ParentActivity = null;
			// Session["editedDocument"] holds the operation being run; the start, login and exit
			// workflows set it the same way.
			FormStack.Session["editedDocument"] = operation;
			if (!startProgress)
				ShowWaitMessage(LR.Get("...user logging in...") + "\r\n" + LR.Get("...Please wait..."));

			ActionWorkflow workflow = ActionWorkflow.Create(operation, null);
			workflow.Ended += new EventHandler<WorkflowEventArgs>(OnLoginUserWorkflow_Ended);
			workflow.Start();

			if (startProgress)
				SetFormLayout();
			
			return true;
		}

		void OnLoginUserWorkflow_Ended(object sender, WorkflowEventArgs e)
		{
			FormStack.Show(typeof(MainForm));
			SetFormLayout();
			HideWaitMessage();
			this.Visible = true;
			RemoveSplashScreen();
		}

		/// <summary>
		/// Runs the environment's global start workflow and returns true, or returns false with
		/// startOnStartHandler cleared when there is nothing to run. BeginOnStart_Ended then either
		/// exits or goes to Login.
		/// </summary>
		private bool BeginOnStartHandler()
		{
			startOnStartHandler = false;
			// Load operation
			Operation operation = Environment.OnStartHandler;
			if (operation == null || operation.Actions == null || operation.Actions.Count == 0)
			{
				return false;
			}
			// Show virtual progress bar
			// do not show if first action is interactive (device can only have one virtual progress marquee)
			bool startProgress = false;
			foreach (Action act in operation.Actions)
			{
				try
				{
					if (act.Interactive)
					{
						startProgress = true;
						break;
					}
				}
				catch (Exception e)
				{
					Log.Write("BeginOnStartHandler", e);
					startProgress = true;
					break;
				}
			}
			operation.ParentActivity = null;
			startOnStartHandler = true;
			if (!startProgress)
				ShowWaitMessage(LR.Get("...initializing... ") + "\r\n" + LR.Get("...Please wait..."));
			FormStack.Session["editedDocument"] = operation;
			ActionWorkflow workflow = ActionWorkflow.Create(operation, null);
			workflow.Ended += new EventHandler<WorkflowEventArgs>(BeginOnStart_Ended);
			workflow.Start();
			// With an interactive action the form is shown and the splash removed at once, so the
			// action's UI is not hidden behind them.
			if (startProgress)
			{
				this.Visible = true;
				RemoveSplashScreen();
			}

			return true;
		}

		private void BeginOnStart_Ended(object sender, WorkflowEventArgs e)
		{
			if (MainApp.EndAppFlag)
			{
				Exit(false);
			}
			else
			{
				Login();
			}
		}

		/// <summary>
		/// Runs the environment's login workflow in place of the barcode login form;
		/// OnStartLoginWorkflow_Ended checks the user it chose.
		/// </summary>
		private bool BeginOnLoginHandler()
		{
			startOnStartLoginHandler = false;

			// Load operation
			Operation operation = Environment.OnLoginHandler;
			if (operation == null || operation.Actions == null || operation.Actions.Count == 0)
			{
				return false;
			}
			// Show virtual progress bar
			// do not show if first action is interactive (device can only have one virtual progress marquee)
			bool startProgress = false;
			foreach (Action act in operation.Actions)
			{
				try
				{
					if (act.Interactive)
					{
						startProgress = true;
						break;
					}
				}
				catch (Exception e)
				{
					Log.Write("BeginOnStartHandler", e);
					startProgress = true;
					break;
				}
			}
			operation.ParentActivity = null;
			startOnStartLoginHandler = true;
			if (!startProgress)
				ShowWaitMessage(LR.Get("...initializing... ") + "\r\n" + LR.Get("...Please wait..."));
			FormStack.Session["editedDocument"] = operation;
			ActionWorkflow workflow = ActionWorkflow.Create(operation, null);
			workflow.Ended += OnStartLoginWorkflow_Ended;
			workflow.Start();
			HideWaitMessage();
			if (startProgress)
			{
				this.Visible = true;
				RemoveSplashScreen();
			}
			return true;
		}

		private void OnStartLoginWorkflow_Ended(object sender, WorkflowEventArgs e)
		{
			// The workflow may end off the UI thread, so the follow-up is marshalled through
			// InvokeIfNeeded. Ending in the Ended state with no user chosen starts login again,
			// and any other end state exits.
			FormStack.InvokeIfNeeded(new ThreadStart(
				delegate()
				{
					if (e != null && e.State == WorkflowState.Ended) //save result after succesful operation start
					{
						if (!CheckLogin())
						{
							Alnotor.Warehouse.Baloon.ShowErrorAnyway(LR.Get("No user selected"), 3000);  //don't use MessageBox. must be kiosk mode
							ProcessLogin();
						}
					}
					else
						Exit(false); //else exit programm
				}
				));
		}

		/// <summary>
		/// Runs the environment's exit workflow without wait text; startOnExitHandler stays true
		/// afterwards, so FormStack_Closed does not start it a second time.
		/// </summary>
		private bool BeginOnExitHandler()
		{
			startOnExitHandler = false;

			// Load operation
			Operation operation = Environment.OnExitHandler;
			if (operation == null || operation.Actions == null || operation.Actions.Count == 0)
			{
				return false;
			}

			operation.ParentActivity = null;
			startOnExitHandler = true;
			FormStack.Session["editedDocument"] = operation;
			ActionWorkflow workflow = ActionWorkflow.Create(operation, null);
			workflow.Ended += new EventHandler<WorkflowEventArgs>(OnExitWorkflow_Ended);
			workflow.Start();
			return true;
		}

		/// <summary>
		/// After the exit workflow, a change request clears the current app and shows app
		/// selection; otherwise the client exits and saves the configuration document.
		/// </summary>
		private void OnExitWorkflow_Ended(object sender, WorkflowEventArgs e)
		{
			if(FormStack.Session["ChangeApp"] != null && (bool)FormStack.Session["ChangeApp"])
			{
				MainApp.CurrentApp = null;
				SelectApp(false);
			}
			else
				Exit(true);
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
		}

		/// <summary>
		/// Runs on the splash thread. splashReady is set in finally so RemoveSplashScreen cannot
		/// wait forever if the Splash constructor throws; Application.Run then blocks this thread
		/// until the splash closes.
		/// </summary>
		public void ShowSplashScreen()
		{
			Splash s = null;
			try
			{
				s = new Splash();
				splash = s;
			}
			finally
			{
				if (splashReady != null)
					splashReady.Set();
			}
			System.Windows.Forms.Application.Run(s);
			s.Dispose();
		}

		/// <summary>
		/// Waits until the splash thread has assigned the splash, spins DoEvents until its handle
		/// exists, and then closes it on its own thread through Invoke. Clearing the field makes
		/// later calls return at once.
		/// </summary>
		public void RemoveSplashScreen()
		{
			if (splashReady != null)
				splashReady.WaitOne();
			if (splash == null)
			{
				return;
			}
			try
			{
				while (!splash.IsHandleCreated)
				{
					System.Windows.Forms.Application.DoEvents();
				}
			}
			catch
			{
				//ignored
			}
			if (splash.InvokeRequired)
			{
				splash.Invoke(new EventHandler(splash.KillMe));
			}
			else
			{
				splash.KillMe(this, EventArgs.Empty);
				splash.Dispose();
			}
			splash = null;
		}

	    private void SetFormLayout()
		{
        }

		/// <summary>
		/// Optionally saves the configuration document, disposes all devices and closes the form,
		/// which goes on to OnClosing and OnClosed; if any step throws, the error is logged and the
		/// form stays open.
		/// </summary>
		private void Exit(bool savedoc)
		{
			try
			{
				if (savedoc)
				{
					MainApp.Configuration.SaveDocument();
				}

                CommonDevice.DisposeAll();

				this.Close();
			}
			catch (Exception exc)
			{
				Log.Write("Exit", exc);

			}
		}

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
            // The debugger is detached from MainApp before it is disposed, so MainApp.Debugger
            // never refers to a disposed object.
            if (MainApp.Debugger != null)
            {
                Debugger dbg = MainApp.Debugger;
                MainApp.Debugger = null;
                dbg.Dispose();
            }

            // MainApp resources are disposed only when startup initialization succeeded.
            if (startupInitialized)
			{
				MainApp.DisposeAll();
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Returns this form when it has focus; otherwise FindFC searches the control tree depth
		/// first and returns the first focused control, or null.
		/// </summary>
		public new Control FocusedControl
		{
			get
			{
				if (this.Focused) return this;
				return FindFC(this.Controls);
			}
		}

		private Control FindFC(Control.ControlCollection cols)
		{
			foreach (Control ctrl in cols)
			{
				if (ctrl.Focused) return ctrl;
				Control res = FindFC(ctrl.Controls);
				if (res != null) return res;
			}
			return null;
		}

		public void ShowWaitMessage(string strText)
		{
			ShowWaitMessageFull(strText, System.Drawing.Color.DarkGray);
		}

		/// <summary>
		/// Creates the label once and reuses it. The setup runs through Invoke when called off the
		/// UI thread, and the label is centred vertically, e.g. a form Height of 320 and RealHeight
		/// of 40 put it at y = 140. DoEvents paints it before the caller continues its blocking
		/// work.
		/// </summary>
		public void ShowWaitMessageFull(string strText, System.Drawing.Color foreColor)
		{
			if (waitLabel == null)
			{
				waitLabel = new Alnotor.CompactForms.Label();
				this.Controls.Add(waitLabel);
			}
			if (waitLabel.InvokeRequired)
			{
				waitLabel.Invoke(new ThreadStart(() =>
				{
					waitLabel.ForeColor = foreColor;
					waitLabel.Font = new Font("Tahoma", 8, FontStyle.Bold);
					waitLabel.TextAlign = ContentAlignment.TopCenter;
					waitLabel.Width = this.Width - 8;
					waitLabel.Text = strText;
					waitLabel.Width = this.Width - 4;
					waitLabel.Location = new Point(0 + 2, (this.Height - waitLabel.RealHeight) / 2);
					waitLabel.Visible = true;
					waitLabel.SendToBack();
				}));
			}
			else
			{
				waitLabel.ForeColor = foreColor;
				waitLabel.Font = new Font("Tahoma", 8, FontStyle.Bold);
				waitLabel.TextAlign = ContentAlignment.TopCenter;
				waitLabel.Width = this.Width - 8;
				waitLabel.Text = strText;
				waitLabel.Width = this.Width - 4;
				waitLabel.Location = new Point(0 + 2, (this.Height - waitLabel.RealHeight) / 2);
				waitLabel.Visible = true;
				waitLabel.SendToBack();
			}
			Application.DoEvents();
		}

		/// <summary>
		/// Does nothing when the label was never created, is disposed or is already hidden;
		/// otherwise it hides the label and repaints the form at once.
		/// </summary>
		public void HideWaitMessage()
		{
			if (waitLabel == null || waitLabel.IsDisposed || !waitLabel.Visible)
				return;
			waitLabel.Visible = false;
			Application.DoEvents();
			this.Refresh();
		}

		/// <summary>
		/// Uses the login workflow when one is configured and otherwise the barcode login form;
		/// closing that form leads FormStack_Closed to PostLogin.
		/// </summary>
		public void ProcessLogin()
		{
			if (!BeginOnLoginHandler())
			{
				FormStack.Show(typeof(BarcodeLoginForm));
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BaseForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MinimizeBox = false;
			this.Name = "BaseForm";
			this.Text = "ZalvaVik";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
