/*
 * Packs diagnostic data for technical support into one archive. DoSomethingBeforeForward or
 * Process flips the page into the processing state. StartProcessing then runs MakeArchive on a
 * thread-pool thread. MakeArchive compresses old logs, logs, licenses, common files and, when an
 * app instance exists, base files into a temporary ticket folder, then zips that folder. Each
 * archive path is recorded in SupportData. ButtonBreak_Click can abort the run at any step
 * boundary. The worker reports back only through the bound properties, OnPropertiesChanged and, on
 * success, a Close command sent through the UI dispatcher.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Alnotor.Infrastructure;
using App = Alnotor.ZalvaVik.Desktop.Support.App;
using Alnotor.ZalvaVik.Desktop.Support;
using Alnotor.Warehouse.SupportHelpers;
using MultiLang;

namespace Alnotor.ZalvaVik.Desktop
{
    /// <summary>
    /// Логика взаимодействия для MakeArchiveSupportPage.xaml
    /// </summary>
    public partial class MakeArchiveSupportPage : UserForm, INavigationController
    {
        /// <summary>
        /// Created in MakeArchive only when the instance runs in both LocalServerMode and
        /// ServerMode. The finally block disposes it and resets it to null, so it never outlives
        /// one archiving run.
        /// </summary>
        private ManagerService _webService;

        #region Constructor
        public MakeArchiveSupportPage()
        {
            // Set on the backing field, so no change notification is raised before
            // InitializeComponent has built the bindings.
            notStarted = true;

            InitializeComponent();
            // With no app instance, neither ServerBase nor RemoteBase is set and both read false.
            // With ServerMode set, RemoteServerMode picks exactly one of the two flags.
            if (App.Instance != null)
            {
                AppInstanceSettings settings = App.Instance.GetSettings();
                if (settings.ServerMode)
                {
                    if (settings.RemoteServerMode)
                        RemoteBase = true;
                    else
                        ServerBase = true;
                }
            }
        }
        #endregion Constructor

        #region Override methods and properties
        public override string Title => TR.Translate("AV46sQ-372", "Step 2");//"Шаг 2";
        #endregion Override methods and properties

        #region INavigationContoller
        /// <summary>
        /// Может ли пользователь перейти к следующей странице
        /// </summary>
        public bool ForwardEnabled => !Processing;
        /// <summary>
        /// Может ли пользователь вернуться к предыдущей странице
        /// </summary>
        public bool BackEnabled => false;
        /// <summary>
        /// Видна ли кнопка прекращения работы мастера
        /// </summary>
        public bool FinishEnabled => false;
        /// <summary>
        /// Необходимо ли вызвать инициализацию
        /// </summary>
        public Action OnPropertiesChanged { get; set; }
        #endregion INavigationContoller

        #region Control Events
        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
        /// <summary>
        /// Forwards the Close command, with parameter true, to the parent element. The parent is
        /// expected to close the wizard.
        /// </summary>
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplicationCommands.Close.Execute(true, (Parent as IInputElement));
        }
        #endregion Control Events

        #region Other methods
        public void RefreshOnShow()
        {

        }
        #endregion Other methods

        #region Me Properties
        private bool serverBase;
        /// <summary>
        /// Reads true only while the stored flag is set, no run is in progress and no error is
        /// showing. It therefore drops to false as soon as Process sets Processing.
        /// </summary>
        public bool ServerBase
        {
            get { return serverBase && !Processing && !Error; }
            set
            {
                serverBase = value;
                // Every setter here passes an empty property name rather than its own. That way
                // derived getters such as ServerBase, RemoteBase and Error, which depend on
                // Processing, are re-read as well.
                OnPropertyChanged(string.Empty);
            }
        }

        private bool remoteBase;
        public bool RemoteBase
        {
            get { return remoteBase && !Processing && !Error; }
            set
            {
                remoteBase = value;
                OnPropertyChanged(string.Empty);
            }
        }

        private bool notStarted;
        public bool NotStarted
        {
            get { return notStarted; }
            set
            {
                notStarted = value;
                OnPropertyChanged(string.Empty);
            }
        }

        private bool processing;
        public bool Processing
        {
            get { return processing; }
            set
            {
                processing = value;
                OnPropertyChanged(string.Empty);
            }
        }

        private string processingText;
        public string ProcessingText
        {
            get { return processingText; }
            set
            {
                processingText = value;
                OnPropertyChanged(string.Empty);
            }
        }

        private bool success;
        public bool Success
        {
            get { return success; }
            set
            {
                success = value;
                OnPropertyChanged(string.Empty);
            }
        }

        private bool error;
        public bool Error
        {
            // An error stays hidden while a run is in progress. For example, with the error field
            // true and Processing true the getter reads false; once Processing is reset to false
            // it reads true.
            get { return error && !Processing; }
            set
            {
                error = value;
                OnPropertyChanged(string.Empty);
            }
        }

        #endregion Me Properties

        #region Me Methods
        /// <summary>
        /// Runs the whole packing sequence on a thread-pool thread so the UI stays responsive.
        /// Progress is reported by setting ProcessingText from the worker thread. There are three
        /// outcomes: success closes the page, a user abort resets the page to its initial state,
        /// and a failure sets Error.
        /// </summary>
        private void StartProcessing()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(
                x =>
                {
                    // The one-second pause, like the other Sleep calls in this file, keeps each
                    // progress message on screen long enough to be read.
                    ProcessingText = TR.Translate("AV46sg-373", "Start of the process of creating an archive with diagnostic data...");//"Начало процесса создания архива с диагностическими данными...";
                    Thread.Sleep(1000);
                    if (MakeArchive())
                    {
                        // Written to the field, not the property, so no notification is raised.
                        // DoSomethingBeforeForward reads this field to decide whether another run
                        // is needed.
                        success = true;
                        ProcessingText = TR.Translate("AV46sw-374", "The archive with the data was successfully formed...");//"Архив с данными успешно сформирован...";
                        Thread.Sleep(2000);
                        // The Close command has to be raised on the UI thread, so the call is
                        // marshalled through the application dispatcher and blocks until it has
                        // run.
                        System.Windows.Application.Current.Dispatcher.Invoke(new ThreadStart(() =>
                        {
                            ApplicationCommands.Close.Execute(true, this);
                        }));
                        // Returning here skips the reset of Processing below, because the page is
                        // being closed.
                        return;
                    }
                    else
                    {
                        if (Breaked)
                        {
                            ProcessingText = TR.Translate("AV46tA-375", "The operation was aborted by the user...");//"Операция отменена пользователем...";
                            Thread.Sleep(2000);
                            // After an abort, Success and Error are cleared and NotStarted is
                            // restored. The next forward click therefore asks the reproduction
                            // question again, as on first entry.
                            Success = false;
                            Error = false;
                            NotStarted = true;
                        }
                        else
                            Error = true;
                    }
                    // Breaked must be cleared before the next run. Otherwise every !Breaked guard
                    // in MakeArchive would skip all steps straight away.
                    Breaked = false;
                    Processing = false;
                    // Notifies the wizard host so it re-reads ForwardEnabled and AbortEnabled,
                    // both of which depend on Processing.
                    OnPropertiesChanged?.Invoke();
                }
            );
        }

        public bool AbortEnabled
        {
            get { return !Processing; }
        }

        public string ForwardButtonText
        {
            get { return TR.Translate("AV46uA-376", "Pack"); }
        }

        /// <summary>
        /// Each step runs only if Breaked is still false, so an abort skips every step after the
        /// current one. The result is the AND of four step flags. Both log steps set logsOk, so one
        /// successful log archive is enough. For example: old logs fail, logs succeed, licenses
        /// succeed and common succeeds, which with baseOk gives true.
        /// </summary>
        private bool MakeArchive()
        {
            bool res = false;
            if (!Breaked)
            {
                // If no temporary folder can be created, every step is skipped and the method
                // falls through to the cleanup check with res still false.
                string ticketDir = MSSupportHelper.CreateTempTicketFolder();
                if (!string.IsNullOrEmpty(ticketDir))
                {
                    bool logsOk = false;
                    bool licOk = false;
                    bool commonOk = false;
                    bool baseOk = false;
                    // The folder is recorded before any archive is written, and the cleanup branch
                    // at the end clears it again.
                    SupportData.TicketFolder = ticketDir;
                    if (!Breaked)
                    {
                        string logsFilename = Path.Combine(ticketDir, "oldLogs.zip");
                        if (!string.IsNullOrEmpty(logsFilename))
                        {
                            this.ProcessingText = TR.Translate("AV46vQ-377", "Adding a folder of \" old \" logs...");//"Добавление папки \"старых\" логов...";
                            Thread.Sleep(800);
                            if (MSSupportHelper.CompressPlatformOldLogs(logsFilename))
                            {
                                SupportData.OldLogsArchiveFileName = logsFilename;
                                logsOk = true;
                            }

                        }
                    }

                    if (!Breaked)
                    {
                        string logsFilename = Path.Combine(ticketDir, "logs.zip");
                        if (!string.IsNullOrEmpty(logsFilename))
                        {
                            this.ProcessingText = TR.Translate("AV46ww-379", "Adding a log folder...");//"Добавление папки с логами...";
                            Thread.Sleep(800);
                            if (MSSupportHelper.CompressPlatformLogs(logsFilename))
                            {
                                SupportData.LogsArchiveFileName = logsFilename;
                                logsOk = true;
                            }

                        }
                    }

                    if (!Breaked)
                    {
                        string licFilename = Path.Combine(ticketDir, "licenses.zip");
                        if (!string.IsNullOrEmpty(licFilename))
                        {
                            this.ProcessingText = TR.Translate("AV46yA-380", "Adding a license folder...");//"Добавление папки с лицензиями...";
                            Thread.Sleep(800);
                            if (MSSupportHelper.CompressPlatformLicenses(licFilename))
                            {
                                SupportData.LicensesArchiveFileName = licFilename;
                                licOk = true;
                            }

                        }
                    }

                    if (!Breaked)
                    {
                        string commonFilename = Path.Combine(ticketDir, "common.zip");
                        if (!string.IsNullOrEmpty(commonFilename))
                        {
                            this.ProcessingText = TR.Translate("AV46zA-382", "Adding data about available databases...");//"Добавление данных о доступных базах...";
                            Thread.Sleep(800);
                            if (MSSupportHelper.CompressPlatformCommonFiles(commonFilename))
                            {
                                SupportData.CommonArchiveFileName = commonFilename;
                                commonOk = true;
                            }
                        }
                    }

                    if (!Breaked)//Теперь добавим базовые файлы, если они есть
                    {
                        // These flags remember which services were stopped, so the finally block
                        // restarts exactly those.
                        bool neededRestoreDataServer = false;
                        bool neededRestorePrintServer = false;
                        try
                        {
                            if (App.Instance != null)
                            {
                                AppInstanceSettings settings = App.Instance.GetSettings();
                                // Services are stopped only when both LocalServerMode and
                                // ServerMode are set, because only that case creates _webService.
                                // Base files are still compressed whenever an app instance exists.
                                if (settings.LocalServerMode && settings.ServerMode)
                                {
                                    _webService = ManagerService.CreateManagerService(settings.MSServerAddress);
                                    if (settings.ServerSettings.PrintService.Enabled)
                                    {
                                        this.ProcessingText = TR.Translate("AV46yQ-381", "Stopping the database print service...");//"Остановка сервиса печати баз...";
                                        // A failing stop call is ignored. The restart flag is
                                        // still set, so the finally block attempts a restart
                                        // either way.
                                        try { _webService.StopPrintServer(App.Instance.Id); } catch (Exception) { }
                                        Thread.Sleep(3000);
                                        neededRestorePrintServer = true;
                                    }
                                    if (settings.ServerSettings.DataService.Enabled)
                                    {
                                        this.ProcessingText = TR.Translate("AV461A-383", "Stopping the database service...");//"Остановка сервиса баз...";
                                        try { _webService.StopDataServer(App.Instance.Id); } catch (Exception) { }
                                        Thread.Sleep(3000);
                                        neededRestoreDataServer = true;
                                    }
                                }
                                // Checked again after stopping services, since those waits can
                                // take several seconds during which the user may abort.
                                if (!Breaked)
                                {
                                    string baseFilename = Path.Combine(ticketDir, "base.zip");

                                    if (!string.IsNullOrEmpty(baseFilename))
                                    {
                                        this.ProcessingText = TR.Translate("AV462Q-384", "Adding a database folder...");//"Добавление папки с базами...";
                                        Thread.Sleep(1000);
                                        // If this fails or is skipped by an abort, baseOk stays
                                        // false and the overall result is false. With no app
                                        // instance at all, baseOk is set to true instead, so a
                                        // missing instance does not fail the run.
                                        if (MSSupportHelper.CompressMSAppBaseFiles(App.Instance, baseFilename))
                                        {
                                            SupportData.MSBaseArchiveFileName = baseFilename;
                                            baseOk = true;
                                        }
                                    }
                                }
                            }
                            else
                                baseOk = true;
                            // Uses non-short-circuit AND on the four flags. For example, licOk
                            // false makes res false, and the final combined archive is then not
                            // created.
                            res = (logsOk & licOk & commonOk & baseOk);
                            if (res && !Breaked)
                            {
                                // The combined archive is written next to the ticket folder, under
                                // the folder's path with .zip appended.
                                string ticketFile = ticketDir + ".zip";
                                if (!string.IsNullOrEmpty(ticketFile))
                                {
                                    this.ProcessingText = TR.Translate("AV463g-385", "Saving all collected data in a single archive...");//"Сохранение всех собранных данных в один общий архив...";
                                    Thread.Sleep(800);
                                    // On success res is set to true again and TicketFileName is
                                    // recorded. On failure Error is set and res becomes false.
                                    if (MSSupportHelper.CompressFolder(ticketDir, ticketFile))
                                    {
                                        SupportData.TicketFileName = ticketFile;
                                        res = true;
                                    }
                                    else
                                    {
                                        Error = true;
                                        res = false;
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // Any exception thrown inside the base-file block ends the run as an
                            // error and is written to the log. The finally block still restarts
                            // the services.
                            Error = true;
                            res = false;
                            Log.Write($"An error occurred during the formation of the archive. Message: {ex.Message}", Log.LogType.Error);
                        }
                        finally
                        {
                            // Runs whether the base block succeeded, failed or threw. The
                            // _webService check limits restarts to the local server case. The data
                            // service is restarted before the print service, and each start
                            // failure is ignored.
                            AppInstance appInst = App.Instance;
                            if (appInst != null && _webService!=null)
                            {
                                if (neededRestoreDataServer)
                                {
                                    this.ProcessingText = TR.Translate("AV463w-386", "Restarting the database service...");//"Перезапуск сервиса баз...";
                                    try { _webService.StartDataServer(appInst.Id); } catch { }
                                    Thread.Sleep(2000);
                                }
                                if (neededRestorePrintServer)
                                {
                                    this.ProcessingText = TR.Translate("AV464Q-387", "Restarting the database print service...");//"Перезапуск сервиса печати баз...";
                                    try { _webService.StartPrintServer(appInst.Id); } catch { }
                                    Thread.Sleep(2000);
                                }
                                // The service client is released and cleared after every run that
                                // created it.
                                _webService.Dispose();
                                _webService = null;
                            }
                        }
                    }
                }
            }
            //Если пришли сюда то значит что либо все упало либо операция прервана. Все почистим
            if (Breaked || Error)
            {
                // The cleanup branch runs when Breaked or Error reads true. Error is read through
                // its getter, which also depends on Processing. res is forced to false so that a
                // run that gets here is not reported as a success.
                SupportData.TicketFolder = string.Empty;
                SupportData.CommonArchiveFileName = string.Empty;
                SupportData.LicensesArchiveFileName = string.Empty;
                SupportData.LogsArchiveFileName = string.Empty;
                SupportData.MSBaseArchiveFileName = string.Empty;
                res = false;
            }
            return res;
        }

        /// <summary>
        /// The Processing guard prevents a second worker from starting while one is already
        /// running. The host is notified before the worker starts, so ForwardEnabled reads false
        /// first.
        /// </summary>
        private void Process()
        {
            if (!Processing)
            {
                NotStarted = false;
                Processing = true;
                OnPropertiesChanged?.Invoke();
                //Запустим процесс анализа и архивирования данных
                StartProcessing();
            }
        }

        #endregion Me Methods

        #region NavigatingPages
        /// <summary>
        /// Returns true whenever the archive has not yet been made, including when the user cancels
        /// the dialogs, and returns false once success is set. Before a first run the user is asked
        /// whether the error was reproduced. Yes starts packing. No asks for confirmation, and a
        /// Yes there also starts packing. Cancel does nothing. After a failed run NotStarted is
        /// false, so packing restarts without asking.
        /// </summary>
        public bool DoSomethingBeforeForward()
        {
            if (!success)
            {
                if (NotStarted)
                {
                    MessageBoxResult msgRes = MessageBox.Show(
                    TR.Translate("AV464w-388", "Did you reproduce the error you wanted to report?"), //"Вы воспроизвели сообщаемую вами ошибку?",
                    TR.Translate("AV465w-389", "Technical Support"), //"Техническая поддержка",
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question);
                    if (msgRes== MessageBoxResult.Yes)
                        Process();
                    else 
                    if (msgRes == MessageBoxResult.No)
                    {
                        MessageBoxResult subMsgRes = MessageBox.Show(
                            TR.Translate("AV466Q-390", "Do you still want to send the information and logs to technical support?"), //"Вы всеравно хотите отправить сведения и журналы в техническую поддержку?",
                            TR.Translate("AV465w-389", "Technical Support"), //"Техническая поддержка",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question);
                        if (subMsgRes == MessageBoxResult.Yes)
                            Process();
                    }
                }
                else
                    Process();
                return true;
            }
            return false;
        }

        public void OnClosing()
        {

        }
        #endregion NavigatingPages

        #region BreakOperation
        /// <summary>
        /// The getter is derived from Breaked. The setter ignores its value and only raises a
        /// notification, so assigning it just refreshes the bindings.
        /// </summary>
        public bool NotBreaked
        {
            get { return !Breaked; }
            set
            {
                OnPropertyChanged(string.Empty);
            }
        }

        private bool breaked;
        public bool Breaked
        {
            get { return breaked; }
            set
            {
                breaked= value;
                OnPropertyChanged(string.Empty);
            }
        }

        public bool SkipVisible
        {
            get { return false; }
        }

        public bool SkipEnabled
        {
            get { return false; }
        }


        /// <summary>
        /// Only acts while a run is in progress and has not already been aborted. Breaked makes the
        /// remaining steps in MakeArchive skip, and BreakCompression is called so the compression
        /// currently running can stop as well.
        /// </summary>
        private void ButtonBreak_Click(object sender, RoutedEventArgs e)
        {
            if (Processing && !Breaked)
            {
                Breaked = true;
                NotBreaked = false;
                MSSupportHelper.BreakCompression();
            }
        }
        #endregion BreakOperation
    }
}
