/*
 * Prepares for collecting support data. A worker thread backs up the current logs, clears them
 * and, when an app instance exists, sets a temporary debug logging level for its base. Begin_Click
 * or DoSomethingBeforeForward starts the work. NotStarted drives the title and BaseVisibility, and
 * Processing drives the navigation flags. On success the worker closes the page through the UI
 * dispatcher. On failure it sets Error and clears Processing so the user can try again.
 */
using System;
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
    /// Логика взаимодействия для PreclearSupportPage.xaml
    /// </summary>
    public partial class PreclearSupportPage : UserForm, INavigationController
    {
        #region Constructor
        public PreclearSupportPage()
        {
            // Set on the field before InitializeComponent, so no notification is raised while the
            // bindings do not yet exist.
            notStarted = true;

            InitializeComponent();
            ctext = TR.Translate("AkTYoA-1406", "The connection to the ZalvaVik server is being checked"); //"Идёт проверка подключения к серверу ZalvaVik";
            BeginCheckConnection();
        }
        /// <summary>
        /// Only asks the WPF CommandManager to re-evaluate CanExecute for all commands, such as the
        /// Close binding. It performs no connection check itself.
        /// </summary>
        private void BeginCheckConnection()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        private string ctext;
        public string ConnectingText
        {
            get { return ctext; }
            set
            {
                ctext = value;
                OnPropertyChanged(string.Empty);
            }
        }
        #endregion Constructor

        #region Override methods and properties
        public override string Title
        {
            get
            {
                // The title depends on NotStarted, whose setter notifies with an empty name, so
                // the title refreshes as soon as a run starts.
                if (NotStarted)
                    return TR.Translate("AkTYng-1405", "Start sending data");//"Запуск отправки данных";
                else
                    return TR.Translate("AV43Wg-285", "Step 1");//"Шаг 1";
            }
        }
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

        public bool BaseVisibility
        {
            get
            {
                // True only before a run has started and when an app instance exists. That
                // instance is the one whose base gets the debug logging level.
                return NotStarted && App.Instance!=null;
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

        public string ProcessingText
        {
            get { return TR.Translate("AV43YA-287", "Wait until preparing to collect information..."); }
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
            // A stored error stays hidden while a run is in progress. The failure path sets Error
            // first and then clears Processing, which makes the error visible.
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
        /// Waits three seconds, then backs up the logs. Logs are cleared only after the backup
        /// reported success, and the logging level is set only after clearing succeeded. A failure
        /// at either step sets Error. On success, Processing is left set because the page is
        /// closed.
        /// </summary>
        private void StartProcessing()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(
                x =>
                {
                    System.Threading.Thread.Sleep(3000);
                    if (MSSupportHelper.BackupLogs(string.Empty))
                    {
                        if (MSSupportHelper.ClearLogs())
                        {
                            AppInstance localAppInstance = App.Instance;
                            if (localAppInstance != null)
                            {
                                MSSupportHelper.SetBaseTempDebugLoggingLevel(localAppInstance);
                            }
                            // Written to the field without notification. DoSomethingBeforeForward
                            // reads it to decide whether to start another run.
                            success = true;
                            // The Close command has to run on the UI thread, so it is marshalled
                            // through the application dispatcher.
                            System.Windows.Application.Current.Dispatcher.Invoke(new System.Threading.ThreadStart(() =>
                            {
                                ApplicationCommands.Close.Execute(true, this);
                            }));
                            return;
                        }
                        else
                            Error = true;
                    }
                    else
                        Error = true;
                    Processing = false;
                    OnPropertiesChanged?.Invoke();
                }
            );
        }

        /// <summary>
        /// Performs the same state switch as DoSomethingBeforeForward: the host is notified before
        /// the worker starts, so ForwardEnabled and AbortEnabled read false first.
        /// </summary>
        private void Begin_Click(object sender, RoutedEventArgs e)
        {
            NotStarted = false;
            Processing = true;
            OnPropertiesChanged?.Invoke();
            StartProcessing();
        }
        #endregion Me Methods

        #region INavigatingPages
        public bool AbortEnabled
        {
            get { return !Processing; }
        }

        public string ForwardButtonText
        {
            get { return TR.Translate("AV43VQ-284", "Next"); }
        }

        /// <summary>
        /// Должна ли появиться кнопка пропуска страницы
        /// </summary>
        public bool SkipVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Должна ли кнопка пропуска страницы быть активна
        /// </summary>
        public bool SkipEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Выполняет событие перед переходом к следующей странице
        /// </summary>
        public bool DoSomethingBeforeForward()
        {
            // Until a run has succeeded, each forward click starts a new run and returns true.
            // After success it returns false. ForwardEnabled reads false while Processing is set.
            if (!success)
            {
                NotStarted = false;
                Processing = true;
                OnPropertiesChanged?.Invoke();
                StartProcessing();
                return true;
            }
            return false;
        }

        public void OnClosing()
        {

        }
        #endregion INavigatingPages
    }
}
