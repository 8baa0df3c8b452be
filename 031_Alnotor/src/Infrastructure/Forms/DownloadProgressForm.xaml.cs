/*
 * Downloads a file into the temp folder as soon as the window is shown, shows its progress in a
 * bar, and closes with a DialogResult that reports whether the download finished. The Loaded
 * handler calls StartDownloadMSPlatform, which works out the target path, falls back to a default
 * URL and starts an asynchronous WebClient download through _downloadFile. The WebClient
 * completion and progress events come back through handlers that update the UI via the dispatcher.
 * ServerPath and DownloadedFileName must be set before the window is shown, because Loaded reads
 * them. OpenPage is a standalone helper that launches a program or opens a target through
 * explorer.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using MultiLang;

// ReSharper disable ConvertToAutoPropertyWithPrivateSetter
namespace Alnotor.Infrastructure.Forms
{
    public partial class DownloadProgressForm : Window
    {
        /// <summary>
        /// Passed as the async user state so the progress and completion handlers can tell which
        /// download raised them.
        /// </summary>
        public enum DownloadFileType
        {
            ZalvaVikPlatform
        }

        public DownloadProgressForm()
        {
            InitializeComponent();
            // The download starts on Loaded rather than in the constructor, so properties set
            // after construction are already in effect.
            Loaded += DownloadProgressForm_Loaded;
        }

        private void DownloadProgressForm_Loaded(object sender, RoutedEventArgs e)
        {
            // The path is returned at once; the file is complete only once the window closes with
            // DialogResult true.
            DownloadPath = StartDownloadMSPlatform();
        }

        public string DownloadPath { get; set; }

        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            this._wc.CancelAsync();
            this._wc = null;
            Close();
        }

        /// <summary>
        /// Set to true only by the completion handler's success branch; OnClosing copies it into
        /// DialogResult, so other close paths report false.
        /// </summary>
        private bool complited;
        protected override void OnClosing(CancelEventArgs e)
        {
            DialogResult = complited;
            base.OnClosing(e);
        }

        public string ServerPath { get; set; }

        private string _downloadedFileName = "ZalvaVik.msi";
        public string DownloadedFileName
        {
            get { return this._downloadedFileName; }
            set { this._downloadedFileName = value; }
        }

        public void SetHeaderText(string header)
        {
            headerTb.Text = header;
        }

        protected virtual string StartDownloadMSPlatform()
        {
            string destFilename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DownloadedFileName);
            // A null or empty ServerPath is replaced by the default URL and written back, so the
            // error message and the manual-download fallback use it too.
            if (string.IsNullOrEmpty(ServerPath))
                ServerPath = @"https://downloads.example/downloads/ZalvaVik.msi";

            _downloadFile(ServerPath, destFilename, DownloadFileType.ZalvaVikPlatform);
            return destFilename;
        }

        private WebClient _wc = new WebClient();
        protected virtual void _downloadFile(string url, string destFile, DownloadFileType fileType)
        {
            // OR-ing adds TLS 1.2 process-wide while keeping whatever protocols are already
            // enabled.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;

            // Any earlier client is disposed and replaced, so the handlers are attached to one
            // fresh client for each call.
            this._wc?.Dispose();
            this._wc = new System.Net.WebClient();
            this._wc.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.1; Trident/4.0; .NET CLR 1.1.4322; .NET CLR 2.0.50727; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729)");
            this._wc.DownloadFileCompleted += wc_DownloadFileCompleted;
            this._wc.DownloadProgressChanged += wc_DownloadProgressChanged;

            // Returns immediately; progress and completion arrive later through events, carrying
            // the enum value as their user state.
            this._wc.DownloadFileAsync(new System.Uri(url), destFile, DownloadFileType.ZalvaVikPlatform);
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            (sender as WebClient)?.Dispose();
            // On an error that is not a cancellation, the user is told and ServerPath is handed to
            // the shell for a manual download; the window then closes with DialogResult false.
            if (!e.Cancelled && e.Error != null)
            {
                MessageBox.Show(
                    string.Format(
                        TR.Translate("AVTPJQ-460", "Error downloading file '{0}' - {1}.\r\nTry downloading it from the website by yourself!"),
                        ServerPath, e.Error?.Message));
                System.Diagnostics.Process.Start(ServerPath);
                Close();
            }
            else if ((DownloadFileType)e.UserState == DownloadFileType.ZalvaVikPlatform)
            {
                // Marshalled to the window's dispatcher so the flag and Close run on the UI
                // thread, with the flag set first so OnClosing reports success.
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        complited = true;
                        Close();
                    })
                );
            }
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if ((DownloadFileType)e.UserState == DownloadFileType.ZalvaVikPlatform)
            {
                this.Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        progressBar.Value = e.ProgressPercentage;
                    })
                );
            }
        }

        /// <summary>
        /// Values ending in "exe" are started directly with args; anything else is opened through
        /// explorer.exe, and non-http values are quoted so a path with spaces stays one argument.
        /// Returns the started process, or null after logging an exception.
        /// </summary>
        public static Process OpenPage(string url, string args = "")
        {
            try
            {
                System.Diagnostics.ProcessStartInfo p = null;
                if (url.EndsWith("exe"))
                {
                    p = new System.Diagnostics.ProcessStartInfo(url, args);
                }
                else
                {
                    if (!url.StartsWith("http"))
                        url = "\"" + url + "\"";

                    p = new System.Diagnostics.ProcessStartInfo("explorer.exe", url);
                }
                var instance = System.Diagnostics.Process.Start(p);
                // The one-second wait lets a process that fails at once exit so its exit code can
                // be logged; a later exit is not detected.
                Thread.Sleep(1000);
                if (instance.HasExited)
                {
                    Log.Write(String.Format(MultiLang.TR.Translate("_Installwizard", "Installwizard exited with {0}"), instance.ExitCode));
                }
                return instance;
            }
            catch (Exception ex)
            {
                Log.Write(ex.ToString());
                return null;
            }
        }
    }
}
