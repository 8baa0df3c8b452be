/*
 * Copies files to a connected mobile device and loads the configuration the setup form installs.
 * CopyConfigFiles reads copy rules from XML, fills in path placeholders and passes each file to
 * Copy. Copy builds missing device folders with CreateAllDirectories, offers a retry on failure
 * and keeps a running transfer-speed estimate in bytesInSec. Configuration comes from a local
 * folder through LoadCurrentEnvironment, or from a server through LoadServerEnvironment and
 * service_GetEnvironmentCompleted. Either path fills currentEnvironment, currentAutorization and
 * three description labels, and clears all of them when loading fails. The other handlers switch
 * controls on and off, load presets and images, and read the device code from the device registry.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Alnotor.Common;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Security;
using Alnotor.Warehouse;
using Authorization = Alnotor.Warehouse.Authorization;
using Alnotor.Warehouse.Com.Security;
using Microsoft.Win32;
using SharpAdbClient;

namespace Alnotor.PocketSetup
{
	public partial class MainFormAdb : Form
	{
		/// <summary>
		/// Each child of filesNode is a copy rule with "from" and "to" attributes; rules with an
		/// empty or missing attribute are skipped. A "device:" source is copied from the device, a
		/// local folder is copied recursively, and anything else is copied as a single local file.
		/// The form is optional, and every progress update is guarded by a null check.
		/// </summary>
		private void CopyConfigFiles(XmlElement filesNode, System.Devices.RemoteDevice rapi, string remoteAppPath, string localDBPath, string remoteDbPath, ProcessForm form)
		{
			// Resets the shared progress display once before all rules; each branch below then
			// sets its own Maximum.
			if (form != null)
			{
				form.Label.Text = "";
				form.ProgressBar.Minimum = 0;
				form.ProgressBar.Value = 0;
				Application.DoEvents();
			}
			foreach (XmlElement cp in filesNode.ChildNodes)
			{
				XmlAttribute a = cp.Attributes["from"];
				if (a != null && a.Value != null && a.Value != "")
				{
					string from = a.Value;
					// Lower-casing comes before the placeholder replacements, so "%DB Root%" in
					// the XML is matched too, but the resulting path is lower case as well.
					from = from.ToLower();
					// A rule that needs the local database root is skipped when localDBPath is
					// empty. Rules without that placeholder always go on.
					if (!from.Contains("%db root%") || !string.IsNullOrEmpty(localDBPath))
					{
						from = from.Replace("%db root%", localDBPath);
						XmlAttribute b = cp.Attributes["to"];
						if (b != null && b.Value != null && b.Value != "")
						{
							string to = b.Value;
							// Both the braced and unbraced install-root forms are replaced, braced
							// first, so "{%install root%}" doesn't leave its braces around the
							// substituted path.
							to = to.ToLower().Replace("%targetdir%", remoteAppPath);
							to = to.Replace("{%install root%}", remoteAppPath).Replace("%install root%", remoteAppPath);
							// Likewise, a target that needs the remote database root is skipped
							// when remoteDbPath is empty.
							if (to.ToLower().Contains("%db root%") && string.IsNullOrEmpty(remoteDbPath))
							{
							}
							else
							{
								to = to.Replace("%db root%", remoteDbPath);
								if (from.StartsWith("device:"))
								{
									// A device source may itself use install-root placeholders, so
									// these are replaced here as well as in the target.
									from = from.ToLower().Replace("%targetdir%", remoteAppPath);
									from = from.Replace("{%install root%}", remoteAppPath).Replace("%install root%", remoteAppPath);
									string fn = from.Replace("device:", "");
									if (form != null)
									{
										// A single-file copy uses a fixed 0–100 scale and jumps to
										// 100 only on success.
										form.ProgressBar.Value = 0;
										form.ProgressBar.Maximum = 100;
										form.Label.Text = Path.GetFileName(fn);
										Application.DoEvents();
									}
									bool result = Copy(from, to, rapi);

									if (form != null)
									{
										if (result)
										{
											form.ProgressBar.Value = form.ProgressBar.Maximum;
											Application.DoEvents();
										}
									}
								}
								else
								{
									// Local sources may use Windows environment variables. A
									// relative result is taken against the application's startup
									// folder.
									from = System.Environment.ExpandEnvironmentVariables(from);
									if (!Path.IsPathRooted(from))
									{
										from = Path.Combine(Application.StartupPath, from);
									}
									if (Directory.Exists(from))
									{
										// A directory source is copied with its whole subtree, one
										// progress step per file.
										string[] diveFiles = Directory.GetFiles(from, "*", SearchOption.AllDirectories);
										if (form != null)
										{
											form.ProgressBar.Value = 0;
											form.ProgressBar.Maximum = diveFiles.Length;
											Application.DoEvents();
										}
										foreach (string lf in diveFiles)
										{
											// Keeps the path relative to the source folder. For
											// example, from "c:\setup\data" and file
											// "c:\setup\data\sub\a.txt" give "sub\a.txt" once the
											// leading backslash is removed, and the file goes to
											// Path.Combine(to, "sub\a.txt").
											string rf = lf.Substring(from.Length);
											if (rf.StartsWith("\\"))
											{
												rf = rf.Substring(1);
											}
											string newRFile = Path.Combine(to, rf);
											if (form != null)
											{
												form.Label.Text = Path.GetFileName(lf);
												Application.DoEvents();
											}

											bool result = Copy(lf, newRFile, rapi);
											if (form != null)
											{
												// The Maximum check keeps Value++ from going past
												// the bar's range; a failed file leaves the bar
												// where it is.
												if (form.ProgressBar.Maximum > form.ProgressBar.Value)
												{
													if (result)
													{
														form.ProgressBar.Value++;
														Application.DoEvents();
													}
												}
											}
										}
									}
									else
									{
										if (form != null)
										{
											form.ProgressBar.Value = 0;
											form.ProgressBar.Maximum = 100;
											form.Label.Text = Path.GetFileName(from);
											Application.DoEvents();
										}
										bool result = Copy(from, to, rapi);
										if (form != null)
										{
											if (result)
											{
												form.ProgressBar.Value = form.ProgressBar.Maximum;
												Application.DoEvents();
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs the given installer executable with the framework ini, followed by the resource ini
		/// that fits the chosen platform. It blocks until the process exits and returns its exit
		/// code.
		/// </summary>
		private int InstallFrameworkFromActiveSync(string appPath, string activeSyncPath)
		{
			string args = "";
			args += "\"" + Path.Combine(appPath, "installframework.ini") + "\"";

			// Only the "WinCE" entry picks the CE resource file; every other selection uses the
			// mobile one.
			if (versionBox.SelectedItem.ToString() == "WinCE") args += " \"" + Path.Combine(appPath, "installresourcesce.ini") + "\"";
			else args += " \"" + Path.Combine(appPath, "installresourcesmobile.ini") + "\"";

			var psi = new ProcessStartInfo(activeSyncPath, args);
			psi.WorkingDirectory = appPath;
			using (var p = Process.Start(psi))
			{
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		/// <summary>
		/// Installs .NET Compact Framework string resources that match the framework version found
		/// on the device. It returns 2 when there is nothing to install, when the resources are
		/// already there, or when any step throws; otherwise it returns the installer's exit code.
		/// </summary>
		private int InstallNetResources(System.Devices.RemoteDevice rapi, string appPath, string activeSyncPath)
		{
			try
			{
				System.Devices.RemoteDevice.DeviceRegistryKey pm = rapi.DeviceRegistryLocalMachine;
				System.Devices.RemoteDevice.DeviceRegistryKey clf = pm.OpenSubKey(@"Software\Microsoft\.NETCompactFramework");
				// The registry key holds one value per installed framework version.
				if (clf == null) return 2; //there is no NETCompactFramework

				String[] valueNames = clf.GetValueNames();
				if (valueNames == null || valueNames.Length == 0) return 2;

				String installed = "";
				foreach (String ver in valueNames)
				{
					int progressBarMax = 0;
					// A value that can't be read or cast to int counts as 0, which means not
					// installed.
					try { progressBarMax = (int)clf.GetValue(ver, 0L); }
					catch { }
					if (progressBarMax > 0)
					{
						// A "2.0" entry is recorded but the scan goes on; a "3.5" entry wins and
						// stops it. For example, with values "2.0.x" and "3.5.x" both positive,
						// installed ends as "3.5".
						if (ver.StartsWith("2.0")) installed = "2.0";
						else if (ver.StartsWith("3.5"))
						{
							installed = "3.5";
							break;
						}
					}
				}

				String NETResKey = "";
				if (installed == "2.0") NETResKey = @"Software\Apps\Microsoft .NET CF 2.0 ENU-String Resource";
				else if (installed == "3.5") NETResKey = @"Software\Apps\Microsoft .NET CF 3.5 EN-String Resource";
				else return 2; //nothing installed
				System.Devices.RemoteDevice.DeviceRegistryKey res = pm.OpenSubKey(NETResKey);
				// Instl == 1 under the resource key marks the resources as already installed, so
				// no installer runs.
				if (res != null && (int)res.GetValue("Instl", 0) == 1) return 2;

				String ds = "";

				if (installed == "2.0")
				{
					if (versionBox.SelectedItem.ToString() == "WinCE") ds = "\"" + Path.Combine(appPath, "installresourcesce.ini") + "\"";
					else ds = "\"" + Path.Combine(appPath, "installresourcesmobile.ini") + "\"";
				}
				else if (installed == "3.5")
				{
					if (versionBox.SelectedItem.ToString() == "WinCE") ds = "\"" + Path.Combine(appPath, "installresourcesce35.ini") + "\"";
					else ds = "\"" + Path.Combine(appPath, "installresourcesmobile35.ini") + "\"";
				}
				else return 2; // nothing present

				// Only the resource ini goes to the installer here, unlike
				// InstallFrameworkFromActiveSync, which also passes the framework ini.
				var psi = new ProcessStartInfo(activeSyncPath, ds);
				psi.WorkingDirectory = appPath;
				using (var p = Process.Start(psi))
				{
					p.WaitForExit();
					return p.ExitCode;
				}
			}
			catch (Exception ex)
			{
				Log.Write(MultiLang.TR.Translate("AQn3iw-112", "Failed to check and install .NET resource files."), ex);
			}
			return 2;
		}

		/// <summary>
		/// Returns true only when the file was copied, or when a "device:" source file doesn't
		/// exist. Failures are logged. Outside silent mode, a failed local-to-device copy asks the
		/// user whether to retry and loops for as long as they answer Yes.
		/// </summary>
		private bool Copy(string from, string to, System.Devices.RemoteDevice rapi, bool silent = false)
		{
			if (from.StartsWith("device:"))
			{
				string fn = from.Replace("device:", "");

				try
				{
					// A missing device file is not an error: the method returns true without
					// copying.
					if (rapi.DeviceFileExists(fn))
						rapi.CopyFile(fn, to, true);
					return true;
				}
				catch (Exception exc)
				{
					Log.Write(String.Format(MultiLang.TR.Translate("AQn3kw-113", "Failed to copy device file {0} to {1}"), fn, to), exc);
					return false;
				}
			}
			else if (!File.Exists(from))
			{
				Log.Write(string.Format(MultiLang.TR.Translate("AQn3kw-114", "File for copying {0} does not exist."), from));
				return false;
			}
			else
			{
				DialogResult result;
				do
				{
					try
					{
						string remoteDirectory = Path.GetDirectoryName(to);
						// The target's parent folders must exist on the device before the copy, so
						// they are created first.
						CreateAllDirectories(remoteDirectory, rapi);
						DateTime d1 = DateTime.Now;
						rapi.CopyFileToDevice(from, to, true);
						DateTime d2 = DateTime.Now;
						double tt = (d2 - d1).TotalMilliseconds;
						// bytesInSec starts as the first measured rate and then halves toward each
						// new one. For example, a 500,000-byte file sent in 250 ms gives 2,000,000
						// bytes/s; with a previous value of 1,000,000 the new value is 1,500,000.
						if (bytesInSec == 0)
						{
							bytesInSec = (int)(new FileInfo(from).Length / tt * 1000);
						}
						else
						{
							bytesInSec = (bytesInSec + (int)(new FileInfo(from).Length / tt * 1000)) / 2;
						}
						return true;
					}
					catch (Exception exc)
					{
						Log.Write(String.Format(MultiLang.TR.Translate("AQn3kw-115", "Failed to copy file {0} to {1}"), from, to), exc);
					}
					// In silent mode the first failure ends the attempt, with no dialog.
					if (silent)
					{
						return false;
					}
					result = MessageBox.Show(String.Format(MultiLang.TR.Translate("AQn3lA-116", "Failed to copy file {0} to {1}. Maybe, not enough space. Try again?"), from, to), MultiLang.TR.Translate("AQn3mA-117", "Copy error"), MessageBoxButtons.YesNo, MessageBoxIcon.Stop);
				} while (result == DialogResult.Yes);
				return false;
			}
		}

		/// <summary>
		/// Creates a device folder and any missing parents, from the root down. For example, "\A\B"
		/// recurses to "\A", then to "\", which counts as present; "\A" is created, then "\A\B". If
		/// any level fails, nothing below it is attempted and false is returned.
		/// </summary>
		private bool CreateAllDirectories(string dir, System.Devices.RemoteDevice rapi)
		{
			if (rapi.DeviceFileExists(dir))
			{
				return true;
			}
			else if (string.IsNullOrEmpty(dir) || dir == "\\")
			{
				return true;
			}
			else
			{
				string parentDir = Path.GetDirectoryName(dir);
				bool result = CreateAllDirectories(parentDir, rapi);
				if (!result)
				{
					return false;
				}
				else
				{
					try
					{
						rapi.CreateDirectory(dir);
						return true;
					}
					catch (Exception exc)
					{
						Log.Write(String.Format(MultiLang.TR.Translate("AQn3oQ-118", "Failed to create directory {0}"), dir), exc);
						return false;
					}
				}
			}
		}

		/// <summary>
		/// Builds the web-service client with the form's address, credentials, optional server
		/// authentication and proxy.
		/// </summary>
		private DataStorage CreateServerConnection(string strUrl)
		{
			DataStorage result = new DataStorage();
			try
			{
				// Setting Url can throw for a bad address. The fallback rebuilds the address box
				// from config and tries the address that FormatWebServiceAddress(false) gives; if
				// that fails too, it is only logged and the client keeps going without a valid
				// Url.
				result.Url = strUrl;
			}
			catch (Exception exc)
			{
				Log.Write(strUrl, exc);
				FillAdressBox(config);
				strUrl = FormatWebServiceAddress(false);
				try
				{
					result.Url = strUrl;
				}
				catch (Exception exc2)
				{
					Log.Write(strUrl, exc2);
				}
			}

			// A domain adds a third credential part; a user name alone gives a two-part
			// credential; with neither, the process's default credentials are used. The password
			// box is read whenever a user name is used.
			if (!string.IsNullOrEmpty(domainTextBox.Text))
			{
				result.Credentials = new NetworkCredential(userTextBox.Text, pswdTextBox.Text, domainTextBox.Text);
			}
			else if (!string.IsNullOrEmpty(userTextBox.Text))
			{
				result.Credentials = new NetworkCredential(userTextBox.Text, pswdTextBox.Text);
			}
			else
			{
				result.Credentials = CredentialCache.DefaultCredentials;
			}

			// LocalServer mode loads from the address before any database is selected.
			if (selectedInstance != null && selectedInstance.GetSettings().HasServerAuth)
			{
				var sc = new Alnotor.Warehouse.StorageConnector(false);
				sc.SelectCurrentApp(selectedInstance.ConnectionString);

				var uaf = new UserAuthFileForm(selectedInstance.Folder);
				// ClientAuth is set only when authentication succeeds; otherwise the client goes
				// on without it.
				bool ok = uaf.Authenticate(sc, Alnotor.Security.RoleUserGroup.DataExchange, true);

				if (ok)
					result.ClientAuth = uaf.ClientAuth;
			}

			if (!string.IsNullOrEmpty(proxyTextBox.Text))
			{
				result.Proxy = new WebProxy(proxyTextBox.Text);
			}
			else
			{
				// An empty proxy box still creates a WebProxy object, so that the credentials
				// below can be set on result.Proxy.
				result.Proxy = new WebProxy();
			}
			// The proxy reuses the service credentials.
			result.Proxy.Credentials = result.Credentials;
			DefaultCertificatePolicy.SetServicePointManagerCertificateValidation();

			return result;
		}

		/// <summary>
		/// While checkBox1 is checked, the online sync option can't be changed.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox1.Checked)
			{
				syncOnlineBox.Enabled = false;
			}
			else
			{
				syncOnlineBox.Enabled = true;
			}
		}

		/// <summary>
		/// The device vibration option is editable only while vibration is turned on.
		/// </summary>
		private void vibrateBox_CheckedChanged(object sender, EventArgs e)
		{
			if (vibrateBox.Checked)
			{
				vibrateDeviceBox.Enabled = true;
			}
			else
			{
				vibrateDeviceBox.Enabled = false;
			}
		}

		/// <summary>
		/// The network name applies to every version entry except the one at index 2.
		/// </summary>
		private void versionBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (versionBox.SelectedIndex == 2)
			{
				networkNameBox.Enabled = false;
			}
			else
			{
				networkNameBox.Enabled = true;
			}
		}

		/// <summary>
		/// Reloads the selected preset's settings; an empty preset name does nothing.
		/// </summary>
		private void loadPresetButton_Click(object sender, EventArgs e)
		{
			if (presetsBox.Text == null || presetsBox.Text == "")
			{
				return;
			}
			else
			{
				string pathInactual = "Presets\\" + presetsBox.Text + ".config";
				string pathActual = GetCorrectActualPath(pathInactual);
				LoadAppSettings(pathActual, true);
			}
		}

		/// <summary>
		/// Applies a preset: its .config settings first, then the options in the preset's .xml
		/// file, if that file exists. After that it refreshes the image and setup checks, and
		/// enables the option panels only while a preset item is selected.
		/// </summary>
		private void presetsBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The recommended path is cleared first, so one from an earlier preset can't carry
			// over when the new preset doesn't mark any.
			recommendedDocPath = "";
			string pathInactual = "Presets\\" + presetsBox.Text + ".config";
			string pathActual = GetCorrectActualPath(pathInactual);
			LoadAppSettings(pathActual, true);
			string configPathActual = GetCorrectActualPath("Presets\\" + presetsBox.Text + ".xml");
			bool useServer = false;
			if (File.Exists(configPathActual))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(configPathActual);
				XmlAttribute at = doc.DocumentElement.Attributes["installResources"];
				installResources = false;
				if (at != null && at.Value == "true")
					installResources = true;
				// The common setting can switch resource installation on but not off.
				installResources = installResources || commonInstallResources;
				XmlAttribute chooseConfigFolderAttribute = doc.DocumentElement.Attributes["chooseConfigFolder"];
				// Without the attribute, the config chooser keeps its current visibility.
				if (chooseConfigFolderAttribute != null)
				{
					bool showChoose = (chooseConfigFolderAttribute.Value == "true");
					if (showChoose) chooseConfigComboBox.Visible = true;
					else chooseConfigComboBox.Visible = false;
				}
				//storage path options
				XmlElement storageElement = doc.DocumentElement["documentStorage"];
				bool enableSelection = true;
				// The document-path list is rebuilt from the preset; enableSelection stays true
				// unless the preset sets it, and an unparsable value also leaves it true.
				this.whdocsBox.Items.Clear();
				if (storageElement != null)
				{
					XmlAttribute enableSelectingAttribute = storageElement.Attributes["enableSelection"];
					if (enableSelectingAttribute != null)
						try
						{
							enableSelection = bool.Parse(enableSelectingAttribute.Value);
						}
						catch { }
					foreach (XmlElement pathElement in storageElement.ChildNodes)
						if (pathElement.Name == "path")
						{
							// Only "true", in any letter case, switches on the root-availability
							// check for a path.
							bool checkRootAvaible = false;
							var roAt = pathElement.Attributes["checkRootAvaible"];
							if (roAt != null && roAt.Value.ToLower() == "true") checkRootAvaible = true;
							int i = this.whdocsBox.Items.Add(new PathElement(pathElement.InnerText) { CheckRootAvaible = checkRootAvaible });
							object o = this.whdocsBox.Items[i];
							XmlAttribute selectedAttribute = pathElement.Attributes["selected"];
							// A selected path also switches the form to a modified path. If
							// several are marked, the last one wins.
							if (selectedAttribute != null && selectedAttribute.Value.ToLower() == "true")
							{
								this.whdocsBox.SelectedIndex = i;
								this.modPathButton.Checked = true;
							}
							XmlAttribute recommendedAttribute = pathElement.Attributes["recommended"];
							if (recommendedAttribute != null && recommendedAttribute.Value.ToLower() == "true")
								recommendedDocPath = pathElement.InnerText;
						}
				}
				// When the preset gives no paths, four default card locations are offered.
				if (this.whdocsBox.Items.Count == 0)
				{
					this.whdocsBox.Items.Add(new PathElement("\\SD Card\\Documents"));
					this.whdocsBox.Items.Add(new PathElement("\\Storage Card\\Documents"));
					this.whdocsBox.Items.Add(new PathElement("\\SD\\Documents"));
					this.whdocsBox.Items.Add(new PathElement("\\Flash File Store\\Documents"));
				}
				groupBox7.Enabled = enableSelection;
				//storagePath options end
			}
			ShowHideServerPath(useServer);
			LoadTsdImage();
			CheckSetupAvaibility();


			if (presetsBox.SelectedItem != null)
			{
				notFoundDeviceLabel.Visible = false;
				advPropsPanel.Enabled = true;
				simplePropsPanel.Enabled = true;
				advOpsButton.Enabled = true;
			}
			else
			{
				advPropsPanel.Enabled = false;
				simplePropsPanel.Enabled = false;
				advOpsButton.Enabled = false;
			}
		}

		/// <summary>
		/// Prefers a copy under the selected instance's "Client Installer" folder, if one exists.
		/// Otherwise it returns the startup-folder path, whether or not that file exists.
		/// </summary>
		private string GetCorrectActualPath(string relativeFilePath)
		{
			string result = "";

			if (selectedInstance != null)
			{
				result = Path.Combine(Path.Combine(selectedInstance.Folder, "Client Installer"), relativeFilePath);
				if (File.Exists(result))
				{
					return result;
				}
			}

			return Path.Combine(Application.StartupPath, relativeFilePath);
		}

		/// <summary>
		/// The preset image always comes from the startup Images folder, named after the preset. A
		/// missing or unreadable image clears the picture.
		/// </summary>
		private void LoadTsdImage()
		{
			if (string.IsNullOrEmpty(presetsBox.Text))
			{
				tsdPictureBox.Image = null;
				return;
			}
			string imageSrcPath = Path.Combine(Application.StartupPath, "Images\\" + presetsBox.Text + ".jpg");
			if (File.Exists(imageSrcPath))
			{
				try
				{
					tsdPictureBox.Load(imageSrcPath);
				}
				catch
				{
					tsdPictureBox.Image = null;
				}
			}
			else
			{
				tsdPictureBox.Image = null;
			}
		}

		/// <summary>
		/// Loads the configuration chosen in the combo box. The "select" entry does nothing, "no
		/// configuration" clears the labels, and a local load that fails falls back to the default
		/// entry. FillAdressBox(null) runs in every case.
		/// </summary>
		private void chooseConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			var item = chooseConfigComboBox.SelectedItem as ConfigItem;
			if (item.Text == _strNoConfiguration)
			{
				this.configAuthorLabel.Text = null;
				this.configDateLabel.Text = null;
				this.configDescrLabel.Text = null;
				CheckSetupAvaibility();
			}
			else if (item.Text == _strSelectConfiguration) { }
			else
			{
				switch (item.Source)
				{
					case ConfigSource.Folder:
						// LoadCurrentEnvironment returns false only when reading the files throws;
						// missing files still return true.
						if (!LoadCurrentEnvironment(item.FullDirPath, null))
						{
							ChooseDefaultConfig();
						}
						CheckSetupAvaibility();
						break;
					case ConfigSource.Server:
						// A server load finishes asynchronously; the check here runs before the
						// result arrives and again in service_GetEnvironmentCompleted.
						LoadServerEnvironment(item.FullDirPath);
						CheckSetupAvaibility();
						break;
					case ConfigSource.AppId:
						var appManager = new AppsManager();
						var appInstance = appManager.FindById(item.AppInstanceId);
						var settings = appInstance.GetSettings();
						// A server-mode instance loads from its data server address; any other
						// instance loads from its main data folder, with the backup folder passed
						// along.
						if (settings.ServerMode)
						{
							string dataServer = settings.GetDataServerAddress();
							LoadServerEnvironment(dataServer);
						}
						else if (!LoadCurrentEnvironment(appInstance.Folders.MainDataFolder, appInstance.Folders.MainBackupFolder))
						{
							ChooseDefaultConfig();
						}
						CheckSetupAvaibility();
						break;
				}
			}
			FillAdressBox(null);
		}

		/// <summary>
		/// Picks an app instance and adds it to the config chooser. It returns at once when already
		/// in AppId mode or when no instances exist, takes a single instance without asking, and
		/// otherwise asks the user; cancelling changes nothing.
		/// </summary>
		private void SelectBaseFromList()
		{
			if (this._mode == Mode.AppId) return;
			var appManager = new AppsManager();
			var appInstances = appManager.GetAppInstances(true);

			if (appInstances.Count == 0)
				return;

			AppInstance result = null;

			if (appInstances.Count == 1)
				result = appInstances[0];
			else
			{
				var form = new AppSelectForm();
				if (form.ShowDialog() == DialogResult.OK && form.SelectedAppInstance != null)
					result = form.SelectedAppInstance;
				else
					return; // Отмена
			}

			selectedInstance = result;
			_mode = Mode.AppId;
			var newItem = new ConfigItem(result.Name, ConfigSource.AppId, result.Id);
			newItem.AppInstanceId = result.Id;
			bool foundItem = false;
			// Items are matched by FullDirPath, so the same instance isn't added twice; if it is
			// already listed, it isn't reselected either.
			foreach (object o in chooseConfigComboBox.Items)
			{
				if (o is ConfigItem)
				{
					var ci = (ConfigItem)o;
					if (ci.FullDirPath == newItem.FullDirPath)
					{
						foundItem = true;
						break;
					}
				}
			}
			if (!foundItem)
			{
				// Inserts just before the last entry and selects it, which fires
				// chooseConfigComboBox_SelectedIndexChanged and loads the instance's
				// configuration.
				chooseConfigComboBox.Items.Insert(chooseConfigComboBox.Items.Count - 1, newItem);
				chooseConfigComboBox.SelectedItem = newItem;
			}
		}

		/// <summary>
		/// Starts an asynchronous download of the configuration. The busy indicator and the
		/// disabled chooser stay that way until service_GetEnvironmentCompleted restores them.
		/// </summary>
		private void LoadServerEnvironment(string strUrl)
		{
			currentEnvironment = null;
			this.loadConfigCircle.BringToFront();
			this.loadConfigCircle.Visible = true;
			this.chooseConfigComboBox.Enabled = false;
			service = CreateServerConnection(strUrl);
			// Removing the handler before adding it leaves exactly one subscription on this
			// service object.
			service.GetEnvironmentCompleted -= new GetEnvironmentCompletedEventHandler(service_GetEnvironmentCompleted);
			service.GetEnvironmentCompleted += new GetEnvironmentCompletedEventHandler(service_GetEnvironmentCompleted);
			// Assumes CreateServerConnection returns a client; the service field is replaced on
			// every call.
			service.GetEnvironmentAsync(null, null);
		}

		private void ChooseDefaultConfig()
		{
			chooseConfigComboBox.SelectedIndex = 0; //_strNoConfiguration option
			chooseConfigComboBox.Enabled = true;
		}

		/// <summary>
		/// The completion can arrive off the UI thread, so all work runs through Invoke. On success
		/// both objects are set and the labels are filled; on any failure both are cleared and the
		/// default entry is selected.
		/// </summary>
		void service_GetEnvironmentCompleted(object sender, GetEnvironmentCompletedEventArgs e)
		{
			this.Invoke(new ThreadStart(() =>
				{
					bool ok = false;
					try
					{
						if (!e.Cancelled && e.Error == null)
						{
							var res = e.Result;
							currentEnvironment = (Alnotor.Warehouse.Environment)(Serializer.Deserialize(res));
							// The authorization is fetched synchronously after the environment
							// arrives. A null result counts as a failure.
							currentAutorization = (Authorization)(Serializer.Deserialize(service.GetAuthorization(null)));
							if (currentAutorization == null)
								throw new Exception(MultiLang.TR.Translate("AQn36w-119", "Failed to download user information."));
							this.configAuthorLabel.Text = currentEnvironment.OwnerUserName;
							this.configDateLabel.Text = currentEnvironment.LastUpdate.ToLongDateString();
							this.configDescrLabel.Text = MultiLang.TR.Translate("AQn37A-120", "no description");
							if (!string.IsNullOrEmpty(currentEnvironment.Comment))
							{
								this.configDescrLabel.Text = currentEnvironment.Comment;
							}
							ok = true;
						}
						else
						{
							currentAutorization = null;
							currentEnvironment = null;
							Log.Write(MultiLang.TR.Translate("AQn37Q-121", "Failed to download the configuration from server") + service.Url);
						}
					}
					catch (Exception exc)
					{
						currentAutorization = null;
						currentEnvironment = null;
						Log.Write(MultiLang.TR.Translate("AQn37g-122", "Failed to download the configuration from server"), exc);
						MessageBox.Show(this, exc.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						// Runs on every path, so the chooser is re-enabled and the busy indicator
						// hidden even after an error.
						CheckSetupAvaibility();
						this.loadConfigCircle.SendToBack();
						this.loadConfigCircle.Visible = false;
						this.chooseConfigComboBox.Enabled = true;
					}
					if (!ok)
					{
						// Selecting index 0 fires the combo box handler, which clears the labels
						// as for "no configuration".
						ChooseDefaultConfig();
					}
				}));
		}

		/// <summary>
		/// Reads the environment and authorization XML from a folder. It returns false only when
		/// reading them throws; an empty path or missing files return true after clearing the
		/// state, so the caller keeps its selection.
		/// </summary>
		private bool LoadCurrentEnvironment(string path, string backupFolder)
		{
			if (path == "")
			{
				this.currentEnvironment = null;
				this.currentAutorization = null;
				this.configAuthorLabel.Text = MultiLang.TR.Translate("AQn37w-123", "not selected");
				this.configDateLabel.Text = MultiLang.TR.Translate("AQn37w-123", "not selected");
				this.configDescrLabel.Text = MultiLang.TR.Translate("AQn37w-123", "not selected");
				this.configSelectPanel.Visible = true;
				return true;
			}
			string envXml = Path.Combine(path, "Alnotor.Warehouse.Environment.xml");
			string authXml = Path.Combine(path, "Alnotor.Warehouse.Authorization.xml");
			// Both files must exist; if either is missing, neither is loaded.
			if (!File.Exists(envXml) || !File.Exists(authXml))
			{
				this.currentEnvironment = null;
				this.currentAutorization = null;
				this.configAuthorLabel.Text = MultiLang.TR.Translate("AQn39w-125", "Failed to download");
				this.configDateLabel.Text = MultiLang.TR.Translate("AQn39w-125", "Failed to download");
				this.configDescrLabel.Text = MultiLang.TR.Translate("AQn39w-125", "Failed to download");
				this.configSelectPanel.Visible = true;
				Log.Write(MultiLang.TR.Translate("AQoJOA-154", "No configuration file found in") + path);
				return true;
			}
			try
			{
				currentEnvironment = Alnotor.Warehouse.Environment.LoadFromDirectory(path, backupFolder);
				this.currentAutorization = (Authorization)(Serializer.DeserializeFile(authXml));
				this.configAuthorLabel.Text = currentEnvironment.OwnerUserName;
				this.configDateLabel.Text = currentEnvironment.LastUpdate.ToLongDateString();
				this.configDescrLabel.Text = MultiLang.TR.Translate("AQn37A-120", "no description");
				if (!string.IsNullOrEmpty(currentEnvironment.Comment))
				{
					this.configDescrLabel.Text = currentEnvironment.Comment;
				}
			}
			catch (Exception exc)
			{
				Log.Write(MultiLang.TR.Translate("AQn3_Q-128", "Error downloading configuration") + path, exc);
				this.currentEnvironment = null;
				this.currentAutorization = null;
				this.configAuthorLabel.Text = MultiLang.TR.Translate("AQn39w-125", "Failed to download");
				this.configDateLabel.Text = MultiLang.TR.Translate("AQn39w-125", "Failed to download");
				this.configDescrLabel.Text = MultiLang.TR.Translate("AQn39w-125", "Failed to download");
				this.configSelectPanel.Visible = true;
				return false;
			}
			return true;
		}

		/// <summary>
		/// True only when the startup folder's Addins folder holds at least one .xml file; any file
		/// system error counts as false.
		/// </summary>
		private bool AddinsAvaible()
		{
			try
			{
				string basePath = Path.Combine(Application.StartupPath, "Addins");
				if (!Directory.Exists(basePath)) return false;
				string[] auostartFiles = Directory.GetFiles(basePath, "*.xml");
				if (auostartFiles.Length > 0) return true;
			}
			catch { }
			return false;
		}

		/// <summary>
		/// The default path option locks the path box. Switching to a custom path fills in the
		/// first listed path when the box is blank.
		/// </summary>
		private void defaultPathButton_CheckedChanged(object sender, EventArgs e)
		{
			if (defaultPathButton.Checked)
			{
				whdocsBox.Enabled = false;
			}
			else
			{
				whdocsBox.Enabled = true;
				if (whdocsBox.Text.Trim() == "")
				{
					whdocsBox.Text = whdocsBox.Items[0].ToString();
				}
			}
			CheckSetupAvaibility();
		}

		/// <summary>
		/// Reads DeviceId from the first connected device's registry. It throws when no device is
		/// connected, returns "" when the key is missing, and returns null when the value isn't a
		/// string.
		/// </summary>
		private string GetDeviceCode()
		{
			System.Devices.RemoteDeviceManager rdm = null;
			System.Devices.RemoteDevice rapi = null;
			try
			{
				rdm = new System.Devices.RemoteDeviceManager();
				rapi = rdm.Devices.FirstConnectedDevice;
				if (rapi == null)
					throw new Exception(MultiLang.TR.Translate("AQnsbw-59", "Mobile device not connected. Connect a mobile device and establish connection using ActiveSync."));

				System.Devices.RemoteDevice.DeviceRegistryKey key = rapi.DeviceRegistryLocalMachine.OpenSubKey(@"SOFTWARE\Apps\Alnotor ZalvaVik");
				if (key == null)
					return "";
				return key.GetValue("DeviceId", "") as string;
			}
			finally
			{
				// Disposal errors are ignored, so they can't replace the result or the original
				// exception.
				try
				{
					if (rdm != null)
						rdm.Dispose();
				}
				catch { }
				try
				{
					if (rapi != null)
						rapi.Dispose();
				}
				catch { }
			}
		}

		/// <summary>
		/// Shows the device code, or a message explaining why it isn't available. The copy button
		/// is switched on only for a usable code; nothing here switches it off.
		/// </summary>
		private void UpdateDeviceCode(bool showErrors)
		{
			bool dcOk = false;
			try
			{
				string deviceCode = GetDeviceCode();
				if (deviceCode == null || deviceCode == string.Empty)
				{
					deviceCodeTextBox.Text = MultiLang.TR.Translate("AQn4DA-129", "The code not obtained! Install the program on the mobile device and run it.");
				}
				else if (deviceCode.Trim() == "43004500480054000000-00")
				{
					deviceCodeTextBox.Text = MultiLang.TR.Translate("AQn4EQ-130", "Non-unique code for Mivanix H-15 mobile device! Install the program on the mobile device with the correct profile and run it.");
				}
				else
				{
					deviceCodeTextBox.Text = deviceCode;
					dcOk = true;
				}
			}
			catch (Exception exc)
			{
				deviceCodeTextBox.Text = MultiLang.TR.Translate("AQn4Ew-131", "The code not obtained! The code can be obtained after installing and running the program on the mobile device.");
				Log.Write(MultiLang.TR.Translate("AQn4FA-132", "Error obtaining the mobile device code."), exc);
				if (showErrors)
				{
					// The file-not-found message is compared in both of its language variants and
					// replaced with a plainer explanation; any other error text is shown as it is.
					string message = ((exc).Message == "The system cannot find the file specified" || (exc).Message == "Не удается найти указанный файл") ?
						MultiLang.TR.Translate("AQn4GA-135", "the program is not installed or has never been run.") : exc.Message;
					MessageBox.Show(MultiLang.TR.Translate("AQn4GQ-136", "Error obtaining the mobile device code:") + message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			if (dcOk)
			{
				copyToBufferButton.Enabled = true;
			}
		}

		private void getDeviceCodeButton_Click(object sender, EventArgs e)
		{
			UpdateDeviceCode(true);
		}

		/// <summary>
		/// Shows the no-ADB panel when the ADB manager reports no active device; the manager is
		/// disposed after this single check.
		/// </summary>
		private void OnAndroidAvailable()
		{
			using (AndroidDeviceAdbManager manager = new AndroidDeviceAdbManager(GetAdbFilePath(), GetAaptFilePath()))
			{
				if (manager.IsAdbDeviceActive())
				{
					panelNoAdb.Visible = false;
				}
				else
				{
					panelNoAdb.Visible = true;
				}                
			}
		}
	}
}
