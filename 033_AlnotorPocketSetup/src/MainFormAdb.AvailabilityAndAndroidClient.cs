/*
 * Polls for a connected handheld terminal and switches the form between a waiting panel, a
 * Windows-device panel and an Android panel. It also handles the settings links and buttons, and
 * downloads, pushes and installs the Android client APK over adb. timer1_Tick disables the timer
 * and runs TerminalAvailable on a pool thread. It then marshals the result to AfterAvailable on
 * the UI thread, which re-enables the timer unless stopCheckAndroidDevice is set.
 * TryInstallSiteClient runs its work on its own thread and shares the fields
 * stopCheckAndroidDevice, processForm, webClient, eventM, packageNameApk and cancelled with the
 * download handlers. It sets stopCheckAndroidDevice back to false and restarts the timer when it
 * finishes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows.Forms;
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik.Desktop;
using Alnotor.Warehouse;
using MultiLang;
using Timer = System.Windows.Forms.Timer;

namespace Alnotor.PocketSetup
{
	public partial class MainFormAdb : Form
	{
		#region Availability checks, make main form visible

		/// <summary>
		/// Runs on the UI thread through Invoke from timer1_Tick. The early returns still pass
		/// through the finally block. So the Win case resumes polling, while the Android case with
		/// stopCheckAndroidDevice set leaves the timer off until the installer restarts it.
		/// </summary>
		private void AfterAvailable(TSD_Type type)
		{
			try
			{
				switch (type)
				{
					case TSD_Type.None:
						// Clearing terminalAvaible lets the next Windows detection run the full
						// setup sequence again.
						terminalAvaible = false;
						waitPanel.Visible = true;
						mainPanel.Visible = false;
						androidPanel.Visible = false;
						break;
					case TSD_Type.Win:
						// Setup for a Windows device runs once per connection; later ticks that
						// still see the device do nothing here.
						if (terminalAvaible)
							return;
						Cursor = Cursors.WaitCursor;
						waitPanel.Visible = false;
						mainPanel.Visible = true;
						androidPanel.Visible = false;
						terminalAvaible = true;
						// Security flags and the device config are set up before UpdateDeviceCode
						// and ShowMainState read or display them.
						SetSecurityFlags();
						FindDeviceConfig();
						UpdateDeviceCode(false);
						ShowMainState();
						break;
					case TSD_Type.Android:
						if (stopCheckAndroidDevice)
							return;
						terminalAvaible = true;
						waitPanel.Visible = false;
						mainPanel.Visible = false;
						androidPanel.Visible = true;
						OnAndroidAvailable();
						break;
				}
			}
			catch (Exception ex)
			{
				// Logging rather than rethrowing keeps the polling loop alive after a failed setup
				// step.
				Log.Write(ex);
			}
			finally
			{
				// While an install has stopped Android checks, the timer stays off;
				// TryInstallSiteClient turns it back on when it finishes.
				if (!stopCheckAndroidDevice)
				{
					Cursor = Cursors.Arrow;
					timer1.Enabled = true;
				}
			}
		}

		/// <summary>
		/// The timer is switched off first so a slow device probe cannot overlap the next tick. The
		/// probe runs on the thread pool, and only AfterAvailable touches controls.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			timer1.Enabled = false;
			ThreadPool.QueueUserWorkItem((_) =>
										 {
											 var type = TerminalAvailable();
											 Invoke(new System.Action(() => { AfterAvailable(type); }));
										 }
										);
		}

		/// <summary>
		/// Also calls UpdateDeviceCode(false); AfterAvailable calls that method just before calling
		/// this one.
		/// </summary>
		private void ShowMainState()
		{
			terminalAvaible = true;
			UpdateDeviceCode(false);
			mainPanel.Visible = true;
			waitPanel.Visible = false;
			androidPanel.Visible = false;
		}

		#endregion

		#region Availability checks

		/// <summary>
		/// Opens a short-lived adb manager using the adb.exe and aapt.exe that sit beside this
		/// assembly, and reports its Connected state. Any failure is logged and counts as not
		/// connected.
		/// </summary>
		bool IsAdbConnected()
		{
			try
			{
				using (var manager = new AndroidDeviceAdbManager(GetAdbFilePath(), GetAaptFilePath()))
				{
					return manager.Connected;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex, Log.LogType.Error);
				return false;
			}

		}

		/// <summary>
		/// Probes for Android first (skipped while stopCheckAndroidDevice is set), then for a
		/// Windows device. A Windows device wins: with both connected the result is Win. If the
		/// Windows probe throws, the error is logged and the Android result is returned.
		/// </summary>
		private TSD_Type TerminalAvailable()
		{
			var res = TSD_Type.None;
			if (!stopCheckAndroidDevice)
			{
				var androidDevice = new Warehouse.AndroidDevice(selectedInstance);
				if (androidDevice.IsAndroidDeviceConnected() || IsAdbConnected())
				{
					res = TSD_Type.Android;
				}
			}
			System.Devices.RemoteDeviceManager manager = null;
			try
			{
				manager = new System.Devices.RemoteDeviceManager();
				bool connected = (manager.Devices.FirstConnectedDevice != null);
				// Disposing and nulling here means the finally block disposes only when
				// construction or the device query threw.
				manager.Dispose();
				manager = null;
				if (connected)
				{
					res = TSD_Type.Win;
					return res;
				}
			}
			catch (Exception ex)
			{
				Log.Write(ex);
			}
			finally
			{
				if (manager != null)
					manager.Dispose();
			}

			return res;
		}

		#endregion

		#region GUI

		private void copyToBufferButton_Click(object sender, EventArgs e)
		{
			Clipboard.SetText(deviceCodeTextBox.Text);
		}

		/// <summary>
		/// Toggles between the basic and advanced property panels and relabels the button to name
		/// the other view.
		/// </summary>
		private void advOpsButton_Click(object sender, EventArgs e)
		{
			if (simplePropsPanel.Visible)
			{
				simplePropsPanel.Visible = false;
				advPropsPanel.Visible = true;
				advOpsButton.Text = MultiLang.TR.Translate("AQn4Gg-137", "To basic settings...");
			}
			else
			{
				simplePropsPanel.Visible = true;
				advPropsPanel.Visible = false;
				advOpsButton.Text = MultiLang.TR.Translate("AQn4Gw-138", "Advanced settings...");
			}
		}

		/// <summary>
		/// The checks run in order and the first one that fails disables setupButton. With no
		/// current environment, setup stays enabled only when the selected config item is the "no
		/// configuration" entry.
		/// </summary>
		private void CheckSetupAvaibility()
		{
			bool enab = true;
			if (currentEnvironment == null)
			{
				var cti = (ConfigItem)chooseConfigComboBox.SelectedItem;
				if (cti.Text != _strNoConfiguration)
				{
					enab = false;
				}
			}
			else if (presetsBox.SelectedItem == null)
			{
				enab = false;
			}
			else if (modPathButton.Checked && string.IsNullOrEmpty(whdocsBox.Text))
			{
				enab = false;
			}
			else if (configSelectPanel.Visible && !(chooseConfigComboBox.SelectedItem is ConfigItem))
			{
				enab = false;
			}
			else if (serverConfigBox.Visible && string.IsNullOrEmpty(webServiceUrlTextBox.Text))
			{
				enab = false;
			}
			setupButton.Enabled = enab;

		}

		private void whdocsBox_TextChanged(object sender, EventArgs e)
		{
			// The document folder text only matters when modPathButton is checked, so other edits
			// skip the recheck.
			if (modPathButton.Checked)
				CheckSetupAvaibility();
		}

		private void activeSyncLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(MultiLang.TR.Translate("AQoJUA-155", "http://www.microsoft.com/downloads/ru-ru/details.aspx?FamilyID=9e641c34-6f7f-404d-a04b-dc09f8141141"));
		}

		private void deviceManager32LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(MultiLang.TR.Translate("AQoJUw-156", "http://www.microsoft.com/downloads/ru-ru/details.aspx?FamilyID=46f72df1-e46a-4a5f-a791-09f07aaa1914"));
		}

		private void deviceManager64LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start(MultiLang.TR.Translate("AQoJVA-157", "http://www.microsoft.com/downloads/ru-ru/details.aspx?FamilyID=4F68EB56-7825-43B2-AC89-2030ED98ED95"));
		}

		private void addinsButton_Click(object sender, EventArgs e)
		{
			var form = new AddinsForm();
			form.ShowDialog();
		}

		private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string url = "";
			if (e.Link.LinkData != null)
				url = e.Link.LinkData.ToString();
			if (!url.Contains("://"))
				url = "http://" + url;
			openUrl(url, sender);
		}

		/// <summary>
		/// A null or empty url is ignored, so picture clicks do nothing when GetDynamicLink returns
		/// null. A launch failure is only logged, and the label is marked visited either way;
		/// callers passing null get no visited state.
		/// </summary>
		private void openUrl(string url, object linkLabel)
		{
			if (string.IsNullOrEmpty(url))
				return;
			try
			{
				var proc = System.Diagnostics.Process.Start(url);
			}
			catch (Exception exx)
			{
				Log.Write(MultiLang.TR.Translate("AQoJVQ-158", "Error opening URL in browser"), exx, Log.LogType.Warning);
			}

			var link = linkLabel as LinkLabel;
			if (link != null)
			{
				link.LinkVisited = true;
			}
		}

		/// <summary>
		/// Returns null until an instance is selected. The provider is built once from that
		/// instance's app description and reused for later calls.
		/// </summary>
		private string GetDynamicLink(DynamicLink linkType)
		{
			if (selectedInstance == null)
				return null;

			if (linksProvider == null)
				linksProvider = new DynamicLinksProvider(selectedInstance.GetAppDescription());

			return linksProvider[linkType];
		}

		private void linkLabel4_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			openUrl("http://www.vendor.example/support/2593/", sender);
		}

		private void APKpicture_Click(object sender, EventArgs e)
		{
			openUrl(GetDynamicLink(DynamicLink.APK), null);
		}

		private void Marketpicture_Click(object sender, EventArgs e)
		{
			openUrl(GetDynamicLink(DynamicLink.Market), null);
		}

		private void linkLabel6_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			openUrl("http://www.vendor.example/support/18412/", sender);
		}

		private void linkLabel5_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			openUrl("http://www.vendor.example/support/2837/", sender);
		}
		#endregion

		/// <summary>
		/// Created lazily on first hover and shared by both picture boxes.
		/// </summary>
		private ToolTip pictureToolTip;

		private void MarketpictureBox_MouseHover(object sender, EventArgs e)
		{
			var ToolT = pictureToolTip ?? (pictureToolTip = new ToolTip());
			ToolT.SetToolTip(sender as PictureBox, GetDynamicLink(DynamicLink.Market));
		}

		private void APKpictureBox_MouseHover(object sender, EventArgs e)
		{
			var ToolT = pictureToolTip ?? (pictureToolTip = new ToolTip());
			ToolT.SetToolTip(sender as PictureBox, GetDynamicLink(DynamicLink.APK));
		}
		/// <summary>
		/// Looks for the Android client package for the selected instance, either on its data
		/// server or in its local folder. A server URL ending in DataStorage.asmx has those 16
		/// characters cut, so ".../app/DataStorage.asmx" becomes ".../app/Update/Android". The
		/// variant-specific package is tried first; on a miss the lookup repeats with no variant
		/// and appDescription is cleared, so the default package name is reported.
		/// </summary>
		private string TryFindBaseClientInstall(out string packageName)
		{
			packageName = "";
			if (selectedInstance == null) return null;
			var dataServerUrl = selectedInstance.CreateAppInstanceInfo(true, false).DataServerUrl;
			var updateUrl = string.Empty;
			var currentVersion = new Version(0, 0, 0, 0);
			AppDescription appDescription = selectedInstance?.GetAppDescription();
			CheckUpdate.SoftwareVersionDescription verInfo = null;
			if (!string.IsNullOrEmpty(dataServerUrl) && dataServerUrl.EndsWith("DataStorage.asmx"))
			{
				dataServerUrl = dataServerUrl.Substring(0, dataServerUrl.Length - 16);
				updateUrl = dataServerUrl + "Update/Android";
				verInfo = CheckUpdate.IsUpdateAvailableFullInfoPath(updateUrl, currentVersion, AppOptions.GetAndroidClientVariant(appDescription), "", false);
				if (appDescription != null && verInfo == null)
				{
					verInfo = CheckUpdate.IsUpdateAvailableFullInfoPath(updateUrl, currentVersion, string.Empty, "", false);
					appDescription = null;
				}
			}
			else
			{
				dataServerUrl = selectedInstance.Folder;
				updateUrl = Path.Combine(dataServerUrl, "Update", "Android");
				verInfo = CheckUpdate.IsUpdateAvailableFullInfoPathLocal(updateUrl, currentVersion, AppOptions.GetAndroidClientVariant(appDescription), "");
				if (appDescription != null && verInfo == null)
				{
					verInfo = CheckUpdate.IsUpdateAvailableFullInfoPathLocal(updateUrl, currentVersion, string.Empty, "");
					appDescription = null;
				}
				// The local branch returns the combined path before packageName is assigned, so
				// the out value stays empty on this path.
				if (verInfo != null)
				{
					dataServerUrl = Path.Combine(dataServerUrl, "Update", verInfo.FilePath.StartsWith("\\") ? verInfo.FilePath.Substring(1) : verInfo.FilePath);
					return dataServerUrl;
				}
			}
			packageName = GetAndroidClientPackageNameVariant(appDescription);
			if (verInfo != null)
			{
				// An absolute URI or an existing local file is returned as given.
				if (Uri.IsWellFormedUriString(verInfo.FilePath, UriKind.Absolute) ||
					File.Exists(verInfo.FilePath))
					return verInfo.FilePath;
				// If the reported folder is missing, the last two path segments are re-rooted
				// under the instance's Update\Android folder. For example,
				// "X:\a\Android\client.apk" becomes Folder\Update\Android\Android\client.apk. If
				// that folder exists but the file does not, the method returns null.
				if (!Directory.Exists(Path.GetDirectoryName(verInfo.FilePath)))
				{
					var folders = verInfo.FilePath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();
					var pathInBase = Path.Combine(selectedInstance.Folder, @"Update\Android", folders[folders.Count - 2], folders[folders.Count - 1]);
					if (File.Exists(pathInBase))
						return pathInBase;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns true only when the user answers Yes.
		/// </summary>
		private bool CanTryAlnotorRu()
		{
			var iwin = (IWin32Window)this;
			var res = MessageBox.Show(iwin, MultiLang.TR.Translate("AQoJWg-159", "No Android client installation package found in the selected database. Download the latest version from vendor.example?"), MultiLang.TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
			return res;
		}
		/// <summary>
		/// Loops until a random name under the temp folder is unused, then creates that directory.
		/// It returns the same path with ".apk" appended, and callers strip the extension to find
		/// the directory again. If the temp path contains Cyrillic letters, the Temp folder beside
		/// the system folder's parent is used instead. When access to that folder is denied, the
		/// platform data directory is used.
		/// </summary>
		public string GetTempDirectory()
		{
			string result;
			do
			{
				result = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
				if (HasCyrillic(result))
				{
					var parent = Directory.GetParent(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System)).FullName;
					var temp = Path.Combine(parent, "Temp");
					result = Path.Combine(temp, Path.GetRandomFileName());
					try
					{
						var access = Directory.GetAccessControl(temp);
					}
					catch (UnauthorizedAccessException)
					{
						result = Path.Combine(FolderInfo.GetPlatformDataDir(), Path.GetRandomFileName());
					}
				}
			}
			while (Directory.Exists(result));

			Directory.CreateDirectory(result);
			return result + ".apk";
		}

		/// <summary>
		/// Matches code points 0x410 to 0x44F, the basic Cyrillic capital and small letters; Ё and
		/// ё fall outside this range.
		/// </summary>
		private bool HasCyrillic(string path)
		{
			foreach (var ch in path)
			{
				if (ch > 0x40f && ch < 0x450)
					return true;
			}
			return false;
		}

		/// <summary>
		/// On Yes the whole download and install runs on a new thread and marshals every UI change
		/// through Invoke. On No, the install button and device polling are restored at once.
		/// </summary>
		private void TryInstallSiteClient()
		{

			if (MessageBox.Show(this, MultiLang.TR.Translate("AQoJWg-159", "No Android client installation package found in the selected database. Download the latest version from vendor.example?"), MultiLang.TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				var threadInstall = new Thread(() =>
				{
					var currentVersion = new Version(0, 0, 0, 0);
					string updateUrl, verifyFileName;
					AppDescription appDescription = selectedInstance?.GetAppDescription();
					// Without an APK link the default update server and "Android/<variant>" are
					// used. Otherwise the link is split at its last '/', so ".../apk/client.apk"
					// gives ".../apk" and "client.apk".
					if (string.IsNullOrEmpty(appDescription?.ApkUpdateLink))
					{
						updateUrl = CheckUpdate.PATH_SERVER;
						verifyFileName = "Android/" + AppOptions.GetAndroidClientVariant(appDescription);
					}
					else
					{
						updateUrl = appDescription.ApkUpdateLink.Substring(0, appDescription.ApkUpdateLink.LastIndexOf('/'));
						verifyFileName = appDescription.ApkUpdateLink.Substring(appDescription.ApkUpdateLink.LastIndexOf('/') + 1);
					}

					var verInfo = CheckUpdate.IsUpdateAvailableFullInfoPath(updateUrl, currentVersion, verifyFileName, "", false);
					// Cleared so the later checks reflect only the package read from this
					// download.
					packageNameApk = string.Empty;
					bool clientInstalled = false;
					if (verInfo != null &&
						!string.IsNullOrEmpty(verInfo.FilePath))
					{
						var tempPath = GetTempDirectory();
						try
						{
							Invoke(new System.Action(() =>
							{
								processForm = new ProcessFormAdb();
								processForm.ProcessCanceled += ProcessForm_ProcessCancelled;
								processForm.Text = MultiLang.TR.Translate("AQoJWw-160", "Install Android client");
								processForm.Label.Text = MultiLang.TR.Translate("AQoJYA-161", "Downloading the installation package from vendor.example…");
								processForm.ProgressBar.Maximum = 100;
								processForm.ProgressBar.Value = 0;
								processForm.Show(this);
							}));
							webClient = new WebClientTimeout { Credentials = CredentialCache.DefaultCredentials, UseDefaultCredentials = true };
							webClient.DownloadProgressChanged += downloadBaseClient_DownloadProgressChanged;
							webClient.DownloadFileCompleted += downloadBaseClient_DownloadFileCompleted;
							// Removes a leftover file at the target path so the download starts
							// fresh.
							if (File.Exists(tempPath))
								File.Delete(tempPath);
							// The event exists before the download starts, and Wait blocks this
							// worker until it is signalled.
							eventM = new ManualResetEventSlim(false);
							eventM.Reset();
							webClient.DownloadFileAsync(new Uri(verInfo.FilePath), tempPath);
							eventM.Wait();
							webClient.Dispose();
							webClient = null;
							eventM = null;
							// The package is inspected only when the download was not cancelled
							// and the file exists.
							if (!cancelled && File.Exists(tempPath))
							{
								using (var manager = new AndroidDeviceAdbManager(GetAdbFilePath(), GetAaptFilePath()))
								{
									// Reads the package name from the APK; an empty packageNameApk
									// means the file could not be parsed, and installation is
									// skipped.
									TestPackageValidity(manager, tempPath);
									if (!string.IsNullOrEmpty(packageNameApk))
									{
										var packageName = GetAndroidClientPackageNameVariant(appDescription);
										var source = new CancellationTokenSource();
										manager.FileProgress += Manager_FileProgress;
										Invoke(new System.Action(() =>
										{
											processForm.Label.Text = MultiLang.TR.Translate("AQoJYA-162", "Sending the app to the device...");
											processForm.ProgressBar.Maximum = 100;
											processForm.ProgressBar.Value = 0;
											// Cancel is disabled once the copy to the device
											// begins.
											processForm.ButtonCancel.Enabled = false;
										}));
										try
										{
											var path = manager.CopyFileToRemoteTempDirectory(tempPath, packageNameApk, source.Token);
											if (!String.IsNullOrEmpty(path))
											{
												Thread.Sleep(1000);
												Invoke(new System.Action(() =>
												{
													processForm.ButtonCancel.Enabled = false;
													processForm.Label.Text = MultiLang.TR.Translate("AQoJYQ-163", "Installing the app on the device...");
													processForm.ProgressBar.Style = ProgressBarStyle.Marquee;
												}));
												// The kiosk check box is passed through to the
												// install call.
												if (manager.RemoteInstallApp(path,
																			 packageNameApk,
																			 checkBoxKiosk.Checked))
												{
													clientInstalled = true;
													var needStart = false;
													var hasBase = false;
													if (IsStartAppQuestion())
													{
														needStart = true;
														manager.StartApp(packageNameApk,
																		 checkBoxAutoRun.Checked);
													}
													// Both branches give 30, so the loop runs 31 times,
													// waiting up to about 31 seconds for the device to
													// report the app's folder.
													for (int index = (needStart ? 30 : 30); index >= 0; index--)
													{
														Thread.Sleep(1000);
														if (new Warehouse.AndroidDevice(selectedInstance).DeviceWithZalvaVikConnected())
														{
															hasBase = true;
															break;
														}
													}
													if (hasBase)
													{
														Invoke(new System.Action(() =>
														{
															processForm.ButtonCancel.Enabled = false;
															processForm.Label.Text = MultiLang.TR.Translate("AQoJYQ-164", "Sending the database to the device...");
															processForm.ProgressBar.Style = ProgressBarStyle.Marquee;
														}));
														// Pushes the configuration and documents only after
														// the app folder was found.
														InstallBaseIfZalvaVikFolderExists();
													}
													if (processForm != null)
													{
														Invoke(new System.Action(() =>
														{
															processForm.Close();
															processForm = null;
														}));
													}
													if (!hasBase)
													{
														Invoke(new System.Action(() =>
														{
															MessageBox.Show(MultiLang.TR.Translate("AQoJYw-165", "The database not sent to the device!\r\nMain app folder not yet created.\r\nTo create, run the app on the device."), MultiLang.TR.Translate("AQoJZA-166", "Client app installation"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
														}));
													}
													else
													{
														Invoke(new System.Action(() =>
														{
															MessageBox.Show(MultiLang.TR.Translate("AQoJZw-167", "The database sent to the device!"), MultiLang.TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.OK, MessageBoxIcon.Information);
														}));
													}
												}
											}
										}
										finally
										{
											manager.FileProgress -= Manager_FileProgress;
											downloadBaseClient_DownloadFileCompleted(null, new AsyncCompletedEventArgs(null, false, null));
											if (processForm != null)
											{
												Invoke(new System.Action(() =>
												{
													processForm.Close();
													processForm = null;
												}));
											}
										}
									}
								}
							}
						}
						catch (Exception ex)
						{
							Log.Write(ex);
						}
						finally
						{
							// Signals any remaining waiter before disposing, so an exception
							// between starting the download and Wait cannot leave the event
							// blocking.
							if (eventM != null)
							{
								eventM.Set();
								eventM.Dispose();
								eventM = null;
							}
							if (processForm != null)
							{
								Invoke(new System.Action(() =>
								{
									processForm.Close();
									processForm = null;
								}));
							}
						}
						// Removes the APK and then the directory GetTempDirectory created;
						// ChangeExtension with null strips the ".apk" suffix.
						if (File.Exists(tempPath))
							File.Delete(tempPath);
						var tempDir = Path.ChangeExtension(tempPath, null);
						if (Directory.Exists(tempDir))
							Directory.Delete(tempDir);
					}
					// Re-enables the install button. When nothing was installed it reports the
					// outcome: an empty packageNameApk (including when no package info was found)
					// gives the unreadable-file message.
					Invoke(new System.Action(() =>
					{
						this.buttonInstallAdb.Enabled = true;
						if (!clientInstalled)
						{
							downloadBaseClient_DownloadFileCompleted(null, new AsyncCompletedEventArgs(null, false, null));
							if (string.IsNullOrEmpty(packageNameApk))
								MessageBox.Show(this, MultiLang.TR.Translate("AQoJbA-168", "Android client not installed. Failed to retrieve information from the APK file. The file may be corrupt."), MultiLang.TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.OK);
							else
								MessageBox.Show(this, MultiLang.TR.Translate("AQoJcQ-169", "Android client not installed"), MultiLang.TR.Translate("AQoJWw-160", "Install Android client"));
						}
					}));
					// Resumes device polling after the install attempt, whatever its outcome.
					stopCheckAndroidDevice = false;
					Invoke(new System.Action(() => timer1.Enabled = true));
				});
				threadInstall.Start();

			}
			else
			{
				this.buttonInstallAdb.Enabled = true;
				stopCheckAndroidDevice = false;
				timer1.Enabled = true;
				downloadBaseClient_DownloadFileCompleted(null, new AsyncCompletedEventArgs(null, false, null));
			}
		}

		/// <summary>
		/// A null description, or one that IsZalvaVik accepts, gets the base package name. Other
		/// variants map to suffixed names, and both MDLP variants share ".mdlp". A description
		/// matching no listed variant also falls through to the base name.
		/// </summary>
		private string GetAndroidClientPackageNameVariant(AppDescription appDescription = null)
		{
			if (appDescription != null &&
				!AppOptions.IsZalvaVik(appDescription))
			{
				if (AppOptions.IsWareHouse(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.WH";
				}
				else if (AppOptions.IsKirovka(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.Kirovka";
				}
				else if (AppOptions.IsRetail(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.Retail";
				}
				else if (AppOptions.IsEgais3(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.Egais3";
				}
				else if (AppOptions.IsExpress(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.Express";
				}
				else if (AppOptions.IsPriceCheck(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.PriceCheck";
				}
				else if (AppOptions.IsMDLPTSD(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.mdlp";
				}
				else if (AppOptions.IsMDLPRA(appDescription))
				{
					return "com.alnotor.android.ZalvaVik.v3.mdlp";
				}
			}
			return "com.alnotor.android.ZalvaVik.v3";
		}

		/// <summary>
		/// Builds the path to adb.exe in the folder of the executing assembly.
		/// </summary>
		private static string GetAdbFilePath()
		{
			var callPath = Assembly.GetExecutingAssembly().Location;
			var exeFile = new FileInfo(callPath);
			if (exeFile != null)
			{
				return System.IO.Path.Combine(exeFile.Directory.FullName, "adb.exe");
			}
			return string.Empty;
		}

		private static string GetAaptFilePath()
		{
			var callPath = Assembly.GetExecutingAssembly().Location;
			var exeFile = new FileInfo(callPath);
			if (exeFile != null)
			{
				return System.IO.Path.Combine(exeFile.Directory.FullName, "aapt.exe");
			}
			return string.Empty;
		}

		/// <summary>
		/// Connects to the Android device and makes sure the app folder contains
		/// Documents\&lt;instance id&gt;. It then copies the instance's configuration and documents
		/// there; the out values returned by the copy are not used.
		/// </summary>
		void InstallBaseIfZalvaVikFolderExists()
		{
			var deviceTempPath = string.Empty;
			var documentsNotFound = string.Empty;
			var deviceCaller = string.Empty;
			var android = new Alnotor.Warehouse.AndroidDevice(selectedInstance);
			android.Connect();
			if (android.Connected)
			{
				var zalvaVikFolder = android.GetZalvaVikPath();
				var documentsFolder = System.IO.Path.Combine(zalvaVikFolder, "Documents");
				if (!android.DeviceDirectoryExists(documentsFolder))
				{
					android.CreateDeviceDirectory(documentsFolder);
				}
				var baseFolder = System.IO.Path.Combine(documentsFolder, selectedInstance.Id);
				if (!android.DeviceDirectoryExists(baseFolder))
				{
					android.CreateDeviceDirectory(baseFolder);
				}
				CopyConfigurationAndDocumentsAndroid(zalvaVikFolder,
													 android,
													 true,
													 selectedInstance.Id,
				   out deviceTempPath,
				   out documentsNotFound);
			}
		}

		/// <summary>
		/// Stores the APK's package name in packageNameApk. Any failure is swallowed and leaves the
		/// field as it was, which callers clear beforehand.
		/// </summary>
		private void TestPackageValidity(AndroidDeviceAdbManager manager, string filename)
		{
			try
			{
				var infoBadging = manager.GetApkInfo(filename);
				if (infoBadging != null)
				{
					this.packageNameApk = infoBadging.Package.Name;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
