/*
 * Installs an Android client on a connected device over ADB when the button is clicked, running
 * the whole job on a background thread and sending every UI change back through Invoke. The thread
 * finds an installer location, copies or downloads it to a temp path, reads the package name from
 * it, pushes and installs it with AndroidDeviceAdbManager, optionally starts it, then polls the
 * device and sends the database if that check succeeds. The fields eventM, cancel, cancelled,
 * processForm and packageNameApk are shared by the worker thread, the progress and completion
 * handlers and the cancel handler. eventM must exist before DownloadFileAsync starts so that the
 * completion handler can release the waiting thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.IO;
using Alnotor.Infrastructure;
using System.Reflection.Emit;
using System.Management;
using Alnotor.Warehouse;
using System.Threading;
using MultiLang;
using Alnotor.Printing;

namespace Alnotor.PocketSetup
{
    public partial class MainFormAdb : Form
    {
        private void adbInstall_Click(object sender, EventArgs e)
        {
            // Disabled so a second click cannot start a parallel install thread; it is re-enabled
            // on the UI thread only in the branch where an installer location was found.
            buttonInstallAdb.Enabled = false;

            // Cleared so a package name from an earlier run cannot satisfy the later IsNullOrEmpty
            // checks; it is only read after TestPackageValidity has run.
            packageNameApk = string.Empty;

            // Pauses the periodic device check while ADB is busy; the end of the thread sets it
            // back to false.
            stopCheckAndroidDevice = true;
            // clientExists records that an installer location was found and clientInstalled that
            // RemoteInstallApp succeeded; together they choose between the site fallback and the
            // result messages.
            var clientInstalled = false;
            var clientExists = false;
            cancelled = false;
            // A new source for each run, because a source stays cancelled once cancelled; it is
            // linked to the download and passed to the copy to the device.
            cancel = new CancellationTokenSource();
            eventM = null;
            var backgroundThread = new Thread(new ThreadStart(() =>
            {
                string attachmentPath;
                Exception installError = null;
                // The returned string is either a local file path or a URL, and the FileInfo check
                // below decides which.
                var downloadUrl = TryFindBaseClientInstall(out attachmentPath);
                if (!string.IsNullOrEmpty(downloadUrl))
                {
                    clientExists = true;
                    string tmpFilePath = GetTempDirectory();

                    try
                    {
                        //Создаем и отображаем форму ожидания
                        Invoke( new Action( () =>
                        {
                            processForm = new ProcessFormAdb();
                            processForm.ProcessCanceled += ProcessForm_ProcessCancelled;
                            processForm.Text = TR.Translate("AQoJcg-170", "Downloading an Android client");
                            processForm.Label.Text = TR.Translate("AQoJdA-171", "Downloading the installation package from the database...");
                            processForm.ProgressBar.Maximum = 100;
                            processForm.ProgressBar.Value = 0;
                            processForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                            processForm.Show(this);
                        }));

                        // Removed first so that a leftover file from an earlier run cannot pass
                        // the File.Exists check after a failed download.
                        if (File.Exists(tmpFilePath))
                            File.Delete(tmpFilePath);

                        FileInfo attachmentClientFileInfo = null;
                        // The FileInfo constructor can throw when the string is not a valid file
                        // path, for example a URL with a scheme; the exception is swallowed and a
                        // null result sends the code down the download branch.
                        try
                        {
                            attachmentClientFileInfo = new FileInfo(downloadUrl);
                        }
                        catch (Exception)
                        {
                        }

                        if (attachmentClientFileInfo != null && attachmentClientFileInfo.Exists)
                        {
                            // The local copy finishes synchronously, so progress jumps straight to
                            // 100.
                            File.Copy(downloadUrl, tmpFilePath, true);

                            Invoke(new Action( () =>
                            {
                                if (processForm != null)
                                {
                                    processForm.ProgressBar.Value = 100;
                                }
                            }));
                        }
                        else
                        {
                            var downloadClient = new WebClientTimeout();
                            downloadClient.Credentials = CredentialCache.DefaultCredentials;
                            downloadClient.UseDefaultCredentials = true;
                            downloadClient.DownloadProgressChanged += downloadBaseClient_DownloadProgressChanged;
                            downloadClient.DownloadFileCompleted += downloadBaseClient_DownloadFileCompleted;

                            // Created before the async download starts;
                            // downloadBaseClient_DownloadFileCompleted sets it, which ends the
                            // Wait below. WebClient raises DownloadFileCompleted after CancelAsync
                            // as well, so a cancelled download also releases the wait.
                            eventM = new ManualResetEventSlim(false);
                            eventM.Reset();
                            // Links token cancellation to CancelAsync; the registration is
                            // disposed after the wait so a later Cancel cannot reach the disposed
                            // client.
                            var cancelRegistration = cancel.Token.Register(downloadClient.CancelAsync);
                            downloadClient.DownloadFileAsync(new Uri(downloadUrl), tmpFilePath);
                            eventM.Wait();
                            cancelRegistration.Dispose();
                            downloadClient.Dispose();
                            downloadClient = null;
                            // Cleared so that the outer finally and later completion calls find no
                            // event to set.
                            eventM = null;
                        }

                        // cancelled is tested first because a cancelled download can leave a
                        // partial file in place.
                        if (!cancelled && File.Exists(tmpFilePath))
                        {
                            //качаем обновление на устройство через ADB
                            using (var manager = new AndroidDeviceAdbManager(GetAdbFilePath(), GetAaptFilePath()))
                            {
                                // A non-empty packageNameApk after this call is the only gate for
                                // the install steps; an empty one leads to the corrupt-file
                                // message at the end.
                                TestPackageValidity(manager, tmpFilePath);

                                if (!string.IsNullOrEmpty(packageNameApk))
                                {
                                    manager.FileProgress += Manager_FileProgress;

                                    Invoke(new Action(() =>
                                    {
                                        processForm.Text = TR.Translate("AQoJWw-160", "Install Android client");
                                        processForm.Label.Text = TR.Translate("AQoJYA-162", "Sending the app to the device...");
                                        processForm.ProgressBar.Maximum = 100;
                                        processForm.ProgressBar.Value = 0;
                                        processForm.ButtonCancel.Enabled = false;
                                    }));

                                    try
                                    {
                                        // An empty result skips the install, and clientInstalled
                                        // stays false.
                                        var deviceInstallFile = manager.CopyFileToRemoteTempDirectory(tmpFilePath, packageNameApk, cancel.Token);
                                        if (!string.IsNullOrEmpty(deviceInstallFile))
                                        {
                                            Thread.Sleep(1000);

                                            Invoke(new Action(() =>
                                            {
                                                processForm.ButtonCancel.Enabled = false;
                                                processForm.Label.Text = TR.Translate("AQoJYQ-163", "Installing the app on the device...");
                                                processForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                                            }));

                                            // Only a true return marks the client as installed; a
                                            // false return leads to the generic "not installed"
                                            // message.
                                            if (manager.RemoteInstallApp(deviceInstallFile, packageNameApk, checkBoxKiosk.Checked))
                                            {
                                                clientInstalled = true;

                                                var started = false;

                                                // Blocks this thread until the user answers the
                                                // Yes/No question on the UI thread.
                                                if (IsStartAppQuestion())
                                                {
                                                    started = true;
                                                    manager.StartApp(packageNameApk, checkBoxAutoRun.Checked);
                                                }

                                                var ZalvaVikFolderExists = false;
                                                // Polls once a second with i running from 30 down to
                                                // 0, so at most 31 passes or about 31 seconds,
                                                // creating a new AndroidDevice on each pass and
                                                // stopping early when DeviceWithZalvaVikConnected
                                                // returns true. The start value is 30 whether or not
                                                // the app was started.
                                                for (int i = started ? 30 : 30; i >= 0; i--)
                                                {
                                                    Thread.Sleep(1000);

                                                    var MS = new Alnotor.Warehouse.AndroidDevice(selectedInstance);

                                                    if (MS.DeviceWithZalvaVikConnected())
                                                    {
                                                        ZalvaVikFolderExists = true;
                                                        break;
                                                    }
                                                }

                                                if (ZalvaVikFolderExists)
                                                {
                                                    Invoke(new Action(() =>
                                                    {
                                                        processForm.ButtonCancel.Enabled = false;
                                                        processForm.Label.Text = TR.Translate("AQoJYQ-164", "Sending the database to the device...");
                                                        processForm.ProgressBar.Style = ProgressBarStyle.Marquee;
                                                    }));
                                                    // Runs on this background thread while the form
                                                    // shows a marquee bar.
                                                    InstallBaseIfZalvaVikFolderExists();
                                                }

                                                // Closed before the message boxes so the progress
                                                // window does not stay over them; setting it to null
                                                // inside the synchronous Invoke stops the outer
                                                // finally from closing it again.
                                                if (processForm != null)
                                                {
                                                    Invoke(new Action(() =>
                                                    {
                                                        processForm.Close();
                                                        processForm = null;
                                                    }));
                                                }

                                                // Without the folder the database is not sent, and
                                                // the message asks the user to run the app once on
                                                // the device.
                                                if (!ZalvaVikFolderExists)
                                                {
                                                    Invoke(new Action(() =>
                                                    {
                                                        MessageBox.Show(TR.Translate("AQoJYw-165", "The database not sent to the device!\r\nMain app folder not yet created.\r\nTo create, run the app on the device."), TR.Translate("AQoJZA-166", "Client app installation"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                                    }));
                                                }
                                                else
                                                {
                                                    Invoke(new Action(() =>
                                                    {
                                                        MessageBox.Show(TR.Translate("AQoJZw-167", "The database sent to the device!"), TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                    }));
                                                }
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // Runs even if the copy or install throws, so the handler
                                        // is detached and the progress bar ends at 100; eventM is
                                        // already null here on both the copy and the download
                                        // paths.
                                        manager.FileProgress -= Manager_FileProgress;
                                        downloadBaseClient_DownloadFileCompleted(null, new AsyncCompletedEventArgs(null, false, null));
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Stored instead of rethrown so the temp file is still deleted and the UI
                        // thread can show the message after cleanup.
                        installError = ex;
                    }
                    finally
                    {
                        // Non-null only when the download branch threw before the event was
                        // cleared; it is set, disposed and cleared so a late completion event
                        // finds null.
                        if (eventM != null)
                        {
                            eventM.Set();
                            eventM.Dispose();
                            eventM = null;
                        }

                        // Closes the form on every path that did not close it earlier, such as
                        // cancel, failure or an exception.
                        if (processForm != null)
                        {
                            Invoke(new Action( () =>
                            {
                                processForm.Close();
                                processForm = null;
                            }));
                        }
                    }

                    // Reached on every path through the try, because exceptions are caught above.
                    if (File.Exists(tmpFilePath))
                        File.Delete(tmpFilePath);
                }

                // Both false means no installer location was found, so the site installer runs on
                // the UI thread. The early return skips resetting stopCheckAndroidDevice and
                // restarting timer1.
                if (!clientInstalled && !clientExists)
                {
                    Invoke(new Action(() =>
                    {
                        TryInstallSiteClient();// находим последний установщик на сайте обновления
                    }));
                    return;
                }
                else
                {
                    Invoke(new Action(() =>
                    {
                        buttonInstallAdb.Enabled = true;
                        // Any exception caught above also ends here with clientInstalled false.
                        if (!clientInstalled)
                        {
                            downloadBaseClient_DownloadFileCompleted(null, new AsyncCompletedEventArgs(null, false, null));

                            // Messages are chosen in order: a caught exception first, then an
                            // empty package name unless the user cancelled, otherwise the generic
                            // text.
                            if (installError != null)
                            {
                                MessageBox.Show(this, installError.Message, TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else if (string.IsNullOrEmpty(packageNameApk) && !cancelled)
                            {
                                MessageBox.Show(this, TR.Translate("AQoJbA-168", "Android client not installed. Failed to retrieve information from the APK file. The file may be corrupt."), TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.OK);
                            }
                            else
                            {
                                MessageBox.Show(this, TR.Translate("AQoJhQ-172", "Android client not installed"), TR.Translate("AQoJWw-160", "Install Android client"), MessageBoxButtons.OK);
                            }
                        }
                    }));
                }

                // Resumes device checks and restarts timer1 once the result has been shown.
                stopCheckAndroidDevice = false;
                Invoke(new Action(() => timer1.Enabled = true));
            }));
            backgroundThread.Start();
        }

        /// <summary>
        /// Sets cancelled before cancelling so the worker skips the install step; a non-null
        /// webClient field takes precedence over the token source.
        /// </summary>
        private void ProcessForm_ProcessCancelled(object sender, EventArgs e)
        {
            if (webClient != null)
            {
                cancelled = true;
                webClient.CancelAsync();
            }
            else if (cancel != null)
            {
                cancelled = true;
                cancel.Cancel();
            }
        }

        /// <summary>
        /// Called from the worker thread. ret is written inside the UI-thread delegate and read
        /// only after eventS has been set, so the answer is visible to this thread.
        /// </summary>
        bool IsStartAppQuestion()
        {
            bool ret = false;
            var eventS = new ManualResetEventSlim(false);
            eventS.Reset();

            this.Invoke(new Action( () =>
            {
                if (MessageBox.Show(this, TR.Translate("AQoJiw-173", "Android client installed. Run now?"), TR.Translate("AQoJZA-166", "Client app installation"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    ret = true;
                }
                eventS.Set();
            }));

            eventS.Wait();

            return ret;
        }

        /// <summary>
        /// sender carries the percentage boxed as an int, and any other type makes the cast throw.
        /// The value must stay within the bar's 0 to 100 range or ProgressBar throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void Manager_FileProgress(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                if (processForm != null)
                {
                    processForm.ProgressBar.Value = (int)sender;
                }
            }));
        }

        /// <summary>
        /// Used both as the WebClient completion handler and as a direct call with null arguments,
        /// which it ignores; setting eventM releases the download wait if one is pending.
        /// </summary>
        private void downloadBaseClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            Invoke(new Action( () =>
            {
                if (processForm != null)
                {
                    processForm.ProgressBar.Value = 100;
                }
            }));

            if (eventM != null)
                eventM.Set();
        }

        /// <summary>
        /// ProgressPercentage runs from 0 to 100, which matches the Maximum set when the form was
        /// created.
        /// </summary>
        void downloadBaseClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            Invoke( new Action( () =>
            {
                if (processForm != null)
                {
                    processForm.ProgressBar.Value = e.ProgressPercentage;
                }
            }));
        }

        /// <summary>
        /// Opens a help page, passing this link label to openUrl.
        /// </summary>
        private void linkLabelGotoHelpADB_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openUrl("https://www.help.example/support/49246/", linkLabelGotoHelpADB);
        }

        /// <summary>
        /// Opens a help page, passing the clicked link as sender.
        /// </summary>
        private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openUrl("http://www.help.example/support/2837/", sender);
        }

        /// <summary>
        /// Opens a help page in the same way as the previous handler.
        /// </summary>
        private void linkLabel7_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            openUrl("http://www.help.example/support/18412/", sender);
        }

        /// <summary>
        /// Signals mre once the form has loaded, so code waiting on it can go on.
        /// </summary>
        private void MainFormAdb_Load(object sender, EventArgs e)
        {
            mre.Set();
        }

        /// <summary>
        /// Disposes the designer components container, when present, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
