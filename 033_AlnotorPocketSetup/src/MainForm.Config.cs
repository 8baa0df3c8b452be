/*
 * Prepares a connected mobile device over a RemoteDevice connection: it builds folder paths on the
 * device, reads and clears the app's install path in the device registry, and reads flags from
 * local XML config files. It also applies the `<files>` and `<registry>` sections of those files,
 * installs .NET CF resources by starting an external program with .ini arguments, and reboots the
 * device. Config processing copies files first, then reads the device install path with
 * GetRemoteAppPath, so `{%INSTALL ROOT%}` in registry strings expands to the value present after
 * the copy. Form fields such as alternativeFramework, installResources, commonInstallResources and
 * bytesInSec are set here for use elsewhere in the form.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using Special.Configuration;
using System.Collections;
using Alnotor.Common;
using System.Threading;
using System.Text;
using System.Management;
using System.Runtime.InteropServices;
using Alnotor.Infrastructure;
using Alnotor.DataCollection.Tasks.Plugin.TaskDeviceCommands;
using System.Devices;
using MultiLang;

namespace Alnotor.PocketSetup
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Creates the path on the mobile device folder by folder.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="rapi"></param>
		/// <returns></returns>
		string CreateTerminalPath(string path, RemoteDevice rapi)
		{
			// The trimmed path must be absolute on the device. For example, "\Storage Card\Data"
			// splits into "", "Storage Card" and "Data", and each growing prefix is then created
			// if it is missing.
			string mdbPath = path.Trim();

			// Путь должен начинаться со слеша.
			if (!mdbPath.StartsWith(@"\"))
			{
				throw new Exception(string.Format(TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), mdbPath));
			}

			// Splitting on backslashes keeps empty parts. For example, @"\a\\b\" gives "", "a",
			// "", "b", "", and the empty ones are skipped below, so the result is "\a\b".
			string[] pathParts = mdbPath.Split('\\');

			if (pathParts.Length < 2)
			{
				throw new Exception(string.Format(TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), mdbPath));
			}

			if (pathParts[0] != "")
			{
				throw new Exception(string.Format(TR.Translate("AQn16w-96", "Wrong data storage path: {0}"), mdbPath));
			}

			string currentDirectory = "";
			// The loop starts at 1 because part 0 is the empty text before the leading slash. Each
			// folder is checked with DeviceFileExists before CreateDirectory, so folders that
			// already exist are left alone.
			for (int i = 1; i < pathParts.Length; i++)
			{
				if (pathParts[i].Trim() == "")
				{
					continue; // Пропустить путики вроде "\\"
				}

				currentDirectory += @"\" + pathParts[i].Trim();
				if (!rapi.DeviceFileExists(currentDirectory))
				{
					try
					{
						rapi.CreateDirectory(currentDirectory);
					}
					catch (Exception exc)
					{
						// The device error is wrapped with the folder that failed, and any folders
						// created earlier in the loop stay on the device.
						throw new Exception(
							string.Format(TR.Translate("AQn18A-97", "Failed to create folder {0} on the mobile device"), currentDirectory), exc);
					}
				}
			}

			// The returned path is rebuilt from trimmed parts with no trailing slash. For the
			// input "\", the split gives "", "", every part is skipped, and the method returns "".
			return currentDirectory;
		}

		/// <summary>
		/// Returns the path to ZalvaVik on a mobile device.
		/// It is read in the registry of mobile device in SOFTWARE\Apps\Alnotor ZalvaVik hive.
		/// </summary>
		/// <param name="rapi"></param>
		/// <returns></returns>
		string GetRemoteAppPath(RemoteDevice rapi)
		{
			try
			{
				// The key is only opened for reading and is disposed by the using block. A missing
				// key gives "" rather than null.
				using (RemoteDevice.DeviceRegistryKey keyApp = rapi.DeviceRegistryLocalMachine.OpenSubKey(
					@"SOFTWARE\Apps\Alnotor ZalvaVik"))
				{
				if (keyApp == null)
				{
					return "";
				}

				string remoteAppPath = "";
				try
				{
					// ProgDir is tried first and InstallDir is the fallback. Because of the `as
					// string` cast, a stored value that is not a string becomes null, so the
					// result can be null as well as "". This is why callers check for both.
					remoteAppPath = keyApp.GetValue("ProgDir", "") as string;
				}
				catch
				{
				}

				if (string.IsNullOrEmpty(remoteAppPath))
				{
					remoteAppPath = keyApp.GetValue("InstallDir", "") as string;
				}

				return remoteAppPath;
				}
			}
			catch
			{
				// Any failure while opening the registry is reported as "", the same result as an
				// install path that is not set.
				return "";
			}
		}

		/// <summary>
		/// Cleans the application installation path. This is done to avoid conflict if ZalvaVik
		/// installed in a different folder for some reason.
		/// </summary>
		/// <param name="rapi"></param>
		void EmptyRemoteAppPath(RemoteDevice rapi)
		{
			try
			{
				// Each value is deleted in its own try, so a missing ProgDir does not stop
				// InstallDir from being deleted. Afterwards GetRemoteAppPath finds neither value
				// until something writes them again.
				RemoteDevice.DeviceRegistryKey keyApp
					= rapi.DeviceRegistryLocalMachine.OpenSubKey(@"SOFTWARE\Apps\Alnotor ZalvaVik");

				if (keyApp == null)
				{
					return;
				}

				try
				{
					keyApp.DeleteValue("ProgDir");
				}
				catch
				{
				}

				try
				{
					keyApp.DeleteValue("InstallDir");
				}
				catch
				{ }
			}
			catch
			{
			}
		}

		/// <summary>
		/// Получить размер каждого файла в папке и его имя.
		/// </summary>
		/// <param name="rapi"></param>
		/// <param name="table"></param>
		/// <param name="folder"></param>
		private void FillSizeTable(RemoteDevice rapi, IDictionary table, string folder)
		{
			// The walk is recursive over the device folder. The table maps each file's size, as a
			// ulong, to the bare file name without its folder. When two files have the same size,
			// the later one replaces the earlier name.
			string[] files = rapi.GetFiles(folder, "*.*");
			foreach (string file in files)
			{
				string path = System.IO.Path.Combine(folder, file);
				FileAttributes attr = rapi.GetFileAttributes(path);

				if ((attr & FileAttributes.Directory) == FileAttributes.Directory)
				{
					// папка рекурсивно
					FillSizeTable(rapi, table, path);
				}
				else
				{
					// файл
					ulong length = rapi.GetFileSize(path);
					// The key is a boxed ulong, so lookups must also use ulong; a boxed long of
					// the same number would not match the entry.
					table[length] = file;
				}
			}
		}

		/// <summary>
		/// Проверить размеры файлов в папке на компьютере и записать в список с какого устройства они взялись,
		/// либо, что такой файл не найден.
		/// </summary>
		/// <param name="sizes">Устройство.</param>
		/// <param name="badFiles">Плохие.</param>
		/// <param name="goodFiles">Хорошие.</param>
		/// <param name="cabOutputDir">Проверяемая папка.</param>
		private void CheckExtractedFiles(IDictionary sizes, ArrayList badFiles, ArrayList goodFiles, string cabOutputDir)
		{
			// Each local extracted file is matched against the device size table by length only,
			// and the names are not compared.
			String[] files = Directory.GetFiles(cabOutputDir, "*.*");
			foreach (string file in files)
			{
				FileInfo fi = new FileInfo(file);

				if ((fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
				{
					// папка рекурсивно
					CheckExtractedFiles(sizes, badFiles, goodFiles, fi.FullName);
				}
				else
				{
					// файл
					// Проверим четыре байта на MSCE (таких файлов быть не должно)
					byte[] buff = new byte[4];
					// The first four bytes are read as ASCII. A file shorter than four bytes
					// leaves the rest of the buffer zero, so it cannot equal "MSCE".
					string mscTest = null;
					using (FileStream fs = new FileStream(file, FileMode.Open))
					{
						fs.Read(buff, 0, 4);
					}
					mscTest = Encoding.ASCII.GetString(buff);
					// Files starting with "MSCE" go into neither list.
					if (mscTest == "MSCE")
					{
						// не добавлять MSCE файлы	
					}
					else
					{
						// The cast to ulong matches the key type written by FillSizeTable. On a
						// match, the good list records the device-side name with the local length;
						// otherwise the bad list records the local name.
						if (!sizes.Contains((ulong)fi.Length))
						{
							badFiles.Add(string.Format("{0} ({1} байт)", fi.Name, fi.Length));
						}
						else
						{
							string name = sizes[(ulong)fi.Length] as string;
							goodFiles.Add(string.Format("{0} ({1} байт)", name, fi.Length));
						}
					}
				}
			}
		}

		/// <summary>
		/// Перезагрузить устройство.
		/// </summary>
		private void Reboot()
		{
			try
			{
				// Reboot runs ITReboot from the DLL at the fixed \Windows path with an empty input
				// buffer, whichever path CopyItsUtils chose.
				using (RemoteDeviceManager rdm = new RemoteDeviceManager())
				{
					IntPtr result;
					rdm.Invoke("\\Windows\\ItsUtils.dll", "ITReboot", new byte[0], out result);
				}
			}
			catch (Exception exc)
			{
				// When the base exception is a COM error with that one error code, nothing is
				// shown. Any other failure, COM or not, shows the manual-reboot message.
				if (exc.GetBaseException().GetType() == typeof(COMException))
				{
					ExternalException e = (ExternalException)exc.GetBaseException();
					if (e.ErrorCode != -2147014843)
					{
						// операция завершилась неудачно
						// -2147014843 Login attempt FAILED.
						// ignored
						MessageBox.Show(this,
							TR.Translate("AQn0sg-79", "Failed to automatically reboot the mobile device. Do it manually."),
							this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					MessageBox.Show(this,
						TR.Translate("AQn0sg-79", "Failed to automatically reboot the mobile device. Do it manually."),
						this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// reboot_done
		/// </summary>
		/// <param name="result"></param>
		private void OnRebootFinished(IAsyncResult result)
		{
			// Called when the asynchronous reboot completes; it only re-enables the setup button.
			this.setupButton.Enabled = true;
		}

		/// <summary>
		/// Копирует ItsUtils.dll на устройство.
		/// </summary>
		/// <param name="dev"></param>
		/// <returns></returns>
		private string CopyItsUtils(RemoteDevice dev)
		{
			// The default device target is \Windows\ItsUtils.dll. When that file is not on the
			// device, the device root is used instead, and that chosen path is what the method
			// returns.
			string itsUtilsPath = @"\Windows\ItsUtils.dll";
			try
			{
				// На новых трудноперезаписуемых устройствах папка Windows отсутствует а ItsUtils запускается из корня, правим путь.
				if (!dev.DeviceFileExists(itsUtilsPath))
				{
					itsUtilsPath = @"\ItsUtils.dll";
				}

				// CodeBase is a file URI, so it is turned into a local path to find the folder
				// that holds the running assembly.
				string assemblyLocationUrl = GetType().Assembly.CodeBase;
				Uri url = new Uri(assemblyLocationUrl);
				assemblyLocationUrl = url.LocalPath;
				string localPath = Path.GetDirectoryName(assemblyLocationUrl);

				string testItsUtilsPath = Path.Combine(localPath, "itsutils.dl_");

				// The embedded resource is extracted to itsutils.dl_ next to the assembly only
				// when that file is missing, so later runs reuse the extracted copy. The whole
				// stream is read with a single Read call.
				if (!File.Exists(testItsUtilsPath))
				{
					Stream fileStream = GetType().Assembly.GetManifestResourceStream("Alnotor.PocketSetup.DeviceFiles.itsutils.dl_");
					byte[] fileContent = new byte[fileStream.Length];
					fileStream.Read(fileContent, 0, (int)fileStream.Length);
					fileStream.Close();

					using (FileStream tempFile = new FileStream(testItsUtilsPath, FileMode.Create))
					{
						tempFile.Write(fileContent, 0, fileContent.Length);
						tempFile.Close();
					}
					// Пауза для разблокировки файла антивирусом...
					Thread.Sleep(500);
				}

				// The copy overwrites the file on the device. On any error the failure is logged
				// and the chosen device path is still returned.
				dev.CopyFileToDevice(testItsUtilsPath, itsUtilsPath, true);

			}
			catch (Exception exc)
			{
				Log.Write(TR.Translate("AQn2PQ-98", "CopyItsUtils failed"), exc);
			}
			return itsUtilsPath;
		}

		/// <summary>
		/// Returns the attribute value from the config file.
		/// If no file or attribute, returns empty line.
		/// </summary>
		/// <param name="configPath"></param>
		/// <param name="attrName"></param>
		/// <returns></returns>
		string GetConfigAttr(string configPath, string attrName)
		{
			// Only attributes of the root `<config>` element are read. A missing file, a missing
			// root, a missing attribute or any load error all give "".
			if (!File.Exists(configPath))
			{
				return "";
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(configPath);

				XmlElement root = doc["config"];
				if (root == null)
				{
					return "";
				}

				XmlAttribute attr = root.Attributes[attrName];

				if (attr == null)
				{
					return "";
				}

				return attr.Value;
			}
			catch
			{

			}
			return "";
		}

		/// <summary>
		/// Returns the attribute value from the config file. If no file or attribute, returns default value.
		/// </summary>
		/// <param name="configPath"></param>
		/// <param name="attrName"></param>
		/// <param name="defaultValue"></param>
		/// <returns></returns>
		bool GetConfigBoolAttr(string configPath, string attrName, bool defaultValue)
		{
			// For example, "True" gives true, "yes" makes bool.Parse throw so defaultValue is
			// returned, and an empty or missing attribute also returns defaultValue.
			string val = GetConfigAttr(configPath, attrName);
			if (string.IsNullOrEmpty(val))
			{
				return defaultValue;
			}

			try
			{
				return bool.Parse(val);
			}
			catch
			{
			}
			return defaultValue;
		}

		/// <summary>
		/// Возвращает требуется ли перезагрузка после установки (некоторых файлов и драйверов).
		/// reboot 'true' z config файла.
		/// </summary>
		/// <param name="configPath"></param>
		/// <returns></returns>
		private bool NeedReboot(string configPath)
		{
			// Reads the root `reboot` attribute. A missing file, root or attribute, or text that
			// bool.Parse rejects, all give false.
			if (!File.Exists(configPath))
			{
				return false;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(configPath);

				XmlElement root = doc["config"];
				if (root == null)
				{
					return false;
				}

				XmlAttribute attr = root.Attributes["reboot"];

				if (attr == null)
				{
					return false;
				}

				return bool.Parse(attr.Value);
			}
			catch
			{
			}

			return false;
		}

		/// <summary>
		/// Processes the specified configuration file.
		/// </summary>
		/// <param name="configPath"></param>
		/// <param name="rapi"></param>
		/// <param name="remoteAppPath"></param>
		/// <param name="localDbPath"></param>
		/// <param name="remoteDbPath"></param>
		/// <param name="form"></param>
		private void LoadConfigXml(string configPath, RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm form)
		{
			// Sets the alternativeFramework field, copies the `<files>` entries, then writes the
			// `<registry>` entries. A missing file or root returns without changing
			// alternativeFramework.
			if (!File.Exists(configPath))
			{
				return;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(configPath);

				XmlElement root = doc["config"];
				if (root == null)
				{
					return;
				}

				// alternativeframework
				XmlAttribute attrAF = root.Attributes["alternativeframework"];

				// A missing or empty attribute gives false. Any other text goes to bool.Parse, and
				// if that throws, the outer catch shows a message and both the files and registry
				// sections are skipped.
				if (attrAF == null || attrAF.Value == null || attrAF.Value == "")
				{
					alternativeFramework = false;
				}
				else
				{
					alternativeFramework = bool.Parse(attrAF.Value);
				}

				// FILES
				XmlElement xmlFiles = root["files"];
				try
				{
					if (xmlFiles != null)
					{
						// A copy failure is shown to the user but does not stop the registry
						// section below.
						CopyConfigFiles(xmlFiles, rapi, remoteAppPath, localDbPath, remoteDbPath, form);
					}
				}
				catch (Exception exErr)
				{
					Log.Write(TR.Translate("AQn2UA-99", "Error copying additional files"), exErr);
					MessageBox.Show(this,
						string.Format(
						TR.Translate("AQn2UQ-100", "Error copying additional files: {0}"
						), exErr.Message), this.Text);
				}

				//REGISTRY
				XmlElement xmlRegistry = root["registry"];
				if (xmlRegistry == null)
				{
					return;
				}

				// The device install path is read once, after the files were copied, and is used
				// to expand `{%INSTALL ROOT%}` in string values.
				string remoteAppPath2 = GetRemoteAppPath(rapi);

				foreach (XmlElement keyNode in xmlRegistry.ChildNodes)
				{
					// keyImportant starts as true, so an error raised before the `important`
					// attribute is read still shows a message.
					bool keyImportant = true;

					try
					{
						XmlAttribute attrKey = keyNode.Attributes["key"];
						if (attrKey == null)
						{
							continue;
						}

						string keyName = attrKey.Value;
						// The key is split at the first backslash. For example,
						// "HKEY_LOCAL_MACHINE\Software\X" gives hive "HKEY_LOCAL_MACHINE" and path
						// "Software\X", and with no backslash the whole text is the hive and the
						// path is empty.
						int slashIndex = keyName.IndexOf('\\');

						string keyHive;
						string keyPath;

						if (slashIndex == -1)
						{
							keyHive = keyName;
							keyPath = "";
						}
						else
						{
							keyHive = keyName.Substring(0, slashIndex);
							keyPath = keyName.Substring(slashIndex + 1);
						}

						XmlAttribute attrKeyReq
							= keyNode.Attributes["important"];

						// Only "false", in any letter case, turns off the message. The error is
						// still logged either way.
						if (attrKeyReq != null && attrKeyReq.Value != null && attrKeyReq.Value.ToLower() == "false")
						{
							keyImportant = false;
						}

						RemoteDevice.DeviceRegistryKey rootKey = null;
						// Hive names must match these four full names exactly and
						// case-sensitively. Anything else throws, which skips only this key.
						if (keyHive == "HKEY_CLASSES_ROOT")
						{
							rootKey = rapi.DeviceRegistryClassesRoot;
						}
						else if (keyHive == "HKEY_CURRENT_USER")
						{
							rootKey = rapi.DeviceRegistryCurrentUser;
						}
						else if (keyHive == "HKEY_LOCAL_MACHINE")
						{
							rootKey = rapi.DeviceRegistryLocalMachine;
						}
						else if (keyHive == "HKEY_USERS")
						{
							rootKey = rapi.DeviceRegistryUsers;
						}
						else
						{
							throw new ApplicationException(String.Format(TR.Translate("AQnrOA-42", "Unknown registry hive: '{0}'."), keyHive));
						}

						RemoteDevice.DeviceRegistryKey theKey = null;
						try
						{
							// An exception from CreateSubKey is swallowed here and shows up as a
							// null key, which then becomes the error below.
							theKey = rootKey.CreateSubKey(keyPath);
						}
						catch
						{
							// или уже есть
						}
						if (theKey == null)
						{
							throw new ApplicationException(string.Format(TR.Translate("AQn2eg-101", "Failed to create a registry key: '{0}'."), keyName));
						}

						// Each child element is one value and needs `name` and `value` attributes.
						// A missing attribute throws and stops the rest of this key's values, but
						// values already written stay.
						foreach (XmlElement valueNode in keyNode.ChildNodes)

						{
							XmlAttribute
								attrName,
								attrValue;
							attrName
								= valueNode.Attributes["name"];
							attrValue
								= valueNode.Attributes["value"];
							if (attrName == null)
							{
								throw new ApplicationException(TR.Translate("AQn2gw-102", "No 'name’ attribute."));
							}

							if (attrValue == null)
							{
								throw new ApplicationException(TR.Translate("AQn2hA-103", "No 'value’ attribute."));
							}

							string name = attrName.Value;
							string value = attrValue.Value;

							Type type = null;
							XmlAttribute attrType = valueNode.Attributes["type"];
							object o = null;
							// A "hexstring" type, in any case, becomes a byte array. Otherwise
							// Type.GetType looks up the name ignoring case, and an absent or
							// unresolved type falls back to string. The lookup needs a
							// namespace-qualified name: "System.Int32" with value "5" gives Int32
							// 5, while "Int32" alone stays a string.
							if (attrType != null && string.Compare(attrType.Value, "hexstring", true) == 0)
							{
								o = ConvertHexString(value);
							}
							else
							{
								if (attrType != null)
								{
									type = Type.GetType(attrType.Value, false, true);
								}
								if (type == null)
								{
									type = typeof(string);
								}
								o = Convert.ChangeType(value, type);
							}

							var enc = Encoding.GetEncoding("UTF-16");

							// In string values the install-root placeholder is expanded first. A
							// backtick then makes a string array, so "a`b" is written as the array
							// "a", "b".
							if (o is string)
							{
								string s = (string)o;
								if (remoteAppPath2 != null && remoteAppPath2 != string.Empty)
								{
									s = s.Replace("{%INSTALL ROOT%}", remoteAppPath2);
								}

								if (s.IndexOf("`") > -1)
								{
									string[] ss = s.Split('`');
									theKey.SetValue(name, ss);
								}
								else
								{
									theKey.SetValue(name, s);
								}
							}
							else if (o is Int32)
							{
								// Int32 values are unboxed before the call; byte arrays and any
								// other converted types go through the object overload.
								theKey.SetValue(name, (Int32)o);
							}
							else
							{
								theKey.SetValue(name, o);
							}
						}
						theKey.Dispose();
					}
					catch (Exception exReg)
					{
						// Every registry error is logged, but the message box appears only for
						// keys that are not marked unimportant.
						Log.Write(TR.Translate("AQn2iw-104", "Error writing data to mobile device registry"), exReg);
						if (keyImportant)
						{
							MessageBox.Show(this, string.Format(
							   TR.Translate("AQn2jA-105", "Error writing data to mobile device registry: {0}"), exReg.Message), this.Text);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// This outer catch covers XML loading and the alternativeframework parse, and the
				// rest of the file is not processed.
				MessageBox.Show(this, string.Format(
					TR.Translate("AQn2jQ-106", "Error processing an additional configuration file: {0}"), ex.Message), this.Text);
				return;
			}
		}

		/// <summary>
		/// Processing an additional ZalvaVik.exe.xml configuration file if it is in the application startup folder.
		/// </summary>
		private void LoadCommonConfigXml()
		{
			try
			{
				// When the file exists, installResources is set to true. The `installResources`
				// root attribute, if it equals "true" in any case, also sets
				// commonInstallResources.
				string fileName = Path.Combine(Application.StartupPath, "ZalvaVik.exe.xml");

				if (File.Exists(fileName))
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(fileName);
					XmlAttribute attr = doc.DocumentElement.Attributes["installResources"];

					installResources = true;

					if (attr != null && string.Compare(attr.Value, "true", true) == 0)
					{
						commonInstallResources = true;
					}
				}

				// This runs even when the file is absent, using whatever commonShowServerPath
				// already holds.
				ShowHideServerPath(commonShowServerPath);
			}
			catch (Exception ex)
			{
				// Errors are logged only when Log reports it is initialized; otherwise they are
				// dropped without any message.
				if (Log.IsInitialized)
				{
					Log.Write("LoadCommonConfigXml", ex);
				}
			}
		}

		/// <summary>
		/// Processes additional configuration files if there are in the MS folder and on the server.
		/// </summary>
		/// <param name="rapi"></param>
		/// <param name="remoteAppPath"></param>
		/// <param name="localDbPath"></param>
		/// <param name="remoteDbPath"></param>
		/// <param name="form"></param>
		private void SetupCommonConfigXml(RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm form)
		{
			// MS file
			string fileName = Path.Combine(Application.StartupPath, "ZalvaVik.exe.xml");
			// The config next to the program is applied first, then the one under localDbPath. A
			// later registry value with the same name overwrites the earlier one.
			SetupAddinConfigXml(fileName, rapi, remoteAppPath, localDbPath, remoteDbPath, form);

			// From server
			fileName = Path.Combine(localDbPath, @"Client Installer\ZalvaVik.exe.xml");
			// Path.Combine throws on a null localDbPath. That throw is outside any try here, so it
			// reaches the caller.
			SetupAddinConfigXml(fileName, rapi, remoteAppPath, localDbPath, remoteDbPath, form);

		}

		/// <summary>
		/// Convert string "94 0F 53 B2 58 9E E6 EF ..." to 94/0F/53 byte array
		/// </summary>
		/// <param name="hexString"></param>
		/// <returns></returns>
		byte[] ConvertHexString(string hexString)
		{
			// Letters and digits are collected and each pair is parsed as one hex byte, while
			// spaces and other separators are ignored. For example, "94 0F 53" gives 0x94, 0x0F,
			// 0x53, and "ABC" gives only 0xAB because an odd last character is dropped. A non-hex
			// letter such as "G" makes Byte.Parse throw.
			System.Collections.Generic.List<byte> result = new System.Collections.Generic.List<byte>();

			string tmp = "";
			foreach (char c in hexString)
			{
				if (Char.IsDigit(c) || Char.IsLetter(c))
				{
					tmp += c;

					if (tmp.Length == 2)
					{
						result.Add(Byte.Parse(tmp, System.Globalization.
						   NumberStyles.HexNumber));
						tmp = "";
					}
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Обрабтать добавочный конфиг.
		/// </summary>
		/// <param name="configPath"></param>
		/// <param name="rapi"></param>
		/// <param name="remoteAppPath"></param>
		/// <param name="localDbPath"></param>
		/// <param name="remoteDbPath"></param>
		/// <param name="form"></param>
		private void SetupAddinConfigXml(string configPath, RemoteDevice rapi, string remoteAppPath, string localDbPath, string remoteDbPath, ProcessForm form)
		{
			// Follows the same steps as LoadConfigXml but does not read `alternativeframework`,
			// and its messages name configPath. Here a CreateSubKey exception is not swallowed but
			// goes to the per-key catch.
			try
			{
				if (!File.Exists(configPath))
				{
					return;
				}

				XmlDocument doc = new XmlDocument();
				doc.Load(configPath);

				XmlElement root = doc["config"];
				if (root == null)
				{
					return;
				}

				// FILES
				XmlElement xmlFiles = root["files"];
				try
				{
					if (xmlFiles != null)
					{
						CopyConfigFiles(xmlFiles, rapi, remoteAppPath, localDbPath, remoteDbPath, form);
					}
				}
				catch (Exception exErr)
				{
					Log.Write(string.Format(TR.Translate("AQn2qQ-108", "Error copying additional files from {0}"), configPath), exErr);
					MessageBox.Show(this, string.Format(TR.Translate("AQn2qw-109", "Error copying additional files from {0}: {1}"), configPath, exErr.Message), this.Text);
				}

				//REGISTRY
				XmlElement xmlRegistry = root["registry"];
				if (xmlRegistry == null)
				{
					return;
				}

				string remoteAppPath2 = GetRemoteAppPath(rapi);

				foreach (XmlElement keyNode in xmlRegistry.ChildNodes)
				{
					bool keyImportant = true;

					try
					{
						XmlAttribute attrKey = keyNode.Attributes["key"];
						if (attrKey == null)
						{
							continue;
						}

						string keyName = attrKey.Value;
						int slashIndex = keyName.IndexOf('\\');

						string keyHive;
						string keyPath;

						if (slashIndex == -1)
						{
							keyHive = keyName;
							keyPath = "";
						}
						else
						{
							keyHive = keyName.Substring(0, slashIndex);
							keyPath = keyName.Substring(slashIndex + 1);
						}

						XmlAttribute attrKeyReq
							= keyNode.Attributes["important"];

						if (attrKeyReq != null && attrKeyReq.Value != null && attrKeyReq.Value.ToLower() == "false")
						{
							keyImportant = false;
						}

						RemoteDevice.DeviceRegistryKey rootKey = null;
						if (keyHive == "HKEY_CLASSES_ROOT")
						{
							rootKey = rapi.DeviceRegistryClassesRoot;
						}
						else if (keyHive == "HKEY_CURRENT_USER")
						{
							rootKey = rapi.DeviceRegistryCurrentUser;
						}
						else if (keyHive == "HKEY_LOCAL_MACHINE")
						{
							rootKey = rapi.DeviceRegistryLocalMachine;
						}
						else if (keyHive == "HKEY_USERS")
						{
							rootKey = rapi.DeviceRegistryUsers;
						}
						else
						{
							throw new ApplicationException(String.Format(TR.Translate("AQnrOA-42", "Unknown registry hive: '{0}'."), keyHive));
						}

						// The using block disposes the key even when one of its values throws.
						using (RemoteDevice.DeviceRegistryKey theKey = rootKey.CreateSubKey(keyPath))
						{
						if (theKey == null)
						{
							throw new ApplicationException(string.Format(TR.Translate("AQn2eg-101", "Failed to create a registry key: '{0}'."), keyName));
						}

						foreach (XmlElement valueNode in keyNode.ChildNodes)
						{
							XmlAttribute
								attrName,
								attrValue;
							attrName
								= valueNode.Attributes["name"];
							attrValue
								= valueNode.Attributes["value"];
							if (attrName == null)
							{
								throw new ApplicationException(TR.Translate("AQn2gw-102", "No 'name’ attribute."));
							}

							if (attrValue == null)
							{
								throw new ApplicationException(TR.Translate("AQn2hA-103", "No 'value’ attribute."));
							}

							string name = attrName.Value;
							string value = attrValue.Value;

							Type type = null;
							XmlAttribute attrType = valueNode.Attributes["type"];
							object o = null;
							if (attrType != null && string.Compare(attrType.Value, "hexstring", true) == 0)
							{
								o = ConvertHexString(value);
							}
							else
							{
								if (attrType != null)
								{
									type = Type.GetType(attrType.Value, false, true);
								}
								if (type == null)
								{
									type = typeof(string);
								}
								o = Convert.ChangeType(value, type);
							}

							var enc = Encoding.GetEncoding("UTF-16");

							if (o is string)
							{
								string s = (string)o;
								if (remoteAppPath2 != null && remoteAppPath2 != string.Empty)
								{
									s = s.Replace("{%INSTALL ROOT%}", remoteAppPath2);
								}

								if (s.IndexOf("`") > -1)
								{
									string[] ss = s.Split('`');
									theKey.SetValue(name, ss);
								}
								else
								{
									theKey.SetValue(name, s);
								}
							}
							else if (o is Int32)
							{
								theKey.SetValue(name, (Int32)o);
							}
							else
							{
								theKey.SetValue(name, o);
							}
						}
						}
					}
					catch (Exception exReg)
					{
						// The same text, which includes the config path, is logged and, for
						// important keys, shown.
						Log.Write(string.Format(
							TR.Translate("AQn3JQ-110", "Error writing data to mobile device registry from {0}: {1}"), configPath, exReg.Message), exReg);
						if (keyImportant)
						{
							MessageBox.Show(this, string.Format(
							   TR.Translate("AQn3JQ-110", "Error writing data to mobile device registry from {0}: {1}"), configPath, exReg.Message), this.Text);
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, string.Format(
					TR.Translate("AQn3LA-111", "Error processing additional configuration file {0}: {1}"), configPath, ex.Message), this.Text);
				return;
			}
		}

		/// <summary>
		/// Hide or show server path to MS exe.
		/// </summary>
		/// <param name="show"></param>
		private void ShowHideServerPath(bool show)
		{
			// The panel and the group box are always shown or hidden together.
			if (!show)
			{
				advServerPropsPanel.Visible = false;
				serverConfigBox.Visible = false;
				return;
			}

			advServerPropsPanel.Visible = true;
			serverConfigBox.Visible = true;
		}

		/// <summary>
		/// Copy additional files.
		/// </summary>
		/// <param name="filesNode"></param>
		/// <param name="rapi"></param>
		/// <param name="remoteAppPath"></param>
		/// <param name="localDBPath"></param>
		/// <param name="remoteDbPath"></param>
		/// <param name="form"></param>
		private void CopyConfigFiles(XmlElement filesNode, RemoteDevice rapi, string remoteAppPath, string localDBPath, string remoteDbPath, ProcessForm form)
		{
			// The progress display is reset, and DoEvents lets the window repaint while copying
			// runs within this same call.
			if (form != null)
			{
				form.Label.Text = "";
				form.ProgressBar.Minimum = 0;
				form.ProgressBar.Value = 0;
				Application.DoEvents();
			}

			foreach (XmlElement fileNode in filesNode.ChildNodes)
			{
				XmlAttribute attrFrom = fileNode.Attributes["from"];

				if (attrFrom != null && attrFrom.Value != null && attrFrom.Value != "")
				{
					// The source is lowercased before substitution, so placeholders match in any
					// letter case. The substituted localDBPath keeps its own case.
					string sourcePath = attrFrom.Value;
					sourcePath = sourcePath.ToLower();

					// Пропуск, если в пути есть %DB ROOT%, а путь для подставления отсутствует.
					if (sourcePath.Contains("%db root%") && string.IsNullOrEmpty(localDBPath))
					{
						continue;
					}

					sourcePath = sourcePath.Replace("%db root%", localDBPath);

					XmlAttribute attrTo = fileNode.Attributes["to"];

					if (attrTo != null && attrTo.Value != null && attrTo.Value != "")
					{
						string destPath = attrTo.Value;
						// The whole destination is lowercased, then three install-path forms are
						// replaced. The braced form is replaced before the bare one, so no braces
						// are left around the inserted path.
						destPath = destPath.ToLower().Replace("%targetdir%", remoteAppPath);

						destPath = destPath.Replace("{%install root%}", remoteAppPath);
						destPath = destPath.Replace("%install root%", remoteAppPath);

						// Пропуск, если в пути есть %DB ROOT%, а путь для подставления отсутствует.
						if (destPath.Contains("%db root%") && string.IsNullOrEmpty(remoteDbPath))
						{
							continue;
						}

						destPath = destPath.Replace("%db root%", remoteDbPath);

						// A "device:" source is copied within the device. Its progress bar jumps
						// from 0 to 100 only when the copy succeeds.
						if (sourcePath.StartsWith("device:"))
						{
							sourcePath = sourcePath.ToLower().Replace("%targetdir%", remoteAppPath);
							sourcePath = sourcePath.Replace("{%install root%}", remoteAppPath);

							string deviceFile = sourcePath.Replace("device:", "");
							if (form != null)
							{
								form.ProgressBar.Value = 0;
								form.ProgressBar.Maximum = 100;
								form.Label.Text = Path.GetFileName(deviceFile);
								Application.DoEvents();
							}

							bool result = Copy(sourcePath, destPath, rapi);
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
							// Environment variables are expanded, and a relative source is
							// resolved against the program's startup folder.
							sourcePath = Environment.ExpandEnvironmentVariables(sourcePath);
							if (!Path.IsPathRooted(sourcePath))
							{
								sourcePath = Path.Combine(Application.StartupPath, sourcePath);
							}

							if (Directory.Exists(sourcePath))
							{
								// A folder source is copied recursively, keeping subfolders. For
								// example, source "c:\x" with file "c:\x\sub\a.dll" and
								// destination "\app" gives "\app\sub\a.dll".
								string[] files = Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories);
								if (form != null)
								{
									form.ProgressBar.Value = 0;
									form.ProgressBar.Maximum = files.Length;
									Application.DoEvents();
								}

								foreach (string fileName in files)
								{
									string localParents = fileName.Substring(sourcePath.Length);
									if (localParents.StartsWith(@"\"))
									{
										localParents = localParents.Substring(1);
									}

									string fileDest = Path.Combine(destPath, localParents);
									if (form != null)
									{
										form.Label.Text = Path.GetFileName(fileName);
										Application.DoEvents();
									}

									bool result = Copy(fileName, fileDest, rapi);
									// The bar advances one step per successful file and never past
									// its maximum, which was set to the file count.
									if ((form != null && form.ProgressBar.Maximum > form.ProgressBar.Value) & result)
									{
										form.ProgressBar.Value += 1;
										Application.DoEvents();
									}
								}
							}
							else
							{
								if (form != null)
								{
									form.ProgressBar.Value = 0;
									form.ProgressBar.Maximum = 100;
									form.Label.Text = Path.GetFileName(sourcePath);
									Application.DoEvents();
								}

								bool result = Copy(sourcePath, destPath, rapi);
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

		/// <summary>
		/// Install .NET framework.
		/// </summary>
		/// <param name="appPath"></param>
		/// <param name="activeSyncPath"></param>
		/// <returns></returns>
		private int InstallFrameworkFromActiveSync(string appPath, string activeSyncPath)
		{
			// The command line is the quoted framework .ini followed by a resources .ini. The
			// WinCE choice in versionBox selects the "ce" file, and any other choice selects the
			// "mobile" file.
			string cmdline = "";

			// FRAMEWORK
			cmdline += "\"" + Path.Combine(appPath, "installframework.ini") + "\"";

			if (versionBox.SelectedItem.ToString() == "WinCE")
			{
				cmdline += " \"" + Path.Combine(appPath, "installresourcesce.ini") + "\"";
			}
			else
			{
				cmdline += " \"" + Path.Combine(appPath, "installresourcesmobile.ini") + "\"";
			}

			//                                 initial working dir
			ProcessStartInfo startInfo
					= new ProcessStartInfo(activeSyncPath, cmdline);
			// The external program runs with appPath as its working folder. The call blocks until
			// it exits and returns its exit code, and a failure to start it is not caught here.
			startInfo.WorkingDirectory = appPath;

			// wait
			Process process = Process.Start(startInfo);
			process.WaitForExit();
			return process.ExitCode;
		}

		/// <summary>
		/// Установка .NET CF 3.5 или 2.0.
		/// </summary>
		/// <param name="rapi"></param>
		/// <param name="appPath"></param>
		/// <param name="activeSyncPath"></param>
		/// <returns></returns>
		private int InstallNetResources(RemoteDevice rapi, string appPath, string activeSyncPath)
		{
			// Returns 2 whenever nothing needs installing or on any error, which is logged;
			// otherwise it returns the external installer's exit code.
			try
			{
				RemoteDevice.DeviceRegistryKey rootKey
					= rapi.DeviceRegistryLocalMachine;

				RemoteDevice.DeviceRegistryKey netCF2Keys
					= rootKey.OpenSubKey(@"Software\Microsoft\.NETCompactFramework");

				if (netCF2Keys == null)
				{
					// nothing installed
					return 2;
				}

				string[] valueNames = netCF2Keys.GetValueNames();
				if (valueNames == null || valueNames.Length == 0)
				{
					// nothing installed
					return 2;
				}

				string cfVersion = "";
				// Only values greater than 0 count. A name starting with "2.0" sets the version
				// but scanning goes on, while "3.5" sets it and stops, so 3.5 wins when both are
				// present.
				foreach (string netCF2VarName in valueNames)
				{
					int val = 0;
					try
					{
						// A value that is not an int fails the cast, keeps 0 and is ignored.
						val = (int)netCF2Keys.GetValue(netCF2VarName, 0);
					}
					catch
					{
					}

					if (val > 0)
					{
						if (netCF2VarName.StartsWith("2.0"))
						{
							cfVersion = "2.0";
						}
						else if (netCF2VarName.StartsWith("3.5"))
						{
							cfVersion = "3.5";
							break;
						}
					}
				}

				// resources keyname
				string keyName = "";
				if (cfVersion == "2.0")
				{
					keyName = @"Software\Apps\Microsoft .NET CF 2.0 ENU-String Resource";
				}
				else if (cfVersion == "3.5")
				{
					keyName = @"Software\Apps\Microsoft .NET CF 3.5 EN-String Resource";
				}
				else
				{
					// не требуется
					return 2;
				}

				// resources are Installed
				RemoteDevice.DeviceRegistryKey netResKeys
					= rootKey.OpenSubKey(keyName);

				// The resources count as installed only when the key exists and Instl is 1. An
				// Instl value that is not an int makes the cast throw, and the catch returns 2.
				if (netResKeys != null
					&& (int)netResKeys.GetValue("Instl", 0) == 1)
				{
					// installed
					return 2;
				}

				// Установим
				string cmdline = "";
				// The .ini file depends on both the CF version and the WinCE choice in versionBox,
				// giving one of four files.
				if (cfVersion == "2.0")
				{
					if (versionBox.SelectedItem.ToString() == "WinCE")
					{
						cmdline = "\"" + Path.Combine(appPath, "installresourcesce.ini") + "\"";
					}
					else
					{
						cmdline = "\"" + Path.Combine(appPath, "installresourcesmobile.ini") + "\"";
					}
				}
				else if (cfVersion == "3.5")
				{
					if (versionBox.SelectedItem.ToString() == "WinCE")
					{
						cmdline = "\"" + Path.Combine(appPath, "installresourcesce35.ini") + "\"";
					}
					else
					{
						cmdline = "\"" + Path.Combine(appPath, "installresourcesmobile35.ini") + "\"";
					}
				}
				else
				{
					return 2;
				}

				//                                 initial working dir
				ProcessStartInfo startInfo
						= new ProcessStartInfo(activeSyncPath, cmdline);
				startInfo.WorkingDirectory = appPath;

				// wait
				Process process = Process.Start(startInfo);
				process.WaitForExit();
				return process.ExitCode;
			}
			catch (Exception ex)
			{
				Log.Write(TR.Translate("AQn3iw-112", "Failed to check and install .NET resource files."), ex);
			}

			return 2;
		}

		/// <summary>
		/// Copies the specified file to the mobile device.
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="rapi"></param>
		/// <param name="silent"></param>
		private bool Copy(string from, string to, RemoteDevice rapi, bool silent = false)
		{
			// From device to device
			if (from.StartsWith("device:"))
			{
				// The "device:" prefix is removed and the file is copied with overwrite. A source
				// that does not exist still returns true, and a failure returns false without
				// asking the user.
				string remoteFilePath = from.Replace("device:", "");

				try
				{
					if (rapi.DeviceFileExists(remoteFilePath))
					{
						rapi.CopyFile(remoteFilePath, to, true);
					}
					return true;
				}
				catch (Exception ex)
				{
					Log.Write(string.Format(TR.Translate("AQn3kw-113", "Failed to copy device file {0} to {1}"), remoteFilePath, to), ex);
					return false;
				}
			}

			// A missing local source is logged and returns false without a prompt.
			if (!File.Exists(from))
			{
				Log.Write(string.Format(TR.Translate("AQn3kw-114", "File for copying {0} does not exist."), from));
				return false;
			}

			DialogResult answer;

			do
			{
				try
				{
					string curPath = Path.GetDirectoryName(to);
					// The destination folders are created before each copy attempt, including
					// every retry.
					CreateAllDirectories(curPath, rapi);
					DateTime start = DateTime.Now;

					rapi.CopyFileToDevice(from, to, true);

					DateTime end = DateTime.Now;

					// bytesInSec holds a running transfer rate. The first copy sets it directly,
					// and each later copy averages the new rate with the old one. For example,
					// 200000 bytes in 400 ms is 500000 B/s, and with a previous 300000 the new
					// value is (300000 + 500000) / 2 = 400000. When no time was measured, it
					// returns true without updating.
					double timeTotal = (end - start).TotalMilliseconds;
					if (timeTotal <= 0)
					{
						return true;
					}
					if (bytesInSec == 0)
					{
						bytesInSec = (int)(new FileInfo(from).Length / timeTotal * 1000);
					}
					else
					{
						bytesInSec = (bytesInSec + (int)(new FileInfo(from).Length / timeTotal * 1000)) / 2;
					}

					return true;
				}
				catch (Exception ex)
				{
					Log.Write(string.Format(TR.Translate("AQn3kw-115", "Failed to copy file {0} to {1}"), from, to), ex);
				}

				// On failure, silent mode returns false at once. Otherwise the user is asked to
				// retry: Yes repeats the whole attempt and No returns false.
				if (silent)
				{
					return false;
				}

				answer = MessageBox.Show(this,
					string.Format(TR.Translate("AQn3lA-116", "Failed to copy file {0} to {1}. Maybe, not enough space. Try again?"), from, to),
					TR.Translate("AQn3mA-117", "Copy error"), MessageBoxButtons.YesNo, MessageBoxIcon.Error);
			}
			while (answer == DialogResult.Yes);
			{
				return false;
			}
		}
	}
}
