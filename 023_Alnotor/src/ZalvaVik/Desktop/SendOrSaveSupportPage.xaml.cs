/*
 * Runs the sending step of a support wizard. When shown with an empty SupportData.TicketNumber, it
 * queues SendTicket on a thread pool thread. SendTicket subscribes to the static QServerHelper
 * upload events and sends SupportData.TicketFileName. When a number comes back, it stores the
 * number, copies the archive to a local support location and deletes the ticket folder. The event
 * handlers fill the progress fields and set the Breaked and Error flags, which SendTicket and
 * StartProcessing read afterwards to decide the outcome. Most setters raise PropertyChanged with
 * an empty name so every binding refreshes, and OnPropertiesChanged asks the host to re-read the
 * navigation flags.
 */
using Alnotor.Warehouse.SupportHelpers;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using MultiLang;
using Alnotor.ZalvaVik.Desktop.Support;

namespace Alnotor.ZalvaVik.Desktop
{
    /// <summary>
    /// Логика взаимодействия для SendOrSaveSupportPage.xaml
    /// </summary>
    public partial class SendOrSaveSupportPage : UserForm, INavigationController
    {
        /// <summary>
        /// Set only when the user answers Yes after a manual save, so FinishEnabled can be true
        /// without Success.
        /// </summary>
        bool closedByYes;
        bool notStarted;
        bool notBreaked;
        bool breaked;
        bool processing;
        bool success;
        bool error;
        string errorText;
        decimal progressValue;
        string progressText;
        decimal progressTotal;
        double progressBarValue;
        bool uploadFileComplete;
        /// <summary>
        /// Set by Hyperlink_Click; DoSomethingBeforeForward opens the help page only while this is
        /// false.
        /// </summary>
        bool linkClicked;

        public SendOrSaveSupportPage()
        {
            // Assigned to the field directly, so no PropertyChanged is raised here.
            notStarted = true;

            InitializeComponent();

            errorText = TR.Translate("AV43uA-300", "Connection is broken");
            progressText = TR.Translate("AV43kw-295",  "Wait until the archive with the information is uploaded to the quality server.");
            // Goes through the property, so the notification fires after InitializeComponent has
            // built the content.
            NotBreaked = true;
        }

        public override string Title
        {
            // The title switches from the step text to the final text as soon as Success becomes
            // true.
            get { return Success ? TR.Translate("AV43tA-299", "The final") : TR.Translate("AV43sw-298", "Step 3"); }
        }

        public bool AbortEnabled
        {
            // Abort is allowed only when idle and not yet succeeded; after a failed send,
            // Processing false and Success false give true.
            get { return !Processing && !Success; }
        }

        public bool ForwardEnabled
        {
            // Forward needs both a successful send and a finished worker.
            get { return Success && !Processing; }
        }

        public bool BackEnabled
        {
            get { return false; }
        }

        public bool FinishEnabled
        {
            // Finish opens either after a successful send or after the user chose Yes following a
            // manual save.
            get { return Success || closedByYes; }
        }

        /// <summary>
        /// Host callback for re-reading the navigation flags; every caller checks it for null
        /// first.
        /// </summary>
        public Action OnPropertiesChanged { get; set; }

        #region commands

        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Routes Close to the parent element with parameter true.
            ApplicationCommands.Close.Execute(true, this.Parent as IInputElement);
        }
        #endregion

        public void RefreshOnShow()
        {
            // An existing ticket number means the archive was already sent, so showing the page
            // again only marks success and never uploads a second time.
            if (string.IsNullOrEmpty(SupportData.TicketNumber))
            {
                Breaked = false;
                NotStarted = false;
                Processing = true;
                if (OnPropertiesChanged != null)
                    OnPropertiesChanged();

                StartProcessing();
            }
            else
            {
                Processing = false;
                Success = true;
                if (OnPropertiesChanged != null)
                    OnPropertiesChanged();
            }
        }

