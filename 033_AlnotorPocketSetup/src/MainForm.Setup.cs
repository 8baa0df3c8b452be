/*
 * Installs the mobile client onto a connected device by running a desktop installer, then pushes
 * the configuration, the preset, documents and add-in settings to the device. Setup drives the
 * run: it checks the form's selections, picks or builds an INI/CAB pair for the target drive, runs
 * the installer process, waits for the client folder to appear on the device, and then calls the
 * copy helpers in a fixed order. Each helper shows its own error and returns false to end the run.
 * CreateNewCab derives a per-drive package from the "Other" package by rewriting paths in the
 * unpacked files and repacking them in an order set by CompareFilesByExtension. The device handle
 * and its manager live for one run and are disposed in Setup's finally block.
 * CopyConfigurationAndDocuments reads and may change the form's _mode and _strPath, and
 * GonnaCopyFile builds the goodFiles and badFiles fields on first use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Alnotor.DataCollection.Xml;
using Alnotor.Warehouse;
using AdvancedPathTypeConverterSpace;
using System.Management;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Alnotor.Warehouse.ITSubService;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Deployment.Compression;
using System.Text;
using OutFormatter;
using MultiLang;
using Alnotor.Infrastructure;
using System.Xml.Serialization;
using System.Linq;
using System.Security.Authentication;
using System.Net.Configuration;
using System.Net.Sockets;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Основная форма установки.
    /// </summary>
    public partial class MainForm : System.Windows.Forms.Form
	{
        #region Установка

        /// <summary>
        /// Процесс установки клиентской части на мобильное устройство.
        /// </summary>
        private void Setup()
		{
			// Both buttons stay disabled through every dialog and through the blocking wait on the
			// installer; the finally block enables them again on every exit path, early returns
			// included.
			setupButton.Enabled = false;
			exitButton.Enabled = false;

			// Declared outside the try so the finally block can dispose whichever of the two was
			// created; both stay null if the run stops before the device lookup.
			System.Devices.RemoteDeviceManager rapi_manager = null;
			System.Devices.RemoteDevice rapi = null;

			try
			{
				// A missing configuration is only a warning. No is the default button and ends the
				// run; Yes continues, and CopyConfigurationAndDocuments then treats the missing
				// item as nothing to copy.
				if (!(chooseConfigComboBox.SelectedItem is ConfigItem))
				{
					var dr = MessageBox.Show(this, TR.Translate("AQnsaA-57", "Mobile device’s client configuration not selected. This may cause incorrect mobile device operation. Continue installation?"),
						TR.Translate("AQnqkQ-31", "Warning"), MessageBoxButtons.YesNo, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button2);
					if (dr != DialogResult.Yes)
						return;
				}

				// The preset's text later names the Presets XML file and is written to the device
				// as the preset marker, so an empty text stops the run here.
				if ((presetsBox.SelectedItem == null) || (String.IsNullOrEmpty(presetsBox.Text)))
				{
					MessageBox.Show(this, TR.Translate("AQnsaw-58", "Mobile device not selected."));
					return;
				}

				// An empty installer path stops the run before the rights check and before any
				// device connection is opened.
				String strActiveSyncPath = FindActiveSync();

				if (String.IsNullOrEmpty(strActiveSyncPath))
				{
					MessageBox.Show(this, TR.Translate("AQnqpw-33", "Initialization error. Try reinstalling Active Sync or Mobile Device Center."), this.Text);
					return;
				}

				if (!CheckAdminRights())
					return;

				// Получаем устройство
				rapi_manager = new System.Devices.RemoteDeviceManager();
				rapi = rapi_manager.Devices.FirstConnectedDevice;

				if (rapi == null)
				{
					MessageBox.Show(this, TR.Translate("AQnsbw-59", "Mobile device not connected. Connect a mobile device and establish connection using ActiveSync."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}

				PathElement p = whdocsBox.SelectedItem as PathElement;

				// The root check runs only when the selected element asks for it. Example: "\SD
				// Card\Docs" splits into "SD Card" and "Docs", so only "\SD Card" must exist on
				// the device.
				if (p != null && p.CheckRootAvaible)
				{
					String path = whdocsBox.Text;

					if (!String.IsNullOrEmpty(path))
					{
						String[] arr = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
						path = "\\" + arr[0];

						bool bIsRootExists = rapi.DeviceFileExists(path);

						if (!bIsRootExists)
						{
							MessageBox.Show(String.Format(TR.Translate("AQnscw-60", "Path '{0}' not found.\r\nFor correct device operation, install a memory card."), path), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							return;
						}
					}
				}

				// Settings are saved before the preset is read, and a false result ends the run
				// before any installer work.
				if (!SaveAppSettings(rapi))
					return;

				// - Определяем платформу из пресета

				String strPresetPath = GetCorrectActualPath(String.Format("Presets\\{0}.xml", presetsBox.Text));
				String strFramework = GetConfigAttr(strPresetPath, "framework");

				if (String.IsNullOrEmpty(strFramework))
					strFramework = "2.0";

				String strIniFile = GetConfigAttr(strPresetPath, "ini");
				String appPath = Path.GetDirectoryName(Application.ExecutablePath);
				String strCabSuffix = "";
				String strIniFileName;

				// A non-empty "ini" attribute in the preset wins. Without it, a root drive such as
				// "SD Card" gives "install20.SD_Card.ini"; with no drive the framework value
				// chooses the name, and any value other than "3.5" or "2.0" falls back to
				// "install.ini".
				if (String.IsNullOrEmpty(strIniFile))
				{
					strCabSuffix = GetRootDrive(strPresetPath, rapi);
					if (!String.IsNullOrEmpty(strCabSuffix))
						strIniFileName = String.Format("install20.{0}.ini", strCabSuffix.Replace(" ", "_"));
					else if (strFramework == "3.5")
						strIniFileName = "install35.ini";
					else if (strFramework == "2.0")
						strIniFileName = "install20.ini";
					else
						strIniFileName = "install.ini";
				}
				else
				{
					strIniFileName = strIniFile;
				}

				// The suffix is set only when the preset has no "ini" attribute and a root drive
				// was found. CreateNewCab writes install20.<suffix with underscores>.ini, the same
				// name chosen above, so the installer is started on the file just built.
				if (!String.IsNullOrEmpty(strCabSuffix))
				{
					bool bSucess = CreateNewCab("Other", strCabSuffix);
					if (!bSucess)
					{
						MessageBox.Show(this, String.Format(TR.Translate("AQnsjw-61", "Failed to create CAB or INI file {0} for installation. Installation impossible!"), strIniFileName), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
				}

				// Quoted so an application folder with spaces reaches the installer as one
				// argument.
				String strProgramPath = "\"" + Path.Combine(appPath, strIniFileName) + "\"";
				ProcessStartInfo info = new ProcessStartInfo(strActiveSyncPath, strProgramPath);

				// Runs before the installer starts; GetRemoteAppPath is polled for the client
				// folder only after the installer exits.
				EmptyRemoteAppPath(rapi);
				info.WorkingDirectory = appPath;
				info.UseShellExecute = false;

				// Blocks the UI thread until the installer exits; the exit code is read before the
				// process object is disposed.
				Process p1 = Process.Start(info);
				p1.WaitForExit();
				int res = p1.ExitCode;
				p1.Dispose();

				// Exit code 1 is the only value accepted from the installer; any other value stops
				// the run before anything is copied.
				if (res != 1)
				{
					MessageBox.Show(this, TR.Translate("AQn0Yw-72", "Installation impossible. Check if ActiveSync is installed and the device is docked."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}

				String strRemoteAppPath = null;

				// The loop repeats only while the path is empty. A non-empty path that doesn't
				// exist yet still shows the prompt once, and the loop then ends. Cancel ends the
				// whole run.
				while (string.IsNullOrEmpty(strRemoteAppPath))
				{
					strRemoteAppPath = GetRemoteAppPath(rapi);

					if (string.IsNullOrEmpty(strRemoteAppPath) || !rapi.DeviceFileExists(strRemoteAppPath))
					{
						var dr = MessageBox.Show(this, TR.Translate("AQn0ZQ-73", "Installation on the mobile device not completed yet. Check the mobile device screen and click \"OK\" when the installation is complete."),
							this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation);
						if (dr == DialogResult.Cancel)
							return;
					}
				}

				// 3. Удаляем лишние библиотеки в папке клиентской части
				RemoveUnnecessaryFiles(rapi, strRemoteAppPath);

				// Копируем configuration
				if (!CopyZalvaVikConfig(appPath, strRemoteAppPath, rapi))
					return;

				//  Копируем preset
				if (!CopyZalvaVikPreset(strRemoteAppPath, rapi))
					return;

				// 5. Настраиваем автозапуск
				ProcessZalvaVikLink(strRemoteAppPath, rapi);

				// 7. Работа с конфигурацией
				String strLocalDBPath = String.Empty;
				String strRemoteDBpath = String.Empty;

				// The two out paths feed all three configuration steps below. They stay empty when
				// no configuration is chosen and in the LocalServer and Folder modes.
				if (!CopyConfigurationAndDocuments(strRemoteAppPath, rapi, out strLocalDBPath, out strRemoteDBpath))
					return;

				// The try/finally closes the progress form even if a step throws; the exception
				// then reaches the outer catch and is reported as an installation error.
				ProcessForm progressForm = new ProcessForm();
				progressForm.Show();
				try
				{
				// Применяем общую конфигурацию
				SetupCommonConfigXml(rapi, strRemoteAppPath, strLocalDBPath, strRemoteDBpath, progressForm);

				// The order is common configuration, then the preset's XML, then add-ins.
				LoadConfigXml(strPresetPath, rapi, strRemoteAppPath, strLocalDBPath, strRemoteDBpath, progressForm);

				SetupCommonAddins(rapi, strRemoteAppPath, strLocalDBPath, strRemoteDBpath, progressForm);
				}
				finally
				{
				progressForm.Close();
				}

				// 12. Обновление кода устройства
				UpdateDeviceCode(false);

				// A value of 2 means no extra package was installed. It is overwritten only if a
				// framework or resource install runs, and the success message below appears only
				// for 1 or 2.
				res = 2;

				bool bInstallFramework = GetConfigBoolAttr(strPresetPath, "installFramework", false);

				if (bInstallFramework)
				{
					var dr = DialogResult.Yes;

					// For "2.0" and "2.0 SP2" the question is asked only when cgacutil.exe exists
					// on the device; without it dr stays Yes and the framework installs without
					// asking. Any other version only gets a warning and is not installed.
					if (strFramework == "2.0" || strFramework == "2.0 SP2")
					{
						// если утилиты cgacutil нет - не спрашиваем
						if (rapi.DeviceFileExists("\\Windows\\cgacutil.exe"))
							dr = MessageBox.Show(this, TR.Translate("AQn0iQ-75", "Install .NET Compact Framework 2.0 SP2 and resource files?"), TR.Translate("AQn0ig-76", "Compact Framework installation"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					}
					else
					{
						MessageBox.Show(this, String.Format(TR.Translate("AQn0kw-77", "The .NET Compact Framework {0} must be installed on the mobile device. Be sure to install this app."), strFramework), TR.Translate("AQnqkQ-31", "Warning"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						dr = DialogResult.No;
					}
					if (dr == DialogResult.Yes)
					{
						res = InstallFrameworkFromActiveSync(appPath, strActiveSyncPath);
					}
				}
				else
				{
					// Resources are considered only when the preset doesn't ask for the framework,
					// and they install by default when the attribute is absent.
					bool bInstallNETResources = GetConfigBoolAttr(strPresetPath, "installNETResources", true);
					if (bInstallNETResources)
					{
						res = InstallNetResources(rapi, appPath, strActiveSyncPath);
					}
				}

				// When a reboot is needed, the success message and the launch prompt are never
				// shown. Cancel skips the reboot as well.
				if (NeedReboot(strPresetPath))
				{
					var dr = MessageBox.Show(TR.Translate("AQn0mQ-78", "To complete the installation, reboot the mobile device."), this.Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
					if (dr != DialogResult.OK)
						return;

					setupButton.Enabled = false;

					// The reboot command is run on the device from the path CopyItsUtils returns.
					String strTempItsUtilPath = CopyItsUtils(rapi);

					try
					{
						rapi.Invoke(strTempItsUtilPath, "ITReboot");
					}
					catch (Exception exc)
					{
						// The exception is judged by its base exception. Only the one COM error
						// code tested below stays silent; any other COM code or non-COM exception
						// asks for a manual reboot.
						Type excType = exc.GetBaseException().GetType();

						if (excType == typeof(System.Runtime.InteropServices.COMException))
						{
							var extExc = (System.Runtime.InteropServices.ExternalException)exc.GetBaseException();
							// Соединение разорвано (устройство уже перезагружается)
							if (extExc.ErrorCode != unchecked((int)0x80072745))
							{
								MessageBox.Show(this, TR.Translate("AQn0sg-79", "Failed to automatically reboot the mobile device. Do it manually."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							}
						}
						else
						{
							MessageBox.Show(this, TR.Translate("AQn0sg-79", "Failed to automatically reboot the mobile device. Do it manually."), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
					}
					return;
				}
				else if ((res == 1) || (res == 2))
				{
					MessageBox.Show(this, TR.Translate("AQn0tA-80", "Installation completed successfully."), this.Text);
				}

				var drLaunch = MessageBox.Show(this, TR.Translate("AQn0tQ-81", "Run the app?"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if (drLaunch != DialogResult.Yes)
					return;

				// The path points to the client executable in the device's app folder; if it is
				// absent, the launch is skipped without a message.
				String strActiveSyncProgramPath = Path.Combine(strRemoteAppPath, "ZalvaVik.exe");

				if (!rapi.DeviceFileExists(strActiveSyncProgramPath))
					return;

				rapi.CreateProcess(strActiveSyncProgramPath, "", System.Devices.ProcessCreationFlags.None, false, null);
			}
			catch (Exception exc)
			{
				// Catches anything thrown by the steps that don't report their own errors, logs
				// it, and shows its message.
				Log.Write(TR.Translate("AQn0ug-82", "Unknown installation error"), exc);
				MessageBox.Show(this, TR.Translate("AQn0uw-83", "Installation error") + exc.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			finally
			{
				setupButton.Enabled = true;
				exitButton.Enabled = true;
				// Each dispose has its own try so a failure releasing the manager doesn't prevent
				// releasing the device; failures are swallowed.
				try
				{
					if (rapi_manager != null)
					{
						rapi_manager.Dispose();
						rapi_manager = null;
					}				

				}
				catch { }

				try
				{
					if (rapi != null)
					{
						rapi.Dispose();
						rapi = null;
					}
				}
				catch { }
			}
		}


		/// <summary>
		/// Процедура копирования конфигурации.
		/// </summary>
		/// <param name="strRemoteAppPath">Путь к удаленной папке с программой.</param>
		/// <param name="rapi">устройство.</param>
		/// <param name="localDBPath">Путь к локальной папке данных приложения.</param>
		/// <param name="remoteDBpath">Путь к папке данных приложения на устройстве.</param>
		/// <returns></returns>
		private bool CopyConfigurationAndDocuments(String strRemoteAppPath, System.Devices.RemoteDevice rapi, out String localDBPath, out String remoteDBpath)
		{
			// The out parameters must be assigned on every path, including the early return and
			// the catch, so they start empty.
			remoteDBpath = "";
			localDBPath = "";
			try
			{
				ConfigItem ci = this.chooseConfigComboBox.SelectedItem as ConfigItem;
				String strConfigDirPath = Path.Combine(strRemoteAppPath, "Configuration");
				// The default Documents folder under the app folder is used when the path box is
				// blank or the default option is checked; otherwise the typed path is used as is.
				String strDocumentsDirPath =
					(whdocsBox.Text.Trim() == "") || defaultPathButton.Checked ?
						Path.Combine(strRemoteAppPath, "Documents") :
						this.whdocsBox.Text;

				// The returned path replaces the input and is used for every document copy below.
				strDocumentsDirPath = CreateTerminalPath(strDocumentsDirPath, rapi);

				// When the device has no Configuration folder, configuration files go to the
				// documents folder instead.
				if (!rapi.DeviceFileExists(strConfigDirPath))
					strConfigDirPath = strDocumentsDirPath;

				// No selection, or the "no configuration" entry, counts as success with nothing
				// copied.
				if (ci == null || ci.Text == _strNoConfiguration)
				{
					return true;
				}
				// AppId mode copies into a per-application folder under the configuration folder.
				// That folder also becomes the remote data path passed to the later configuration
				// steps.
				if (_mode == Mode.AppId)
				{
					AppsManager am = new AppsManager();
					AppInstance currentApp = am.FindById(ci.AppInstanceId);
					localDBPath = currentApp.Folder;

					var currentAppInstanceInfo = currentApp.CreateAppInstanceInfo(true, false);
					// изменение адреса сервера MS в сведениях о приложении
					IPAddress ip;
					// The server address is overridden only when the box holds a parseable IP
					// address; otherwise the stored value is kept.
					if (!string.IsNullOrEmpty(msServerIpBox.Text) && IPAddress.TryParse(msServerIpBox.Text, out ip))
					{
						currentAppInstanceInfo.MSServerIp = ip.ToString();
					}

					// GetTempFileName creates an empty file; it is deleted so the name serves only
					// as a scratch path for the serializer, and each file is removed again after
					// its copy.
					String fileName = Path.GetTempFileName();
					File.Delete(fileName);

					AppsManager.SaveObjectToFile(currentAppInstanceInfo, fileName);

					// The server-side instance id is preferred when set, so the device folder
					// matches the server's name for this application rather than the local one.
					var siteOrId = String.IsNullOrEmpty(currentApp.CacheSettings.ServerAppInstanceId) ? currentApp.Id : currentApp.CacheSettings.ServerAppInstanceId;
					var strServerFolder = CreateTerminalPath(Path.Combine(strConfigDirPath, siteOrId), rapi);
					remoteDBpath = strServerFolder;

					rapi.CopyFileToDevice(fileName, Path.Combine(strServerFolder, "appInfo.xml"), true);

					File.Delete(fileName);

					Serializer.Serialize(currentEnvironment, fileName);
					rapi.CopyFileToDevice(fileName, Path.Combine(strServerFolder, "Alnotor.Warehouse.Environment.xml"), true);
					File.Delete(fileName);

					// The authorization file is copied only when one is loaded; the environment
					// file is always copied.
					if (currentAutorization != null)
					{
						fileName = Path.GetTempFileName();
						Serializer.Serialize(currentAutorization, fileName);
						rapi.CopyFileToDevice(fileName, Path.Combine(strServerFolder, "Alnotor.Warehouse.Authorization.xml"), true);
						File.Delete(fileName);
					}

					// Data files and label templates are copied only when the cache isn't in
					// remote server mode.
					if (!currentApp.CacheSettings.RemoteServerMode && !String.IsNullOrEmpty(strRemoteAppPath))
					{

						var mainDataFolder = currentApp.Folders.MainDataFolder;
						if (!string.IsNullOrEmpty(mainDataFolder))
						{
							DirectoryInfo di = new DirectoryInfo(mainDataFolder);
							if (di.Exists)
							{
								// A file with a "d_" twin is skipped. Example: with "a.xml" and
								// "d_a.xml" in the folder, neither is copied; "logo.png" alone
								// passes if GonnaCopyFile accepts it.
								System.IO.FileInfo[] reg20Files = di.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly);
								List<string> ffNames = new List<string>(0);
								foreach (FileInfo f in reg20Files)
								{
									String sf = f.Name;
									if (sf.StartsWith("d_"))
									{
										ffNames.Add(sf.Substring(2));
									}
								}
								foreach (FileInfo f in reg20Files)
								{
									String sf = f.Name;
									if (!sf.StartsWith("d_") && !ffNames.Contains(sf) && GonnaCopyFile(sf))
										rapi.CopyFileToDevice(f.FullName, Path.Combine(strServerFolder, f.Name), true);
								}

								// Templates go into a LabelTemplates subfolder of the
								// per-application folder, copied recursively.
								DirectoryInfo dinfo = new DirectoryInfo(currentApp.Folders.LabelTemplatesFolder);
								if (dinfo.Exists)
								{
									CreateTerminalPath(Path.Combine(Path.Combine(strConfigDirPath, siteOrId), "LabelTemplates"), rapi);
									CopyDirectory(dinfo, Path.Combine(Path.Combine(strConfigDirPath, siteOrId), "LabelTemplates"), rapi);
								}
							}
						}
					}

				}
				else if (_mode == Mode.LocalServer)
				{
					// LocalServer mode copies only the environment and authorization files to the
					// root of the configuration folder.
					String fileName = Path.GetTempFileName();

					File.Delete(fileName);
					Serializer.Serialize(currentEnvironment, fileName);
					rapi.CopyFileToDevice(fileName, Path.Combine(strConfigDirPath, "Alnotor.Warehouse.Environment.xml"), true);
					File.Delete(fileName);

					if (currentAutorization != null)
					{
						fileName = Path.GetTempFileName();
						Serializer.Serialize(currentAutorization, fileName);
						rapi.CopyFileToDevice(fileName, Path.Combine(strConfigDirPath, "Alnotor.Warehouse.Authorization.xml"), true);
						File.Delete(fileName);
					}
				}
				else if (_mode == Mode.Standart)
				{
					// This changes the form's mode for the rest of its life, so later runs take
					// the Folder branch directly with this path.
					this._mode = Mode.Folder;
					this._strPath = ci.FullDirPath;
				}
				if (_mode == Mode.Folder)
				{
					// Folder mode loads the environment from the chosen directory rather than from
					// the current one.
					Alnotor.Warehouse.Environment folderEnvironment = Alnotor.Warehouse.Environment.LoadFromDirectory(this._strPath, (string)null);
					String fileName = Path.GetTempFileName();
					File.Delete(fileName);
					Serializer.Serialize(folderEnvironment, fileName);
					rapi.CopyFileToDevice(fileName, Path.Combine(strConfigDirPath, "Alnotor.Warehouse.Environment.xml"), true);
					File.Delete(fileName);

					String[] files = Directory.GetFiles(this._strPath, "*.*");
					List<String> documentNames = new List<string>();

					foreach (String file in files)
					{
						String name = Path.GetFileName(file);
						if (name.StartsWith("d_"))
							documentNames.Add(name.Substring(2));
					}
					foreach (String file in files)
					{
						String name = Path.GetFileName(file);
						// These three files go to the configuration folder. Every other file
						// without a "d_" prefix or "d_" twin goes to the documents folder, and
						// "d_" files themselves are never copied.
						if (name == "Alnotor.Warehouse.ClassificatorsBook.xml" || name == "Alnotor.Warehouse.PalletsBook.xml" || name == "Alnotor.Warehouse.Authorization.xml")
						{
							rapi.CopyFileToDevice(file, Path.Combine(strConfigDirPath, name), true);
						}
						else if (!name.StartsWith("d_") && !documentNames.Contains(name))
						{
							rapi.CopyFileToDevice(file, Path.Combine(strDocumentsDirPath, name), true);
						}
					}
				}

				return true;
			}
			catch (Exception exc)
			{
				// Any failure shows one message with the exception text and returns false, which
				// ends Setup.
				String strText = TR.Translate("AQn1AQ-84", "Error copying configuration to the mobile device:") + exc.Message;
				MessageBox.Show(strText, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// Копирует целиком папку
		/// </summary>
		/// <param name="PCDir"></param>
		/// <param name="remoteFolder"></param>
		/// <param name="rapi"></param>
		private void CopyDirectory(DirectoryInfo PCDir, string remoteFolder, System.Devices.RemoteDevice rapi)
		{
			// The target folder is made before recursing, and subfolders are copied before the
			// files of each level; existing device files are overwritten.
			CreateTerminalPath(remoteFolder, rapi);
			foreach (DirectoryInfo di in PCDir.GetDirectories())
			{
				CopyDirectory(di, Path.Combine(remoteFolder, di.Name), rapi);
			}
			foreach (FileInfo fi in PCDir.GetFiles())
			{
				rapi.CopyFileToDevice(fi.FullName, Path.Combine(remoteFolder, fi.Name), true);
			}
		}

		/// <summary>
		/// Возвращает true  если файл следует скопировать на сторону КП
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		private bool GonnaCopyFile(string fileName)
		{
			// The patterns are built on first call and kept in fields for later calls.
			if (goodFiles == null)
			{
				goodFiles = new Regex(@"(\.css$|\.png$|\.resources$|\.jpg$)");
			}
			if (badFiles == null)
			{
				badFiles = new Regex(@"(Alnotor\.Warehouse\.Environment\.xml|Alnotor\.Warehouse\.Authorization\.xml)", RegexOptions.IgnoreCase);
			}
			// Only names ending in .css, .png, .resources or .jpg pass, matched case-sensitively,
			// and names matching the environment or authorization file never pass. Example:
			// "logo.png" is true, while "logo.PNG" and "style.css.bak" are false.
			return (!badFiles.IsMatch(fileName)) && goodFiles.IsMatch(fileName);
		}

		/// <summary>
		/// Копирует на МС конфигурационный файл ZalvaVik.exe.config
		/// </summary>
		private bool CopyZalvaVikConfig(String strAppPath, String strRemoteAppPath, System.Devices.RemoteDevice rapi)
		{
			// A copy in the files path wins; otherwise the one next to the executable is used.
			String strLocalConfigPath = Path.Combine(GetFilesPath(), "ZalvaVik.exe.config");
			if (!File.Exists(strLocalConfigPath))
			{
				strLocalConfigPath = Path.Combine(strAppPath, "ZalvaVik.exe.config");
			}
			String strRemoteConfigPath = Path.Combine(strRemoteAppPath, "ZalvaVik.exe.config");

			try
			{
				rapi.CopyFileToDevice(strLocalConfigPath, strRemoteConfigPath, true);

				// The device is checked after the copy, so a silent copy failure still becomes an
				// error and a false result.
				if (!rapi.DeviceFileExists(strRemoteConfigPath))
					throw new ApplicationException(TR.Translate("AQn1QQ-85", "Failed to copy file with settings."));

				return true;
			}
			catch (Exception exc)
			{
				String strText = String.Format(TR.Translate("AQn1Tg-86", "Error copying file {0} to file {1} on the mobile device. {2}"), strLocalConfigPath, strRemoteConfigPath, exc.Message);
				MessageBox.Show(this, strText, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		private bool CopyZalvaVikPreset(String strRemoteAppPath, System.Devices.RemoteDevice rapi)
		{
			String strLocalPath = Path.Combine(Path.GetTempPath(), "ZalvaVik.preset");
			String strRemotePath = Path.Combine(strRemoteAppPath, "ZalvaVik.preset");

			try
			{
				// The temp file is overwritten each run and holds the preset name as a single
				// line.
				using (StreamWriter writer = new StreamWriter(strLocalPath, false))
				{
					writer.WriteLine(this.presetsBox.Text);
				}

				rapi.CopyFileToDevice(strLocalPath, strRemotePath, true);

				if (!rapi.DeviceFileExists(strRemotePath))
					throw new ApplicationException(TR.Translate("AQn1Ug-87", "Failed to copy the selected preset information to the mobile device!"));

				return true;
			}
			catch (Exception)
			{
				// The exception detail is dropped; the message shows only the two paths.
				String strText = String.Format(TR.Translate("AQn1Wg-88", "Failed to copy the selected preset information to the mobile device from {0} to {1}!"), strLocalPath, strRemotePath);
				MessageBox.Show(this, strText, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		/// <summary>
		/// Прописывает запуск ZalvaVik.exe в ключе реестра Init (или удаляет его)
		/// </summary>
		private bool ProcessZalvaVikLink(String strRemoteAppPath, System.Devices.RemoteDevice rapi)
		{
			System.Devices.RemoteDevice.DeviceRegistryKey mesaKey = null;

			try
			{
				// The key is opened read-only first; it is created only when it is missing and
				// autorun is wanted.
				mesaKey = rapi.DeviceRegistryLocalMachine.OpenSubKey("Init", false);
				if (mesaKey == null)
				{
					if (!this.autorunBox.Checked)
						return true;

					mesaKey = rapi.DeviceRegistryLocalMachine.CreateSubKey("Init");
				}

				// An unchecked box removes the value; a checked box points it at the client
				// executable in the device app folder.
				if (!this.autorunBox.Checked)
				{
					mesaKey.DeleteValue("Launch94");
				}
				else
				{
					mesaKey.SetValue("Launch94", System.IO.Path.Combine(strRemoteAppPath, "ZalvaVik.exe"));
				}

				return true;
			}
			catch (Exception)
			{
				// Any registry error becomes false; the key is still closed in the finally block.
				return false;
			}
			finally
			{
				if (mesaKey != null)
					mesaKey.Close();
			}
		}

		/// <summary>
		/// Удаление .dll библиотек
		/// </summary>
		/// <param name="rapi">устройство.</param>
		/// <param name="remoteAppPath">путь к папке с библиотеками.</param>
		private void RemoveUnnecessaryFiles(System.Devices.RemoteDevice rapi, string remoteAppPath)
		{
			// Every Alnotor.Compact.Core.*.dll except names containing CashRegister is deleted.
			string[] dlls = rapi.GetFiles(remoteAppPath, "Alnotor.Compact.Core.*.dll");
			foreach (string s in dlls)
			{
				//Не была установлена библиотека CashRegister. Случай не рассматриваем
				if (s.Contains("CashRegister"))
				{
				}
				else
				{
					string fullPath = Path.Combine(remoteAppPath, s);
					try
					{
						// Attributes are reset first so a read-only file doesn't block the delete.
						// A failed delete is logged and the loop goes on with the next file.
						rapi.SetFileAttributes(fullPath, System.IO.FileAttributes.Normal);
						rapi.DeleteFile(fullPath);
					}
					catch (Exception e)
					{
						Log.Write(string.Format(TR.Translate("AQn1bQ-89", "Failed to delete file {0} before the new client installation."), fullPath), e);
					}
				}
			}
		}

		/// <summary>
		/// Orders files by numeric extension, highest first, with non-numeric extensions before all
		/// numeric ones. Example: "x.001", "x.010", "_setup.xml" sort as "_setup.xml", "x.010",
		/// "x.001".
		/// </summary>
		private static int CompareFilesByExtension(String file1, String file2)
		{
			String ext1 = Path.GetExtension(file1);
			ext1 = ext1.Substring(1);
			String ext2 = Path.GetExtension(file2);
			ext2 = ext2.Substring(1);

			bool f1 = false;
			bool f2 = false;

			int num1 = 0;
			int num2 = 0;

			if (!int.TryParse(ext1, out num1))
			{
				f1 = true;
			}

			if (!int.TryParse(ext2, out num2))
			{
				f2 = true;
			}

			if (f1 && f2)
			{
				return 0;
			}
			else if (f1)
			{
				return -1;
			}
			else if (f2)
			{
				return 1;
			}
			else
			{
				// Порядок обратный
				if (num1 == num2)
				{
					return 0;
				}
				else if (num1 > num2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
		}

		/// <summary>
		/// Builds a per-drive CAB and INI from the "Other" pair. For strTo "My Card" it writes
		/// Alnotor20My_Card.x86.cab and install20.My_Card.ini. Any failure is logged and returns
		/// false.
		/// </summary>
		private bool CreateNewCab(String strFrom, String strTo)
		{
			try
			{
				// Spaces become underscores only in the CAB and INI file names; the text inside
				// the package gets strTo with its spaces.
				String newStrTo = strTo.Replace(" ", "_");

				String strSrcCab = Path.Combine(Application.StartupPath, "Alnotor20" + strFrom + ".x86.cab");
				String strDstCab = Path.Combine(Application.StartupPath, "Alnotor20" + newStrTo + ".x86.cab");
				// The destination CAB is overwritten at once and replaced again by the repacked
				// archive below; the source is unpacked into a fresh GUID-named temp folder.
				File.Copy(strSrcCab, strDstCab, true);

				CabInfo cabInfo = new CabInfo(strSrcCab);
				String strDstDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

				cabInfo.Unpack(strDstDir);

				String setupXml = Path.Combine(strDstDir, "_setup.xml");

				if (!File.Exists(setupXml))
				{
					throw new Exception(TR.Translate("AQn1fA-90", "Unpacking failed!"));
				}

				String text = "";

				using (StreamReader sr = new StreamReader(setupXml, Encoding.ASCII))
				{
					text = sr.ReadToEnd();
				}

				if (string.IsNullOrEmpty(text))
				{
					throw new Exception(TR.Translate("AQn1fg-91", "_setup.xml download failed!"));
				}

				// Only occurrences that follow a backslash are rewritten. Example: "\Other\App"
				// becomes "\SD Card\App".
				text = text.Replace(@"\" + strFrom, @"\" + strTo);

				using (StreamWriter sw = new StreamWriter(setupXml, false, Encoding.ASCII))
				{
					sw.Write(text);
				}

				try
				{
					// Only the first *.000 file found is edited.
					string[] files000 = Directory.GetFiles(strDstDir, "*.000");

					if (files000.Length < 1)
					{
						throw new Exception(TR.Translate("AQn1jA-92", "File *.000 not found"));
					}

					File000 f000 = new File000(files000[0]);
					foreach (CabCELink link in f000.Links)
					{
						var linkStr = link.ToString();
					}

					foreach (CabCEString s in f000.Strings)
					{
						string data = s.Data;
						if (!string.IsNullOrEmpty(data))
						{
							// In the .000 strings, strFrom is replaced anywhere in the text,
							// without the backslash anchor used for _setup.xml.
							string newData = data.Replace(strFrom, strTo);
							s.Data = newData;
						}
					}

					foreach (CabCERegKey rkey in f000.Keys)
					{
						// Each registry key gets a rebuilt dictionary: strFrom is replaced in
						// every name and in non-empty string values, and other values are kept
						// unchanged.
						Dictionary<string, object> newData = new Dictionary<string, object>();
						foreach (KeyValuePair<string, object> data in (Dictionary<string, object>)rkey.Data)
						{
							string name = data.Key;
							string strValue = null;
							if (data.Value is string)
							{
								strValue = (string)data.Value;
							}
							string newName = name.Replace(strFrom, strTo);
							if (!string.IsNullOrEmpty(strValue))
							{
								string newValue = strValue.Replace(strFrom, strTo);
								newData.Add(newName, newValue);
							}
							else
							{
								newData.Add(newName, data.Value);
							}

							rkey.Data = newData;
						}
					}

					if (!f000.Save(files000[0]))
					{
						throw new Exception(TR.Translate("AQn1pQ-93", "Failed to write the file") + files000[0]);
					}
				}
				catch (Exception e)
				{
					// Any failure in the .000 edit is wrapped and then caught by the outer
					// handler, which logs it and returns false.
					throw new Exception(TR.Translate("AQn1pg-94", "Error modifying .000 file"), e);
				}

				List<String> filesOrdered = new List<String>();
				String[] files = Directory.GetFiles(strDstDir);
				foreach (String s in files)
				{
					filesOrdered.Add(Path.GetFileName(s));
				}
				// Trace for "_setup.xml", "a.000", "a.001", "a.002": the sort gives "_setup.xml",
				// "a.002", "a.001", "a.000"; moving the last name to the front gives "a.000",
				// "_setup.xml", "a.002", "a.001"; moving "_setup.xml" to the end gives "a.000",
				// "a.002", "a.001", "_setup.xml".
				filesOrdered.Sort(new Comparison<String>(CompareFilesByExtension));

				filesOrdered.Insert(0, filesOrdered[filesOrdered.Count - 1]);
				filesOrdered.RemoveAt(filesOrdered.Count - 1);
				filesOrdered.Remove("_setup.xml");
				filesOrdered.Add("_setup.xml");

				cabInfo = new CabInfo(strDstCab);
				// The files are stored uncompressed under their own names, in the order built
				// above.
				cabInfo.PackFiles(strDstDir, filesOrdered, filesOrdered, CompressionLevel.None, null);

				string strDstIni = Path.Combine(Application.StartupPath, "install20." + newStrTo + ".ini");
				// The new INI starts as a copy of the source pair's INI. The CAB name inside it is
				// replaced from the fixed "Other" name, whatever strFrom is.
				File.Copy(Path.Combine(Application.StartupPath, "install20." + strFrom + ".ini"), strDstIni, true);

				string textIni = "";

				using (StreamReader sr = new StreamReader(strDstIni, Encoding.ASCII))
				{
					textIni = sr.ReadToEnd();
				}

				textIni = textIni.Replace("Alnotor20Other.x86.cab", "Alnotor20" + newStrTo + ".x86.cab");

				using (StreamWriter sw = new StreamWriter(strDstIni, false, Encoding.ASCII))
				{
					sw.Write(textIni);
				}
				
				return true;
			}
			catch (Exception e)
			{
				// Any failure, including the wrapped .000 error, is logged with the target name,
				// and the caller shows its own message.
				Log.Write(TR.Translate("AQn12A-95", "Failed to create an installer for") + strTo, e);
				return false;
			}
		}

		/// <summary>
		/// Применяет конфигурации дополнений из папки Addins.
		/// </summary>
		/// <param name="rapi">Устройство</param>
		/// <param name="remoteAppPath">Путь на МС к папке приложения.</param>
		/// <param name="localDbPath">Путь к локальной папке данных</param>
		/// <param name="remoteDbPath">Путь к папке данных на МС</param>
		/// <param name="pform">Форма прогресса</param>
		private void SetupCommonAddins(System.Devices.RemoteDevice rapi, String remoteAppPath, String localDbPath, String remoteDbPath, ProcessForm pform)
		{
			try
			{
				// A missing Addins folder throws inside this try and is swallowed, so setup goes
				// on without add-ins.
				string addinsFolder = Path.Combine(Application.StartupPath, "Addins");
				string[] xmlFiles = Directory.GetFiles(addinsFolder, "*.xml");
				foreach (string s in xmlFiles)
				{
					// Each add-in file is applied on its own; one failing file is ignored and the
					// rest are still applied.
					try
					{ SetupAddinConfigXml(s, rapi, remoteAppPath, localDbPath, remoteDbPath, pform); }
					catch
					{
					}
				}
			}
			catch
			{
			}
		}

		#endregion Установка
	}
}
