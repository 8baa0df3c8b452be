/*
 * Starts the application. Main turns the command line into MainApp settings, refuses a second
 * instance through a named mutex unless AllowMultipleClients is set, and calls ProgramStart.
 * ProgramStart stores the arguments in the app domain and in MultiUserManager, hands it Main2 by
 * reflection, loads configuration and starts NightWatch; it then either runs Main2 directly or
 * passes control to the multi-user cycle. Main2 prepares language and arguments, blocks copies
 * running in other terminal sessions and runs BaseForm. When that returns, Main2 saves
 * configuration and stops NightWatch only in the main app domain, then disposes devices and
 * connections.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Alnotor.Common;
using Alnotor.CompactForms;
using Alnotor.Infrastructure;
using Alnotor.Pages;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Compact.Forms;

namespace Alnotor.Warehouse.Compact
{
	public class Start
	{
		/// <summary>
		/// Without a Global\ prefix this name is kept per session, so copies in other terminal
		/// sessions are not caught by the mutex and are checked by CheckRDPCopies instead.
		/// </summary>
		const string MUTEX_ZALVAVIK = "2195ACBD-E4F2-4EC0-8E0C-F8ACADB9B9D9";

		/// <summary>
		/// Set in Main from the command line and read by CheckRDPCopies.
		/// </summary>
		private static bool allowMultipleClients = false;
		public static string[] Arguments;

		[DllImport("wtsapi32.dll", EntryPoint = "WTSOpenServer")]
		static extern IntPtr WTSOpenServer(
			[MarshalAs(UnmanagedType.LPStr)] String pServerName);

		[DllImport("wtsapi32.dll", EntryPoint = "WTSCloseServer")]
		static extern void WTSCloseServer(IntPtr hServer);

		/// <summary>
		/// The member order must match the native enumeration, because the value is passed to
		/// WTSQuerySessionInformation as its integer position; only WTSUserName is used here.
		/// </summary>
		public enum WTS_INFO_CLASS
		{
			WTSInitialProgram,
			WTSApplicationName,
			WTSWorkingDirectory,
			WTSOEMId,
			WTSSessionId,
			WTSUserName,
			WTSWinStationName,
			WTSDomainName,
			WTSConnectState,
			WTSClientBuildNumber,
			WTSClientName,
			WTSClientDirectory,
			WTSClientProductId,
			WTSClientHardwareId,
			WTSClientAddress,
			WTSClientDisplay,
			WTSClientProtocolType
		}

		[DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
		static extern void WTSFreeMemory(IntPtr pMemory);

		/// <summary>
		/// On success the buffer is allocated by the system and must be handed back through
		/// WTSFreeMemory.
		/// </summary>
		[DllImport("Wtsapi32.dll", CallingConvention = CallingConvention.StdCall)]
		private static extern bool WTSQuerySessionInformation(
			IntPtr hServer,
			int sessionId,
			WTS_INFO_CLASS wtsInfoClass,
			out IntPtr ppBuffer,
			out uint pBytesReturned
		);

		/// <summary>
		/// Stores the arguments into the app domain and starts the app, either directly or through the multi-user cycle.
		/// </summary>
		/// <param name="applicationArgs"></param>
		public static void ProgramStart(string[] applicationArgs)
		{
			MultiUserManager.Args = applicationArgs;

			// Stored under fixed keys before anything else runs; FirstUserLogin starts as true.
			AppDomain.CurrentDomain.SetData("MainDomain", AppDomain.CurrentDomain);
			AppDomain.CurrentDomain.SetData("Args", applicationArgs);
			AppDomain.CurrentDomain.SetData("FirstUserLogin", true);

			AssemblyCommonPathResolver.Register();

			// Main2 is private, so it is found by reflection; if it were renamed, mi2 would be
			// null and Main2Method would stay unset.
			var mi2 = typeof(Start).GetMethod("Main2", BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.InvokeMethod);
			if (mi2 != null)
			{
				MultiUserManager.Main2Method = mi2;
			}
			// Configuration must be loaded before NightWatchStart, which reads it.
			MainApp.LoadDefaultConfig();
			NightWatchStart();

			// Without multi-login Main2 runs directly on this thread; otherwise control passes to
			// MultiUserManager.ControlMainCycle, which was given Main2 above.
			if (!MainApp.AllowMultiLoginInternal)
			{
				Main2(applicationArgs);
			}
			else
			{
				MultiUserManager.ControlMainCycle(applicationArgs);
			}
		}

		private static void NightWatchStart()
		{
			if (MainApp.Configuration != null)
			{
				int interval = 0;
				// The watcher starts only for a positive whole number. A value of "30" starts it
				// with 30, while a missing, non-numeric, zero or negative value leaves it off.
				string s = MainApp.Configuration.AppSettings["nightwatchinterval"];
				if (!String.IsNullOrEmpty(s))
					Int32.TryParse(s, out interval);
				if (interval > 0)
					Alnotor.NightWatch.Start(interval);
			}
		}

		/// <summary>
		/// Reads the command line, refuses to start a second instance unless multiple clients are allowed,
		/// and starts the app.
		/// </summary>
		[STAThread]
		[LoaderOptimization(LoaderOptimization.MultiDomainHost)]
		public static void Main(string[] args)
		{
			bool mutexFlag = false;
			allowMultipleClients = false;
			CommandLine.Utility.ZalvaVikArguments cmd = new CommandLine.Utility.ZalvaVikArguments(args);

			MainApp.ArgumentsAppInstanceId = cmd.AutoStartAppId;
			MainApp.ArgumentsAutoLoginUserId = cmd.AutoLoginUserId;
			MainApp.ArgumentsAuthLogin = cmd.AuthLogin;
			MainApp.ArgumentsAuthPassword = cmd.AuthPassword;
			MainApp.ArgumentsWorkingDocumentsFolder = cmd.WorkingDocumentsFolder;
			MainApp.ArgumentsRandomDeviceId = cmd.RandomDeviceId;
			MainApp.ArgumentsNotTopMost = cmd.NotTopMost;
			MainApp.ArgumentsAutoCloseMessageBox = cmd.AutoCloseMessageBox;
			Alnotor.CompactForms.MessageBox.AutoClose = MainApp.ArgumentsAutoCloseMessageBox;

			allowMultipleClients = cmd.AllowMultipleClients;
			System.Threading.Mutex mutex = null;

			if (!allowMultipleClients)
			{
				// createdNew is true only for the process that created the mutex; a second
				// instance returns here silently, without any message.
				mutex = new System.Threading.Mutex(false, MUTEX_ZALVAVIK, out mutexFlag);
				if (!mutexFlag) // second instance
					return;
			}
			try
			{
				ProgramStart(args);
			}
			finally
			{
				// Referencing the mutex here keeps it alive for the whole run, and closing it
				// after ProgramStart returns lets a new instance start.
				if (mutex != null)
					mutex.Close();
			}
		}

		/// <summary>
		/// Main is called every time user logs in. See the constructor of BaseForm.
		/// When server reboots or our app is stopped, this is NOT called in any way.
		/// </summary>
		[STAThread]
		static void Main2(string[] args)
		{
			string startArgId;
			string appPath = Application.StartupPath;
			// Configuration is loaded again because Main2 can run once per login, not only from
			// ProgramStart.
			MainApp.LoadDefaultConfig();

			string lang = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

			// With a German UI culture, the file lang.de.txt in the startup folder is used. This
			// must come before CheckRDPCopies, whose messages go through LR.Get.
			LR.Initialize(Path.Combine(appPath, String.Format("lang.{0}.txt", lang)), true);

			if (!CheckRDPCopies())
			{
				return;
			}

			Arguments = args;

			Version version = System.Environment.Version;
			if ((version.Major < 2) && (version.Minor < 0))
			{
				System.Windows.Forms.MessageBox.Show(LR.Get("Not installed .NET Compact Framework 2.0 SP2."));
				return;
			}

			// Switches are matched case-insensitively. /ID "42" sets the instance id to 42 after
			// spaces and quotes are trimmed, a trailing /id with no value is ignored, and a later
			// /id overrides an earlier one.
			for (int i = 0; i < args.Length; i++)
			{
				if (String.IsNullOrEmpty(args[i])) continue;
				string arg = args[i].ToLower();
				if ((arg == "embedded") || (arg == "/embedded"))
				{
					continue;
				}
				if (arg == "/id")
				{
					if (i == args.Length - 1) continue;
					startArgId = args[i + 1].Trim(' ', '"', '\'');
					MainApp.ArgumentsAppInstanceId = startArgId;
				}
			}

			// After a user change the app id of the domain overrides the command line, unless it
			// is empty.
			if (MultiUserManager.ChangedUser)
			{
				startArgId = MultiUserManager.DomainAppId;
				if (!string.IsNullOrEmpty(startArgId))
				{
					MainApp.ArgumentsAppInstanceId = startArgId;
				}
			}

			try
			{
				// The handler is attached before the main form runs, so exceptions raised while it
				// runs are logged.
				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
				Application.Run(new BaseForm());
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				// Only the main app domain saves configuration and stops NightWatch; other domains
				// just dispose.
				if (MultiUserManager.MainDomain.Id == AppDomain.CurrentDomain.Id)
				{ 
					if (MainApp.Configuration != null)
					{
						MainApp.Configuration.SaveDocument();
					}
					NightWatch.Stop();
				}

				DisposeAll();
			}
		}

		/// <summary>
		/// Returns false after warning the user when, during a terminal session, another process
		/// runs with this app's process name or its window title. It always returns true when
		/// multiple clients are allowed or when outside a terminal session.
		/// </summary>
		private static bool CheckRDPCopies()
		{
			if (allowMultipleClients)
				return true;

			if (!SystemInformation.TerminalServerSession)
				return true;

			Process[] procs = Process.GetProcesses();
			int currPid = Process.GetCurrentProcess().Id;
			foreach (Process proc in procs)
			{
				if (proc.Id == currPid) continue;
				if (proc.ProcessName.ToLower() == "zalvavik" || proc.MainWindowTitle.ToLower() == "zalvavik pc")
				{
					string username = "";
					try
					{
						IntPtr ptrServer = IntPtr.Zero;
						ptrServer = Start.OpenServer("");
						if (ptrServer != IntPtr.Zero)
						{
							IntPtr buffer = IntPtr.Zero;
							uint bytes_returned = 0;
							// The user name is read for the other process's session. If the server
							// handle can't be opened or the call throws, username stays empty and
							// the generic message is shown.
							WTSQuerySessionInformation(ptrServer, proc.SessionId, Start.WTS_INFO_CLASS.WTSUserName, out buffer, out bytes_returned);
							username = Marshal.PtrToStringAnsi(buffer);
							WTSFreeMemory(buffer);
						}
						Start.CloseServer(ptrServer);
					}
					catch
					{
						// Сюда может попасть исключение, связанное с тем, что TS отсутствует.
					}
					if (string.IsNullOrEmpty(username))
					{
						System.Windows.Forms.MessageBox.Show(LR.Get("The ZalvaVik PC client is already running under a different remote desktop user! In this case, you can't run multiple copies of the app!"), "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(String.Format(LR.Get("The ZalvaVik client for PC is already running under user {0} in a different session! In this case, you can't run multiple copies of the app!"), username), "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					// The first matching process ends the scan.
					return false;
				}
			}

			return true;
		}

		public static IntPtr OpenServer(String Name)
		{
			IntPtr server = WTSOpenServer(Name);
			return server;
		}

		public static void CloseServer(IntPtr ServerHandle)
		{
			WTSCloseServer(ServerHandle);
		}

		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// A terminating exception is only logged, followed by LMA.Release. Otherwise a running
			// application is stopped with an Error state on a new thread registered with
			// NightWatch, so the handler returns without waiting.
			Log.Write(String.Format(LR.Get("Unhandled error ({0})"), e.ExceptionObject.GetType().FullName), e.ExceptionObject as Exception);
			if (e.IsTerminating)
			{
				Log.Write(LR.Get("The app is stopped."));
				LMA.Release();
			}
			else
			{
				ActionsApplication app = ActionsApplication.Current;
				if (app != null)
				{
					if (app.Working)
					{
						System.Threading.Thread t = new System.Threading.Thread(() => app.Stop(new ActionEventArgs("", ApplicationState.Error)));
						NightWatch.AddThreadRef(t);
						t.Start();
					}
				}
			}
		}

		/// <summary>
		/// Each disposal has its own try, so a failure while disposing devices still lets
		/// connections be disposed.
		/// </summary>
		private static void DisposeAll()
		{
			try
			{
				CommonDevice.DisposeAll();
			}
			catch (Exception) { }

			try
			{
				ConnectionManager.Dispose();
			}
			catch (Exception) { }
		}
	}
}
