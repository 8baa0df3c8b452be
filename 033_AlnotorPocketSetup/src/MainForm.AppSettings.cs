/*
 * Fills the configuration chooser according to the launch mode, copies a ZalvaVik.exe.config file
 * into the form's controls, and writes the controls back into that file. LoadAppSettings keeps the
 * parsed file in the config field. It also collects every section other than appSettings into
 * differentSections, or into differentDeviceSections when loading for the device. SaveAppSettings
 * opens the file again, writes the control values, joins both collected section lists into it and
 * saves. Helper methods build the web service address, list local IPv4 addresses with real
 * adapters first, and resolve the root drive from a config value or from the device registry.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Resources;
using System.Threading;
using System.Xml;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;
using Alnotor.ServerUtils;
using Special.DeviceConnectivity;
using Alnotor.DeviceMirror;
using Alnotor.Infrastructure;
using Alnotor.FileSync;
using Alnotor.ZalvaVik.DataExchange;
using Alnotor.Common;
using Alnotor.Devices;

using System.Management;


using Google.MobileDevices;
using Special.DeviceConnectivity.Wifi;
using Alnotor.ServiceUtils;

using AdvancedImager;

namespace Alnotor.PocketSetup
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region Открытые функции формы
		/// <summary>
		/// Index 0 is always the "no configuration" entry, added before any branch. In AppId mode
		/// an unknown instance id leaves only that entry, with selectedInstance null and nothing
		/// selected. Otherwise the instance's data folder or its data server address becomes index
		/// 1 and is selected. Common mode lists an optional server download entry and the
		/// configuration subfolders, then appends the "select configuration" entry last. Any other
		/// mode adds the path entry and the select entry but sets no selection.
		/// </summary>
		void FillConfigs()
		{
			{
				chooseConfigComboBox.Items.Add(new ConfigItem(_strNoConfiguration, ConfigSource.Folder, null));
				if (_mode == Mode.AppId)
				{
					AppsManager manager = new AppsManager();
					AppInstance instance = manager.FindById(_strPath);
					this.selectedInstance = instance;
					if (instance == null)
					{
						return;
					}
					AppInstanceSettings settings = instance.GetSettings();
					if (!settings.ServerMode)
					{
						chooseConfigComboBox.Items.Add(new ConfigItem(instance.Name, ConfigSource.Folder, instance.Folders.MainDataFolder) { AppInstanceId = instance.Id });
					}
					else
					{
						chooseConfigComboBox.Items.Add(new ConfigItem(instance.Name, ConfigSource.Server, settings.GetDataServerAddress()) { AppInstanceId = instance.Id });
					}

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

                    if (this.commonShowServerPath)
				    {
                        // Each call makes a fresh GUID-named folder under the temp path. A failure
                        // to create it is only logged, and the server entry is still added with
                        // that path.
                        string pathForBackup = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                        try
                        {
                            if (!Directory.Exists(pathForBackup))
                            {
                                Directory.CreateDirectory(pathForBackup);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(MultiLang.TR.Translate("AQnrWg-47","Failed to create a temp folder for the server configuration"), ex);
                        }
                        chooseConfigComboBox.Items.Add(new ConfigItem(MultiLang.TR.Translate("AQnrWw-48", "Download from the server"), ConfigSource.Server, pathForBackup));
				    }

					// The folder name is passed through Translate, so the folder that is looked up
					// depends on the UI language; the "Configs" name is tried when that folder is
					// absent.
					string configurationFolder = Path.Combine(Application.StartupPath, MultiLang.TR.Translate("AQnrXA-49","Configurations"));
					if (!Directory.Exists(configurationFolder))
					{
						configurationFolder = Path.Combine(Application.StartupPath, @"Configs"); //Support old name
					}
					if (Directory.Exists(configurationFolder))
					{
						string[] paths = Directory.GetDirectories(configurationFolder);
						foreach (string path in paths)
						{
							chooseConfigComboBox.Items.Add(new ConfigItem("", ConfigSource.Folder, path));
						}
					}

					// The count is at least one here because entry 0 was added first, so this
					// selects the no-configuration entry rather than a discovered folder.
					int itemsCount = chooseConfigComboBox.Items.Count;

					if (itemsCount > 0)
					{
						chooseConfigComboBox.SelectedIndex = 0;
					}

					// Added after the selection is made, so the "select configuration" entry is
					// listed last and is not preselected.
					chooseConfigComboBox.Items.Add(new ConfigItem(_strSelectConfiguration, ConfigSource.Folder, null));
				}
				else
				{
					chooseConfigComboBox.Items.Add(new ConfigItem(null, ConfigSource.Folder, _strPath));
					chooseConfigComboBox.Items.Add(new ConfigItem(_strSelectConfiguration, ConfigSource.Folder, null));
				}
				return;
			}
		}

		private void button2_Click(Object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// The timer is stopped while Setup runs and is restarted in finally, even when Setup
		/// throws. An exception is written to the log only when logging is initialized; otherwise
		/// it is dropped silently.
		/// </summary>
		private void button1_Click(Object sender, EventArgs e)
		{
			try
			{
				this.timer1.Enabled = false;

				Setup();
			}
			catch (Exception exc)
			{
				if (Log.IsInitialized)
                {
                    Log.Write(exc);
                }
			}
			finally
			{
				this.timer1.Enabled = true;
			}
		}

		string FormatWebServiceAddress(bool withZ)
		{
			string text = this.webServiceUrlTextBox.Text;
			if (text.IndexOf('/') < 0)
			{
				if (text.IndexOf(':') < 0 && this.defaultPort != "")
				{
					text = string.Format("{0}:{1}", text, this.defaultPort);
				}
				text = string.Format("http://{0}/ZalvaVik/DataStorage.asmx", text);
			}

			if (withZ && this.gzipBox.Checked)
			{
				//make a special address to use to compress data
				if (text.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				{
					text = "z" + text;
				}
			}
			return text;
		}

        #endregion



		/// <summary>
		/// Uses the files-path copy of ZalvaVik.exe.config, or the copy beside the executable when
		/// the first does not exist. It throws when the connection-check interval is invalid. It
		/// returns false without saving when the user declines a document-path warning or the SD
		/// card root is missing. It returns true only after SaveDocument.
		/// </summary>
		bool SaveAppSettings(System.Devices.RemoteDevice rapi)
		{

			string configFileName = Path.Combine(GetFilesPath(), @"ZalvaVik.exe.config");
			if (!File.Exists(configFileName))
			{
				configFileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @"ZalvaVik.exe.config");
			}

			Special.Configuration.ConfigurationFile config = new Special.Configuration.ConfigurationFile(configFileName);

			{
				// The interval must parse as an int and must not be zero; negative numbers pass.
				// On failure the box is focused and selected, and the localized error is thrown
				// before anything is written to the file.
				int checkConnectionInterval = 0;
				try
				{
					checkConnectionInterval = Convert.ToInt32(this.checkConnectionBox.Text);
					if (checkConnectionInterval == 0)
                     throw new Exception();
				}
				catch
				{
					checkConnectionBox.Focus();
					checkConnectionBox.SelectAll();
					throw new Exception(MultiLang.TR.Translate("AQnrcA-50","Incorrect number of seconds to test the connection."));
				}
			}

			// Stores the lowercase two-letter language of the current thread's UI culture.
			config.AppSettings["culture"] = System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName.ToLower();

			// An empty value is saved when checkBox1 is checked. LoadAppSettings checks that box
			// again when it reads a value that is not a number.
			string syncVal = "";
			if (!checkBox1.Checked)
			{
				syncVal = syncOnlineBox.Value.ToString();
			}

			// withZ is true, so the stored address can carry the compression "z" prefix.
			string webServiceAddress = this.FormatWebServiceAddress(true);
			config.AppSettings["webService"] = webServiceAddress;
			try
			{
				int index = webServiceAddress.LastIndexOf("/");
				string updateServiceAddress = webServiceAddress.Substring(0, index) + "/UpdateService.asmx";
				config.AppSettings["updateService"] = updateServiceAddress;
			}
			catch
			{
			}


			// applicationId is written only in AppId mode and only for an instance that can still
			// be found; any failure while looking it up is ignored.
			if (this._mode == Mode.AppId)
			{
				try
				{
					ConfigItem item = (ConfigItem)chooseConfigComboBox.SelectedItem;
					if (!string.IsNullOrEmpty(item.AppInstanceId))
					{
						AppsManager manager = new AppsManager();
						AppInstance instance = manager.FindById(item.AppInstanceId);
						if (instance != null)
						{
							config.AppSettings["applicationId"] = instance.Id;
						}

					}
				}
				catch
				{
				}
			}


			// Creates the network section when the file has none. The same cSect variable is
			// reused below for the keys section.
			Special.Configuration.ConfigurationFile.ConfigurationSettingsSection cSect;
			if (!config.Sections.TryGetValue("network", out cSect))
			{
				cSect = new Special.Configuration.ConfigurationFile.ConfigurationSettingsSection("network");
				config.Sections.Add(cSect.Name, cSect);
			}
			cSect["domainUser"] = this.userTextBox.Text;
			cSect["userPassword"] = this.pswdTextBox.Text;
			cSect["domain"] = this.domainTextBox.Text;
			cSect["proxy"] = this.proxyTextBox.Text;
			// Saved as raw text; it was already validated as a non-zero integer above.
			cSect["checkConnectionInterval"] = this.checkConnectionBox.Text;
			cSect["beginCheckConnectionDelay"] = this.delayConnectionBox.Value.ToString();

			if (this.gzipBox.Checked)
			{
				cSect["useCompression"] = "true";
			}
			else
			{
				cSect["useCompression"] = "false";
			}

			if (!config.Sections.TryGetValue("keys", out cSect))
			{
				cSect = new Special.Configuration.ConfigurationFile.ConfigurationSettingsSection("keys");
				config.Sections.Add(cSect.Name, cSect);
			}
			cSect["blockWindowHotKey"] = this.blockWindowBox.Text;
			cSect["escapeKey"] = this.escComboBox.Text;
			cSect["enterKey"] = this.enterComboBox.Text;
			cSect["changeUserKey"] = this.changeUserBox.Text;

			config.AppSettings["onlineSyncInterval"] = syncVal;

			config.AppSettings["syncTime"] = this.syncTimeBox.Checked.ToString();

			config.AppSettings["blockMode"] = this.blockBox.Checked.ToString();

			config.AppSettings["wakeuphandling"] = this.wakeuphandling.ToString();

			// The default location is stored as an empty documentsPath. When the device has a
			// recommended path, the user must confirm with Yes or the save is abandoned.
			if (this.defaultPathButton.Checked)
			{
				if (!string.IsNullOrEmpty(recommendedDocPath))
				{
					string strQuest = MultiLang.TR.Translate("AQnruA-51","For your mobile device model, it is recommended to store documents on an SD card! You have opted for \"Documents\" within the program installation folder! This may cause incorrect program operation if a large inventory or large documents are used. Continue installation anyway?");
                    Log.Write(strQuest);
					DialogResult res = MessageBox.Show(
						this,
						strQuest,
						this.Text,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Stop);
					if (res != DialogResult.Yes)
					{
						return false;
					}
				}

				config.AppSettings["documentsPath"] = "";
			}
			else
			{
				string docPath = this.whdocsBox.Text;
				if (!string.IsNullOrEmpty(recommendedDocPath))
				{
					// The comparison is trimmed and case-insensitive, so "\SD\Docs " matches
					// "\sd\docs".
					if (docPath.Trim().ToLower() != recommendedDocPath.Trim().ToLower())
					{
						string strQuest = string.Format(MultiLang.TR.Translate("AQnrwQ-52","For your mobile device model, it is recommended to store documents on an SD card! You have chosen another path ({0})! This may cause incorrect program operation if a large inventory or large documents are used. Continue installation anyway?"), docPath);
                        Log.Write(strQuest);
						DialogResult res = MessageBox.Show(
							this,
							strQuest,
							this.Text,
							MessageBoxButtons.YesNo,
							MessageBoxIcon.Stop);
						if (res != DialogResult.Yes)
						{
							return false;
						}
					}
				}

				// The first segment after the leading backslash names the storage root. For
				// example, "\SD\Docs" splits into "", "SD", "Docs" and gives root "\SD", which
				// must exist on the device. A path without a backslash yields one part and skips
				// this check.
				string[] partsPath = docPath.Split('\\');
				if (partsPath.Length > 1)
				{
					string root = @"\" + partsPath[1];
					if (!rapi.DeviceFileExists(root))
					{
						string strErr = string.Format(MultiLang.TR.Translate("AQnryQ-53",@"SD card not installed or root path {0} does not exist! Insert an SD card or choose another location to store documents on the mobile device."), root);
                        Log.Write(strErr);
						MessageBox.Show(this, strErr, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
						return false;
					}
				}

				config.AppSettings["documentsPath"] = this.whdocsBox.Text;
			}

			// The next four values are not edited on this form. They pass through unchanged from
			// the last LoadAppSettings.
			config.AppSettings["folderBasedExchange"] = this.folderBasedExchangeVal;

			config.AppSettings["storageMemoryAllocation"] = this.storageMemoryAllocationVal;

			config.AppSettings["memoryWarnings"] = this.memoryWarnings;

			config.AppSettings["screenMode"] = this.screenMode;

			// Index 0 saves an empty osVersion and keeps the network name. Index 1 saves the
			// selected text with the network name. Any later index clears the network name.
			// LoadAppSettings maps "ce"/"wince" back to index 2 and other values to index 1.
			if (this.versionBox.SelectedIndex == 0)
			{
				config.AppSettings["osVersion"] = "";
				config.AppSettings["networkName"] = this.networkNameBox.Text;
			}
			else
			{
				config.AppSettings["osVersion"] = this.versionBox.SelectedItem.ToString();

				if (this.versionBox.SelectedIndex == 1)
				{
					config.AppSettings["networkName"] = this.networkNameBox.Text;
				}
				else
				{
					config.AppSettings["networkName"] = "";
				}
			}

			config.AppSettings["playSounds"] = this.soundsBox.Checked.ToString();

			// -1 marks vibration as off; LoadAppSettings reads -1 back as an unchecked box.
			if (!this.vibrateBox.Checked)
			{
				config.AppSettings["vibrateNumber"] = "-1";
			}
			else
			{
				config.AppSettings["vibrateNumber"] = this.vibrateDeviceBox.Value.ToString();
			}

			config.AppSettings["processLog"] = this.processLogBox.Checked.ToString();

			if (this.kioskBox.Checked)
			{
				config.AppSettings["kiosk"] = "true";
			}
			else
			{
				config.AppSettings["kiosk"] = "false";
			}

			if (this.nomenuBox.Checked)
			{
				config.AppSettings["nomenu"] = "true";
			}
			else
			{
				config.AppSettings["nomenu"] = "false";
			}

			if (this.autorunBox.Checked)
			{
				config.AppSettings["autorun"] = "true";
			}
			else
			{
				config.AppSettings["autorun"] = "false";
			}

			config.AppSettings["connectionType"] = this.connectionType;

			// These two keys are written only when the form holds a value, so an empty field
			// leaves whatever the file already has.
			if (!string.IsNullOrEmpty(this.checkAfterSave))
			{
				config.AppSettings["checkaftersave"] = this.checkAfterSave;
			}

			if (!string.IsNullOrEmpty(this.askAboutAutorun))
			{
				config.AppSettings["askAboutAutorun"] = this.askAboutAutorun;
			}

            // Merges the sections collected by LoadAppSettings into the file: the local ones
            // first, then the device ones.
            foreach (var cSect2 in this.differentSections)
            {
                config.Join(cSect2);
            }

            foreach (var cSect2 in this.differentDeviceSections)
            {
                config.Join(cSect2);
            }


			config.SaveDocument();

			return true;
		}

		/// <summary>
		/// Creates the attribute only when the node lacks it, then sets the value. xmlDoc must be
		/// the node's owner document, because XmlAttributeCollection refuses an attribute created
		/// by a different document.
		/// </summary>
		void AssignAttributeValue(System.Xml.XmlDocument xmlDoc, XmlNode node, string attrName, string attrValue)
		{
			XmlAttribute attr = node.Attributes[attrName];
			if (attr == null)
			{
				attr = xmlDoc.CreateAttribute(attrName);
				node.Attributes.Append(attr);
			}
			attr.Value = attrValue;
		}

        /// <summary>
        /// Starts by clearing and hiding the server address list. It fills the list only in AppId
        /// mode, when the selected entry has an instance id and that instance's cached settings
        /// have both ServerMode and LocalServerMode set.
        /// </summary>
        void FillAdressBox(Special.Configuration.ConfigurationFile config)
		{
			this.msServerIpBox.Visible = false;
			this.msIpLabel.Visible = false;
			this.msServerIpBox.Items.Clear();
			this.msServerIpBox.Text = string.Empty;

			ConfigItem item = this.chooseConfigComboBox.SelectedItem as ConfigItem;
			if (item == null || string.IsNullOrEmpty(item.AppInstanceId) || this._mode != Mode.AppId)
			{
				return;
			}

			AppsManager manager = new AppsManager();
			AppInstance instance = manager.FindById(item.AppInstanceId);
			AppInstanceSettings settings = instance.CacheSettings;

			if (!settings.ServerMode)
			{
				return;
			}

			if (settings.LocalServerMode)
			{
				// Selects the first added address that starts with "192.168.", "10." or "172."
				// (any 172 address matches). It stays at -1, meaning no selection, when none of
				// them match.
				int indexToSelect = -1;
				IEnumerable<string> addresses = GetIPAdressesRealFirst();
				foreach (string ipNumber in addresses)
				{
					// Duplicate addresses are skipped, because the same IPv4 address can be
					// reported by several interfaces.
					if (!this.msServerIpBox.Items.Contains(ipNumber))
					{
						int newIndex = this.msServerIpBox.Items.Add(ipNumber);
						if (indexToSelect < 0)
						{
							if (ipNumber.StartsWith("192.168.") || ipNumber.StartsWith("10.") || ipNumber.StartsWith("172."))
							{
								indexToSelect = newIndex;
							}
						}
					}
				}
				this.msServerIpBox.SelectedIndex = indexToSelect;
				// The list is shown only when it does not hold exactly one address. A single
				// address stays hidden, and so does an empty list.
				if (this.msServerIpBox.Items.Count != 1)
				{
					this.msServerIpBox.Visible = true;
					this.msIpLabel.Visible = true;
				}
			}
		}

		/// <summary>
		/// Keeps interfaces that are up, are not loopback or tunnel, and report at least 10,000,000
		/// bit/s. Only IPv4 unicast addresses are collected. Interfaces whose name or description
		/// contains "virtual" are listed after all others. The result can contain duplicates.
		/// </summary>
		static IEnumerable<string> GetIPAdressesRealFirst()
		{
			List<string> result = new List<string>();
			List<string> virtualAddresses = new List<string>();
			List<string> realAddresses = new List<string>();

			NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
			foreach (NetworkInterface networkInterface in interfaces)
			{
				if (networkInterface.OperationalStatus == OperationalStatus.Up
					&& networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
					&& networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel
					&& networkInterface.Speed >= 10000000L)
				{
					if (networkInterface.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0
						|| networkInterface.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						IPInterfaceProperties virtualProperties = networkInterface.GetIPProperties();
						foreach (UnicastIPAddressInformation address in virtualProperties.UnicastAddresses)
						{
							if (address.Address.AddressFamily == AddressFamily.InterNetwork)
							{
								virtualAddresses.Add(address.Address.ToString());
							}
						}
					}
					else if (!networkInterface.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase))
					{
						IPInterfaceProperties properties = networkInterface.GetIPProperties();
						foreach (UnicastIPAddressInformation address in properties.UnicastAddresses)
						{
							if (address.Address.AddressFamily == AddressFamily.InterNetwork)
							{
								realAddresses.Add(address.Address.ToString());
							}
						}
					}
				}
			}

			result.AddRange(realAddresses);
			result.AddRange(virtualAddresses);
			return result;
		}

		/// <summary>
		/// An empty fileName picks the same default file as SaveAppSettings. Most keys change a
		/// control only when the file has a non-empty value, so missing keys leave the controls as
		/// they are. Exceptions: connectionType and storageMemoryAllocation are reset to empty,
		/// wakeuphandling is reset to true, and vibration is turned off.
		/// </summary>
		void LoadAppSettings(string fileName, bool forDevice)
		{
			if (string.IsNullOrEmpty(fileName))
			{
				fileName = Path.Combine(GetFilesPath(), @"ZalvaVik.exe.config");
				if (!File.Exists(fileName))
				{
					fileName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), @"ZalvaVik.exe.config");
				}
			}

			this.config = new Special.Configuration.ConfigurationFile(fileName);


			if (forDevice)
			{
				// The device list is cleared and rebuilt, but differentSections is never cleared,
				// so each non-device load adds to the sections collected by earlier loads.
				differentDeviceSections.Clear();
				foreach (var cSect in this.config.Sections.Values)
				{
					if (cSect != config.AppSettings)
					{
						this.differentDeviceSections.Add(cSect);
					}
				}
			}
			else
			{
				#region core sections save and exchange
				//Сохранить те, что не настраиваются среди доступных секций, чтоб не потерять их в следующий раз
				foreach (var cSect in this.config.Sections.Values)
				{
					if (cSect != config.AppSettings)
					{
						this.differentSections.Add(cSect);
					}
				}
				#endregion
			}

			// Runs after this.config is replaced, so the address list reflects the selection at
			// load time.
			FillAdressBox(config);

			Special.Configuration.ConfigurationFile.ConfigurationSettingsSection s;
			if (config.Sections.TryGetValue("network", out s))
			{
				if (!string.IsNullOrEmpty(s["domainUser"]))
				{
					this.userTextBox.Text = s["domainUser"];
				}
				if (!string.IsNullOrEmpty(s["userPassword"]))
				{
					this.pswdTextBox.Text = s["userPassword"];
				}
				if (!string.IsNullOrEmpty(s["domain"]))
				{
					this.domainTextBox.Text = s["domain"];
				}
				if (!string.IsNullOrEmpty(s["proxy"]))
				{
					this.proxyTextBox.Text = s["proxy"];
				}
				if (!string.IsNullOrEmpty(s["checkConnectionInterval"]))
				{
					this.checkConnectionBox.Text = s["checkConnectionInterval"];
				}
				else
				{
					// Only the interval has a default, 7 seconds, and it applies only when the
					// network section exists.
					this.checkConnectionBox.Text = "7";
				}

				// A delay that cannot be converted, or that is outside the box's range, is ignored
				// and the current value kept.
				if (!string.IsNullOrEmpty(s["beginCheckConnectionDelay"]))
				{
					try
					{
						this.delayConnectionBox.Value = Convert.ToDecimal(s["beginCheckConnectionDelay"]);
					}
					catch
					{
					}
				}
			}
			if (config.Sections.TryGetValue("keys", out s))
			{
				if (!string.IsNullOrEmpty(s["blockWindowHotKey"]))
				{
					this.blockWindowBox.Text = s["blockWindowHotKey"];
				}
				// Unlike the other keys, the escape and enter boxes are cleared when the file has
				// no value.
				if (!string.IsNullOrEmpty(s["escapeKey"]))
				{
					this.escComboBox.Text = s["escapeKey"];
				}
				else
				{
					this.escComboBox.Text = "";
				}
				if (!string.IsNullOrEmpty(s["enterKey"]))
				{
					this.enterComboBox.Text = s["enterKey"];
				}
				else
				{
					this.enterComboBox.Text = "";
				}
				if (!string.IsNullOrEmpty(s["changeUserKey"]))
				{
					this.changeUserBox.Text = s["changeUserKey"];
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["networkName"]))
			{
				networkNameBox.Text = config.AppSettings["networkName"];
			}

			if (!string.IsNullOrEmpty(config.AppSettings["folderBasedExchange"]))
			{
				this.folderBasedExchangeVal = config.AppSettings["folderBasedExchange"];
			}

			if (!string.IsNullOrEmpty(config.AppSettings["storageMemoryAllocation"]))
			{
				this.storageMemoryAllocationVal = config.AppSettings["storageMemoryAllocation"];
			}
			else
			{
				this.storageMemoryAllocationVal = string.Empty;
			}

			if (!string.IsNullOrEmpty(config.AppSettings["memoryWarnings"]))
			{
				this.memoryWarnings = config.AppSettings["memoryWarnings"];
			}

			if (!string.IsNullOrEmpty(config.AppSettings["screenMode"]))
			{
				this.screenMode = config.AppSettings["screenMode"];
			}

			if (!string.IsNullOrEmpty(config.AppSettings["onlineSyncInterval"]))
			{
				string syncVal = config.AppSettings["onlineSyncInterval"];
				try
				{
					// Setting a NumericUpDown Value outside its range throws, so an out-of-range
					// number also ends up checking checkBox1, just like text that is not a number.
					syncOnlineBox.Value = Convert.ToDecimal(syncVal);
					this.checkBox1.Checked = false;
				}
				catch
				{
					this.checkBox1.Checked = true;
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["blockMode"]))
			{
				try
				{
					this.blockBox.Checked = Convert.ToBoolean(config.AppSettings["blockMode"]);
				}
				catch
				{
				}
			}

			// Wake-up handling defaults to true when the key is missing or cannot be parsed as a
			// boolean.
			this.wakeuphandling = true;
			if (!string.IsNullOrEmpty(config.AppSettings["wakeuphandling"]))
			{
				try
				{
					this.wakeuphandling = Convert.ToBoolean(config.AppSettings["wakeuphandling"]);
				}
				catch
				{
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["syncTime"]))
			{
				try
				{
					this.syncTimeBox.Checked = Convert.ToBoolean(config.AppSettings["syncTime"]);
				}
				catch
				{
				}
			}

			// The default-path option is selected only when no documentsPath is stored.
			this.whdocsBox.Text = config.AppSettings["documentsPath"];
			this.defaultPathButton.Checked = string.IsNullOrEmpty(this.whdocsBox.Text);

			if (!string.IsNullOrEmpty(config.AppSettings["osVersion"]))
			{
				string val = config.AppSettings["osVersion"];
				if (string.IsNullOrEmpty(val))
				{
					this.versionBox.SelectedIndex = 0;
				}
				else
				{
					// "ce" or "wince", in any case, selects index 2; any other stored value
					// selects index 1, mirroring how SaveAppSettings writes osVersion.
					if (0 == string.Compare(val, "ce", true) ||
						0 == string.Compare(val, "wince", true))
					{
						this.versionBox.SelectedIndex = 2;
					}
					else
					{
						this.versionBox.SelectedIndex = 1;
					}
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["playSounds"]))
			{
				try
				{
					this.soundsBox.Checked = Convert.ToBoolean(config.AppSettings["playSounds"]);
				}
				catch
				{
				}
			}

			// -1 or any conversion or range failure turns vibration off. A missing key also resets
			// the count to the box's minimum.
			if (!string.IsNullOrEmpty(config.AppSettings["vibrateNumber"]))
			{
				try
				{
					decimal value = Convert.ToDecimal(config.AppSettings["vibrateNumber"]);
					if (value == -1)
					{
						this.vibrateBox.Checked = false;
					}
					else
					{
						this.vibrateDeviceBox.Value = value;
						this.vibrateBox.Checked = true;
					}
				}
				catch
				{
					this.vibrateBox.Checked = false;
				}
			}
			else
			{
				this.vibrateBox.Checked = false;
				this.vibrateDeviceBox.Value = this.vibrateDeviceBox.Minimum;
			}

			if (!string.IsNullOrEmpty(config.AppSettings["processLog"]))
			{
				try
				{
					this.processLogBox.Checked = Convert.ToBoolean(config.AppSettings["processLog"]);
				}
				catch
				{
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["kiosk"]))
			{
				// Only "true", in any case, checks the box; any other non-empty text unchecks it.
				// The same holds for nomenu and autorun.
				if (config.AppSettings["kiosk"].ToLower() == "true")
				{
					this.kioskBox.Checked = true;
				}
				else
				{
					this.kioskBox.Checked = false;
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["nomenu"]))
			{
				if (config.AppSettings["nomenu"].ToLower() == "true")
				{
					this.nomenuBox.Checked = true;
				}
				else
				{
					this.nomenuBox.Checked = false;
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["autorun"]))
			{
				if (config.AppSettings["autorun"].ToLower() == "true")
				{
					this.autorunBox.Checked = true;
				}
				else
				{
					this.autorunBox.Checked = false;
				}
			}

			if (!string.IsNullOrEmpty(config.AppSettings["connectionType"]))
			{
				string val = config.AppSettings["connectionType"];
				this.connectionType = val;
			}
			else
			{
				this.connectionType = "";
			}

			if (!string.IsNullOrEmpty(config.AppSettings["checkaftersave"]))
			{
				this.checkAfterSave = config.AppSettings["checkaftersave"];
			}

			if (!string.IsNullOrEmpty(config.AppSettings["askAboutAutorun"]))
			{
				this.askAboutAutorun = config.AppSettings["askAboutAutorun"];
			}
		}

		/// <summary>
		/// Returns an empty string when the root value is empty. A value starting with HKLM is read
		/// from the device's local-machine registry. Any other value is returned as a literal path.
		/// </summary>
		string GetRootDrive(string configFileName, System.Devices.RemoteDevice rapi)
		{
			string strVal = GetConfigAttr(configFileName, "root");
			if (string.IsNullOrEmpty(strVal))
			{
				return string.Empty;
			}

			if (strVal.StartsWith(HKLM))
			{
				System.Devices.RemoteDevice.DeviceRegistryKey key = rapi.DeviceRegistryLocalMachine;
				// The text after HKLM is split on '\': the last part is the value name and the
				// rest is the key path. For example, "Software\App\Root" gives key "Software\App"
				// and value "Root". Fewer than two parts cannot name both, so a warning is shown.
				string[] parts = strVal.Substring(HKLM.Length).Split('\\');
				if (parts.Length < 2)
				{
					MessageBox.Show(
						this,
						string.Format(MultiLang.TR.Translate("AQnsVQ-54","RootDrive. Wrong path to the registry key value {0}"), strVal),
						MultiLang.TR.Translate("AQnqkQ-31","Warning"));
					return string.Empty;
				}

				string subValueName = parts[parts.Length - 1];
				System.Text.StringBuilder strBuilder = new StringBuilder();
				for (int i = 0; i < parts.Length - 1; i++)
				{
					strBuilder.Append(parts[i] + "\\");
				}

				// Each part was appended with a trailing '\', so the final separator is dropped
				// here.
				string subKeyName = strBuilder.ToString(0, strBuilder.Length - 1);
				System.Devices.RemoteDevice.DeviceRegistryKey subKey = key.OpenSubKey(subKeyName);
				if (subKey != null)
				{
					// A missing value yields the empty default. A non-string value becomes null
					// through "as". Either way the warning is shown, and that empty or null result
					// is returned.
					string value = subKey.GetValue(subValueName, string.Empty) as string;
					if (string.IsNullOrEmpty(value))
					{
						MessageBox.Show(
							this,
							MultiLang.TR.Translate("AQnsYA-55","RootDrive. Wrong registry variable name. Value not found") + subValueName,
							MultiLang.TR.Translate("AQnqkQ-31","Warning"));
					}
					return value;
				}


				MessageBox.Show(
					this,
					MultiLang.TR.Translate("AQnsZQ-56","RootDrive. Wrong registry key name. Key not found") + subKeyName,
					MultiLang.TR.Translate("AQnqkQ-31","Warning"));
				return string.Empty;
			}

			return strVal;
		}

	}
}
