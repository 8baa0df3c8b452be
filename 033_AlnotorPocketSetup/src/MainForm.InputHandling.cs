/*
 * Drives the setup form's input handling, device polling and configuration loading. A timer polls
 * for a connected terminal and switches between the waiting, Windows-device and Android panels; on
 * a new Windows connection it also reads the device code. Choosing a preset loads its settings and
 * its list of document paths. Choosing a configuration loads an environment and authorization
 * either from a folder or, asynchronously, from a web service. These handlers share form fields
 * such as currentEnvironment, selectedInstance and the control states, and CheckSetupAvaibility
 * reads them after each change to enable or disable the setup button.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Net;
using Alnotor.DataCollection;
using System.Devices;
using System.Management;
using System.Diagnostics;
using System.Threading;
using Alnotor.DataCollection.Xml;
using System.Web.Services;
using Alnotor.Warehouse;
using Alnotor.Security;
using System.Linq;
using Alnotor.Warehouse.Addins;
using MultiLang;
using Alnotor.Infrastructure;
using Alnotor.Warehouse.Drivers.Pocket;
using MRG.Controls.UI;
using SharpAdbClient;
using Alnotor.Warehouse.Com.Security;
using Alnotor.Warehouse.Connectors.Pocketsmarts;
using System.Xml;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Класс основной формы программы
    /// </summary>
    public partial class MainForm : Form
    {
        #region Обработка ввода текста и горячих клавиш

        /// <summary>
        /// Рекурсивное создание всех директорий в пути принимника терминала, если необходимо.
        /// Добавлено в версии 1.1.0.24
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="rapi"></param>
        /// <returns></returns>
        private bool CreateAllDirectories(string dir, RemoteDevice rapi)
        {
            // An existing path ends the recursion early, so only the missing tail of the path is
            // created. For example, with "\Storage Card\Documents" where only the root exists, the
            // calls climb to "\", then create "\Storage Card" and then "\Storage Card\Documents"
            // on the way back.
            if (rapi.DeviceFileExists(dir))
            {
                return true;
            }

            // The root or an empty parent stops the climb, because there is nothing above it to
            // create.
            if (string.IsNullOrEmpty(dir) || dir == "\\")
            {
                return true;
            }

            string parent = Path.GetDirectoryName(dir);
            // Parents are created first, since the device cannot create a directory whose parent
            // is missing; a failure anywhere up the chain makes every deeper call return false
            // without trying.
            bool res = CreateAllDirectories(parent, rapi);
            if (!res)
            {
                return false;
            }

            try
            {
                rapi.CreateDirectory(dir);
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false instead of thrown, so the caller
                // decides how to react.
                Log.Write(string.Format(TR.Translate("AQn3oQ-118", "Failed to create directory {0}"), dir), ex);
                return false;
            }
        }

        //адрес для подключения к веб-сервису (начинается с tcp:\\, если соединение локальное 
        private DataStorage CreateServerConnection(string strUrl)
        {
            DataStorage res = new DataStorage();

            try
            {
                // Assigning the URL can throw for a malformed address. The fallback refills the
                // address box from the stored config and rebuilds the address, and a second
                // failure is only logged, leaving the service with whatever URL it had.
                res.Url = strUrl;
            }
            catch (Exception ex)
            {
                Log.Write(strUrl, ex);
                FillAdressBox(config);
                strUrl = FormatWebServiceAddress(false);
                try
                {
                    res.Url = strUrl;
                }
                catch (Exception ex2)
                {
                    Log.Write(strUrl, ex2);
                }
            }

            // Credentials are chosen by which fields are filled: a domain gives user, password and
            // domain; a user alone gives user and password; otherwise the process's default
            // credentials are used.
            if (!String.IsNullOrEmpty(domainTextBox.Text))
            {
                res.Credentials = new NetworkCredential(userTextBox.Text, pswdTextBox.Text, domainTextBox.Text);
            }
            else if (!String.IsNullOrEmpty(userTextBox.Text))
            {
                res.Credentials = new NetworkCredential(userTextBox.Text, pswdTextBox.Text);
            }
            else
            {
                res.Credentials = CredentialCache.DefaultCredentials;
            }

            // When the instance requires server authentication, the user must sign in with the
            // Manager role. ClientAuth is attached only on success, so a failed or cancelled
            // sign-in still returns a connection, just without it.
            if (selectedInstance.GetSettings().HasServerAuth)
            {
                var connector = new StorageConnector(false);
                connector.SelectCurrentApp(selectedInstance.ConnectionString);
                var authData = new UserAuthFileForm(selectedInstance.Folder);
                var result = authData.Authenticate(connector, RoleUserGroup.Manager, true);
                if (result)
                {
                    res.ClientAuth = authData.ClientAuth;
                }
            }

            // An empty proxy field gives a WebProxy with no address. In both cases the proxy
            // reuses the service credentials chosen above.
            if (!String.IsNullOrEmpty(proxyTextBox.Text))
            {
                res.Proxy = new WebProxy(proxyTextBox.Text);
            }
            else
            {
                res.Proxy = new WebProxy();
            }
            res.Proxy.Credentials = res.Credentials;

            return res;
        }

        //Выставление или снятие флага для того чтобы выводить синхронизацию в online-mode
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Online sync can only be chosen while this box is unchecked; checking it locks the
            // online option.
            if (checkBox1.Checked)
            {
                syncOnlineBox.Enabled = false;
            }
            else
            {
                syncOnlineBox.Enabled = true;
            }
        }

        //выставление или снятие флага для того чтобы включать вибрацию
        private void vibrateBox_CheckedChanged(object sender, EventArgs e)
        {
            // The device-vibration option only makes sense while vibration is on, so it follows
            // this box's state.
            if (vibrateBox.Checked)
            {
                vibrateDeviceBox.Enabled = true;
            }
            else
            {
                vibrateDeviceBox.Enabled = false;
            }
        }

        /// <summary>Обработка изменения версии синхронизации
        /// 
        /// Если вариант синхронизации с мобильным сервером, то поле для имени сети необязательно 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void versionBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 is the mobile-server sync variant, for which the network name is not needed.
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
        /// ЗАгрузка параметров из выбранного пользователем пресета
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadPresetButton_Click(object sender, EventArgs e)
        {
            // An empty preset name would build a file name with no preset, so nothing is loaded.
            if (presetsBox.Text == null || presetsBox.Text == "")
            {
                return;
            }

            string path = GetCorrectActualPath(@"Presets\" + presetsBox.Text + ".config");
            LoadAppSettings(path, true);
        }

        /// <summary>
        /// Загрузка информации при выборе определенного пресета
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void presetsBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that a preset without a recommended path does not keep the one from
            // the previous preset.
            recommendedDocPath = "";
            string path = GetCorrectActualPath(@"Presets\" + presetsBox.Text + ".config");
            // The .config settings are always loaded, while the .xml with extra preset options is
            // optional and only read if it exists.
            LoadAppSettings(path, true);
            path = GetCorrectActualPath(@"Presets\" + presetsBox.Text + ".xml");
            bool server = false;
            if (File.Exists(path))
            {
                var presetXmlDoc = new XmlDocument();
                presetXmlDoc.Load(path);

                XmlAttribute installRes = presetXmlDoc.DocumentElement.Attributes["installResources"];
                installResources = false;
                if (installRes != null && installRes.Value == "true")
                {
                    installResources = true;
                }
                // Resources are installed if the preset asks for them or if the common setting
                // already does; a missing or non-"true" attribute alone does not turn them off.
                installResources = installResources || commonInstallResources;

                XmlAttribute chooseConfigFolder = presetXmlDoc.DocumentElement.Attributes["chooseConfigFolder"];
                // Visibility changes only when the attribute is present, so a preset without it
                // keeps the current visibility.
                if (chooseConfigFolder != null)
                {
                    if (chooseConfigFolder.Value == "true")
                    {
                        chooseConfigComboBox.Visible = true;
                    }
                    else
                    {
                        chooseConfigComboBox.Visible = false;
                    }
                }
                

                XmlElement documentStorage = presetXmlDoc.DocumentElement["documentStorage"];
                bool documentStorageEnabledSelection = true;
                // The list is rebuilt from this preset only, so paths from an earlier preset do
                // not linger.
                whdocsBox.Items.Clear();
                if (documentStorage != null)
                {
                    XmlAttribute attrEnabledSelection = documentStorage.Attributes["enableSelection"];
                    if (attrEnabledSelection != null)
                    {
                        try
                        {
                            // A value that bool.Parse rejects is ignored and selection stays
                            // enabled.
                            documentStorageEnabledSelection = bool.Parse(attrEnabledSelection.Value);
                        }
                        catch
                        {
                            //ignore convert errors
                        }
                    }
                    foreach (XmlElement subElement in documentStorage.ChildNodes)
                    {
                        if (subElement.Name == "path")
                        {
                            // The flag attributes are lower-cased before comparing, so "True" and
                            // "TRUE" count as true as well.
                            bool checkRootAvaible = false;
                            XmlAttribute attrCheckRoot = subElement.Attributes["checkRootAvaible"];
                            if (attrCheckRoot != null && attrCheckRoot.Value.ToLower() == "true")
                            {
                                checkRootAvaible = true;
                            }
                            int newIndex = whdocsBox.Items.Add(new PathElement(subElement.InnerText) { CheckRootAvaible = checkRootAvaible });
                            var item = whdocsBox.Items[newIndex];
                            XmlAttribute attrSelected = subElement.Attributes["selected"];
                            if (attrSelected != null && attrSelected.Value.ToLower() == "true")
                            {
                                // A path marked selected also switches to the custom-path option,
                                // so the choice takes effect. If several are marked, the last one
                                // wins.
                                whdocsBox.SelectedIndex = newIndex;
                                modPathButton.Checked = true;
                            }
                            XmlAttribute attrRecommended = subElement.Attributes["recommended"];
                            if (attrRecommended != null && attrRecommended.Value.ToLower() == "true")
                            {
                                // With several recommended paths, the last one read wins.
                                recommendedDocPath = subElement.InnerText;
                            }
                        }
                    }
                }
                // A preset that lists no paths gets these four standard storage-card locations as
                // choices.
                if (whdocsBox.Items.Count == 0)
                {
                    //НЕ МЕНЯТЬ без смс всем заказчкам!
                    whdocsBox.Items.Add(new PathElement(@"\SD Card\Documents"));
                    whdocsBox.Items.Add(new PathElement(@"\Storage Card\Documents"));
                    whdocsBox.Items.Add(new PathElement(@"\SD\Documents"));
                    whdocsBox.Items.Add(new PathElement(@"\Flash File Store\Documents"));
                }
                // The preset can lock the document-path group so the user cannot choose a
                // different location.
                groupBox7.Enabled = documentStorageEnabledSelection;
            }

            ShowHideServerPath(server);
            LoadTsdImage();

            // The setup check runs after all preset state is applied, since it reads presetsBox
            // and whdocsBox.
            CheckSetupAvaibility();
            // The settings panels are usable only while a preset is actually selected, not just
            // typed.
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

        private string GetCorrectActualPath(string relativeFilePath)
        {
            // A file in the selected instance's "Client Installer" folder takes priority.
            // Otherwise the path under the program's startup folder is returned without checking
            // that it exists, so callers must handle a missing file.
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

        private void LoadTsdImage()
        {
            if (String.IsNullOrEmpty(presetsBox.Text))
            {
                tsdPictureBox.Image = null;
                return;
            }

            // Images are looked up only in the startup folder by preset name; a missing or
            // unreadable file just clears the picture.
            string imagePath = Path.Combine(Application.StartupPath, @"Images\" + presetsBox.Text + ".jpg");

            if (File.Exists(imagePath))
            {
                try
                {
                    tsdPictureBox.Load(imagePath);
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

        private void chooseConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = chooseConfigComboBox.SelectedItem as ConfigItem;

            // The "no configuration" entry clears the details and is a valid choice for setup. The
            // "select configuration" placeholder loads nothing.
            if (selectedItem.Text == _strNoConfiguration)
            {
                configAuthorLabel.Text = null;
                configDateLabel.Text = null;
                configDescrLabel.Text = null;
                CheckSetupAvaibility();
            }
            else if (selectedItem.Text != _strSelectConfiguration)
            {
                switch (selectedItem.Source)
                {
                    case ConfigSource.Folder:
                        LoadCurrentEnvironment(selectedItem.FullDirPath, null);
                        CheckSetupAvaibility();
                        break;
                    case ConfigSource.Server:
                        // Server loads are asynchronous. LoadServerEnvironment sets
                        // currentEnvironment to null, so the check right after this keeps setup
                        // disabled until the completion handler runs the check again.
                        LoadServerEnvironment(selectedItem.FullDirPath);
                        CheckSetupAvaibility();
                        break;
                    case ConfigSource.AppId:
                        // For an application instance, its own settings choose the source: in
                        // server mode its data-server address is used, otherwise its main data and
                        // backup folders.
                        var app = new AppsManager().FindById(selectedItem.AppInstanceId);
                        var appSettings = app.GetSettings();
                        if (appSettings.ServerMode)
                        {
                            LoadServerEnvironment(appSettings.GetDataServerAddress());
                        }
                        else
                        {
                            LoadCurrentEnvironment(app.Folders.MainDataFolder, app.Folders.MainBackupFolder);
                            CheckSetupAvaibility();
                        }
                        break;
                }
            }

            // The address box is refilled after every selection, including the "no configuration"
            // entry and the placeholder.
            FillAdressBox(null);
        }

        private void SelectBaseFromList()
        {
            // Once an instance has been chosen the form stays in AppId mode, so later calls do
            // nothing.
            if (_mode == Mode.AppId)
            {
                return;
            }
            var manager = new AppsManager();
            var instances = manager.GetAppInstances(true);
            if (instances.Count == 0)
            {
                return;
            }

            AppInstance selected = null;
            // A single instance is taken without asking; with several, cancelling the dialog
            // leaves the form unchanged.
            if (instances.Count == 1)
            {
                selected = instances[0];
            }
            else
            {
                var dialog = new AppSelectForm();
                if (dialog.ShowDialog() == DialogResult.OK && dialog.SelectedAppInstance != null)
                {
                    selected = dialog.SelectedAppInstance;
                }
                else
                {
                    return;
                }
            }

            selectedInstance = selected;
            this._mode = Mode.AppId;

            ConfigItem newItem = new ConfigItem(selected.Name, ConfigSource.AppId, selected.Id);
            newItem.AppInstanceId = selected.Id;

            bool exists = false;
            foreach (var item in chooseConfigComboBox.Items)
            {
                if (item is ConfigItem)
                {
                    var configItem = (ConfigItem)item;
                    // Duplicates are found by FullDirPath, and an existing entry is neither added
                    // again nor selected.
                    if (configItem.FullDirPath == newItem.FullDirPath)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            if (!exists)
            {
                // Inserting before the last entry keeps the list's final item at the end.
                // Selecting the new item raises the selection handler, which loads its
                // configuration.
                this.chooseConfigComboBox.Items.Insert(chooseConfigComboBox.Items.Count - 1, newItem);
                this.chooseConfigComboBox.SelectedItem = newItem;
            }
        }

        private void LoadServerEnvironment(string strUrl)
        {
            // The old environment is dropped first, so setup stays disabled while the request is
            // running.
            currentEnvironment = null;
            loadConfigCircle.BringToFront();
            loadConfigCircle.Visible = true;
            // The list is locked until the completion handler re-enables it, so a second load
            // cannot start meanwhile.
            chooseConfigComboBox.Enabled = false;
            service = CreateServerConnection(strUrl);
            // Removing before adding keeps a single registration of the handler.
            service.GetEnvironmentCompleted -= new GetEnvironmentCompletedEventHandler(service_GetEnvironmentCompleted);
            service.GetEnvironmentCompleted += new GetEnvironmentCompletedEventHandler(service_GetEnvironmentCompleted);
            service.GetEnvironmentAsync(null, null);
        }

        private void service_GetEnvironmentCompleted(object sender, GetEnvironmentCompletedEventArgs e)
        {
            // Invoke runs the body on the form's thread, because it updates controls; the
            // authorization is then fetched synchronously from the same service.
            Invoke(new ThreadStart(delegate()
            {
                try
                {
                    if (!e.Cancelled && e.Error == null)
                    {
                        string xml = e.Result;
                        currentEnvironment = (Alnotor.Warehouse.Environment)Serializer.Deserialize(xml);

                        currentAutorization = (Alnotor.Warehouse.Authorization)Serializer.Deserialize(service.GetAuthorization(null));

                        // An environment without authorization data is treated as a failure, and
                        // the catch block clears both.
                        if (currentAutorization == null)
                        {
                            throw new Exception(TR.Translate("AQn36w-119", "Failed to download user information."));
                        }

                        configAuthorLabel.Text = currentEnvironment.OwnerUserName;
                        configDateLabel.Text = currentEnvironment.LastUpdate.ToLongDateString();
                        configDescrLabel.Text = TR.Translate("AQn37A-120", "no description");
                        if (!String.IsNullOrEmpty(currentEnvironment.Comment))
                        {
                            configDescrLabel.Text = currentEnvironment.Comment;
                        }

                    }
                    else
                    {
                        currentAutorization = null;
                        currentEnvironment = null;
                        Log.Write(TR.Translate("AQn37Q-121", "Failed to download the configuration from server") + service.Url);
                    }
                }
                catch (Exception ex)
                {
                    currentAutorization = null;
                    currentEnvironment = null;
                    Log.Write(TR.Translate("AQn37g-122", "Failed to download the configuration from server"), ex);
                    MessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Whatever the outcome, the spinner is hidden, the list is unlocked and the
                    // setup button is re-evaluated against the new state.
                    CheckSetupAvaibility();
                    loadConfigCircle.SendToBack();
                    loadConfigCircle.Visible = false;
                    chooseConfigComboBox.Enabled = true;
                }
            })); ;
        }

        /// <summary>
        /// Подгружает окружения для установки к терминалу.
        /// </summary>
        private void LoadCurrentEnvironment(string path, string backupFolder)
        {
            // An empty path means no folder was chosen: the details say "not selected" and the
            // selection panel is shown.
            if (path == "")
            {
                currentEnvironment = null;
                currentAutorization = null;
                configAuthorLabel.Text = TR.Translate("AQn37w-123", "not selected");
                configDateLabel.Text = TR.Translate("AQn37w-123", "not selected");
                configDescrLabel.Text = TR.Translate("AQn37w-123", "not selected");
                configSelectPanel.Visible = true;
                return;
            }
            string pathEnv = Path.Combine(path, "Alnotor.Warehouse.Environment.xml");
            string pathAuth = Path.Combine(path, "Alnotor.Warehouse.Authorization.xml");
            // Both the environment and the authorization file must be present; if either is
            // missing, nothing is loaded and both fields stay null.
            if (!File.Exists(pathEnv) || !File.Exists(pathAuth))
            {
                currentEnvironment = null;
                currentAutorization = null;
                configAuthorLabel.Text = TR.Translate("AQn39w-125", "Failed to download");
                configDateLabel.Text = TR.Translate("AQn39w-125", "Failed to download");
                configDescrLabel.Text = TR.Translate("AQn39w-125", "Failed to download");
                configSelectPanel.Visible = true;
                Log.Write(TR.Translate("AQoJOA-154", "No configuration file found in") + path);
                return;
            }
            try
            {
                // The backup folder is passed through to the environment loader and may be null
                // for plain folder sources.
                currentEnvironment = Alnotor.Warehouse.Environment.LoadFromDirectory(path, backupFolder);
                currentAutorization = (Alnotor.Warehouse.Authorization)Serializer.DeserializeFile(pathAuth);

                configAuthorLabel.Text = currentEnvironment.OwnerUserName;
                configDateLabel.Text = currentEnvironment.LastUpdate.ToLongDateString();
                configDescrLabel.Text = TR.Translate("AQn37A-120", "no description");
                if (!String.IsNullOrEmpty(currentEnvironment.Comment))
                {
                    configDescrLabel.Text = currentEnvironment.Comment;
                }
            }
            catch (Exception ex)
            {
                Log.Write(TR.Translate("AQn3_Q-128", "Error downloading configuration") + path, ex);
                // Any load error clears both objects together, so the form never holds an
                // environment without its authorization.
                currentEnvironment = null;
                currentAutorization = null;
                configAuthorLabel.Text = TR.Translate("AQn39w-125", "Failed to download");
                configDateLabel.Text = TR.Translate("AQn39w-125", "Failed to download");
                configDescrLabel.Text = TR.Translate("AQn39w-125", "Failed to download");
                configSelectPanel.Visible = true;
            }
        }

        //Определяем есть ли какие-либо аддины в папке для их установки
        private bool AddinsAvaible()
        {
            try
            {
                // True only when the startup folder has an Addins subfolder holding at least one
                // .xml file; any I/O error counts as no add-ins.
                string addinsPath = Path.Combine(Application.StartupPath, "Addins");

                if (!Directory.Exists(addinsPath))
                {
                    return false;
                }

                string[] files = Directory.GetFiles(addinsPath, "*.xml");
                if (files.Length > 0)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        private void defaultPathButton_CheckedChanged(object sender, EventArgs e)
        {
            if (defaultPathButton.Checked)
            {
                // The default path ignores the list, so it is locked. Switching to a custom path
                // fills a blank entry with the list's first item, which assumes the list has
                // items.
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

        //получение кода устройства
        private string GetDeviceCode()
        {
            RemoteDeviceManager remDeviceMgr = null;
            RemoteDevice device = null;
            try
            {
                remDeviceMgr = new RemoteDeviceManager();
                // Only the first connected device is read; none connected is an error for the
                // caller, not an empty code.
                device = remDeviceMgr.Devices.FirstConnectedDevice;
                if (device == null)
                {
                    throw new Exception(TR.Translate("AQnsbw-59", "Mobile device not connected. Connect a mobile device and establish connection using ActiveSync."));
                }
                RemoteDevice.DeviceRegistryKey rk = device.DeviceRegistryLocalMachine.OpenSubKey(@"SOFTWARE\Apps\Alnotor ZalvaVik");
                if (rk == null)
                {
                    // A missing registry key yields an empty code. A value that is not a string
                    // yields null through the cast; UpdateDeviceCode treats both as "not
                    // obtained".
                    return "";
                }
                return rk.GetValue("DeviceId", "") as string;
            }
            finally
            {
                // Each dispose has its own try, so a failure disposing the manager still lets the
                // device be disposed.
                try { if (remDeviceMgr != null) remDeviceMgr.Dispose(); }
                catch { }
                try { if (device != null) device.Dispose(); }
                catch { }
            }
        }

        //получение кода устройства
        private void UpdateDeviceCode(bool showErrors)
        {
            bool codeObtained = false;

            try
            {
                string deviceCode = GetDeviceCode();
                if (deviceCode == null || deviceCode == String.Empty)
                {
                    deviceCodeTextBox.Text = TR.Translate("AQn4DA-129", "The code not obtained! Install the program on the mobile device and run it.");
                }
                else if (deviceCode.Trim() == "43004500480054000000-00")
                {
                    deviceCodeTextBox.Text = TR.Translate("AQn4EQ-130", "Non-unique code for Mivanix H-15 mobile device! Install the program on the mobile device with the correct profile and run it.");
                }
                else
                {
                    deviceCodeTextBox.Text = deviceCode;
                    codeObtained = true;
                }
            }
            catch (Exception ex)
            {
                deviceCodeTextBox.Text = TR.Translate("AQn4Ew-131", "The code not obtained! The code can be obtained after installing and running the program on the mobile device.");
                Log.Write(TR.Translate("AQn4FA-132", "Error obtaining the mobile device code."), ex);
                if (showErrors)
                {
                    // The file-not-found message, in English or Russian, is replaced by a hint
                    // that the program is missing or has never run; other messages are shown as
                    // they are.
                    string mess = ex.Message == "The system cannot find the file specified" || ex.Message == "Не удается найти указанный файл"
                                      ? TR.Translate("AQn4GA-135", "the program is not installed or has never been run.")
                                      : ex.Message;
                    MessageBox.Show(this, TR.Translate("AQn4GQ-136", "Error obtaining the mobile device code:") + mess, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            // The copy button is only enabled here and never disabled, so it stays on once any
            // code has been read.
            if (codeObtained)
            {
                copyToBufferButton.Enabled = true;
            }
        }

        //получение кода устройства
        private void getDeviceCodeButton_Click(object sender, EventArgs e)
        {
            UpdateDeviceCode(true);
        }

        //Перебор устройства
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer is stopped while polling, so a slow device check cannot overlap the next
            // tick; the finally block restarts it on every path.
            timer1.Enabled = false;
            try
            {
                TSD_Type currentConnected = TerminalAvaible();
                switch (currentConnected)
                {
                    case TSD_Type.None:
                        terminalAvaible = false;
                        waitPanel.Visible = true;
                        mainPanel.Visible = false;
                        androidPanel.Visible = false;
                        break;
                    case TSD_Type.Win:
                        // The Windows setup steps run once per connection: the flag skips them
                        // while the device stays connected, and the None case clears it so a
                        // reconnect runs them again.
                        if (terminalAvaible)
                        {
                            return;
                        }
                        this.Cursor = Cursors.WaitCursor;
                        waitPanel.Visible = false;
                        mainPanel.Visible = true;
                        androidPanel.Visible = false;
                        terminalAvaible = true;
                        SetSecurityFlags();
                        FindDeviceConfig();
                        UpdateDeviceCode(false);
                        ShowMainState();
                        break;
                    case TSD_Type.Android:
                        terminalAvaible = true;
                        waitPanel.Visible = false;
                        mainPanel.Visible = false;
                        androidPanel.Visible = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                // The cursor is reset even after the early return above, since finally runs then
                // too.
                this.Cursor = Cursors.Arrow;
                timer1.Enabled = true;
            }
        }

        private void ShowMainState()
        {
            // Sets the same flags and panels as the Windows branch of the timer and refreshes the
            // device code quietly, without error dialogs.
            terminalAvaible = true;
            UpdateDeviceCode(false);
            mainPanel.Visible = true;
            waitPanel.Visible = false;
            androidPanel.Visible = false;
        }


        private TSD_Type TerminalAvaible()
        {
            TSD_Type terminalFound = TSD_Type.None;
            RemoteDeviceManager remoteDeviceManager = null;
            try
            {
                remoteDeviceManager = new RemoteDeviceManager();
                bool found = remoteDeviceManager.Devices.FirstConnectedDevice != null;
                // Disposed and nulled right away so the finally block does not dispose it a second
                // time.
                remoteDeviceManager.Dispose();
                remoteDeviceManager = null;

                if (found)
                {
                    terminalFound = TSD_Type.Win;
                    return terminalFound;
                }
            }
            catch (Exception ex)
            {
                // An error in the Windows check is logged and the Android check still runs.
                Log.Write(ex);
            }
            finally
            {
                if (remoteDeviceManager != null)
                {
                    remoteDeviceManager.Dispose();
                }
            }

            // Android is checked only when no Windows device was found, so a Windows device takes
            // precedence.
            AndroidDevice pocketDevice = new AndroidDevice();
            if (pocketDevice.IsAndroidDeviceConnected())
            {
                terminalFound = TSD_Type.Android;
            }

            return terminalFound;
        }

        private void copyToBufferButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(deviceCodeTextBox.Text);
        }

        private void advOpsButton_Click(object sender, EventArgs e)
        {
            if (simplePropsPanel.Visible)
            {
                simplePropsPanel.Visible = false;
                advPropsPanel.Visible = true;
                advOpsButton.Text = TR.Translate("AQn4Gg-137", "To basic settings...");
            }
            else
            {
                simplePropsPanel.Visible = true;
                advPropsPanel.Visible = false;
                advOpsButton.Text = TR.Translate("AQn4Gw-138", "Advanced settings...");
            }
        }

        /// <summary>
        /// Определяет возможность установки ПО
        /// </summary>
        private void CheckSetupAvaibility()
        {
            bool result = true;

            // Without an environment, setup is allowed only when the user explicitly chose "no
            // configuration".
            if (this.currentEnvironment == null)
            {
                ConfigItem item = (ConfigItem)chooseConfigComboBox.SelectedItem;
                if (item.Text != _strNoConfiguration)
                {
                    result = false;
                }
            }
            else
            {
                // With an environment loaded, the conditions are checked in order and the first
                // failing one disables setup: a preset must be selected, a custom document path
                // must not be empty, a visible configuration panel needs a real ConfigItem, and a
                // visible server box needs a service URL.
                if (presetsBox.SelectedItem == null)
                {
                    result = false;
                }
                else if (modPathButton.Checked && String.IsNullOrEmpty(whdocsBox.Text))
                {
                    result = false;
                }
                else if (configSelectPanel.Visible && (!(chooseConfigComboBox.SelectedItem is ConfigItem)))
                {
                    result = false;
                }
                else if (serverConfigBox.Visible && (String.IsNullOrEmpty(webServiceUrlTextBox.Text)))
                {
                    result = false;
                }
            }

            setupButton.Enabled = result;
        }

        private void whdocsBox_TextChanged(object sender, EventArgs e)
        {
            // The path text matters only for the custom-path option, so other modes skip the
            // check.
            if (modPathButton.Checked)
            {
                CheckSetupAvaibility();
            }
        }


        private void activeSyncLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The address passes through the translation table, so each language can point to its
            // own page.
            Process.Start(TR.Translate("AQn4MA-139", "https://www.microsoft.com/en-us/download/details.aspx?id=15"));
        }

        private void deviceManager32LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(TR.Translate("AQn4MQ-140", "https://www.microsoft.com/ru-ru/download/details.aspx?id=14"));
        }

        private void deviceManager64LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(TR.Translate("AQn4NQ-141", "https://www.microsoft.com/ru-ru/download/details.aspx?id=3182"));
        }

        private void addinsButton_Click(object sender, EventArgs e)
        {
            AddinsForm dlg = new AddinsForm();
            dlg.ShowDialog();
        }

        private void LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string link = "";
            if (e.Link.LinkData != null)
            {
                link = e.Link.LinkData.ToString();
            }
            if (!link.Contains("://"))
            {
                link = "http://" + link;
            }
            openUrl(link, sender);
        }

        private void openUrl(string url, object linkLabel)
        {
            Process proc = Process.Start(url);
            LinkLabel ll = linkLabel as LinkLabel;
            // Only a LinkLabel sender is marked as visited; null or other senders just open the
            // address.
            if (ll != null)
            {
                ll.LinkVisited = true;
            }
        }

        #endregion

        private string GetDynamicLink(DynamicLink linkType)
        {
            // The provider is built once, on first use, from the instance selected at that moment;
            // a later change of selectedInstance does not rebuild it.
            if (linksProvider == null)
            {
                if (selectedInstance != null)
                {
                    linksProvider = new DynamicLinksProvider(selectedInstance.GetAppDescription());
                }
                else
                {
                    // With no instance, the provider is built from a null description.
                    linksProvider = new DynamicLinksProvider((AppDescription)null);
                }
            }
            return linksProvider[linkType];
        }

        private void linkLabel4_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openUrl("http://www.alnotor.ru/support/2593/", linkLabel4);
        }

        private void APKpicture_Click(object sender, System.EventArgs e)
        {
            openUrl(GetDynamicLink(DynamicLink.APK), null);
        }

        private void Marketpicture_Click(object sender, System.EventArgs e)
        {
            openUrl(GetDynamicLink(DynamicLink.Market), null);
        }

        private void linkLabel6_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openUrl("http://www.alnotor.ru/support/18412/", sender);
        }

        private void linkLabel5_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openUrl("http://www.alnotor.ru/support/2837/", sender);
        }

        /// <summary>
        /// One tooltip is shared by both pictures and disposed together with the form.
        /// </summary>
        private readonly ToolTip linkToolTip = new ToolTip();

        private void MarketpictureBox_MouseHover(object sender, EventArgs e)
        {
            linkToolTip.SetToolTip(sender as PictureBox, GetDynamicLink(DynamicLink.Market));
        }

        private void APKpictureBox_MouseHover(object sender, EventArgs e)
        {
            linkToolTip.SetToolTip(sender as PictureBox, GetDynamicLink(DynamicLink.APK));
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's components are released, then the tooltip, then the base form;
            // managed objects are released only when disposing is true.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                linkToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
