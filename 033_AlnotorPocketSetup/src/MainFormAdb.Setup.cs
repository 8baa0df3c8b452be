/*
 * Installs the mobile client on a device connected through ActiveSync or Windows Mobile Device
 * Center, then pushes settings and configuration files to it. Setup drives the whole run: it
 * checks the form's choices and the connection, picks or builds an installer INI, runs the
 * ActiveSync installer and waits for the client folder to appear. It then calls the copy helpers
 * below in a fixed order, because each later helper uses the remote client path, and the last ones
 * use the local and remote database paths returned by CopyConfigurationAndDocuments. The finally
 * block re-enables the buttons and disposes the device objects, however the run ends.
 * CopyConfigurationAndDocumentsAndroid does the same configuration copy through an ITerminal, with
 * a flag for Android targets.
 */
using System;
using System.Collections.Generic;
using System.Devices;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Microsoft.Win32;
using Special.Configuration;

namespace Alnotor.PocketSetup
{
    public partial class MainFormAdb : Form
    {
        /// <summary>
        /// Reads the preset's "root" attribute and turns it into a root folder name. A value that
        /// starts with the HKLM prefix is read from the device registry: the last segment is the
        /// value name and the earlier segments form the key. Every failure shows a warning and
        /// returns an empty string, which Setup treats as "no custom root".
        /// </summary>
        private string GetRootDrive(string configFileName, RemoteDevice rapi)
        {
            var path = GetConfigAttr(configFileName, "root");
            if (String.IsNullOrEmpty(path)) return String.Empty;

            // Only registry-style values are resolved here; any other non-empty value is returned
            // unchanged at the end of the method.
            if (path.StartsWith(HKLM))
            {

                // Забираем из реестра
                var rk = rapi.DeviceRegistryLocalMachine;

                // Example: if the text after the HKLM prefix is Software\X\Root, parts is
                // [Software, X, Root], so the key is Software\X and the value name is Root.
                var parts = path.Substring(HKLM.Length).Split('\\');

                // At least one key segment and a value name are needed; a single segment has no
                // key to open.
                if (parts.Length < 2)
                {
                    MessageBox.Show(String.Format(MultiLang.TR.Translate("AQnsVQ-54", "RootDrive. Wrong path to the registry key value {0}"), path), MultiLang.TR.Translate("AQnqkQ-31", "Warning"));
                    return String.Empty;
                }

                var keyValueName = parts[parts.Length - 1];
                var keyName = new StringBuilder();
                for (int i = 0; i < parts.Length - 1; i++)
                {
                    keyName.Append(parts[i] + "\\");
                }

                // Each segment was appended with a trailing backslash, so the last character is
                // cut off before the key is opened.
                var fullKeyName = keyName.ToString(0, keyName.Length - 1);
                var key = rk.OpenSubKey(fullKeyName);
                if (key != null)
                {
                    // A missing value gives the empty default. A non-string value becomes null
                    // through the "as" cast. Both cases show the warning and are returned as they
                    // are.
                    var result = key.GetValue(keyValueName, String.Empty) as String;
                    if (String.IsNullOrEmpty(result))
                    {
                        MessageBox.Show(MultiLang.TR.Translate("AQnsYA-55", "RootDrive. Wrong registry variable name. Value not found") + keyValueName, MultiLang.TR.Translate("AQnqkQ-31", "Warning"));
                    }
                    return result;
                }

                MessageBox.Show(MultiLang.TR.Translate("AQnsZQ-56", "RootDrive. Wrong registry key name. Key not found") + fullKeyName, MultiLang.TR.Translate("AQnqkQ-31", "Warning"));
                return String.Empty;
            }

            return path;
        }


