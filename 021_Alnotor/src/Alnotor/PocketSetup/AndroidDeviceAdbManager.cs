/*
 * Controls one Android device over adb, from setup through file transfer and app installation. The
 * constructor starts the adb server, sets the shared client to use UTF-8 sockets, and picks the
 * first attached device. Later calls act on that device: shell commands go through a Receiver, and
 * file transfers use a SyncService whose progress is passed through ProgressClass to the
 * FileProgress event. APK metadata comes from running aapt and parsing its output into Badging.
 * RemoteInstallApp chains the other steps: an optional helper install via InstallApp and
 * SetKioskMode, a package install with fallbacks, then cleanup and extra permissions on background
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Alnotor.DataCollection;
using ICSharpCode.SharpZipLib.Zip;
using SharpAdbClient;
using SharpAdbClient.DeviceCommands;

namespace Alnotor.PocketSetup
{
	/// <summary>
	/// Class for working with SharpAdbClient library.
	/// </summary>
	public class AndroidDeviceAdbManager : IDisposable
	{
		/// <summary>
		/// Static constructor that replaces the library's socket factory, so sockets made through
		/// Factories encode paths and strings as UTF-8. It runs once, before the type is first
		/// used.
		/// </summary>
		static AndroidDeviceAdbManager()
		{
			Factories.AdbSocketFactory =
				endPoint => new AdbSocketWithEncoding(endPoint, System.Text.Encoding.UTF8);
		}

		/// <summary>
		/// Event to update the progress .
		/// </summary>
		public event EventHandler FileProgress;

		/// <summary>
		/// Directory type bit of a stat mode word (octal 040000). IsDirectory and EnumDirectories
		/// test it.
		/// </summary>
		private const int DirectoryBit = 0x4000;
		/// <summary>
		/// Regular-file type bit of a stat mode word (octal 0100000). EnumFiles tests it.
		/// </summary>
		private const int RegularFileBit = 0x8000;

		private IAdbServer server;
		private IAdbClient adbClient;
		/// <summary>
		/// The one device every command targets. FillDevice sets it and Dispose clears it. Null
		/// means not connected: most public methods then throw or return a default.
		/// </summary>
		private DeviceData device;

		/// <summary>
		/// Cached result of GetZalvaVikPath. It stays empty until a folder is actually found, so
		/// failed lookups are retried on the next call.
		/// </summary>
		private string msPath = string.Empty;

		/// <summary>
		/// Path to the aapt executable. GetApkInfo returns null when it is empty.
		/// </summary>
		private string aaptPath;

		/// <summary>
		/// Raises FileProgress with the boxed progress value as the sender, not this manager, so
		/// handlers must read the value from the sender argument.
		/// </summary>
		private void OnFileCopyProgress(int value)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a null invocation.
			var ev = FileProgress;
			if (ev != null)
				ev(value, EventArgs.Empty);
		}

		/// <summary>
		/// [ctor] Make a new instance of AndroidDeviceAdbManager class.
		/// </summary>
		/// <param name="path">Path to the adb file (for example, "C:\adb\adb.exe").</param>
		/// <param name="aaptPath">Path to the aapt.exe file (for example, "C:\adb\aapt.exe").</param>
		public AndroidDeviceAdbManager(string path, string aaptPath)
		{
			// The server must be running from the given adb executable before the client below is
			// created.
			this.server = AdbServer.Instance;
			server.StartServer(path, true);
			// Replaces the process-wide AdbClient singleton with a loopback client on the default
			// adb port that uses UTF-8 sockets. CopyFileToDevice reads its endpoint back from
			// AdbClient.Instance.
			AdbClient.Instance = new AdbClient(new IPEndPoint(IPAddress.Loopback, AdbClient.AdbServerPort),
				endPoint => new AdbSocketWithEncoding(endPoint, System.Text.Encoding.UTF8));

			this.adbClient = AdbClient.Instance;
			this.aaptPath = aaptPath;

			// FillDevice runs only here, so a device attached after construction is not seen by
			// this instance.
			FillDevice();
		}

		/// <summary>
		/// Picks devices[0] from adb's list, so with several devices attached only the first is
		/// ever used. A null client, a null list or an empty list each leave device null.
		/// </summary>
		private void FillDevice()
		{
			if (adbClient != null)
			{
				List<DeviceData> devices = adbClient.GetDevices();
				if (devices != null)
				{
					if (devices.Count > 0)
						device = devices[0];
					else
						device = null;
				}
				else
					device = null;
			}
			else
				device = null;
		}

		/// <summary>
		/// Gets connection status.
		/// </summary>
		public bool Connected
		{
			get { return device != null; }
		}

		/// <summary>
		/// [dtor] Destroy instance of AndroidDeviceManager class.
		/// </summary>
		~AndroidDeviceAdbManager()
		{
			// The finalizer only drops references; no handles are released here.
			Dispose(false);
		}

		/// <summary>
		/// Free resources.
		/// </summary>
		public void Dispose()
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// dispose
		/// </summary>
		/// <param name="disposing">true when called from Dispose</param>
		protected void Dispose(bool disposing)
		{
			// Only this object's references are cleared. The adb server process and the
			// AdbClient.Instance singleton stay as they are.
			adbClient = null;
			server = null;
			device = null;
		}

		/// <summary>
		/// set app as device owner
		/// </summary>
		public void SetKioskMode(string packageName)
		{
			// Sends two dpm commands for the package's admin receiver component: the first sets it
			// as device owner, the second makes it an active admin. Command output is collected in
			// one Receiver and not inspected. Only exceptions thrown by the call are logged and
			// rethrown.
			try
			{
				Receiver receiver = new Receiver();
				var command = "dpm set-device-owner " + packageName + "/alnotor.warehouse.compact.AdminReceiver";
				adbClient.ExecuteRemoteCommand(command, device, receiver);
				
				command = "dpm set-active-admin " + packageName + "/alnotor.warehouse.compact.AdminReceiver";
				adbClient.ExecuteRemoteCommand(command, device, receiver);
			}
			catch (Exception ex)
			{
				Log.Write(ex, Log.LogType.Error);
				throw;
			}
		}

		/// <summary>
		/// Function for application starting
		/// </summary>
		public void StartApp(string packageName, bool setAutorun)
		{
			// Force-stops the package before starting its activity, so the start command launches
			// it from a stopped state. Any exception is swallowed, and with no device nothing is
			// sent.
			try
			{
			    var receiver = new Receiver();
				var commandStart = "am start -n " + packageName + "/alnotor.warehouse.compact.BaseForm";
				var commandKill = "am force-stop " + packageName;

				// Adds a boolean intent extra. For example, package "p" with autorun yields "am
				// start -n p/<activity> --ez SetAutoRun true".
				if (setAutorun)
					commandStart += " --ez SetAutoRun true";

				if (device != null)
				{
					adbClient.ExecuteRemoteCommand(commandKill, device, receiver);
					adbClient.ExecuteRemoteCommand(commandStart, device, receiver);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Function for parsing apk file
		/// </summary>
		public Badging GetApkInfo(string filename)
		{
			// Returns null when the aapt path or the file name is missing. It also returns null
			// for any failure while running aapt, and logs only the exception message.
			if (string.IsNullOrEmpty(aaptPath))
				return null;
			if (string.IsNullOrEmpty(filename))
				return null;
			var file = new FileInfo(filename);
			try
			{
				// DumpBadging throws FileNotFoundException for an absent file; the catch below
				// turns that into a null result.
				using (AAPT aapt = new AAPT(aaptPath))
					return aapt.DumpBadging(file);
			}
			catch (Exception ex)
			{
				Log.Write(ex.Message, Log.LogType.Error);
			}
			return null;
		}

		/// <summary>
		/// Function for checking if required android app is installed.
		/// </summary>
		/// <returns><c>true</c> if [is app installed] [the specified package name]; otherwise, <c>false</c>.</returns>
		public bool IsAppInstalled(string packageName)
		{
			// The package counts as installed when the package manager returns version info for
			// it. Only PackageInstallationException is caught, so other errors reach the caller.
			// With no device the result is false.
			bool appIsInstalled = false;
			try
			{
				if (device != null)
				{
					var pm = new PackageManager(device);
					var info = pm.GetVersionInfo(packageName);

					if (info != null)
						appIsInstalled = true;
				}
			}
			catch (PackageInstallationException)
			{
			}
			return appIsInstalled;
		}

		/// <summary>
		/// Check if ADB client is active
		/// </summary>
		/// <returns>true if ADB client is ok</returns>
		public bool IsAdbDeviceActive()
		{
			bool result = false;
			if (device != null)
				result = true;

			return result;
		}

		/// <summary>
		/// Copy file to device /data/local/tmp directory.
		/// </summary>
		/// <returns>Full path name on successful, else <see cref="string.Empty"/>.</returns>
		public string CopyFileToRemoteTempDirectory(string fileName, string packageName, CancellationToken cancel)
		{
			// Pushes the local file to /data/local/tmp/<packageName>.apk with mode 511 (octal
			// 777). Returns that remote path on success. It returns an empty string when there is
			// no device or on any failure, including cancellation through the token.
			string result = string.Empty;
			if (device != null)
			{
				SyncService sync = new SyncService(device);
				var remoteFile = "/data/local/tmp/" + packageName + ".apk";

				try
				{
					// Both usings close before result is assigned, so result is set only after
					// Push returns without throwing.
					using (var prog = new ProgressClass(this))
					using (var stream = new FileStream(fileName, FileMode.Open))
						sync.Push(stream, remoteFile, 511, File.GetLastWriteTime(fileName), prog, cancel);

					result = remoteFile;
				}
				catch (Exception)
				{
				}
				finally
				{
					// The sync connection is disposed on success and on failure alike.
					sync.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Copy file from the device.
		/// </summary>
		/// <param name="localFileName">Destination filename on PC side.</param>
		/// <param name="remoteFileName">Source filename at device side.</param>
		/// <param name="overwrite">Force overwrite destination file it it already exists.</param>
		public void CopyFileFromDevice(string localFileName, string remoteFileName, bool overwrite)
		{
            // When the local file exists and overwrite is false, the method returns before
            // checking the connection, so it succeeds silently even with no device. Otherwise
            // FileMode.Create truncates any existing local file.
            if (!overwrite && File.Exists(localFileName))
				return;

			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			SyncService sync = new SyncService(device);

			// The token's source is local and never cancelled, so the pull runs until it completes
			// or throws.
			CancellationTokenSource cts = new CancellationTokenSource();

			using (sync)
			using (var prog = new ProgressClass(this))
			using (var stream = new FileStream(localFileName, FileMode.Create))
				sync.Pull(remoteFileName, stream, prog, cts.Token);
		}

		/// <summary>
		/// Pushes the file to a temporary name in the target's directory, then renames it over the
		/// target with a shell mv. Readers of the target therefore never see a half-written file.
		/// For example, "/sdcard/a/data.db" is first written as "/sdcard/a/tmp_data.tmp". The mv
		/// output is not checked.
		/// </summary>
		public void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			if (!overwrite && DeviceFileExists(remoteFileName))
				return;

			// Unlike the other methods, which build SyncService from the device alone, this opens
			// an explicit UTF-8 socket to the current client's endpoint.
			var sync =
				new SyncService(new AdbSocketWithEncoding(AdbClient.Instance.EndPoint, System.Text.Encoding.UTF8), device);

			// create temp file near the target and copy to then move to final (atomic)
			var remoteFileNameOnly = LinuxPath.GetFileName(remoteFileName);
			// Only the extension is replaced, so two targets that differ only by extension share
			// one temporary name.
			var tmpRemoteFile = "tmp_" + Path.GetFileNameWithoutExtension(remoteFileNameOnly) + ".tmp";
			var tmpRemotePath = LinuxPath.Combine(LinuxPath.GetDirectoryName(remoteFileName), tmpRemoteFile);

			// copy to the device to temp file
			using (sync)
			using (var prog = new ProgressClass(this))
			using (var stream = new FileStream(localFileName, FileMode.Open))
				sync.Push(stream, tmpRemotePath, 511, File.GetLastWriteTime(localFileName), prog, CancellationToken.None);

			// file move to the destination is more atomic, especially if we operate with agent
			tmpRemotePath = LinuxPath.Quote(tmpRemotePath);
			// Quoting keeps paths with spaces as single shell arguments in the mv command.
			remoteFileName = LinuxPath.Quote(remoteFileName);

			var res = new Receiver();
			var command = "mv " + tmpRemotePath + " " + remoteFileName;
			device.ExecuteShellCommand(command, res);
		}

		/// <summary>
		/// mkdir without -p creates a single level, so the parent must already exist. Shell output
		/// is ignored, so failures such as an existing directory go unreported.
		/// </summary>
		public void CreateDeviceDirectory(string path)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			var res = new Receiver();
			var command = "mkdir -m 777 " + LinuxPath.Quote(path);

			device.ExecuteShellCommand(command, res);
		}

		/// <summary>
		/// With recursive set, "rm -r" removes the directory and its contents; otherwise "rmdir"
		/// removes it only when empty. Output is not checked.
		/// </summary>
		public void DeleteDeviceDirectory(string path, bool recursive)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			var res = new Receiver();
			var command = (recursive ? "rm -r " : "rmdir ") + LinuxPath.Quote(path);

			device.ExecuteShellCommand(command, res);
		}

		/// <summary>
		/// rm -f reports no error when the file is already absent.
		/// </summary>
		public void DeleteDeviceFile(string filePath)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			var res = new Receiver();
			var command = "rm -f " + LinuxPath.Quote(filePath);

			device.ExecuteShellCommand(command, res);
		}

		public bool DeviceDirectoryExists(string dirPath)
		{
			// Uses the same stat test as files, so it also returns true when the path is a regular
			// file.
			return DeviceFileExists(dirPath);
		}

		/// <summary>
		/// The adb stat reply for a missing path carries a zero mode, so a zero mode is treated as
		/// "does not exist".
		/// </summary>
		public bool DeviceFileExists(string filePath)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			var fileStat = device.Stat(filePath);
			return fileStat != null && fileStat.FileMode != 0;
		}

		/// <summary>
		/// Reads $EXTERNAL_STORAGE from the device shell and accepts it only if it is an absolute
		/// path after trimming. Empty or relative output yields an empty string. For example,
		/// "/storage/x\r\n" becomes "/storage/x".
		/// </summary>
		private string GetExternalStorageRootPath()
		{
			var command = "echo $EXTERNAL_STORAGE";

			var receiverExternalStorageRootPath = new Receiver();
			device.ExecuteShellCommand(command, receiverExternalStorageRootPath);

			if (!string.IsNullOrEmpty(receiverExternalStorageRootPath.Output))
			{
				var output = receiverExternalStorageRootPath.Output.Trim();
				if (LinuxPath.IsPathRooted(output))
					return output;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns the device SDK level from getprop. Empty or non-numeric output yields null,
		/// which GetZalvaVikPath treats as an unknown version.
		/// </summary>
		private int? GetAndroidSdkVersionCode()
		{
			var command = "getprop ro.build.version.sdk";

			var receiverExternalStorageRootPath = new Receiver();
			device.ExecuteShellCommand(command, receiverExternalStorageRootPath);

			int sdkVersion;
			if (!string.IsNullOrEmpty(receiverExternalStorageRootPath.Output) &&
				int.TryParse(receiverExternalStorageRootPath.Output.Trim(), out sdkVersion))
				return sdkVersion;

			return null;
		}

		/// <summary>
		/// A null stat counts as not a directory.
		/// </summary>
		private static bool IsDirectory(FileStatistics fileStat)
		{
			var isDirectory = fileStat != null && ((int)fileStat.FileMode & DirectoryBit) == DirectoryBit;
			return isDirectory;
		}

		/// <summary>
		/// Returns the cached folder when one is known. Otherwise, at SDK 30 or above it checks
		/// only the app-specific folder, and below 30 only the legacy folder. For example, on SDK
		/// 29 the result is empty even if the app-specific folder exists. With an unknown SDK level
		/// it tries the legacy folder first, then the app-specific one. If no candidate is a
		/// directory, it returns an empty string and caches nothing.
		/// </summary>
		public string GetZalvaVikPath()
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			if (!string.IsNullOrEmpty(msPath))
			{
				return msPath;
			}

			string externalStorage = GetExternalStorageRootPath();
			var sdkVersion = GetAndroidSdkVersionCode();

			// https://developer.android.com/training/data-storage/app-specific#external-remove

			var legacyPath = LinuxPath.Combine(externalStorage, "ZalvaVikv3");
			var externalAppSpecificAndroid11Path = LinuxPath.Combine(
				externalStorage, "Android", "data", "com.alnotor.android.ZalvaVik.v3", "files");

			if (sdkVersion != null)
			{
				// android 11 and later use the app-specific folder
				var path = sdkVersion >= 30 ? externalAppSpecificAndroid11Path : legacyPath;
				var exists = IsDirectory(device.Stat(path));
				if (exists)
					msPath = path;
			}
			else
			{
				// version unknown: try the legacy folder first
				if (IsDirectory(device.Stat(legacyPath)))
					msPath = legacyPath;
				else if (IsDirectory(device.Stat(externalAppSpecificAndroid11Path)))
					msPath = externalAppSpecificAndroid11Path;
			}

			return msPath;
		}

		/// <summary>
		/// Lists path over the sync service and returns the bare names of subdirectories whose
		/// names match a wildcard pattern. A null listing gives an empty array.
		/// </summary>
		public string[] EnumDirectories(string path, string pattern)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			IEnumerable<FileStatistics> files;
			using (var syncService = new SyncService(device))
				files = syncService.GetDirectoryListing(path);

			if (files == null)
				return new string[] { };

			// Turns the wildcard into an anchored regex. Regex.Escape turns "*" into "\*" and "?"
			// into "\?", which are then replaced. For example, "log*" becomes "^log.*$" and
			// matches "logs" but not "oldlog".
			pattern = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			var result = new List<string>();

			foreach (var item in files)
			{
				// The listing includes the self and parent entries, which must not be reported as
				// subdirectories.
				if (item.Path == "." || item.Path == "..")
					continue;

				var dir = LinuxPath.GetFileName(item.Path);

				if (((int)item.FileMode & DirectoryBit) == DirectoryBit && Regex.IsMatch(dir, pattern))
					result.Add(dir);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Same listing and wildcard handling as EnumDirectories, but keeps entries with the
		/// regular-file bit set. For example, "data?.txt" becomes "^data.\.txt$", which matches
		/// "data1.txt" but not "data10.txt".
		/// </summary>
		public string[] EnumFiles(string path, string pattern)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			IEnumerable<FileStatistics> files;
			using (var syncService = new SyncService(device))
				files = syncService.GetDirectoryListing(path);

			if (files == null)
				return new string[] { };

			pattern = "^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			var result = new List<string>();

			foreach (var item in files)
			{
				if (item.Path == "." || item.Path == "..")
					continue;

				var file = LinuxPath.GetFileName(item.Path);

				if (((int)item.FileMode & RegularFileBit) == RegularFileBit &&
					Regex.IsMatch(file, pattern))
					result.Add(file);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns the raw stat result. A missing path comes back with a zero FileMode, as
		/// DeviceFileExists relies on.
		/// </summary>
		public FileStatistics GetFileInfo(string path)
		{
			if (device == null)
				throw new Exception(MultiLang.TR.Translate("AmyMDQ-283", "The device is not connected."));

			return device.Stat(path);
		}

		/// <summary>
		/// Installs a local APK and then makes the package device owner. When the device reports an
		/// SDK level below 21, it returns true at once without installing or setting kiosk mode.
		/// The reinstall flag is set when the package already has version info. If the direct
		/// install throws, the APK is pushed to the temp folder and installed from there; an empty
		/// push result skips that remote install. A push or remote-install exception is logged and
		/// gives false.
		/// </summary>
		private bool InstallApp(string fileName, string packageName)
		{
			bool appIsInstalled = false;
			if (device != null)
			{
				foreach (KeyValuePair<string, string> kvp in device.GetProperties())
				{
					if (kvp.Key == "ro.build.version.sdk")
					{
						int ver;
						if (int.TryParse(kvp.Value, out ver))
						{
							// For example, a property value of "19" returns true here, while "21"
							// or an unparsable value continues to the install.
							if (ver < 21)
								return true;
						}
					}
				}

				var pm = new PackageManager(device);
				var info = pm.GetVersionInfo(packageName);
				var reinstall = false;
				if (info != null)
					reinstall = true;

				try
				{
					pm.InstallPackage(fileName, reinstall);
				}
				catch (Exception)
				{
					try
					{
						var cts = new CancellationTokenSource();
						// The cancellation source is local and never cancelled, so the push is not
						// interrupted.
						var remoteFile = CopyFileToRemoteTempDirectory(fileName, packageName, cts.Token);

						if (!string.IsNullOrEmpty(remoteFile))
						{
							pm.InstallRemotePackage(remoteFile, reinstall);
						}
					}
					catch (Exception ex)
					{
						Log.Write(ex, Log.LogType.Error);
						return false;
					}
				}
				// Exceptions from SetKioskMode are rethrown out of this method, not turned into
				// false.
				SetKioskMode(packageName);
				appIsInstalled = true;
			}
			return appIsInstalled;
		}

		/// <summary>
		/// With kiosk set, the helper APK is installed first, and failure of that step ends the
		/// call with false. The target is then installed in reinstall mode, then in plain install
		/// mode, and as a last resort by uninstalling an existing copy and installing fresh. After
		/// installing, it deletes the remote APK on a background thread and queues permission
		/// grants on the thread pool. Any exception that reaches the outer catch is logged and
		/// gives false.
		/// </summary>
		public bool RemoteInstallApp(string remoteFileName, string packageName, bool kiosk)
		{
			bool appIsInstalled = false;

			if (device != null)
			{
				try
				{
					// The helper APK must sit in the same directory as the executing assembly.
					var assemblyPath = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).Directory.FullName;
					string adminApp = Path.Combine(assemblyPath, "InstallHelper.apk");

                    // Equivalent to !kiosk || InstallApp(...): the helper is installed only in
                    // kiosk mode.
                    if(!kiosk || (kiosk && InstallApp(adminApp, "com.alnotor.android.AdminInstallHelper")))
                    { // Either kiosk mode is disabled, or the admin app is installed successfully.
		                var pm = new PackageManager(device);
                        try
                        {
                            pm.InstallRemotePackage(remoteFileName, true);
                        }
                        catch (Exception ex)
                        {
                            Log.Write(MultiLang.TR.Translate("AQnmLg-7", "Failed to install the APK file in the \"reinstall\" mode"), ex, Log.LogType.Warning);
                            try
                            {
                                // This block is to install the app thru ADB UI to be able switch to non-kiosk mode if required
                                // If we just delete the program without informing the user it will be launched immediately after the termination
                                // So we will lock the user
                                pm.InstallRemotePackage(remoteFileName, false);
                            } 
							catch (Exception ex2)
							{
                                Log.Write(MultiLang.TR.Translate("AQnmLw-8", "Failed to install the APK file in the \"install\" mode"), ex2, Log.LogType.Error);

								// The uninstall fallback runs only when the package is already
								// present. Uninstalling removes that app's data before the fresh
								// install.
								var info = pm.GetVersionInfo(packageName);
								if (info != null)
								{
                                    try
                                    {
										// We remove the program and try to reinstall it as a user program.
                                        pm.UninstallPackage(packageName);
                                        pm.InstallRemotePackage(remoteFileName, false);
                                    }
                                    catch (Exception ex3)
                                    {
                                        Log.Write(MultiLang.TR.Translate("AQnmLw-9", "Failed to delete the installed app"), ex3, Log.LogType.Error);
                                        // The rethrow reaches the outer catch, which logs it and
                                        // returns false.
                                        throw;
                                    }
								}
								else
									throw;
							}
                        }

                        // Deleting the pushed APK runs on its own background thread, and the Join
                        // below waits at most 10000 ms. On timeout, the thread keeps running, only
                        // a warning is logged, and the install is still reported as successful.
                        Thread th = new Thread(() =>
                        {
                            var receiver = new Receiver();
                            var command = "rm " + LinuxPath.Quote(remoteFileName);
                            device.ExecuteShellCommand(command, receiver);
                        });

                        th.IsBackground = true;
                        th.Start();

                        // Permission setup runs on the thread pool and is not awaited, so the
                        // method can return before it finishes. Its errors are logged inside
                        // AddSpecialPermissionsForKioskMode.
                        ThreadPool.QueueUserWorkItem(x =>
                        {
                            AddSpecialPermissionsForKioskMode(kiosk, packageName);
                        });

                        if (!th.Join(10000))
                        {
                            Log.Write(MultiLang.TR.Translate("AQnmMw-10", "Failed to delete the APK file after installation"), Log.LogType.Warning);
                        }
                        
                        appIsInstalled = true;
                    }
				}
				catch (Exception ex)
				{
				    Log.Write(MultiLang.TR.Translate("AQnmNQ-11", "App installation error"), ex, Log.LogType.Error);
				}
			}

			return appIsInstalled;
		}

	    /// <summary>
	    /// Reads the SDK level again through ConsoleOutputReceiver. int.TryParse accepts
	    /// surrounding whitespace, so output such as "29\n" parses. Only kiosk installs on SDK 29
	    /// or above get changes: the package is added to the deviceidle whitelist and granted
	    /// SYSTEM_ALERT_WINDOW. An unreadable version is logged and nothing is changed.
	    /// </summary>
	    private void AddSpecialPermissionsForKioskMode(bool kiosk, string packageName)
	    {
            try
            {
                var receiver = new Receiver();

                var consoleOutputReceiver = new ConsoleOutputReceiver();

                device.ExecuteShellCommand("getprop ro.build.version.sdk", consoleOutputReceiver);

                if (!int.TryParse(consoleOutputReceiver.ToString(), out var version))
                {
                    Log.Write($"Couldn't get android version, got: {consoleOutputReceiver}",
                        Log.LogType.Error);
                    return;
                }

                if (kiosk && version >= 29)
                {
                    device.ExecuteShellCommand("dumpsys deviceidle whitelist +" + packageName, receiver);
                    device.ExecuteShellCommand("pm grant " + packageName + " android.permission.SYSTEM_ALERT_WINDOW", receiver);
                }
            }

            catch(Exception ex)
            {
                Log.Write(ex, Log.LogType.Error);
            }
		}

		#region some files

		/// <summary>
		/// APK information from <code>aapt.exe dump badging file.apk</code>
		/// </summary>
		public class Badging
		{
			/// <summary>
			/// Each constant below is a line prefix or key from aapt's badging dump. Value keys end
			/// with an opening apostrophe, so a value runs up to the next apostrophe.
			/// </summary>
			private const string APOSTROPHE = "'";

			private const string PACKAGE = "package:";
			private const string PACKAGE_NAME = "name='";
			private const string PACKAGE_VERSION_CODE = "versionCode='";
			private const string PACKAGE_VERSION_NAME = "versionName='";

			private const string APPLICATION = "application:";
			private const string APPLICATION_LABEL = "label='";
			private const string APPLICATION_ICON = "icon='";

			private const string ACTIVITY = "launchable-activity:";
			private const string ACTIVITY_NAME = "name='";
			private const string ACTIVITY_LABEL = "label='";
			private const string ACTIVITY_ICON = "icon='";

			private const string SDK_VERSION = "sdkVersion:'";
			private const string SDK_TARGET = "targetSdkVersion:'";

			private const string USES_PERMISSION = "uses-permission:'";
			private const string DENSITIES = "densities:";

			private FileInfo source;
			private PackageInfo package;
			private ApplicationInfo application;
			private LaunchableActivity activity;
			private string sdkVersion;
			private string targetSdkVersion;
			private List<string> usesPermission;
			private List<int> densities;

			/// <summary>
			/// Gets file information.
			/// </summary>
			public FileInfo Source { get { return source; } }
			/// <summary>
			/// Gets package information.
			/// </summary>
			public PackageInfo Package { get { return package; } }
			/// <summary>
			/// Gets application information.
			/// </summary>
			public ApplicationInfo Application { get { return application; } }
			/// <summary>
			/// Gets launchable activity.
			/// </summary>
			public LaunchableActivity Activity { get { return activity; } }
			/// <summary>
			/// Gets Application SDK version.
			/// </summary>
			public string SdkVersion { get { return sdkVersion; } }
			/// <summary>
			/// Gets target SDK version.
			/// </summary>
			public string TargetSdkVersion { get { return targetSdkVersion; } }
			/// <summary>
			/// Gets list of application permissions.
			/// </summary>
			public List<string> Permissions { get { return usesPermission; } }
			/// <summary>
			/// Gets list of application screen densities.
			/// </summary>
			public List<int> ScreenDensities { get { return densities; } }

			/// <summary>
			/// Fields start as empty objects, empty strings and empty lists, so the properties are
			/// non-null even when the dump lacks a section. Parsing then fills them.
			/// </summary>
			internal Badging(FileInfo source, string dump)
			{
				this.source = source;
				package = new PackageInfo();
				application = new ApplicationInfo();
				activity = new LaunchableActivity();
				sdkVersion = "";
				targetSdkVersion = "";
				usesPermission = new List<string>();
				densities = new List<int>();
				ProcessDump(dump);
			}

			/// <summary>
			/// Reads the dump line by line, and the first matching prefix decides how a line is
			/// parsed. Package, application and activity lines replace earlier values, while
			/// permission and density lines accumulate. For example, "package: name='com.x'
			/// versionCode='5' versionName='1.2'" yields name "com.x", code "5" and version name
			/// "1.2".
			/// </summary>
			private void ProcessDump(string dump)
			{
				using (StringReader reader = new StringReader(dump))
				{
					while (reader.Peek() != -1)
					{
						string line = reader.ReadLine();

						if (line.StartsWith(PACKAGE))
						{
							// The value starts right after the key and its length is the distance
							// to the next apostrophe. The same pattern repeats for every quoted
							// field below.
							int nameStart = line.IndexOf(PACKAGE_NAME) + PACKAGE_NAME.Length;
							int nameLength = line.IndexOf(APOSTROPHE, nameStart) - nameStart;
							string name = line.Substring(nameStart, nameLength);

							int vCodeStart = line.IndexOf(PACKAGE_VERSION_CODE) + PACKAGE_VERSION_CODE.Length;
							int vCodeLength = line.IndexOf(APOSTROPHE, vCodeStart) - vCodeStart;
							string vCode = line.Substring(vCodeStart, vCodeLength);

							int vNameStart = line.IndexOf(PACKAGE_VERSION_NAME) + PACKAGE_VERSION_NAME.Length;
							int vNameLength = line.IndexOf(APOSTROPHE, vNameStart) - vNameStart;
							string vName = line.Substring(vNameStart, vNameLength);

							package = new PackageInfo(name, vCode, vName);
						}
						else if (line.StartsWith(APPLICATION))
						{
							int labelStart = line.IndexOf(APPLICATION_LABEL) + APPLICATION_LABEL.Length;
							int labelLength = line.IndexOf(APOSTROPHE, labelStart) - labelStart;
							string label = line.Substring(labelStart, labelLength);

							int iconStart = line.IndexOf(APPLICATION_ICON) + APPLICATION_ICON.Length;
							int iconLength = line.IndexOf(APOSTROPHE, iconStart) - iconStart;
							string icon = line.Substring(iconStart, iconLength);

							application = new ApplicationInfo(label, icon);
						}
						else if (line.StartsWith(ACTIVITY))
						{
							int nameStart = line.IndexOf(ACTIVITY_NAME) + ACTIVITY_NAME.Length;
							int nameLength = line.IndexOf(APOSTROPHE, nameStart) - nameStart;
							string name = line.Substring(nameStart, nameLength);

							int labelStart = line.IndexOf(ACTIVITY_LABEL) + ACTIVITY_LABEL.Length;
							int labelLength = line.IndexOf(APOSTROPHE, labelStart) - labelStart;
							string label = line.Substring(labelStart, labelLength);

							int iconStart = line.IndexOf(ACTIVITY_ICON) + ACTIVITY_ICON.Length;
							int iconLength = line.IndexOf(APOSTROPHE, iconStart) - iconStart;
							string icon = line.Substring(iconStart, iconLength);

							activity = new LaunchableActivity(name, label, icon);
						}
						else if (line.StartsWith(SDK_VERSION))
						{
							// For example, "sdkVersion:'21'" becomes "21" after the prefix is cut
							// and the apostrophes are removed.
							sdkVersion = line.Substring(SDK_VERSION.Length).Replace(APOSTROPHE, "");
						}
						else if (line.StartsWith(SDK_TARGET))
						{
							targetSdkVersion = line.Substring(SDK_TARGET.Length).Replace(APOSTROPHE, "");
						}
						else if (line.StartsWith(USES_PERMISSION))
						{
							usesPermission.Add(line.Substring(USES_PERMISSION.Length).Replace(APOSTROPHE, ""));
						}
						else if (line.StartsWith(DENSITIES))
						{
							// Skips "densities:" plus two more characters, the space and the first
							// apostrophe, then splits on apostrophes and spaces. For example,
							// "densities: '160' '240'" yields 160 and 240. A non-numeric token
							// makes int.Parse throw.
							string[] densLine = line.Substring(DENSITIES.Length + 2).Split(new char[] { '\'', ' ' }, StringSplitOptions.RemoveEmptyEntries);
							for (int i = 0; i < densLine.Length; i++)
							{
								densities.Add(int.Parse(densLine[i]));
							}
						}
					}
				}
			}

			/// <summary>
			/// Read-only holder for the package line. Its fields stay null until such a line is
			/// parsed.
			/// </summary>
			public class PackageInfo
			{
				private string name;
				private string versionCode;
				private string versionName;

				internal PackageInfo() : this(null, null, null)
				{ }

				internal PackageInfo(string name, string versionCode, string versionName)
				{
					this.name = name;
					this.versionCode = versionCode;
					this.versionName = versionName;
				}

				/// <summary>
				/// Gets package name.
				/// </summary>
				public string Name { get { return name; } }
				/// <summary>
				/// Gets number of version.
				/// </summary>
				public string VersionCode { get { return versionCode; } }
				/// <summary>
				/// Gets string represents of version.
				/// </summary>
				public string VersionName { get { return versionName; } }
			}

			/// <summary>
			/// Read-only holder for the application label and icon, null until an application line
			/// is parsed.
			/// </summary>
			public class ApplicationInfo
			{
				private string label;
				private string icon;

				internal ApplicationInfo() : this(null, null)
				{ }

				internal ApplicationInfo(string label, string icon)
				{
					this.label = label;
					this.icon = icon;
				}

				/// <summary>
				/// Gets application label.
				/// </summary>
				public string Label { get { return label; } }
				/// <summary>
				/// Gets application icon.
				/// </summary>
				public string Icon { get { return icon; } }
			}

			/// <summary>
			/// Read-only holder for the launchable activity's name, label and icon, null until an
			/// activity line is parsed.
			/// </summary>
			public class LaunchableActivity
			{
				private string name;
				private string label;
				private string icon;

				internal LaunchableActivity() : this(null, null, null)
				{
				}

				internal LaunchableActivity(string name, string label, string icon)
				{
					this.name = name;
					this.label = label;
					this.icon = icon;
				}

				/// <summary>
				/// Gets activity name.
				/// </summary>
				public string Name { get { return name; } }
				/// <summary>
				/// Gets activity label.
				/// </summary>
				public string Label { get { return label; } }
				/// <summary>
				/// Gets activity icon.
				/// </summary>
				public string Icon { get { return icon; } }
			}
		}

		/// <summary>
		/// Runs aapt at a fixed path. Dispose only clears the path, so an instance is meant for a
		/// single DumpBadging call.
		/// </summary>
		private class AAPT : IDisposable
		{
			private string path;

			/// <summary>
			/// Starts the executable with no window and no shell, with both output streams
			/// redirected. This redirection is required for the asynchronous line reading in
			/// HandleOutput.
			/// </summary>
			private static string RunProcessReturnOutput(string executable, string arguments, bool forceRegular, int timeout)
			{
				using (Process process = new Process())
				{
					process.StartInfo.FileName = executable;
					process.StartInfo.Arguments = arguments;
					process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;

					using (AutoResetEvent outputWaitHandle = new AutoResetEvent(false))
					using (AutoResetEvent errorWaitHandle = new AutoResetEvent(false))
					{
						return HandleOutput(process, outputWaitHandle, errorWaitHandle, timeout, forceRegular);
					}
				}
			}

			/// <summary>
			/// Each stream's handler appends lines, and a null Data value marks the end of that
			/// stream by setting its handle. The call waits for the process to exit and for both
			/// end markers, each wait with the same timeout (-1 means no limit). It returns stdout
			/// when stderr is blank or forceRegular is set, otherwise stderr, and logs any stderr
			/// text. On timeout it returns "PROCESS TIMEOUT", which Badging parses as a dump with
			/// no known lines.
			/// </summary>
			private static string HandleOutput(Process p, AutoResetEvent outputWaitHandle, AutoResetEvent errorWaitHandle,
											   int timeout, bool forceRegular)
			{
				StringBuilder output = new StringBuilder();
				StringBuilder error = new StringBuilder();

				p.OutputDataReceived += (sender, e) =>
				{
					if (e.Data == null)
						outputWaitHandle.Set();
					else
						output.AppendLine(e.Data);
				};
				p.ErrorDataReceived += (sender, e) =>
				{
					if (e.Data == null)
						errorWaitHandle.Set();
					else
						error.AppendLine(e.Data);
				};

				// Handlers are attached before Start and reading begins right after, so no output
				// line is lost before the handlers exist.
				p.Start();

				p.BeginOutputReadLine();
				p.BeginErrorReadLine();

				if (p.WaitForExit(timeout) && outputWaitHandle.WaitOne(timeout) && errorWaitHandle.WaitOne(timeout))
				{
					string result = "";
					if (error.ToString().Trim().Length.Equals(0) | forceRegular)
						result = output.ToString().Trim();
					else
						result = error.ToString().Trim();
					if (error.Length != 0)
						Log.Write("aapt.exe returned error: " + error.ToString(), Log.LogType.Error);
					return result;
				}

				return "PROCESS TIMEOUT";
			}


			public AAPT(string path)
			{
				this.path = path;
			}

			public Badging DumpBadging(FileInfo source)
			{
				if (!source.Exists)
					throw new FileNotFoundException();

				// forceRegular is true and the timeout is -1, so stdout is always used and the
				// wait has no limit.
				return new Badging(source,
					RunProcessReturnOutput(path, @"dump badging """ + source.FullName + @""" | grep package:\ name", true, -1));
			}

			public void Dispose()
			{
				path = null;
			}
		}

		#endregion

		/// <summary>
		/// Forwards sync progress to the owning manager's FileProgress event. Report must not be
		/// called after Dispose, because the manager reference is then null.
		/// </summary>
		private class ProgressClass : IDisposable, IProgress<int>
		{
			private AndroidDeviceAdbManager manager;

			public ProgressClass(AndroidDeviceAdbManager adbManager)
			{
				this.manager = adbManager;
			}

			~ProgressClass()
			{
				manager = null;
			}

			public void Dispose()
			{
				GC.SuppressFinalize(this);
				manager = null;
			}

			public void Report(int value)
			{
				manager.OnFileCopyProgress(value);
			}
		}

		/// <summary>
		/// An adb socket that encodes and decodes paths, replies and requests with the given
		/// encoding. Length prefixes are counted in encoded bytes, not characters.
		/// </summary>
		private class AdbSocketWithEncoding : AdbSocket
		{
			private Encoding encoding;

			public AdbSocketWithEncoding(EndPoint endPoint, System.Text.Encoding encoding)
				: base(endPoint)
			{
				this.encoding = encoding;
			}

			public AdbSocketWithEncoding(ITcpSocket socket, Encoding encoding)
				: base(socket)
			{
				this.encoding = encoding;
			}

			/// <summary>
			/// The sync header carries the encoded byte length of the path, so a character such as
			/// "é" counts as two bytes under UTF-8.
			/// </summary>
			public override void SendSyncRequest(SyncCommand command, string path)
			{
				if (path == null)
				{
					throw new ArgumentNullException("path");
				}

				byte[] data = this.encoding.GetBytes(path);
				this.SendSyncRequest(command, data.Length);
				this.Write(data);
			}

			/// <summary>
			/// Reads a reply made of a 4-digit ASCII hex length followed by that many body bytes.
			/// For example, "000C" means a 12-byte body. It returns null when the first read gets
			/// no bytes.
			/// </summary>
			public override string ReadString()
			{
				byte[] reply = new byte[4];

				if (this.Read(reply) == 0)
				{
					return null;
				}

				// The length header is plain ASCII hex, so it is decoded with the client's default
				// encoding; only the body uses the configured encoding.
				string lenHex = AdbClient.Encoding.GetString(reply);

				int len =
					int.Parse(lenHex, System.Globalization.NumberStyles.HexNumber);

				reply = new byte[len];
				Read(reply);

				string value = this.encoding.GetString(reply);

				return value;
			}

			/// <summary>
			/// Sync strings carry a 4-byte little-endian length. On a big-endian host the bytes are
			/// reversed so BitConverter still reads them correctly, for example 05 00 00 00 gives
			/// 5.
			/// </summary>
			public override string ReadSyncString()
			{
				byte[] reply = new byte[4];
				Read(reply);

				if (!System.BitConverter.IsLittleEndian)
				{
					System.Array.Reverse(reply);
				}

				int len = System.BitConverter.ToInt32(reply, 0);

				reply = new byte[len];
				Read(reply);

				return this.encoding.GetString(reply);
			}

			/// <summary>
			/// Raises an IOException when Write reports failure.
			/// </summary>
			public override void SendAdbRequest(string request)
			{
				byte[] data = this.FormAdbRequest(request);

				if (!this.Write(data))
					throw new IOException(MultiLang.TR.Translate("AmyL9g-281", "Failed sending the request '") + request + MultiLang.TR.Translate("AmyL-A-282", "' to ADB"));
			}

			/// <summary>
			/// The prefix is the encoded byte count as four uppercase hex digits. For example,
			/// "host:version" is 12 bytes and becomes "000Chost:version".
			/// </summary>
			private byte[] FormAdbRequest(string req)
			{
				// The string is prefixed with the length of the request. length (4 byte) + body 
				string message =
					String.Format("{0}{1}", this.encoding.GetBytes(req).Length.ToString("X4"), req);

				var data = this.encoding.GetBytes(message);

				return data;
			}
		}

		/// <summary>
		/// Collects every shell output line, each followed by a newline, and echoes it to the
		/// console. Callers such as GetExternalStorageRootPath read the accumulated Output after
		/// the command finishes.
		/// </summary>
		private class Receiver : IShellOutputReceiver
		{
			private string output = "";

			/// <summary>
			/// Gets whether the receiver parses the raw output of the remote command
			/// and prevents shell output from getting to AddOutput.
			/// </summary>
			public bool ParsesErrors
			{
				get { return true; }
			}

			/// <summary>
			/// Gets the output of the command
			/// </summary>
			public string Output
			{
				get { return this.output; }
			}

			/// <summary>
			/// Called when new output is available
			/// </summary>
			/// <param name="line">The output that has been received from the remote process</param>
			public void AddOutput(string line)
			{
				// Output grows by string concatenation, so each line copies everything collected
				// so far.
				this.output += line + System.Environment.NewLine;
				System.Console.WriteLine(line);
			}

			/// <summary>
			/// Called to flush the buffer
			/// </summary>
			public void Flush()
			{

			}
		}
	}
}