        public bool NotStarted
        {
            get { return notStarted; }
            // An empty property name tells bindings that all properties changed, which also
            // refreshes computed getters such as NotProcessing and AbortEnabled.
            set { notStarted = value; OnPropertyChanged(""); }
        }


        public bool NotBreaked
        {
            get { return notBreaked; }
            set { notBreaked = value; OnPropertyChanged(""); }
        }

        public bool Breaked
        {
            get { return breaked; }
            set { breaked = value; OnPropertyChanged(""); }
        }

        public bool NotProcessing
        {
            // Has no setter of its own; it is refreshed by the empty-name notification that
            // Processing raises.
            get { return !Processing; }
        }

        public bool Processing
        {
            get { return processing; }
            set { processing = value; OnPropertyChanged(""); }
        }

        public string TicketNumber
        {
            // Kept in SupportData instead of a field, so RefreshOnShow, SendTicket and the
            // clipboard copy all read the same value.
            get { return SupportData.TicketNumber; }
            set
            {
                SupportData.TicketNumber = value;
                OnPropertyChanged("");
            }
        }

        public string ProcessingText
        {
            get { return MultiLang.TR.Translate("AV43rQ-297", "The archive is sent to the Alnotor quality server..."); }
        }

        public bool Success
        {
            get { return success; }
            set { success = value; OnPropertyChanged(""); }
        }

        public bool Error
        {
            get { return error; }
            set { error = value; OnPropertyChanged(""); }
        }

        public string ErrorText
        {
            get { return errorText; }
            set { errorText = value; OnPropertyChanged(""); }
        }

        public string ForwardButtonText
        {
            get { return Success ? TR.Translate("AV46Xw-370", "Done") : TR.Translate("AV43VQ-284", "Next"); }
        }

        public string ProgressValue
        {
            // Shows megabytes with two decimals, e.g. 3.5 becomes "3.50". The setter ignores its
            // value and only raises the notification after the field was changed directly.
            get { return progressValue.ToString("f2"); }
            set { OnPropertyChanged("ProgressValue"); }
        }

        public string ProgressText
        {
            get { return progressText; }
            set { progressText = value; OnPropertyChanged(""); }
        }

        public bool ProcessingMain
        {
            // True only while processing with a determinate bar. Setting it flips
            // pbStatus.IsIndeterminate, so false shows a running bar without a percentage.
            get { return Processing && !pbStatus.IsIndeterminate; }
            set { pbStatus.IsIndeterminate = !value; OnPropertyChanged(""); }
        }

        public string ProgressTotal
        {
            get { return progressTotal.ToString("f2"); }
            // Like ProgressValue, the setter ignores the value and only notifies.
            set {
                  OnPropertyChanged("");
            }
        }

        public double ProgressBarValue
        {
            get { return progressBarValue; }
            set { progressBarValue = value; OnPropertyChanged(""); }
        }

        private void StartProcessing()
        {
            // Runs SendTicket off the UI thread after a one-second pause. Error is set only when
            // the user did not break the upload, so a user abort does not show the error state.
            // Processing is cleared for both outcomes before the host is notified.
            NotBreaked = true;
            ThreadPool.QueueUserWorkItem(x =>
            {
                Thread.Sleep(1000);
                if (SendTicket())
                {
                    Success = true;
                }
                else
                {
                    if (!Breaked)
                        Error = true;
                }
                Processing = false;
                if (OnPropertiesChanged != null)
                    OnPropertiesChanged();
            });
        }

