/*
 * The final page, which fetches, checks and stores a licence. When built with obtaining true, it
 * sets SuccessPageObtaining and starts TryObtainLicense. That method waits two seconds on a pool
 * thread, asks LicenseHelper for a licence, checks it with CheckLicenseCorrect, saves it with
 * TrySaveLicenseData and records the outcome in LicenseWizardState. The outcome is posted back to
 * the UI thread to switch the wizard's error, progress and OK visibilities. Hyperlinks let the
 * user save a single obtained licence to a file or retry. Forward Close is never allowed on this
 * page.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor
{
    /// <summary>
    /// Interaction logic for SuccessPage.xaml
    /// </summary>
    public partial class SuccessPage : UserForm1
    {
        LicenseWizard wizard;
        /// <summary>
        /// With obtaining false, the page only displays and never starts a request.
        /// </summary>
        public SuccessPage(LicenseWizard wizard, bool obtaining = true)
        {
            this.wizard = wizard;
            if (obtaining)
            {
                LicenseWizardState.SuccessPageObtaining = true;
            }
            InitializeComponent();
            if (obtaining)
            {
                TryObtainLicense();
            }
        }
        private void TryObtainLicense()
        {
            // Captured on every call because the worker clears it when it finishes, so each call,
            // including a retry, must run on the UI thread.
            context = System.Threading.SynchronizationContext.Current;

            System.Threading.ThreadPool.QueueUserWorkItem(x =>
            {
                // A fixed two-second pause comes before the request.
                System.Threading.Thread.Sleep(2000);
                // Reset so that a retry does not start with the previous failure still set.
                LicenseWizardState.SuccessPageError = false;
                // Restore gets an existing license by device code alone. Any other mode
                // requests a new one with the activation code and holder details.
                if (LicenseWizardState.ActionMode == LicenseActionMode.Restore)
                {
                    var license = Alnotor.Licensing.LM.LicenseHelper.TryGetExistedLicense(LicenseWizardState.ObtainedDeviceCode, null);  //получаем лицензию от сервера
                    // An empty result means failure. The exception message is copied only when
                    // LicenseHelper recorded one; otherwise SuccessPageErrorText keeps whatever it
                    // held before.
                    if (String.IsNullOrEmpty(license))
                    {
                        LicenseWizardState.SuccessPageError = true;
                        if (Alnotor.Licensing.LM.LicenseHelper.LastGetExistedLicenseException != null)
                        {
                            LicenseWizardState.SuccessPageErrorText = Alnotor.Licensing.LM.LicenseHelper.LastGetExistedLicenseException.Message;
                        }
                    }
                    else
                    {
                        // A licence is saved and added to Licenses only after it passes both
                        // CheckLicenseCorrect and TrySaveLicenseData; if either fails, the error
                        // flag is set with no new text.
                        var v = Alnotor.Licensing.LM.LicenseHelper.CheckLicenseCorrect(license, String.Empty);
                        if (!v)
                        {
                            LicenseWizardState.SuccessPageError = true;
                        }
                        else
                        {
                            var hr = Alnotor.Licensing.LM.LicenseHelper.TrySaveLicenseData(license, LicenseWizardState.ObtainedDeviceCode);
                            if (!hr)
                            {
                                LicenseWizardState.SuccessPageError = true;
                            }
                            else
                            {
                                LicenseWizardState.SuccessPageError = false;
                                LicenseWizardState.SuccessLicenseObtained = true;
                                // Licenses grows by one for each successful attempt, and
                                // Hyperlink_Click only acts when it holds exactly one.
                                LicenseWizardState.Licenses.Add(license);
                            }

                        }
                    }
                }
                else
                {
                    // The request sends the device code, the activation code, the holder details,
                    // the site ids and the product, all taken from LicenseWizardState.
                    var license = Alnotor.Licensing.LM.LicenseHelper.TryGetLicense(LicenseWizardState.ObtainedDeviceCode, LicenseWizardState.ActivationCode,  //получаем лицензию от сервера
                        LicenseWizardState.LicHolderInn, LicenseWizardState.LicHolderEmail, LicenseWizardState.LicHolderPhone,
                        LicenseWizardState.LicHolderName, LicenseWizardState.LicHolderPatronym,
                        LicenseWizardState.SiteUserId, LicenseWizardState.SiteCarrotId,
                        LicenseWizardState.ActivationProduct);

                    // Same failure handling as the restore branch, except the message comes from
                    // LastTryGetLicenseException.
                    if (String.IsNullOrEmpty(license))
                    {
                        LicenseWizardState.SuccessPageError = true;
                        if (Alnotor.Licensing.LM.LicenseHelper.LastTryGetLicenseException != null)
                        {
                            LicenseWizardState.SuccessPageErrorText = Alnotor.Licensing.LM.LicenseHelper.LastTryGetLicenseException.Message;
                        }

                    }
                    else
                    {
                        var v = Alnotor.Licensing.LM.LicenseHelper.CheckLicenseCorrect(license, String.Empty);  //проверяем лицензию
                        if (!v)
                        {
                            LicenseWizardState.SuccessPageError = true;
                        }
                        else
                        {
                            var hr = Alnotor.Licensing.LM.LicenseHelper.TrySaveLicenseData(license, LicenseWizardState.ObtainedDeviceCode); //сохраняем данные лицензии
                            if (!hr)
                            {
                                LicenseWizardState.SuccessPageError = true;
                            }
                            else
                            {
                                LicenseWizardState.SuccessPageError = false;
                                LicenseWizardState.SuccessLicenseObtained = true;
                                LicenseWizardState.Licenses.Add(license);
                            }
                        }
                    }
                }
                // Cleared before posting, so the state already reads as finished when the UI
                // updates.
                LicenseWizardState.SuccessPageObtaining = false;
                context.Post(d =>
                {
                    // The error and OK visibilities are always opposites, and the progress
                    // indicator is hidden in both cases.
                    this.wizard.SuccessPageErrorVisibility = LicenseWizardState.SuccessPageError ? Visibility.Visible : Visibility.Collapsed;
                    this.wizard.SuccessPageObtaining = Visibility.Collapsed;
                    this.wizard.SuccessPageOkVisibility = LicenseWizardState.SuccessPageError ? Visibility.Collapsed : Visibility.Visible;
                    this.wizard.RequeryCommands();
                }, null);
                // Cleared after posting; the next TryObtainLicense captures the context again.
                context = null;
            });
        }
        System.Threading.SynchronizationContext context;

        #region Closing

        bool closed;
        bool canGo;
        /// <summary>
        /// A true parameter is always refused and false is always allowed; a parameter that is not
        /// a bool leaves CanExecute false.
        /// </summary>
        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var p = e.Parameter;
            if (p is bool)
            {
                if (!(bool)p)
                {
                    e.CanExecute = true;
                }
                else
                {
                    e.CanExecute = false;
                }
            }
            e.Handled = true;
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.closed = true;
            ApplicationCommands.Close.Execute(true, this.Parent as IInputElement);
        }
        #endregion

        /// <summary>
        /// Acts only when exactly one licence was obtained; with none or several, nothing happens.
        /// Any file the user chose is deleted first, then the licence text is written as UTF-8.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (LicenseWizardState.Licenses.Count > 0)
            {
                if (LicenseWizardState.Licenses.Count == 1)
                {
                    Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                    sfd.OverwritePrompt = true;
                    sfd.Filter = MultiLang.TR.Translate("AU4VZA-55", "License files (*.xml)|*.xml");
                    if (sfd.ShowDialog() == true)
                    {
                        string fileName = sfd.FileName;
                        if (fileName != null)
                        {
                            if (System.IO.File.Exists(fileName))
                            {
                                System.IO.File.Delete(fileName);
                            }
                            System.IO.File.WriteAllText(fileName, LicenseWizardState.Licenses[0], Encoding.UTF8);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Retry: sets the obtaining flag, hides the error and OK panels, requeries the commands
        /// and restarts the worker. The Visible assignment is replaced at once by Collapsed.
        /// </summary>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            LicenseWizardState.SuccessPageObtaining = true;
            this.wizard.SuccessPageErrorVisibility = Visibility.Visible;
            this.wizard.SuccessPageErrorVisibility = Visibility.Collapsed;
            this.wizard.SuccessPageOkVisibility = Visibility.Collapsed;
            this.wizard.RequeryCommands();
            TryObtainLicense();
        }
    }
}
