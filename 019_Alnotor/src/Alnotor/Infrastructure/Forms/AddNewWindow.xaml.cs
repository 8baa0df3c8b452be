/*
 * Runs a multi-step WPF wizard that registers a new database instance in one of three ways: from
 * an existing folder, from a template, or as a connection to a remote server given by a link or
 * found by a network search. The window is its own binding context. State (0 choose method, 1
 * folder/template/remote type, 2 remote link or search) and the radio buttons feed computed
 * properties such as CanForward, and PropertiesChanged refreshes all bindings whenever state or
 * input changes. Forward either advances State or ends in FinishCreating or
 * FinishCreatingByRemoteUrl. Those build an AppInstance with settings, show a modal SettingsWindow
 * and, on OK, store ResultAppInstance and ResultSettings before closing. Remote server and
 * database lookups run on background threads and post results back through the Dispatcher, with
 * the searching flags doubling as cancel signals.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using Alnotor.Infrastructure;
using System.IO;
using Alnotor.Security;

namespace Alnotor.Infrastructure.Forms
{
    public partial class AddNewWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Used by CanForward, AppTemplates and FinishCreating for instance lookups, unique names
        /// and the template list; the background search threads create their own AppsManager
        /// instead of using this one.
        /// </summary>
        AppsManager mgr = new AppsManager(); //Менеджер, с помощью которого получаем список типовых конфигураций
        /// <summary>
        /// Replaced by CanForward in folder mode and by the SelectedTemplate setter, and set to
        /// null for remote connections; FinishCreating and the settings dialog use whatever value
        /// it holds last, so the order of those reads matters.
        /// </summary>
        AppDescription currentAppDescr = null; //Описание текущей конфигурации, которую будем создавать
        private string currentError = ""; //Текст ошибки
        private string folderPath = ""; //Текущий путь к папке
        /// <summary>
        /// Backing value for State; change it through the property so the error is cleared and
        /// bindings refresh.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Loaded on the first read of AppTemplates in folder or template mode and kept for the
        /// life of the window.
        /// </summary>
        private List<AppDescriptionTemplateReference> appTemplates; //Список типовых конфигураций
        private AppDescriptionTemplateReference selectedTemplate; //Выбранная типовая конфигурация
        private string remoteUrl = ""; //Текущие значения ссылки на удаленный сервер    
        /// <summary>
        /// Set by TryAuthorizeByTempUid after a successful temporary-id check and cleared once the
        /// token state has been saved after the settings dialog is confirmed.
        /// </summary>
        private bool authorizedByTempUid = false; //Путем аутентификации по временному идентификатору
        /// <summary>
        /// Receives the callbacks from SelectedTemplate.InstallByTemplate; set back to null when
        /// the template rules refuse the installation.
        /// </summary>
        public TemplateInstallCallbacks Tic;

        /// <summary>
        /// Created lazily by ClearRemoteAppInstanceList and then reused, so bound controls keep the
        /// same collection; the catch in UpdateRemoteAppInstances can set it to null.
        /// </summary>
        private ObservableCollection<ObserveAppInstanceInfo> _remoteAppInstances;
        /// <summary>
        /// Stays null until the first server search returns, which is why SearchRemoteServers
        /// checks RemoteServers for null before clearing it.
        /// </summary>
        private ObservableCollection<MSServerInfo> _remoteServers;
        /// <summary>
        /// Address whose databases are listed; changing it through MSServerAddress starts a new
        /// database lookup.
        /// </summary>
        private string msServerAddress = "";
        /// <summary>
        /// Lock object taken by the RemoteServerSearching setter.
        /// </summary>
        private object _lockSearchProcessing = new object();
        private bool _remoteSearchProcessing = false;
        private bool _remoteDatabasesSearching = false;
        private ObserveAppInstanceInfo selectedRemoteInfo;
        /// <summary>
        /// Kept so UpdateRemoteAppInstances can call Join(0) and skip starting a second lookup
        /// while one is still running.
        /// </summary>
        private Thread _findRemoteDatabasesThread = null;
        /// <summary>
        /// Combo text captured when the server drop-down opens, so DropDownClosed can tell whether
        /// the user picked a different server.
        /// </summary>
        private string _savedComboText = "";
        /// <summary>
        /// Kept so SearchRemoteServers can call Join(0) and avoid starting a second server search
        /// while one is still running.
        /// </summary>
        private Thread _findRemoteServersThread = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public AddNewWindow()
        {
            // Set before InitializeComponent so the bindings created from the XAML resolve their
            // paths against this window's properties from the start.
            this.DataContext = this; //Контекст представления на это окно
            InitializeComponent();
        }

        /// <summary>
        /// Событие об изменении свойств после возврата значения
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Вызов события об изменении свойств
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first so a subscriber removed between the null
            // check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Результат - экземпляр созданной конфигурации
        /// </summary>
        public AppInstance ResultAppInstance { get; set; }

        /// <summary>
        /// Результат - настройки созданной конфигурации
        /// </summary>
        public AppInstanceSettings ResultSettings { get; set; }

        /// <summary>
        /// Текущая ошибка -  свойство, которое может быть NULL или пустой строкой "".
        /// В этом случае ошибки нет и результат изменения данных окна можно считать приемлимым.
        /// </summary>
        public string CurrentError
        {
            get { return currentError; }
            // A non-empty value blocks CanForward in folder mode; the setter always raises the
            // notification, even when the text is unchanged.
            set
            {
                currentError = value;
                OnPropertyChanged("CurrentError");
            }
        }

        /// <summary>
        /// Свойство разрешения перехода к предыдущем шагу окна
        /// </summary>
        public Boolean CanBack
        {
            get
            {
                // Only the first step has nowhere to go back to; steps 1 and 2 both allow Back.
                if (this.State == 0) { return false; }
                return true;
            }
        }

        /// <summary>
        /// Свойство разрешения перехода к следующему шагу
        /// </summary>
        public Boolean CanForward
        {
            // Reading this getter has effects: in folder mode it can set CurrentError and reloads
            // currentAppDescr from the folder, and when no mode matches it clears currentAppDescr.
            // Forward reads it before acting, and any other reader triggers the same checks.
            get
            {
                // On the first step a method only needs to be chosen, so Forward is always allowed
                // and just moves to step 1.
                if (IsState0) { return true; }
                if (ByFolder)
                {
                    if (string.IsNullOrEmpty(FolderPath)) { return false; }//Путь к папке не указан
                    if (!string.IsNullOrEmpty(CurrentError)) { return false; }//Текущий путь не верен, поэтому переходить некуда

                    //Проверяем, не добавлена ли  уже папка с данным path?
                    AppInstance found = (from q in mgr.GetAppInstances(true)
                                         where q.Folder.ToLower() == FolderPath.ToLower()
                                         select q).FirstOrDefault();
                    // Paths are compared after ToLower, so C:\Bases\A and c:\bases\a count as the
                    // same folder; the check covers every instance returned by
                    // GetAppInstances(true).
                    if (found != null)
                    {
                        //Есть добавленная с таким путем
                        CurrentError = string.Format(MultiLang.TR.Translate("AVPFvQ-1", "Folder {0} is already connected as database {1}"),
                            FolderPath,
                            found.Name);
                        return false;
                    }

                    //Проверяем файлы в папке
                    try
                    {
                        // A successful load leaves the folder's description in currentAppDescr for
                        // FinishCreating; a failure becomes the error text instead.
                        currentAppDescr = AppDescription.LoadFromFolder(FolderPath);
                    }
                    catch (Exception ex)
                    {
                        // The message and the inner exception's message are joined with a space,
                        // e.g. "Load failed" and "File not found" become "Load failed File not
                        // found".
                        string inner_ex = ex.Message;

                        if (ex.InnerException != null)
                            inner_ex += " " + ex.InnerException.Message;

                        CurrentError = inner_ex;
                        return false;
                    }
                    return true;
                }
                else if (this.ByTemplate)
                {
                    // Template mode only needs a selection; reading AppTemplates already selects
                    // the first entry when the list is non-empty.
                    if (this.SelectedTemplate == null) { return false; }
                    return true;
                }
                else if (IsSelectionRemoteConnectionType)
                {
                    // At step 1 with the remote option chosen, Forward only moves on to step 2,
                    // where the link or search is entered.
                    return true;
                }
                else if (IsRemoteConnectionByUrl)
                {
                    // Only emptiness is checked here; parsing the link is left to the Uri
                    // constructor in FinishCreatingByRemoteUrl, whose exception is shown in a
                    // message box.
                    if (string.IsNullOrEmpty(RemoteUrl))
                        return false;

                    return true;
                }
                else if (IsRemoteConnectionBySearch)
                {
                    // Search mode needs a database picked from the list; the selection arrives
                    // through RemoteInstancesListBox_SelectionChanged.
                    if (SelectedRemoteInfo != null)
                        return true;
                    return false;
                }

                // Reached when no mode applies, for example at step 1 or step 2 with no relevant
                // radio button checked.
                currentAppDescr = null;//Очищаем описание конфигурации
                return true;

            }

        }

        /// <summary>
        /// Текущая стадия окна 
        /// 0 - выбор метода создания
        /// 1 - выбор конфигурации/папки
        /// 2 - подключение к удаленному серверу (по ссылке или поиском)
        /// </summary>
        public int State
        {
            get { return state; }
            set
            {
                this.CurrentError = "";
                state = value;
                this.PropertiesChanged();
            }
        }

        /// <summary>
        /// Lets CanForward pass the first step without any radio button being checked.
        /// </summary>
        public bool IsState0 { get { return this.State == 0; } }

        /// <summary>
        /// Свойство для определения того, что режим создания конфигурации по папке
        /// </summary>
        public bool ByFolder
        {
            get
            {
                // Folder mode only counts at step 1, so rbutton1 checked on the first step does
                // not make Forward finish creation.
                if (this.State == 1) { if (this.rbutton1.IsChecked.HasValue) { return this.rbutton1.IsChecked.Value; } }
                return false;
            }
        }

        /// <summary>
        /// Свойство для определения того, что режим создания конфигурации по типовой конфигурации
        /// </summary>
        public bool ByTemplate
        {
            get
            {
                // Same step-1 gate as ByFolder, applied to rbutton2.
                if (this.State == 1) { if (this.rbutton2.IsChecked.HasValue) { return this.rbutton2.IsChecked.Value; } }
                return false;
            }
        }

        /// <summary>
        /// Свойство для определения того, что режим создания конфигурации с удаленным сервером
        /// </summary>
        public bool ByRemoteConnection
        {
            get
            {
                // Unlike ByFolder and ByTemplate, this ignores State and reflects rbutton3 on
                // every step.
                if (this.rbutton3.IsChecked.HasValue) { return this.rbutton3.IsChecked.Value; }//RemoteConnection
                return false;
            }
        }

        public bool IsSelectionRemoteConnectionType
        {
            get
            {
                // True only at step 1, where CanForward lets the user move on to the remote link
                // or search step.
                if (this.rbutton3.IsChecked.HasValue)   //RemoteConnection
                    if (this.rbutton3.IsChecked.Value)
                        return this.State == 1;
                return false;
            }
        }

        public bool IsRemoteConnectionByUrl
        {
            get
            {
                // True only at step 2 with rcbutton2 checked; Forward then connects with
                // RemoteUrl.
                if (this.rcbutton2.IsChecked.HasValue) // Режим подключения к удаленному серверу по ссылки
                    if (this.rcbutton2.IsChecked.Value)
                        return this.State == 2;
                return false;
            }
        }

        public bool IsRemoteConnectionBySearch
        {
            get
            {
                // True only at step 2 with rcbutton1 checked; Forward starts the server search on
                // entering the step and later connects with the selected database.
                if (this.rcbutton1.IsChecked.HasValue) // Режим подключения к удаленному серверу по поиску
                    if (this.rcbutton1.IsChecked.Value)
                        return this.State == 2;
                return false;
            }
        }

        /// <summary>
        /// Свойство пути к папке
        /// </summary>
        public string FolderPath
        {
            get { return folderPath; }
            set
            {
                // The equality check keeps a rebinding of the same text from clearing the error; a
                // real change resets CurrentError and refreshes all bindings, so CanForward
                // validates the new path.
                if (folderPath != value)
                {
                    folderPath = value;
                    this.PropertiesChanged(); //Удаляем текст ошибки в случае изменения свойства
                }
            }
        }

        private bool isPathValid(string path)
        {
            // Delegates to the ContainsInvalidCharacters string extension; the same check guards
            // both typed and browsed paths.
            return !path.ContainsInvalidCharacters();
        }

        /// <summary>
        /// Validation callback for a typed folder. A valid path clears any error, is stored in
        /// FolderPath and raises an IsCorrectData notification. An invalid one sets the error text
        /// and returns a failed result with no error content, leaving FolderPath unchanged.
        /// </summary>
        private System.Windows.Controls.ValidationResult OnValidateFolder(object value,
                    System.Globalization.CultureInfo cultureInfo)
        {
            var path = (string)value;
            if (isPathValid(path))
            {
                if (!string.IsNullOrEmpty(CurrentError))
                {
                    CurrentError = string.Empty; //убираем комментарии об ошибке
                }
                FolderPath = ((string)path);
                OnPropertyChanged("IsCorrectData");
                return ValidationResult.ValidResult;
            }
            else 
            { 
                CurrentError = GetInvalidFolderErrorText(path);
                return new ValidationResult(false, null);
            }
        }

        public static string GetInvalidFolderErrorText(string value)
        {
            // Argument 0 is the list of offending characters and argument 1 the path, which the
            // format text places first.
            return String.Format(MultiLang.TR.Translate("BBUHrA-285", "The path {1}\r\n contains invalid characters: {0} and cannot be used. Please relocate the database."), value.EnumerateInvalidCharacters(), value);
        }

        /// <summary>
        /// Свойство пути к удаленному серверу
        /// </summary>
        public string RemoteUrl
        {
            get { return remoteUrl; }
            set
            {
                // Same change check and refresh as FolderPath, so editing the link re-evaluates
                // CanForward.
                if (remoteUrl != value)
                {
                    remoteUrl = value;
                    this.PropertiesChanged(); //Удаляем текст ошибки в случае изменения свойства
                }
            }
        }

        /// <summary>
        /// Свойство для получения списка доступных типовых конфигураций
        /// </summary>
        public List<AppDescriptionTemplateReference> AppTemplates
        {
            get
            {
                // Outside folder and template mode at step 1, no list is offered and null is
                // returned.
                if ((this.ByTemplate == false) && (this.ByFolder == false)) { return null; }
                if (appTemplates == null)
                {
                    appTemplates = mgr.GetAppTemplateList();
                }

                // Each read reselects the first template through the SelectedTemplate setter,
                // which also swaps currentAppDescr to that template's description; any reader
                // therefore resets an earlier choice.
                if (appTemplates.Count > 0) { this.SelectedTemplate = appTemplates[0]; }//Получается, что NULL нельзя выбирать в списке. Мы должны выбрать NULL для созданной конфигурации по папке.

                return appTemplates;
            }

        }

        /// <summary>
        /// Свойство для выбранной типовой конфигурации
        /// </summary>
        public AppDescriptionTemplateReference SelectedTemplate
        {
            get { return selectedTemplate; }
            set
            {
                // Assigning the current template again does nothing, so the description and
                // notification only change on a real change.
                if (selectedTemplate == value) { return; }
                selectedTemplate = value;
                // The template's description becomes the one FinishCreating and the settings
                // dialog will use.
                currentAppDescr = selectedTemplate.AppDescription;
                OnPropertyChanged("SelectedTemplate");
            }
        }

        /// <summary>
        /// Свойства изменены
        /// </summary>
        private void PropertiesChanged()
        {
            // Clearing the error first means the refresh below re-reads CanForward from a clean
            // state, so only errors still valid for the new input reappear.
            this.CurrentError = ""; //У нас изменились свойства, поэтому окно должно вести себя как исходное
            // An empty property name tells WPF that every property of the source changed, so all
            // bindings on the window are re-read.
            this.OnPropertyChanged("");//Обновить все свойства на форме
        }


        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing here leaves ResultAppInstance and ResultSettings unset.
            this.Close(); //При нажатии на отмену - просто закроем представление на это окно
        }

        private void forward_Click(object sender, RoutedEventArgs e)
        {
            Forward();
        }

        /// <summary>
        /// Called by the Next button and by double-click on a remote database. The finishing cases
        /// are tested first: folder or template at step 1, then link or search at step 2. Only when
        /// none applies does State advance. Example: step 0 goes to step 1; step 1 with remote
        /// chosen goes to step 2, where search mode immediately starts the server lookup.
        /// </summary>
        private void Forward()
        {
            if (!CanForward) return;

            if (this.ByFolder || this.ByTemplate)
            {
                FinishCreating();
                return;
            }
            //Подключение к удаленному серверу
            if (this.IsRemoteConnectionByUrl)
            {
                // HttpView is applied to the typed link before it is parsed as a Uri.
                FinishCreatingByRemoteUrl(RemoteUrl.HttpView());
                return;
            }
            if (this.IsRemoteConnectionBySearch)
            {
                // Uses the connection string of the database picked in the list; CanForward has
                // already required a selection.
                FinishCreatingByRemoteUrl(this.selectedRemoteInfo.ConnectionString.HttpView());
                return;
            }

            State++; //Переходим дальше

            // Runs after State has moved to 1, so ByFolder now reflects rbutton1. Clipboard text
            // is taken only when it names an existing directory, and any clipboard failure is
            // ignored.
            if (ByFolder)
            {
                //Предложим вставку из буфера
                try
                {
                    var buffer = System.Windows.Forms.Clipboard.GetText();
                    if (!string.IsNullOrEmpty(buffer))
                    {
                        if (System.IO.Directory.Exists(buffer))
                            FolderPath = buffer;
                    }
                }
                catch { }
            }
            // Entering step 2 in search mode starts the background server search straight away.
            if (IsRemoteConnectionBySearch)
            {
                SearchRemoteServers();
            }
        }

        /// <summary>
        /// Creates a remote-connection instance from the link, applies temporary-id authorization,
        /// then lets the user review it in a modal SettingsWindow while this window is hidden. On
        /// OK the results are stored, the local folder is created, template processing runs and the
        /// window closes. On Cancel the window is shown again. Exceptions are reported in a message
        /// box and the wait cursor is cleared in every case.
        /// </summary>
        private void FinishCreatingByRemoteUrl(String url)
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                AppInstance newAppInstance = null;
                AppInstanceSettings settings = null;
                // A remote connection has no local description, so the settings dialog receives
                // null.
                currentAppDescr = null;
                Uri fromUrl = new Uri(url);
                newAppInstance = AppInstance.CreateRemoteConnection(mgr, fromUrl, out settings, false, true);
                // False only when the temporary link was rejected as unauthorized; the user has
                // already been told, so the method stops here.
                if (!TryAuthorizeByTempUid(url, newAppInstance, settings))
                    return;

                this.Visibility = Visibility.Hidden;

                SettingsWindow w = new SettingsWindow();
                w.NewDBMode = true;
                w.Title = String.Format("{0} {1}", MultiLang.TR.Translate("AVPFxQ-2", "Connecting to"), url);
                w.AppDescr = currentAppDescr;
                w.AllowEditFolder();
                w.DataContext = newAppInstance;
                w.Settings = settings; //Загружаем настройки в представление

                // The wait cursor is removed before the modal dialog so the user has a normal
                // pointer while editing settings.
                Mouse.OverrideCursor = null;

                bool? res = w.ShowDialog(); //Показываем модальную форму
                if (res.HasValue && (res.Value == true)) //ОК нажали
                {
                    // This already runs on the UI thread, so Invoke executes the delegate at once
                    // and sets the wait cursor for the steps that follow.
                    System.Windows.Application.Current.Dispatcher.Invoke(
                         new Action(delegate
                         {
                             Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                         }));

                    //задержка похоже нужна, чтобы успели отработать другие обработчики события
                    System.Threading.Thread.Sleep(100);

                    // Results are stored before template processing so a failure there can clear
                    // them again before the window closes.
                    ResultAppInstance = newAppInstance;
                    ResultSettings = settings;

                    // Makes sure the instance folder exists before template processing runs.
                    if (!System.IO.Directory.Exists(ResultAppInstance.Folder))
                        System.IO.Directory.CreateDirectory(ResultAppInstance.Folder); //Создаем папку, если требуется


                    //Установка по шаблону при подключении к удаленному серверу по ссылке
                    try
                    {
                        // Any exception here is caught below, reported, and turns both results
                        // into null, so the window closes without an instance.
                        AppInstance.TemplateProcessingForRemoteConnection(newAppInstance, settings, false);
                    }
                    catch
                    {
                        //Отменяем операцию при установке по шаблону, удаляем установку
                        Mouse.OverrideCursor = null;
                        System.Windows.MessageBox.Show(MultiLang.TR.Translate("AVPFyg-3", "Connection overridden by template rules.\r\nFor details, view the log"),
                            MultiLang.TR.Translate("AVPFzA-4", "Connect ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        ResultAppInstance = null;
                        ResultSettings = null;
                    }

                    //переходим на другую форму
                    this.Close();

                    // Token state is saved only after the window is closed and only for
                    // connections authorized by temporary id; the flag is then reset.
                    if (authorizedByTempUid)
                    {
                        //Подключились по временному идентификатору - инициализируем подключение
                        settings.GetDataStorage().ClientAuth.TokenSource.SaveState();
                        authorizedByTempUid = false;
                    }
                }
                else
                {
                    // The user cancelled the settings dialog, so the hidden wizard reappears and
                    // the link can be changed or retried.
                    this.Visibility = Visibility.Visible; //Открываем скрытое окно обратно (мы до этого закрыли) - показали окно управления сервером
                }
            }
            catch (Exception ex_)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show(ex_.Message, MultiLang.TR.Translate("AVPFzA-4", "Connect ZalvaVik database"),
                            MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Looks for a temporary id in the link's query. When one is present, it makes sure the
        /// data storage has client authentication and logs in as __tempuid__ with the id. On a
        /// successful connection check it stores the issued tokens and registers the storage as the
        /// internal instance. Returns true with no temporary id, after success, and when the check
        /// fails without exception. Returns false only for a 401 response and rethrows other
        /// WebExceptions.
        /// </summary>
        private bool TryAuthorizeByTempUid(string url, AppInstance appInstance, AppInstanceSettings settings)
        {
            try
            {
                // Query keeps its leading question mark, e.g. "?tempuid=abc123".
                string uid_ = new System.Uri(url.HttpView()).Query;
                if (uid_.Contains("tempuid"))
                {
                    var tempUidDataStorage = settings.GetDataStorage();
                    // Removes the first nine characters, the length of "?tempuid="; with
                    // "?tempuid=abc123" the id becomes "abc123", which assumes the parameter comes
                    // first in the query.
                    uid_ = uid_.Substring(9); //Отрезаем "?tempuid="
                    if (tempUidDataStorage.ClientAuth == null)
                    {
                        // Authentication is created only when the storage has none; its token
                        // source is tied to the new instance's folder.
                        tempUidDataStorage.ClientAuth = DefaultClientAuthenticate.CreateAuthIfNeed(tempUidDataStorage.ClientAuth, settings.GetDataServerAddress(),
                            ()=> new TokenProtectedSource(appInstance.Folder), null);
                    }
                    tempUidDataStorage.ClientAuth.SetCredentials("__tempuid__", uid_);
                    if (tempUidDataStorage.CheckConnection(string.Empty))
                    {
                        var login = tempUidDataStorage.ClientAuth.GetLogin();
                        var incomingToken = tempUidDataStorage.ClientAuth.TokenSource.GetToken();
                        var incomingTokenRefresh = tempUidDataStorage.ClientAuth.TokenSource.GetRefreshToken();                        
                        // The login and tokens obtained during the check are written back through
                        // SetToken so the token source holds them under that login.
                        tempUidDataStorage.ClientAuth.TokenSource.SetToken(login, incomingToken, incomingTokenRefresh);
                        DataStorage.SetInternalDataStorageInstance(tempUidDataStorage);
                        authorizedByTempUid = true;
                    }
                }

                return true;
            }
            catch (WebException ex_)
            {
                // A 401 means the temporary id was refused; other web failures are rethrown to
                // FinishCreatingByRemoteUrl, which shows their message.
                if (ex_.Response != null && (ex_.Response as HttpWebResponse).StatusCode == HttpStatusCode.Unauthorized)
                {
                    System.Windows.MessageBox.Show(MultiLang.TR.Translate("BMLXtg-288", "The connection link is expired. Get a new link and try again."), MultiLang.TR.Translate("AVPGjQ-19", "Error"),
                                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Завершение создания конфигурации
        /// </summary>
        private void FinishCreating()
        {
            //Создаем экземпляр конфигурации
            AppInstance newAppInstance = null;
            //Создаем настройки конфигурации
            AppInstanceSettings settings = null;

            // Template mode builds instance and settings in one call; the other modes assemble the
            // instance here, choose a folder and a name, then load or create settings. If settings
            // end up null, nothing more happens and the error stays on screen. Remote connections
            // carry no local description, so it is cleared first.
            if (ByRemoteConnection) { currentAppDescr = null; }

            if (this.ByTemplate)
            {
                // CreateFromTemplate fills settings through its out parameter, so the folder and
                // naming logic below is skipped.
                newAppInstance = AppInstance.CreateFromTemplate(mgr, this.SelectedTemplate, out settings);
            }
            else
            {
                if ((ByFolder) && (currentAppDescr != null))
                {

                    try
                    {
                        // Only a NotSupportedException asks the user; answering No abandons
                        // creation, while Yes or any other exception lets it continue.
                        AppInstance.CheckRequirements(currentAppDescr);
                    }
                    catch (NotSupportedException e)
                    {
                        if (System.Windows.MessageBox.Show(string.Format(MultiLang.TR.Translate("AVPF0g-5", "{0}\r\nThis may cause incorrect database operation!\r\nContinue anyway?"), e.Message), MultiLang.TR.Translate("AVPF1Q-6", "Installing ZalvaVik database"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes) { }
                        else return;
                    }
                    catch { }

                }

                string sname, fullPath, newPath;

                newAppInstance = new AppInstance();
                // A fresh GUID identifies the instance and also names its default folder when no
                // path was given.
                newAppInstance.Id = Guid.NewGuid().ToString();

                if (currentAppDescr != null)
                {
                    newAppInstance.AppId = currentAppDescr.AppId;
                    // The description's application name is the base for a name that the manager
                    // makes unique.
                    newAppInstance.Name = mgr.GenerateUniqueAppInstanceName(currentAppDescr.AppName);

                    // Without a chosen folder, a folder under the platform's default bases
                    // directory named after the cleaned instance name is tried; an existing
                    // directory is not reused, leaving Folder unset.
                    if (String.IsNullOrEmpty(FolderPath))
                    {
                        sname = newAppInstance.Name.CleanForFileName();
                        fullPath = Path.Combine(newAppInstance.Folders.PlatformDefaultBasesDir, sname);
                        if (!Directory.Exists(fullPath))
                        {
                            newPath = fullPath;
                            newAppInstance.Folder = newPath;
                        }
                    }
                }

                // A chosen folder always wins. Its last segment becomes the name when no
                // registered instance has it, e.g. D:\Bases\Stock gives "Stock" unless a "Stock"
                // exists already, in which case the generated name stays.
                if (!String.IsNullOrEmpty(FolderPath))
                {
                    newAppInstance.Folder = FolderPath;
                    var dirInfo = new DirectoryInfo(FolderPath);

                    var dir = dirInfo.Name;

                    if ((!string.IsNullOrEmpty(dir)) && (mgr.GetAppInstances(true).FindByName(dir).Count == 0))
                        newAppInstance.Name = dir;
                }
                else
                {
                    //Папки нет - устанавливаем путь по умолчанию
                    sname = newAppInstance.Id.CleanForFileName();
                    // With no folder chosen, the default path is rebuilt from the instance Id and,
                    // if that directory does not exist, replaces any folder set from the name
                    // above, e.g. <default>\Sales becomes <default>\<guid>.
                    fullPath = Path.Combine(newAppInstance.Folders.PlatformDefaultBasesDir, sname);
                    if (!Directory.Exists(fullPath))
                    {
                        newPath = fullPath;
                        newAppInstance.Folder = newPath;
                    }
                }

                // Fallback when neither the description nor the folder supplied a name, with
                // wording chosen by remote mode.
                if (String.IsNullOrEmpty(newAppInstance.Name))
                {
                    if (ByRemoteConnection)
                        newAppInstance.Name = mgr.GenerateUniqueAppInstanceName(MultiLang.TR.Translate("AVPF2Q-7", "New remote connection"));
                    else
                        newAppInstance.Name = mgr.GenerateUniqueAppInstanceName(MultiLang.TR.Translate("AVPF3A-8", "New database"));
                }

                // currentError is passed as the out argument, which writes the field directly and
                // bypasses the CurrentError setter.
                settings = LoadSettingsOrCreateNew(ByFolder, FolderPath, ByTemplate, SelectedTemplate,
                                                    ByRemoteConnection, currentAppDescr, out currentError);

                // Sends the notification that the setter would otherwise have raised.
                OnPropertyChanged("CurrentError");
            }

            // Null means the folder's settings.xml failed to load; the window then stays on this
            // step with the error shown.
            if (settings != null)
            {
                // Server ports are validated before the settings reach the dialog.
                if (settings.ServerSettings != null)
                    settings.ServerSettings.ValidateServersPorts();

                this.Visibility = Visibility.Hidden;

                SettingsWindow w = new SettingsWindow();
                w.NewDBMode = true;
                // Passing the description lets the settings dialog take the template into account;
                // folder editing is enabled only in template and remote modes, since in folder
                // mode the path was already chosen.
                w.AppDescr = currentAppDescr; // Для учета типовой конфигурации

                //Устанавливаем возможность события смены пути
                if (ByTemplate || ByRemoteConnection)
                    w.AllowEditFolder();

                w.DataContext = newAppInstance;
                w.Settings = settings; //Загружаем настройки в представление

                bool? res = w.ShowDialog(); //Показываем модальную форму
                if (res.HasValue && (res.Value == true)) //ОК нажали
                {
                    // Invoke runs immediately on the UI thread; the wait cursor covers
                    // installation and is cleared just before closing.
                    System.Windows.Application.Current.Dispatcher.Invoke(
                         new Action(delegate
                         {
                             Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                         }));

                    //задержка похоже нужна, чтобы успели отработать другие обработчики события
                    System.Threading.Thread.Sleep(100);

                    ResultAppInstance = newAppInstance;
                    ResultSettings = settings;

                    // For template and default-path instances the folder may not exist yet, so it
                    // is created before installation.
                    if (!System.IO.Directory.Exists(ResultAppInstance.Folder))
                        System.IO.Directory.CreateDirectory(ResultAppInstance.Folder); //Создаем папку, если требуется

                    if (ByTemplate) //Установка по шаблону
                    {
                        // The progress form is opened around the install; if it throws, the form
                        // is closed and the exception propagates out through Forward.
                        ProgressForm.OpenInThread(true);
                        bool result;
                        try
                        {
                            result = SelectedTemplate.InstallByTemplate(newAppInstance, settings, new InstallationProcessCallBack(ProgressForm.InstallationProcessCallBack), out Tic);
                        }
                        catch
                        {
                            ProgressForm.CloseInThread();
                            throw;
                        }

                        // False means the template rules refused the installation: callbacks and
                        // results are cleared and the user is pointed to the log.
                        if (!result)
                        {
                            Tic = null;
                            ProgressForm.CloseInThread();
                            MessageBox.Show(MultiLang.TR.Translate("AVPF3g-9", "Installation overridden by template rules.\r\nFor details, view the log"),
                                MultiLang.TR.Translate("AVPF1Q-6", "Installing ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            ResultAppInstance = null;
                            ResultSettings = null;
                        }

                        // Closes the progress form after a successful install; on the refused path
                        // it was already closed above.
                        ProgressForm.CloseInThread();
                    }
                    else if (ByFolder)
                    {//Установка по шаблону по умолчанию
                        // The description is reloaded from the instance folder so its version can
                        // be matched against templates. Reading AppTemplates here also reselects
                        // the first template, which replaces currentAppDescr.
                        AppDescription newAppDescr = AppDescription.LoadFromFolder(newAppInstance.Folder);
                        CheckTemplateRules(newAppInstance, settings, newAppDescr, AppTemplates, () =>
                        {
                            Mouse.OverrideCursor = null;
                            System.Windows.MessageBox.Show(MultiLang.TR.Translate("AVPF5A-10", "Adding overridden by template rules.\r\nFor details, view the log"),
                                    MultiLang.TR.Translate("AVPF5w-11", "Adding ZalvaVik database"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            ResultAppInstance = null;
                            ResultSettings = null;
                        });
                    }


                    // Cursor is cleared before closing whichever mode ran.
                    Mouse.OverrideCursor = null;

                    //переходим на другую форму
                    this.Close();

                }
                else
                {
                    // The user cancelled the settings dialog, so the wizard is shown again with
                    // its inputs intact.
                    this.Visibility = Visibility.Visible; //Открываем скрытое окно обратно (мы до этого закрыли)
                }
            }

        }

        /// <summary>
        /// Finds the first template whose description has the instance's AppId and the same
        /// AppVersion as the given description, runs InstallByFolder with it, and calls errorAction
        /// if that returns false. Once a match is found, later templates are not examined. When
        /// none matches, nothing is installed and no error is raised.
        /// </summary>
        public static void CheckTemplateRules(AppInstance newInstance, AppInstanceSettings settings, AppDescription appDescription, List<AppDescriptionTemplateReference> AppTemplates, Action errorAction)
        {
            foreach (AppDescriptionTemplateReference at in AppTemplates)
            {
                if (at.AppDescription.AppId == newInstance.AppId)
                {
                    if (at.AppDescription.AppVersion == appDescription.AppVersion)
                    {
                        //Нашли подходящий шаблон (он по умолчанию текущая версия или можно перейти на билд конфигурации)
                        if (!AppInstance.InstallByFolder(newInstance, settings, at))
                        {
                            errorAction?.Invoke();
                        }

                        break; //дальше смотреть нечего
                    }
                }
            }
        }

        /// <summary>
        /// Загружает настройки экземпляра или настройки по умолчанию
        /// </summary>
        /// <param name="ByFolder"></param>
        /// <param name="FolderPath"></param>
        /// <param name="ByTemplate"></param>
        /// <param name="SelectedTemplate"></param>
        /// <param name="ByRemoteConnection"></param>
        /// <param name="currentAppDescr"></param>
        /// <param name="currentError"></param>
        /// <returns></returns>
        public static AppInstanceSettings LoadSettingsOrCreateNew(bool ByFolder, string FolderPath,
            bool ByTemplate, AppDescriptionTemplateReference SelectedTemplate,
            bool ByRemoteConnection, AppDescription currentAppDescr, out string currentError)
        {
            // Stays null in every branch except a failed settings.xml load.
            currentError = null;
            AppInstanceSettings settings;
            if (ByFolder)
            {
                //Пробуем загрузить настройки
                string settingsFilePath = Path.Combine(FolderPath, "settings.xml");
                // Folder without settings.xml: fresh local-database settings built from the
                // folder's description.
                if (!File.Exists(settingsFilePath))
                {
                    return AppInstanceSettings.CreateNewForLocalDB(currentAppDescr);
                }

                try
                {
                    settings = AppInstanceSettings.LoadSettings(settingsFilePath);
                }
                catch (Exception ex)
                {
                    // The load error goes back through the out parameter, and null settings signal
                    // the failure.
                    currentError = ex.Message;
                    settings = null;
                }
            }
            else if (ByTemplate)
            {
                //Создаем настройки из типовой конфигурации,
                //если их нет,
                //то создадим по умолчанию для локальной БД.
                var result = SelectedTemplate.DefaultSettings;
                // Templates without default settings fall back to local-database settings for the
                // given description.
                if (result == null)
                    result = AppInstanceSettings.CreateNewForLocalDB(currentAppDescr);
                return result;
            }
            else if (ByRemoteConnection)
            {
                return AppInstanceSettings.CreateNewForRemoteConnection();
            }
            else //Создаем новую папку - настройки по умолчанию
            {
                // Neither folder, template nor remote: plain default settings.
                return new AppInstanceSettings();
            }
            // Only the folder branch reaches this return, with loaded settings or null.
            return settings;
        }

        /// <summary>
        /// Кнопка - вернуться на предыдущий шаг выбора папки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void back_Click(object sender, RoutedEventArgs e)
        {
            // Both searches are stopped first so results from a still-running lookup are dropped
            // instead of landing after the step change; State then clears the error and refreshes
            // the window.
            this.RemoteServerSearching = false;
            this.RemoteDatabasesSearching = false;
            State--;
        }

        /// <summary>
        /// Нажали кнопку выбора папки
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void folderSelect_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = FolderPath;
            try
            {
                // The dialog result is not checked; SelectedPath is read afterwards, so cancelling
                // with a preset path just keeps that path.
                dialog.ShowDialog();
            }
            catch
            {
                //При SelectedPath = "z:\", выбрасыватеся исключение
                //при ShowDialog
            }
            if (!String.IsNullOrEmpty(dialog.SelectedPath))
            {
                // A valid path is stored, which clears the error through FolderPath when it
                // changes; an invalid one only sets the error text and FolderPath keeps its old
                // value.
                if (isPathValid(dialog.SelectedPath))
                {
                    FolderPath = dialog.SelectedPath;
                    if (!string.IsNullOrEmpty(CurrentError))
                    {
                        CurrentError = string.Empty; //убираем комментарии об ошибке
                        return;
                    }
                }
                else
                {
                    CurrentError = GetInvalidFolderErrorText(dialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Обработчик ввода текста с клавиатуры
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tb_Keydown(object sender, KeyEventArgs e)
        {
            // Enter pushes the TextBox text into its bound property at once, which for
            // TextBox.Text otherwise waits until focus leaves the box, so the new path or link is
            // validated immediately.
            if (!(sender is TextBox)) return;
            if (e.Key == Key.Return)
            {
                //Принудительно обновим текст
                TextBox tb = sender as TextBox;
                var be = tb.GetBindingExpression(TextBox.TextProperty);
                if (be != null) be.UpdateSource();
            }
        }

        /// <summary>
        /// Test-only connection: the instance and settings built from RemoteUrl are discarded, and
        /// either a success message or the exception message is shown. The wait cursor is cleared
        /// in all cases.
        /// </summary>
        private void checkRemoteConnection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                AppInstanceSettings settings = null;
                Uri fromUrl = new Uri(RemoteUrl.HttpView());
                AppInstance.CreateRemoteConnection(mgr, fromUrl, out settings, false, true);
                MessageBox.Show(MultiLang.TR.Translate("AVPF6Q-12", "Successful connection!"), MultiLang.TR.Translate("AVPFzA-4", "Connect ZalvaVik database"),
                             MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex_)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show(ex_.Message, MultiLang.TR.Translate("AVPFzA-4", "Connect ZalvaVik database"),
                            MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void ClearRemoteAppInstanceList()
        {
            // Creates the collection once and afterwards only empties it.
            if (_remoteAppInstances == null)
                _remoteAppInstances = new ObservableCollection<ObserveAppInstanceInfo>();
            else
                _remoteAppInstances.Clear();
        }

        public ObservableCollection<ObserveAppInstanceInfo> RemoteAppInstances
        {
            get { return _remoteAppInstances; }
        }

        public ObservableCollection<MSServerInfo> RemoteServers
        {
            get
            {
                return _remoteServers;
            }
        }

        public string MSServerAddress
        {
            get
            {
                return msServerAddress;
            }
            // Only a real change notifies and calls UpdateRemoteAppInstances, which looks up the
            // databases of the new address; an empty address clears the list instead.
            set
            {
                bool bChanged = msServerAddress != value;

                msServerAddress = value;

                if (bChanged)
                {
                    OnPropertyChanged("MSServerAddress");
                    UpdateRemoteAppInstances();
                }
            }
        }

        public bool RemoteServerSearching
        {
            get { return _remoteSearchProcessing; }
            set
            {
                // Database searching reports as running while a server search runs, so all four
                // dependent properties are notified together.
                lock (_lockSearchProcessing)
                {
                    _remoteSearchProcessing = value;
                    OnPropertyChanged("RemoteServerSearching");
                    OnPropertyChanged("RemoteServerSearchStoped");

                    OnPropertyChanged("RemoteDatabasesSearching");
                    OnPropertyChanged("RemoteDatabasesSearchStoped");
                }
            }
        }

        public bool RemoteServerSearchStoped
        { get { return !RemoteServerSearching; } }

        /// <summary>
        /// Also the cancel flag for the database lookup: its thread posts results only while this
        /// reads true.
        /// </summary>
        public bool RemoteDatabasesSearching
        {
            get
            {
                if (RemoteServerSearching) return true;
                return _remoteDatabasesSearching;
            }
            set
            {
                _remoteDatabasesSearching = value;
                OnPropertyChanged("RemoteDatabasesSearching");
                OnPropertyChanged("RemoteDatabasesSearchStoped");
            }
        }

        public bool RemoteDatabasesSearchStoped
        { get { return !RemoteDatabasesSearching; } }

        /// <summary>
        /// An empty result gets a single placeholder entry at the top, with blank info and IsFound
        /// false, so the list can show that nothing was found.
        /// </summary>
        private void VerifyCurrentRemoteDatabase(ObservableCollection<ObserveAppInstanceInfo> remoteList)
        {
            if (remoteList == null)
                return;
            var collect = from inf in remoteList select inf;
            if (collect == null || collect.Count() == 0)
            {
                //Нет ни одного экземпляра сервера - добавляем фиктивную запись
                ObserveAppInstanceInfo pseudoContent = new ObserveAppInstanceInfo();
                AppInstanceInfo pseudoInfo = new AppInstanceInfo();
                pseudoContent.Info = pseudoInfo;
                pseudoContent.IsFound = false;
                remoteList.Insert(0, pseudoContent);
            }
        }

        /// <summary>
        /// Returns -1, so no instance is marked.
        /// </summary>
        private int GetCurrentServerAppInstanceIndex()
        {
            return -1;    // не отмечать ни одного экземпляра
        }

        /// <summary>
        /// Rebuilds the bound database list on the UI thread. The selection handler is detached
        /// while the list is cleared and refilled so those changes do not reach SelectedRemoteInfo,
        /// and the finally block reattaches it even on error. Entries with no server address
        /// receive the current MSServerAddress.
        /// </summary>
        private void SafetyUpdateRemoteDatabasesList(AppInstanceInfoList list, bool bVerifyCurrentDatabase)
        {
            this.RemoteInstancesListBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(this.RemoteInstancesListBox_SelectionChanged);

            try
            {
                ClearRemoteAppInstanceList();
                if (list != null)
                {
                    foreach (AppInstanceInfo info in list)
                    {
                        ObserveAppInstanceInfo content = new ObserveAppInstanceInfo();
                        content.Info = info;
                        content.IsFound = true;

                        // Здесь устанавливаем IP удаленного сервера
                        if (String.IsNullOrEmpty(info.MSServerAddress))
                            info.MSServerAddress = this.MSServerAddress;

                        _remoteAppInstances.Add(content);
                    }
                }

                //Если задан, то проверяем есть ли текущая база на удаленном сервере.
                if (bVerifyCurrentDatabase)
                    VerifyCurrentRemoteDatabase(_remoteAppInstances);

                OnPropertyChanged("RemoteAppInstances");
                OnPropertyChanged("IsCorrectData");
            }
            catch (Exception ex_)
            {
                // On failure the error is shown and the method returns before the searching flag
                // is cleared.
                CurrentError = ex_.Message;
                return;
            }
            finally
            {
                this.RemoteInstancesListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.RemoteInstancesListBox_SelectionChanged);
            }

            this.RemoteDatabasesSearching = false;
        }

        private ObserveAppInstanceInfo SelectedRemoteInfo
        {
            get
            {
                return selectedRemoteInfo;
            }
            set
            {
                selectedRemoteInfo = value;
                // Refreshing every property re-evaluates CanForward, which in search mode depends
                // on this selection.
                this.OnPropertyChanged("");
            }
        }

        private void RemoteInstancesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox == null) return;
            ObserveAppInstanceInfo selection = listBox.SelectedItem as ObserveAppInstanceInfo;
            this.SelectedRemoteInfo = selection;
        }

        /// <summary>
        /// Starts a background lookup of the databases on MSServerAddress. The selection is cleared
        /// first. If an earlier lookup is still running, Join(0) returns false and this call starts
        /// nothing for the new address.
        /// </summary>
        private void UpdateRemoteAppInstances(bool bVerifyCurrentDatabase = false)
        {
            try
            {
                SelectedRemoteInfo = null;
                if (_findRemoteDatabasesThread != null && !_findRemoteDatabasesThread.Join(0))
                {
                    // Процесс поиска еще не завершен
                    return;
                }

                // The address is copied into a local so the thread queries the value current at
                // start, not a later edit.
                string serverAddress = MSServerAddress;

                if (String.IsNullOrEmpty(serverAddress))
                {
                    ClearRemoteAppInstanceList();
                    return;
                }

                this.CurrentError = "";

                this.RemoteDatabasesSearching = true;

                _findRemoteDatabasesThread = new Thread(delegate()
                {
                    AppInstanceInfoList remoteList = null;
                    try
                    {
                        // The thread uses its own manager rather than the window's field.
                        AppsManager mgr = new AppsManager();
                        remoteList = mgr.GetRemoteAppInstanceInfos(serverAddress);
                    }
                    catch (Exception exThread)
                    {
                        // A cancelled search drops the error; otherwise the error and an emptied
                        // list are posted to the UI thread.
                        if (!this.RemoteDatabasesSearching)
                            return;

                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            CurrentError = exThread.Message;
                            SafetyUpdateRemoteDatabasesList(null, bVerifyCurrentDatabase);
                        }), null);
                    }
                    // Обновление формы должно быть в UI thread или через Dispatcher.Invoke для форм:
                    // Update user interface at...
                    this.Dispatcher.Invoke(new Action(delegate()
                    {
                        // Also runs after the catch; the cancel flag is checked again on the UI
                        // thread, so results arriving after Cancel or Back are discarded.
                        if (!this.RemoteDatabasesSearching)
                            return;

                        SafetyUpdateRemoteDatabasesList(remoteList, bVerifyCurrentDatabase);
                    }), null);
                });

                // Using this code, the thread runs until the main thread  of the application has finished. 
                // If the application closes and this thread is still running, 
                // the thread will stop running but will not be terminated until the application ends.
                _findRemoteDatabasesThread.IsBackground = true;
                _findRemoteDatabasesThread.Start();
            }
            catch (Exception ex)
            {
                // Only failures while setting up or starting the thread land here; the database
                // list is dropped.
                CurrentError = MultiLang.TR.Translate("AVPGBA-13", "Error getting the list of remote databases.") + ex.Message;
                _remoteAppInstances = null;
            }
        }

        /// <summary>
        /// Resets address, lists, selection and error, marks the search as running and starts a
        /// background query for servers. Clearing MSServerAddress also clears the database list
        /// through its setter. If an earlier server thread is still alive, the method returns and
        /// leaves that thread to deliver results and reset the flag.
        /// </summary>
        private void SearchRemoteServers()
        {
            try
            {
                MSServerAddress = "";
                ClearRemoteAppInstanceList();
                if (RemoteServers != null)
                    RemoteServers.Clear();
                SelectedRemoteInfo = null;

                CurrentError = "";
                RemoteServerSearching = true;

                if (_findRemoteServersThread != null)
                {
                    if (!_findRemoteServersThread.Join(0))
                    {
                        // Процесс поиска еще не завершен
                        return;
                    }

                    RemoteServerSearching = true;
                }

                _findRemoteServersThread = new Thread(delegate()
                {
                    try
                    {
                        AppsManager mgr = new AppsManager();
                        // The query runs off the UI thread; everything touching bound collections
                        // or controls goes back through Dispatcher.Invoke.
                        MSServerInfoList remoteList = mgr.GetRemoteMSServers();
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            // Ignore results after cancel searching
                            if (!RemoteServerSearching)
                                return;

                            if (_remoteServers == null)
                                _remoteServers = new ObservableCollection<MSServerInfo>();
                            else
                                _remoteServers.Clear();

                            foreach (MSServerInfo srvInfo in remoteList)
                            {
                                _remoteServers.Add(srvInfo);
                            }
                            OnPropertyChanged("RemoteServers");
                            // The first server found is chosen only while the combo box is empty,
                            // so a typed address is kept; choosing it starts the database lookup
                            // through MSServerAddress.
                            if (String.IsNullOrEmpty(ComboBoxRemoteServer.Text)
                                && (_remoteServers.Count > 0))
                                MSServerAddress = _remoteServers[0].Address;
                        }), null);
                    }
                    catch (Exception exThread)
                    {
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            if (!RemoteServerSearching)
                                return;
                            CurrentError = MultiLang.TR.Translate("AVPGCg-14", "Error searching for server.") + exThread.Message;
                        }), null);
                    }
                    finally
                    {
                        // The flag is cleared on success, failure and cancel alike, on the UI
                        // thread.
                        this.Dispatcher.Invoke(new Action(delegate()
                        {
                            RemoteServerSearching = false;
                        }), null);
                    }
                });

                // Using this code, the thread runs until the main thread  of the application has finished. 
                // If the application closes and this thread is still running, 
                // the thread will stop running but will not be terminated until the application ends.
                _findRemoteServersThread.IsBackground = true;
                _findRemoteServersThread.Start();
            }
            catch (Exception ex)
            {
                CurrentError = MultiLang.TR.Translate("AVPGCg-14", "Error searching for server.") + ex.Message;
            }
        }

        /// <summary>
        /// Acts only when the drop-down closed on a server item and the text differs from the one
        /// saved on opening, so reopening and closing on the same server does not restart the
        /// lookup.
        /// </summary>
        private void ComboBoxRemoteServer_DropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
                return;
            if (!(comboBox.SelectedItem is MSServerInfo))
                return;
            if (comboBox.Text != _savedComboText)
                MSServerAddress = comboBox.Text;
        }

        private void ComboBoxRemoteServer_DropDownOpened(object sender, EventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox == null)
                return;

            // The text is saved and restored around clearing SelectedIndex so the visible text
            // survives the deselection.
            _savedComboText = comboBox.Text;

            // при вводе нового текста вместо выбранного дропдауном, 
            // т.к. комбобокс редактируемый, выбранный итем должен быть NULL 
            ComboBoxRemoteServer.SelectedIndex = -1;
            comboBox.Text = _savedComboText;
        }

        private void ButtonSearchRemoteServers_Click(object sender, RoutedEventArgs e)
        {
            SearchRemoteServers();
        }

        private void RemoteInstancesListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click acts like Next; Forward still checks CanForward, so in search mode it
            // only proceeds with a selected entry.
            Forward();
        }

        private void Cancel_Search(object sender, RoutedEventArgs e)
        {
            // Only the flags change; running threads finish on their own and their results are
            // ignored by the checks in their dispatcher callbacks.
            RemoteServerSearching = false;
            RemoteDatabasesSearching = false;
        }
    }
}