        private bool SendTicket()
        {
            bool complete = false;
            string[] fileNames = new string[] { SupportData.TicketFileName };

            // Handlers are attached before the send so events raised during it reach this page.
            // The finally block removes them even if the send throws; otherwise the static events
            // would keep them and a retry would run each handler twice.
            try
            {
                QServerHelper.UploadFileStarted += QServerHelper_UploadFileStarted;
                QServerHelper.UploadFileComplete += QServerHelper_UploadFileComplete;
                QServerHelper.UploadingFileProgress += QServerHelper_UploadingFileProgress;
                QServerHelper.UploadFileError += QServerHelper_UploadFileError;
                QServerHelper.UploadFileBreaked += QServerHelper_UploadFileBreaked;

                var ticket = QServerHelper.SendFilesToQServer(fileNames);

                // The returned number counts only if neither the break handler nor the error
                // handler ran during the send.
                if (!string.IsNullOrEmpty(ticket) && !Breaked && !Error)
                {                   
                    SupportData.TicketNumber = ticket;
                    ProgressText = TR.Translate("AV43nQ-296", "Saving the sending data to a local backup...");
                    // Runs after TicketNumber is stored, because TryCopyToSupportFolder names the
                    // copy from it.
                    TryCopyToSupportFolder();
                    // Holds the worker so the saving text stays visible for two seconds before
                    // Success is set.
                    Thread.Sleep(2000);                    
                    complete = true;
                }
            }
            finally
            {
                QServerHelper.UploadFileStarted -= QServerHelper_UploadFileStarted;
                QServerHelper.UploadFileComplete -= QServerHelper_UploadFileComplete;
                QServerHelper.UploadingFileProgress -= QServerHelper_UploadingFileProgress;
                QServerHelper.UploadFileError -= QServerHelper_UploadFileError;
                QServerHelper.UploadFileBreaked -= QServerHelper_UploadFileBreaked;
            }

            // An exception from the send is not caught here; it leaves SendTicket after the
            // handlers are removed.
            return complete;
        }

        void QServerHelper_UploadFileBreaked(object sender, EventArgs e)
        {
            // Read later by SendTicket and StartProcessing to keep a user abort from being shown
            // as an error.
            Breaked = true;

            ProgressText = TR.Translate("AV43kA-294", "Sending aborted...");
        }

        void QServerHelper_UploadFileError(object sender, EventArgs e)
        {
            Error = true;
        }

        void QServerHelper_UploadFileStarted(object sender, EventArgs e)
        {
            // Runs on the thread that raises the event. ProcessingMain touches pbStatus, so it is
            // posted to the Dispatcher, and then this thread sleeps for one second.
            this.Dispatcher.BeginInvoke(new ThreadStart(() => ProcessingMain = true));
            Thread.Sleep(1000);
        }

        void QServerHelper_UploadingFileProgress(object sender, QServerHelper.UploadProgressChangedEventArgs1 e)
        {
            // Converts bytes to megabytes, e.g. 5,242,880 bytes gives 5.00.
            var total = (decimal)e.TotalBytesToSend / (decimal)(1024 * 1024);
            var current = (decimal)e.BytesSent / (decimal)(1024 * 1024);

            // Fields are set without notification; the empty-name notification from
            // ProgressBarValue then refreshes ProgressTotal and ProgressValue as well.
            progressTotal = total;
            progressValue = current;

            ProgressBarValue = e.ProgressPercentage;
        }

        public bool UploadFileComplete
        {
            get { return uploadFileComplete; }
            set { uploadFileComplete = value; OnPropertyChanged(""); }
        }

        public bool SkipVisible
        {
            get { return false; }
        }

        public bool SkipEnabled
        {
            get { return false; }
        }

        private void CleanSupportDataFolder()
        {
            try
            {
                // Deletes the ticket folder recursively; a failure is logged and not rethrown.
                Directory.Delete(SupportData.TicketFolder, true);
            }
            catch (Exception e)
            {
                Log.Write(TR.Translate("AV43jg-293", "Unable to delete temporary folder with sent data"), e, Log.LogType.Error);
            }


        }