        /// <summary>
        /// Main install sequence, run from the setup button. Any check that fails shows a message
        /// and returns early, and the finally block still restores the buttons and disposes the
        /// device objects. Each step depends on the ones before it: the device must be connected
        /// before settings are saved, the client must be installed before files are copied into its
        /// folder, and the configuration copy must finish before the common config and add-ins are
        /// set up.
        /// </summary>
        private void Setup()
        {
            // Both buttons stay disabled for the whole run so it cannot be started twice or the
            // form closed mid-install; the finally block turns them back on.
            setupButton.Enabled = false;
            exitButton.Enabled = false;
            RemoteDeviceManager remoteDeviceManager = null;
            RemoteDevice remoteDevice = null;
            try
            {
                // A missing client configuration is only a warning. The default button is No, so
                // pressing Enter cancels the install.
                if (!(chooseConfigComboBox.SelectedItem is ConfigItem))
                {
                    var dr = MessageBox.Show(MultiLang.TR.Translate("AQnsaA-57", "Mobile device’s client configuration not selected. This may cause incorrect mobile device operation. Continue installation?"),
                        MultiLang.TR.Translate("AQnqkQ-31", "Warning"), MessageBoxButtons.YesNo,
                        MessageBoxIcon.Stop, MessageBoxDefaultButton.Button2);
                    if (dr != DialogResult.Yes)
                        return;
                }

                // A preset is required, because its XML file supplies the framework, ini, root,
                // installFramework and reboot attributes read below.
                if (presetsBox.SelectedItem == null || String.IsNullOrEmpty(presetsBox.Text))
                {
                    MessageBox.Show(MultiLang.TR.Translate("AQnsaw-58", "Mobile device not selected."));
                    return;
                }

                string pathToActiveSync = FindActiveSync();
                if (String.IsNullOrEmpty(pathToActiveSync))
                {
                    MessageBox.Show(
                        MultiLang.TR.Translate("AQnqpw-33", "Initialization error. Try reinstalling Active Sync or Mobile Device Center."), Text);
                    return;
                }

                // CheckAdminRights handles any prompt itself; on false the install stops without
                // another message.
                if (!CheckAdminRights()) //Запрашиваем права администратора, без них не заработает установка
                {
                    return;
                }

                remoteDeviceManager = new RemoteDeviceManager();
                // Only the first connected device is used, even if several are attached.
                remoteDevice = remoteDeviceManager.Devices.FirstConnectedDevice;
                if (remoteDevice == null)
                {
                    MessageBox.Show(MultiLang.TR.Translate("AQnsbw-59", "Mobile device not connected. Connect a mobile device and establish connection using ActiveSync."),
                                    Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                var element = whdocsBox.SelectedItem as PathElement;

                // Applies only when the selected documents location asks for a root check. Only
                // the first path segment is tested, so a missing storage card is caught before
                // anything is installed.
                if (element != null && element.CheckRootAvaible)
                {
                    string whdocsboxpath = whdocsBox.Text;
                    if (!String.IsNullOrEmpty(whdocsboxpath))
                    {
                        // Example: "\Storage Card\Docs" splits to [Storage Card, Docs], and
                        // "\Storage Card" is what must exist on the device.
                        string[] temp = whdocsboxpath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        whdocsboxpath = @"\" + temp[0];
                        var fileexisted = remoteDevice.DeviceFileExists(whdocsboxpath);
                        if (!fileexisted)
                        {
                            MessageBox.Show(String.Format(MultiLang.TR.Translate("AQnscw-60", "Path '{0}' not found.\r\nFor correct device operation, install a memory card."), whdocsboxpath), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                }

                // The settings chosen in the window are saved first, with the connected device
                // passed in; on failure the install does not start.
                if (!SaveAppSettings(remoteDevice)) // Сохраняем настройки, выбранные в окне установки
                {
                    return;
                }

                // The preset file is resolved by name from the Presets folder; the same path is
                // read again later for installFramework, installNETResources and NeedReboot.
                string path = GetCorrectActualPath(@"Presets\" + presetsBox.Text + ".xml");

                // A preset without a framework attribute is treated as 2.0, which affects both the
                // INI choice and the framework prompt later on.
                var framework = GetConfigAttr(path, "framework");
                if (String.IsNullOrEmpty(framework))
                {
                    framework = "2.0";
                }

                string iniName = GetConfigAttr(path, "ini"); // Мы, возможно, используем не стандартный ini файл?
                string strExecutingAssemblyPath = Path.GetDirectoryName(Application.ExecutablePath);
                string root = "";
                // An explicit ini attribute is used as given. Otherwise the INI is picked from the
                // root drive first, then the framework version; unknown versions fall back to
                // install.ini.
                if (String.IsNullOrEmpty(iniName)) // для новых конфигов создаем ini файл "на лету"
                {
                    root = GetRootDrive(path, remoteDevice);

                    if (!String.IsNullOrEmpty(root))
                    {
                        // Example: root "SD Card" gives install20.SD_Card.ini, because spaces are
                        // replaced with underscores.
                        iniName = "install20." + root.Replace(" ", "_") + ".ini";
                    }
                    else if (framework == "3.5")
                    {
                        iniName = "install35.ini";
                    }
                    else if (framework == "2.0")
                    {
                        iniName = "install20.ini";
                    }
                    else
                    {
                        iniName = "install.ini";
                    }
                }

                string iniPath = Path.Combine(strExecutingAssemblyPath, iniName);

                // Only a root-specific INI needs a CAB and INI built on the fly; the fixed INI
                // names are expected next to the executable.
                if (!String.IsNullOrEmpty(root))
                {
                    if (!CreateNewCab("Other", root))
                    {
                        MessageBox.Show(
                            MultiLang.TR.Translate("AQn6Yw-149",
                                "Failed to create CAB or INI file") +
                            iniName + MultiLang.TR.Translate("AQn6ZQ-150", "for installation. Installation impossible!"), Text,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }

                // Запускаем установку под ActiveSync
                string iniPathFull = "\"" + iniPath + "\"";
                // The INI path is quoted so that an install folder with spaces reaches the
                // installer as one argument.
                var info = new ProcessStartInfo(pathToActiveSync, iniPathFull);
                // Runs before the installer starts. The loop below then polls GetRemoteAppPath
                // until it gives a path that exists on the device.
                EmptyRemoteAppPath(remoteDevice);
                info.WorkingDirectory = strExecutingAssemblyPath;
                info.UseShellExecute = false;
                Process process = Process.Start(info);
                process.WaitForExit();
                int res = process.ExitCode;
                // Only exit code 1 is treated as success; any other code stops the setup with the
                // "ActiveSync not installed or device not docked" message.
                if (res != 1)
                {
                    MessageBox.Show(
                        MultiLang.TR.Translate("AQn0Yw-72",
                            "Installation impossible. Check if ActiveSync is installed and the device is docked."),
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string remoteAppPath = null;
                // The installer may still be running on the device after the desktop process
                // exits. The user is asked to confirm each time the client path is still missing;
                // OK polls again and Cancel abandons the setup.
                while (String.IsNullOrEmpty(remoteAppPath))
                {
                    remoteAppPath = GetRemoteAppPath(remoteDevice);
                    if (String.IsNullOrEmpty(remoteAppPath) || !remoteDevice.DeviceFileExists(remoteAppPath))
                    {
                        DialogResult dr = MessageBox.Show(
                            MultiLang.TR.Translate("AQn0ZQ-73",
                                "Installation on the mobile device not completed yet. Check the mobile device screen and click \"OK\" when the installation is complete."),
                            Text, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                        if (dr == DialogResult.Cancel)
                        {
                            return;
                        }
                    }
                }

                // Дополнительно удаляем ненужные файлы
                RemoveUnnecessaryFiles(remoteDevice, remoteAppPath);

                // The client settings file and then the chosen preset name are copied into the
                // client folder; either failure has already shown its own message, so the setup
                // just stops.
                if (!CopyZalvaVikConfig(strExecutingAssemblyPath, remoteAppPath,
                        remoteDevice))
                {
                    return;
                }

                if (!CopyZalvaVikPreset(remoteAppPath,
                        remoteDevice))
                {
                    return;
                }

                // Adds or removes the client from device autorun to match the autorun checkbox.
                ProcessZalvaVikLink(remoteAppPath, remoteDevice);

                // Копируем конфигурационный mxml файл, Конфигурации, шрифты, шаблоны печатных форм
                string localDBPath;
                string remoteDBPath;
                // The local and remote database paths returned here are passed to the three
                // configuration steps that follow.
                if (!CopyConfigurationAndDocuments(remoteAppPath, remoteDevice, out localDBPath, out remoteDBPath))
                {
                    return;
                }

                // The progress form is shown only for the three configuration steps and closed
                // after them.
                ProcessForm processForm = new ProcessForm();
                processForm.Show();
                // Дополнительно устанавливаем файл с общей конфигурацие и общими внутренними плагинами
                SetupCommonConfigXml(remoteDevice, remoteAppPath, localDBPath, remoteDBPath, processForm);

                // Дополнительно редактируем файл установок
                LoadConfigXml(path, remoteDevice, remoteAppPath, localDBPath, remoteDBPath, processForm);

                // Дополнительно устанавливаем внутренние плагины из папки сервера или из локальной конфигурации
                SetupCommonAddins(remoteDevice, remoteAppPath, localDBPath, remoteDBPath, processForm);
                processForm.Close();
                UpdateDeviceCode(false);

                // 2 marks "no extra package was run". It is kept if neither the framework nor the
                // resources get installed, so the success message can still appear.
                res = 2;
                // Если это установки для CF 1.1 и xml разрешает, то ставим без запросов
                bool installFramework = GetConfigBoolAttr(path, "installFramework", false);
                // When the preset asks for the framework, 2.0 and 2.0 SP2 install without a prompt
                // unless \Windows\cgacutil.exe is on the device, in which case the user is asked.
                // Any other version only shows a warning, and nothing is installed.
                if (installFramework)
                {
                    var dr = DialogResult.Yes;
                    if (framework == "2.0" || framework == "2.0 SP2")
                    {
                        if (remoteDevice.DeviceFileExists(@"\Windows\cgacutil.exe"))
                        {
                            dr = MessageBox.Show(
                                MultiLang.TR.Translate("AQn0iQ-75",
                                    "Install .NET Compact Framework 2.0 SP2 and resource files?"),
                                MultiLang.TR.Translate("AQn0ig-76", "Compact Framework installation"),
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                            String.Format(
                                MultiLang.TR.Translate("AQn0kw-77",
                                    "The .NET Compact Framework {0} must be installed on the mobile device. Be sure to install this app."),
                                framework), MultiLang.TR.Translate("AQnqkQ-31", "Warning"),
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        dr = DialogResult.No;
                    }

                    if (dr == DialogResult.Yes)
                    {
                        res = InstallFrameworkFromActiveSync(strExecutingAssemblyPath, pathToActiveSync);
                    }
                }
                else
                {
                    // Without installFramework, the .NET resources are installed unless the preset
                    // turns installNETResources off; the default is true.
                    var installResources = GetConfigBoolAttr(path, "installNETResources", true);
                    if (installResources)
                    {
                        res = InstallNetResources(remoteDevice, strExecutingAssemblyPath, pathToActiveSync);
                    }
                }


                // A preset that needs a reboot skips both the success message and the "Run the
                // app?" prompt; Cancel leaves the device as it is.
                if (NeedReboot(path))
                {
                    DialogResult dr = MessageBox.Show(
                        MultiLang.TR.Translate("AQn0mQ-78",
                            "To complete the installation, reboot the mobile device."), Text,
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                    if (dr != DialogResult.OK)
                    {
                        return;
                    }

                    setupButton.Enabled = false;
                    // Copies the ITReboot helper to the device; the returned folder is passed to
                    // Invoke to run it.
                    string itsutilsfolder = CopyItsUtils(remoteDevice);
                    try
                    {
                        remoteDevice.Invoke(itsutilsfolder, "ITReboot");
                    }
                    catch (Exception ex)
                    {
                        // A COMException with this one error code is ignored without a message.
                        // Any other COM error, or any other exception type, tells the user to
                        // reboot by hand.
                        if (ex.GetBaseException().GetType() == typeof(COMException))
                        {
                            var ecx = (ExternalException)ex.GetBaseException();

                            if (ecx.ErrorCode != -2147014843)
                            {
                                MessageBox.Show(
                                MultiLang.TR.Translate("AQn0sg-79",
                                    "Failed to automatically reboot the mobile device. Do it manually."),
                                Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show(
                            MultiLang.TR.Translate("AQn0sg-79",
                                "Failed to automatically reboot the mobile device. Do it manually."),
                            Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else
                {
                    // The success message appears only for the result codes 1 or 2, but the "Run
                    // the app?" prompt follows in every case.
                    if (res == 1 || res == 2) // всё успешно ставится, ребут не требуется
                    {
                        // только после второго .cab файла можем сказать об успешной установке
                        MessageBox.Show(MultiLang.TR.Translate("AQn0tA-80", "Installation completed successfully."), Text);
                    }

                    DialogResult dr = MessageBox.Show(MultiLang.TR.Translate("AQn0tQ-81", "Run the app?"),
                        Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1);

                    if (dr != DialogResult.Yes)
                    {
                        return;
                    }

                    // The client is started only if ZalvaVik.exe exists in the installed folder;
                    // otherwise the method returns without a message.
                    string mobileMskAppPath = Path.Combine(remoteAppPath, "ZalvaVik.exe");
                    if (!remoteDevice.DeviceFileExists(mobileMskAppPath))
                    {
                        return;
                    }

                    remoteDevice.CreateProcess(mobileMskAppPath, "", ProcessCreationFlags.None, false, null);
                }
            }
            catch (Exception ex)
            {
                // Any unexpected exception from the steps above is logged and shown, and the
                // finally block still runs.
                Log.Write(MultiLang.TR.Translate("AQn0ug-82", "Unknown installation error"), ex);
                MessageBox.Show(MultiLang.TR.Translate("AQn0uw-83", "Installation error") +
                                ex.Message,
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Each Dispose has its own try block, so a failure disposing the manager does not
                // stop the device from being disposed.
                setupButton.Enabled = true;
                exitButton.Enabled = true;
                try
                {
                    if (remoteDeviceManager != null)
                    {
                        remoteDeviceManager.Dispose();
                        remoteDeviceManager = null;
                    }
                }
                catch { ; }

                try
                {
                    if (remoteDevice != null)
                    {
                        remoteDevice.Dispose();
                        remoteDevice = null;
                    }
                }
                catch { ; }
            }
        }

        /// <summary>
        /// Копируем все необходимые настройки всех приложений Alnotor и всех плагинов
        /// </summary>
        private bool CopyConfigurationAndDocumentsAndroid(string strRemoteAppPath, ITerminal terminal, bool android, string appInstanceId, out string localDBPath, out string remoteDBpath)
        {
            // Both out paths start empty so callers get defined values even when the method
            // returns early or fails.
            remoteDBpath = "";
            localDBPath = "";
            try
            {
                // On Android no combo-box item is read; the instance comes from the appInstanceId
                // argument instead.
                var selectedConfigItem = android ? null : (ConfigItem)chooseConfigComboBox.SelectedItem;
                var configPath = Path.Combine(strRemoteAppPath, "Configuration");

                // Documents go to <app>\Documents on Android, or when the default-path option is
                // checked or the text box is blank; otherwise the typed path is used.
                var whDocsPath = android ? Path.Combine(strRemoteAppPath, "Documents") : (defaultPathButton.Checked || whdocsBox.Text.Trim() == "" ? Path.Combine(strRemoteAppPath, "Documents") : whdocsBox.Text);

                {
                    var remoteDocumentsPath = whDocsPath;
                    remoteDocumentsPath = android ? remoteDocumentsPath : CreateTerminalPath2(remoteDocumentsPath, terminal);

                    // If the terminal has no Configuration folder, configuration files go into the
                    // documents folder instead.
                    if (!terminal.DeviceFileExists(configPath))
                    {
                        configPath = remoteDocumentsPath;
                    }
                }
                
                // The "no configuration" item ends the method with success and empty paths;
                // nothing is copied.
                if (!android && selectedConfigItem != null && selectedConfigItem.Text == _strNoConfiguration)
                    return true;

                var manager = new AppsManager();

                // Throws if no instance matches, and the catch below reports it as a copy error.
                var appInstance = manager.FindById(android ? appInstanceId : selectedConfigItem.AppInstanceId);
                localDBPath = appInstance.Folder;
                var info = appInstance.CreateAppInstanceInfo(true, true);
                IPAddress msServerIpTry;
                if (!android && !string.IsNullOrEmpty(msServerIpBox.Text) && IPAddress.TryParse(msServerIpBox.Text, out msServerIpTry))
                {
                    info.MSServerIp = msServerIpTry.ToString();
                }
                // Файл appInfo.xml
                var appInfoPath = Path.GetTempFileName();
                // GetTempFileName creates an empty file; it is deleted so only the unique name is
                // kept and SaveObjectToFile writes the file from nothing.
                File.Delete(appInfoPath);
                AppsManager.SaveObjectToFile(info, appInfoPath);

                // Files go under the server's instance id when one is cached, otherwise under the
                // local instance id, and that remote folder is returned as remoteDBpath.
                var serverId = string.IsNullOrEmpty(appInstance.CacheSettings.ServerAppInstanceId)
                    ? appInstance.Id
                    : appInstance.CacheSettings.ServerAppInstanceId;

                var targetPath = CreateTerminalPath2(Path.Combine(configPath, serverId), terminal);
                remoteDBpath = targetPath;

                terminal.CopyFileToDevice(appInfoPath, Path.Combine(targetPath, "appInfo.xml"), true);
                File.Delete(appInfoPath);

                // The deleted temp path is reused for the serialized environment, then deleted
                // again after copying.
                Serializer.Serialize(currentEnvironment, appInfoPath);
                terminal.CopyFileToDevice(appInfoPath, Path.Combine(targetPath, "Alnotor.Warehouse.Environment.xml"), true);
                File.Delete(appInfoPath);

                // The authorization file is copied only when there is one; there is no placeholder
                // otherwise.
                if (currentAutorization != null)
                {
                    appInfoPath = Path.GetTempFileName();
                    Serializer.Serialize(currentAutorization, appInfoPath);
                    terminal.CopyFileToDevice(appInfoPath, Path.Combine(targetPath, "Alnotor.Warehouse.Authorization.xml"), true);
                    File.Delete(appInfoPath);
                }


                // Data files are pushed only for a local (non-remote-server) instance and a known
                // remote app path.
                if (!appInstance.CacheSettings.RemoteServerMode && !string.IsNullOrEmpty(strRemoteAppPath))
                {
                    var currentPath = appInstance.Folders.MainDataFolder;

                    if (!String.IsNullOrEmpty(currentPath))
                    {
                        var di = new DirectoryInfo(currentPath);
                        if (di.Exists)
                        {
                            var files = di.GetFiles("*.*", SearchOption.TopDirectoryOnly);

                            var foldersToSkip = new List<string>();
                            // A file named "d_X" marks "X" to be skipped. Example: d_Orders and
                            // Orders are both left out, while Stock is copied.
                            foreach (var file in files)
                            {
                                var name = file.Name;
                                if (name.StartsWith("d_"))
                                    foldersToSkip.Add(name.Substring(2));
                            }

                            foreach (var file in files)
                            {
                                var name = file.Name;
                                if (name == "Alnotor.Warehouse.Environment.xml" || name == "Alnotor.Warehouse.Authorization.xml")
                                    continue;

                                // Also skipped: the environment and authorization files, already
                                // written above from the current objects, and any name starting
                                // with "products" in any case.
                                if (!name.StartsWith("d_") && !foldersToSkip.Contains(name) && !name.ToLower().StartsWith("products"))
                                    terminal.CopyFileToDevice(file.FullName, Path.Combine(targetPath, file.Name), true);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception becomes a message box and false, so the caller can stop the setup.
                string msg = MultiLang.TR.Translate("AQn1AQ-84", "Error copying configuration to the mobile device:") +
                                           ex.Message;
                MessageBox.Show(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        /// <summary>
        /// Copies configuration to an ActiveSync device according to _mode. AppId mode copies
        /// instance files under Configuration\&lt;server id&gt;. LocalServer mode writes the
        /// environment and authorization files into the configuration folder. Folder mode copies a
        /// local folder's files. An unknown mode is switched to Folder mode using the selected
        /// item's folder.
        /// </summary>
        private bool CopyConfigurationAndDocuments(string strRemoteAppPath, RemoteDevice rapi, out string localDBPath, out string remoteDBpath)
        {
            remoteDBpath = "";
            localDBPath = "";
            try
            {
                var selectedConfigItem = chooseConfigComboBox.SelectedItem as ConfigItem;
                var configPath = Path.Combine(strRemoteAppPath, "Configuration");

                var whDocsPath = whdocsBox.Text;
                // The default-path option or a blank text box puts documents under
                // <app>\Documents.
                if (defaultPathButton.Checked || whdocsBox.Text.Trim() == "")
                {
                    whDocsPath = Path.Combine(strRemoteAppPath, "Documents");
                }

                whDocsPath = CreateTerminalPath(whDocsPath, rapi);
                // Without a Configuration folder on the device, configuration files land in the
                // documents folder.
                if (!rapi.DeviceFileExists(configPath))
                    configPath = whDocsPath;

                // No item or the "no configuration" item succeeds with empty paths; nothing is
                // copied.
                if (selectedConfigItem == null || selectedConfigItem.Text == _strNoConfiguration)
                    return true;

                // Same flow as the Android variant. Data files are filtered by GonnaCopyFile
                // instead of by name, and label templates are copied as well.
                if (_mode == Mode.AppId)
                {
                    var manager = new AppsManager();

                    var appInstance = manager.FindById(selectedConfigItem.AppInstanceId);
                    localDBPath = appInstance.Folder;
                    var info = appInstance.CreateAppInstanceInfo(true, false);
                    IPAddress msServerIpTry;
                    if (!string.IsNullOrEmpty(msServerIpBox.Text) && IPAddress.TryParse(msServerIpBox.Text, out msServerIpTry))
                    {
                        info.MSServerIp = msServerIpTry.ToString();
                    }
                    // Файл appInfo.xml
                    var appInfoPath = Path.GetTempFileName();
                    File.Delete(appInfoPath);
                    AppsManager.SaveObjectToFile(info, appInfoPath);

                    // The server instance id wins over the local id when set; the folder it names
                    // becomes remoteDBpath.
                    var serverId = string.IsNullOrEmpty(appInstance.CacheSettings.ServerAppInstanceId) ? appInstance.Id : appInstance.CacheSettings.ServerAppInstanceId;
                    var targetPath = CreateTerminalPath(Path.Combine(configPath, serverId), rapi);
                    remoteDBpath = targetPath;

                    rapi.CopyFileToDevice(appInfoPath, Path.Combine(targetPath, "appInfo.xml"), true);
                    File.Delete(appInfoPath);

                    // The same temp path, already deleted, is reused for the environment file.
                    Serializer.Serialize(currentEnvironment, appInfoPath);
                    rapi.CopyFileToDevice(appInfoPath, Path.Combine(targetPath, "Alnotor.Warehouse.Environment.xml"), true);
                    File.Delete(appInfoPath);

                    if (currentAutorization != null)
                    {
                        appInfoPath = Path.GetTempFileName();
                        Serializer.Serialize(currentAutorization, appInfoPath);
                        rapi.CopyFileToDevice(appInfoPath, Path.Combine(targetPath, "Alnotor.Warehouse.Authorization.xml"), true);
                        File.Delete(appInfoPath);
                    }


                    // Only a local-data instance with a known remote path gets its data files
                    // copied.
                    if (!appInstance.CacheSettings.RemoteServerMode && !String.IsNullOrEmpty(strRemoteAppPath))
                    {
                        var currentPath = appInstance.Folders.MainDataFolder;
                        if (!String.IsNullOrEmpty(currentPath))
                        {
                            var di = new DirectoryInfo(currentPath);
                            if (di.Exists)
                            {
                                var files = di.GetFiles("*.*", SearchOption.TopDirectoryOnly);

                                var foldersToSkip = new List<string>();
                                foreach (var file in files)
                                {
                                    var name = file.Name;
                                    if (name.StartsWith("d_"))
                                        foldersToSkip.Add(name.Substring(2));
                                }

                                foreach (var file in files)
                                {
                                    var name = file.Name;
                                    // Besides the "d_" markers and the files they name, only names
                                    // accepted by GonnaCopyFile are copied.
                                    if (!name.StartsWith("d_") && !foldersToSkip.Contains(name) && GonnaCopyFile(name))
                                        rapi.CopyFileToDevice(file.FullName, Path.Combine(targetPath, file.Name), true);
                                }

                                // The label template folder is copied recursively into
                                // LabelTemplates next to the instance files.
                                var labelsDirInfo = new DirectoryInfo(appInstance.Folders.LabelTemplatesFolder);
                                if (labelsDirInfo.Exists)
                                {
                                    CreateTerminalPath(Path.Combine(configPath, serverId, "LabelTemplates"), rapi);
                                    CopyDirectory(labelsDirInfo, Path.Combine(configPath, serverId, "LabelTemplates"), rapi);
                                }
                            }
                        }
                    }
                }
                else if (_mode == Mode.LocalServer)
                {
                    // Файл Alnotor.Warehouse.Environment.xml
                    var filePath = Path.GetTempFileName();
                    // In local-server mode only the environment file and, if present, the
                    // authorization file are written; localDBPath and remoteDBpath stay empty.
                    File.Delete(filePath);
                    Serializer.Serialize(currentEnvironment, filePath);
                    rapi.CopyFileToDevice(filePath, Path.Combine(configPath, "Alnotor.Warehouse.Environment.xml"), true);
                    File.Delete(filePath);

                    if (currentAutorization != null)
                    {
                        filePath = Path.GetTempFileName();
                        Serializer.Serialize(currentAutorization, filePath);
                        rapi.CopyFileToDevice(filePath, Path.Combine(configPath, "Alnotor.Warehouse.Authorization.xml"), true);
                        File.Delete(filePath);
                    }
                }
                else if (_mode == Mode.Unknown)
                {
                    // Changing _mode and _strPath here persists on the form, so later calls go
                    // straight to Folder mode with this folder.
                    _mode = Mode.Folder;
                    _strPath = selectedConfigItem.FullDirPath;
                }

                // Folder mode serializes an environment loaded from _strPath and copies that
                // folder's top-level files.
                if (_mode == Mode.Folder)
                {
                    var tempEnvironment = Warehouse.Environment.LoadFromDirectory(_strPath, null);
                    // copy the Alnotor.Warehouse.Environment.xml
                    string tempPath = Path.GetTempFileName();
                    File.Delete(tempPath);
                    Serializer.Serialize(tempEnvironment, tempPath);
                    rapi.CopyFileToDevice(tempPath, Path.Combine(configPath, "Alnotor.Warehouse.Environment.xml"), true);
                    File.Delete(tempPath);

                    // Only top-level files are read, so subfolders are never copied from here.
                    var files = Directory.GetFiles(_strPath, "*.*");
                    var foldersToSkip = new List<string>();
                    foreach (string fileName in files)
                    {
                        var shortName = Path.GetFileName(fileName);
                        if (shortName.StartsWith("d_"))
                            foldersToSkip.Add(shortName.Substring(2));
                    }

                    foreach (var fileName in files)
                    {
                        var shortName = Path.GetFileName(fileName);
                        // These three files go to the configuration folder; every other
                        // non-skipped file goes to the documents folder.
                        if (shortName == @"Alnotor.Warehouse.ClassificatorsBook.xml" ||
                            shortName == @"Alnotor.Warehouse.PalletsBook.xml" ||
                            shortName == @"Alnotor.Warehouse.Authorization.xml")
                        {
                            rapi.CopyFileToDevice(fileName, Path.Combine(configPath, shortName), true);
                            continue;
                        }
                        
                        // Кладем файлы только в корень, пропуская папки
                        if (!shortName.StartsWith("d_") && !foldersToSkip.Contains(shortName))
                            rapi.CopyFileToDevice(fileName, Path.Combine(whDocsPath, shortName), true);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                string msg = MultiLang.TR.Translate("AQn1AQ-84", "Error copying configuration to the mobile device:") +
                                           ex.Message;
                MessageBox.Show(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }


        /// <summary>
        /// Copies a local folder tree to the device, overwriting existing files. Each subfolder is
        /// copied by a recursive call before the files at this level.
        /// </summary>
        private void CopyDirectory(DirectoryInfo PCDir, string remoteFolder, RemoteDevice rapi)
        {
            CreateTerminalPath(remoteFolder, rapi);

            var DERemoteArr = PCDir.GetDirectories();
            for (int i = 0; i < DERemoteArr.Length; i++)
            {
                DirectoryInfo child = DERemoteArr[i];
                CopyDirectory(child, Path.Combine(remoteFolder, child.Name), rapi);
            }


            var FERemoteArr = PCDir.GetFiles();
            for (int i = 0; i < FERemoteArr.Length; i++)
            {
                FileInfo child = FERemoteArr[i];
                rapi.CopyFileToDevice(child.FullName, Path.Combine(remoteFolder, child.Name), true);
            }

        }

        /// <summary>
        /// Decides which instance data files reach the device. Both patterns are built on the first
        /// call and cached in the goodFiles and badFiles fields.
        /// </summary>
        private bool GonnaCopyFile(string fileName)
        {
            if (goodFiles == null)
            {
                var sb = new StringBuilder();
                // Accepted: names ending in .css, .png, .resources or .jpg, and names that start
                // with "lang" and end in .txt. This pattern is case-sensitive.
                sb.Append(@"(\.css$|\.png$|\.resources$|\.jpg$|^lang.*\.txt$)");
                goodFiles = new Regex(sb.ToString());
            }
            if (badFiles == null)
            {
                var sb = new StringBuilder();
                sb.Append(
                    @"(Alnotor\.Warehouse\.Environment\.xml|Alnotor\.Warehouse\.Authorization\.xml)");
                // The exclusions ignore case, so the environment and authorization files are
                // refused however they are spelled.
                badFiles = new Regex(sb.ToString(), RegexOptions.IgnoreCase);
            }

            // Examples: "logo.png" and "lang_en.txt" pass; "Logo.PNG" and "Lang.txt" fail the
            // case-sensitive list; "alnotor.warehouse.environment.xml" is excluded.
            return !badFiles.IsMatch(fileName) && goodFiles.IsMatch(fileName); // копируем только файлы из списка разрешенных в регулярном выражении
        }

        /// <param name="strAppPath">Пусть установки </param>
        private bool CopyZalvaVikConfig(string strAppPath, string strRemoteAppPath, RemoteDevice rapi)
        {
            //strRemoteAppPath это путь где размещается мохие эсмартс
            string tmp = Path.Combine(GetFilesPath(), "ZalvaVik.exe.config");
            // The config file from GetFilesPath() wins; the copy next to the installer is used
            // only when it is missing.
            if (!File.Exists(tmp))
            {
                tmp = Path.Combine(strAppPath, "ZalvaVik.exe.config");
            }

            string destPath = Path.Combine(strRemoteAppPath, "ZalvaVik.exe.config");

            try
            {
                // Копируем файл настроек на мобильное устройство
                rapi.CopyFileToDevice(tmp, destPath, true);
                // проверяем, что скопирован
                if (!rapi.DeviceFileExists(destPath))
                {
                    // The copy is confirmed by checking the destination; a missing file goes to
                    // the same error path as a copy exception.
                    throw new ApplicationException(MultiLang.TR.Translate("AQn1QQ-85", "Failed to copy file with settings."));
                }

                return true;
            }
            catch (Exception ex)
            {
                // The message names both paths and the exception text; the method then returns
                // false so Setup stops.
                string msg = String.Format(MultiLang.TR.Translate("AQn1Tg-86", "Error copying file {0} to file {1} on the mobile device. {2}"), tmp, destPath, ex.Message);
                MessageBox.Show(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes the selected preset name into a fixed-name temp file, overwriting it, and copies
        /// it to the device as ZalvaVik.preset.
        /// </summary>
        private bool CopyZalvaVikPreset(string strRemoteAppPath, RemoteDevice rapi)
        {
            string tempPath = Path.Combine(Path.GetTempPath(), "ZalvaVik.preset");
            string destPath = Path.Combine(strRemoteAppPath, "ZalvaVik.preset");

            try
            {
                using (var sr = new StreamWriter(tempPath, false))
                {
                    sr.WriteLine(presetsBox.Text);
                }

                // Копируем файл preset на мобильное устройство
                rapi.CopyFileToDevice(tempPath, destPath, true);
                // проверяем, что скопирован
                if (!rapi.DeviceFileExists(destPath))
                {
                    throw new ApplicationException(MultiLang.TR.Translate("AQn1Ug-87", "Failed to copy the selected preset information to the mobile device!"));
                }

                return true;
            }
            catch (Exception)
            {
                // The exception text is not shown; the message gives only the two paths.
                string msg = String.Format(MultiLang.TR.Translate("AQn1Wg-88", "Failed to copy the selected preset information to the mobile device from {0} to {1}!"), tempPath, destPath);
                MessageBox.Show(msg, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Makes the device autorun entry match the checkbox: value Launch94 under the Init key
        /// holds the client exe path.
        /// </summary>
        private bool ProcessZalvaVikLink(string strRemoteAppPath, RemoteDevice rapi)
        {
            RemoteDevice.DeviceRegistryKey rk = null;
            try
            {
                rk = rapi.DeviceRegistryLocalMachine.OpenSubKey("Init", false);
                // A missing Init key is created only when autorun is wanted; with autorun off
                // there is nothing to remove.
                if (rk == null)
                {
                    if (!autorunBox.Checked)
                    {
                        return true; // не требуется добавление в автозагрузку
                    }

                    rk = rapi.DeviceRegistryLocalMachine.CreateSubKey("Init");
                }

                // With autorun off, an existing Launch94 value is deleted.
                if (!autorunBox.Checked)
                {
                    // удаляем из автозагрузки, если там есть
                    rk.DeleteValue("Launch94");
                }
                else
                {
                    rk.SetValue("Launch94", Path.Combine(strRemoteAppPath, "ZalvaVik.exe"));
                }

                return true;
            }
            catch (Exception)
            {
                // Registry failures give false without a message.
                return false;
            }
            finally
            {
                // The key is closed on every path, including after an exception.
                if (rk != null)
                {
                    rk.Close();
                }
            }
        }

        /// <summary>
        /// Удаляем ненужные файлы, которые появляются в результате старых неудачных установок
        /// </summary>
        private void RemoveUnnecessaryFiles(RemoteDevice rapi, string remoteAppPath)
        {
            // Deletes core DLLs left in the client folder by earlier installs, matching
            // Alnotor.Compact.Core.*.dll.
            string[] files = rapi.GetFiles(remoteAppPath, "Alnotor.Compact.Core.*.dll");
            foreach (string file in files)
            {
                // Имя файла не должно содержать CashRegister, чтобы не затереть настройки оборудования
                if (!file.Contains("CashRegister"))
                {
                    // The name from GetFiles is joined with the client folder to build the full
                    // device path.
                    string fileName = Path.Combine(remoteAppPath, file);
                    try
                    {
                        rapi.SetFileAttributes(fileName, FileAttributes.Normal);
                        rapi.DeleteFile(fileName);
                    }
                    catch (Exception ex)
                    {
                        // A file that cannot be deleted is logged and skipped; the install goes
                        // on.
                        Log.Write(String.Format(MultiLang.TR.Translate("AQn1bQ-89", "Failed to delete file {0} before the new client installation."), fileName), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts file names by their extension read as a number, for names ending in numeric
        /// extensions.
        /// </summary>
        private static int CompareFilesByExtension(string file1, string file2)
        {
            // Игнорируем папку-родитель и обрезаем расширения
            string f1 = Path.GetExtension(file1);
            // The extension comes with its leading dot, so the first character is cut off before
            // parsing.
            f1 = f1.Substring(1);

            string f2 = Path.GetExtension(file2);
            f2 = f2.Substring(1);

            // Если обрезанная строка судержит нечисловые символы, ставим последней
            bool f1NotNum = false, f2NotNum = false;
            int i1 = 0, i2 = 0;
            if (!Int32.TryParse(f1, out i1))
            {
                f1NotNum = true;
            }
            if (!Int32.TryParse(f2, out i2))
            {
                f2NotNum = true;
            }

            // Two non-numeric extensions are equal, and a non-numeric extension sorts before a
            // numeric one.
            if (f1NotNum && f2NotNum)
                return 0;
            if (f1NotNum)
                return -1;
            if (f2NotNum)
                return 1;
            // Иначе - по числа (самый позден. (наибольший) первый)
            if (i1 == i2)
                return 0;
            // Numeric extensions sort largest first: ".12" comes before ".3".
            if (i1 > i2)
                return -1;
            return 1;
        }
    }
}