        private void TryCopyToSupportFolder()
        {
            if (!string.IsNullOrEmpty(SupportData.TicketNumber))
            {                
                // The copy's path is the name built from the ticket number plus ".zip".
                var ticketStorageFolder = MSSupportHelper.CreateSupportTicketFileName(SupportData.TicketNumber);
                ticketStorageFolder = ticketStorageFolder + ".zip";
                if (!string.IsNullOrEmpty(ticketStorageFolder))
                {
                    try
                    {
                        // File.Copy without overwrite throws if the target exists. That is caught
                        // and logged, and because the delete comes after the copy, the folder is
                        // kept when the copy fails.
                        File.Copy(SupportData.TicketFileName, ticketStorageFolder);
                        CleanSupportDataFolder();
                    }
                    catch (Exception e)
                    {
                        Log.Write(TR.Translate("AV43iw-292", "Failed to create a copy of the sent archive"), e, Log.LogType.Error);
                    }                    
                }
            }
        }

        
        private void QServerHelper_UploadFileComplete(object sender, EventArgs e)
        {
            UploadFileComplete = true;
            // Jumps to the final state: the bar goes to 100 and the sent value to the total.
            // Assigning an empty string to ProgressValue only raises its notification.
            progressBarValue = 100;
            progressValue = progressTotal;
            ProgressValue = string.Empty;
            NotBreaked = false;
        }
        /// <summary>
        /// Compresses SupportData.TicketFolder into the chosen file. Yes sets closedByYes before
        /// closing, so FinishEnabled reads true. No restarts the upload through Retry_Click, and
        /// Cancel leaves the page as it is.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var saveDialog = new Microsoft.Win32.SaveFileDialog();
            saveDialog.Filter = TR.Translate("AV43hg-291", "Zip files (*.zip)|*.zip|All files (*.*)|*.*");

            var result = saveDialog.ShowDialog();
            if(result.HasValue && result.HasValue && result.Value == true)
            {                
                if (MSSupportHelper.CompressFolder(SupportData.TicketFolder, saveDialog.FileName))
                {
                    var messageResult = MessageBox.Show(TR.Translate("AV43gg-290", @"The data archive was saved successfully. Click ""Yes"" to close the wizard, and ""No"" to try sending the archive again."), TR.Translate("AV43eQ-289", "Technical Support"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if(messageResult == MessageBoxResult.Yes)
                    {
                        closedByYes = true;
                        ApplicationCommands.Close.Execute(true, this.Parent as IInputElement);
                    }
                    else if (messageResult == MessageBoxResult.No)
                    {
                        Retry_Click(null, null);
                    }

                }
                else
                {
                    MessageBox.Show(TR.Translate("AV43dA-288", "Problems occurred while saving the data archive."));
                }
            }
        }

        /// <summary>
        /// Opens the help page unless the link was already clicked; it returns false for both
        /// cases.
        /// </summary>
        public bool DoSomethingBeforeForward()
        {
            if(!linkClicked)
            {
                App.OpenPage("https://helpdesk.example/sd", "");
            }
            return false;
        }

        /// <summary>
        /// Resets the progress display, makes the bar indeterminate, and clears Breaked and Error
        /// so the new attempt alone decides the outcome. It notifies the host before starting the
        /// worker.
        /// </summary>
        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            ProgressText = TR.Translate("AV43kw-295", "Wait until the archive with the information is uploaded to the quality server.");
            ProcessingMain = false;
            progressTotal = 0;
            progressValue = 0;
            ProgressBarValue = 0;

            Breaked = false;

            Processing = true;

            Error = false;

            if (OnPropertiesChanged != null)
                OnPropertiesChanged();

            StartProcessing();
        }

        private void ButtonBreak_Click(object sender, RoutedEventArgs e)
        {
            // NotBreaked is cleared before asking QServerHelper to stop the upload.
            NotBreaked = false;
            QServerHelper.BreakUpload();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Copies the ticket number through the WinForms clipboard; if that fails, the user
                // sees a message and the exception is logged.
                System.Windows.Forms.Clipboard.SetText(SupportData.TicketNumber, System.Windows.Forms.TextDataFormat.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show(TR.Translate("AkTYhQ-1403", @"Clipboard is busy, copy failed "));
                Log.Write(ex);
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Marks the link as used so that a later forward does not open the page again.
            linkClicked = true;
            App.OpenPage("https://helpdesk.example/sd", "");
        }

        public void OnClosing()
        {
        }
    }
}
