/*
 * Polls in the background for a device code while the page is shown, and hands the first non-empty
 * code to the wizard. The constructor resets the shared LicenseWizardState flags, captures the UI
 * SynchronizationContext and starts a one-shot two-second timer. Each tick calls Try, which runs
 * TryObtainDeviceCode on a pool thread. A failed attempt restarts the timer; a success detaches it
 * and posts the code and the visibility changes back to the UI thread. The Close command handlers
 * allow moving forward only after that success path has set canGo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alnotor.Licensing.LM;

namespace Alnotor
{
    /// <summary>
    /// Interaction logic for DeviceCodeObtainedPage.xaml
    /// </summary>
    public partial class DeviceCodeObtainedPage : UserForm1
    {
        /// <summary>
        /// The wizard whose bound properties this page updates once a code is found.
        /// </summary>
        LicenseWizard wizard;


        public DeviceCodeObtainedPage(LicenseWizard wizard)
        {
            this.wizard = wizard;

            // The reset must come first: TryObtainDeviceCode returns nothing while Obtained is
            // true, so a true value left from an earlier visit would stop every attempt from
            // succeeding.
            LicenseWizardState.ObtainedDeviceCode = null;
            LicenseWizardState.Obtained = false;
            InitializeComponent();
            // This has to be captured on the thread that creates the page, because the pool
            // callback in Try posts its wizard updates through it.
            context = System.Threading.SynchronizationContext.Current;

            // With AutoReset false, each start gives exactly one tick. Polling continues only
            // because Try restarts the timer after a failed attempt, so attempts never overlap.
            this.timer = new System.Timers.Timer(2000);
            this.timer.AutoReset = false;
            this.timer.Elapsed += Timer_Elapsed;
            this.timer.Start();
        }

        /// <summary>
        /// Returns the device code, or an empty string when a code was already obtained, when the
        /// terminals manager reports it is unavailable, or when it returns null or empty. Setting
        /// Obtained on success makes every later call return empty.
        /// </summary>
        private string TryObtainDeviceCode()
        {
            string result = String.Empty;
            if (!LicenseWizardState.Obtained)
            {
                if (Alnotor.Licensing.LM.TerminalsManager.Instance.IsAvailable())
                {
                    var deviceCode = Alnotor.Licensing.LM.TerminalsManager.Instance.GetDeviceCode();
                    if (!String.IsNullOrEmpty(deviceCode))
                    {
                        LicenseWizardState.Obtained = true;
                        result = deviceCode;
                    }
                }

            }
            return result;
        }
        /// <summary>
        /// Each attempt runs on a pool thread, so the terminals manager call does not block the UI.
        /// </summary>
        private void Try()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(x =>
            {
                var deviceCode = TryObtainDeviceCode();
                if (!String.IsNullOrEmpty(deviceCode))
                {
                    // On success the timer is unhooked and dropped so no further attempt is
                    // scheduled. canGo is set before the post, so the RequeryCommands call inside
                    // it already sees the page as ready.
                    this.timer.Elapsed -= Timer_Elapsed;
                    this.timer = null;
                    this.canGo = true;
                    this.context.Post(d =>
                    {
                        this.wizard.ObtainedDeviceCode = deviceCode;
                        this.wizard.Connecting = Visibility.Collapsed;
                        this.wizard.Obtainded = Visibility.Visible;
                        this.wizard.BackEnabled = true;
                        this.wizard.NextEnabled = true;
                        // Makes WPF re-evaluate CanExecute, so the forward Close command picks up
                        // canGo.
                        this.wizard.RequeryCommands();
                    }, null);
                }
                else
                {
                    // No code yet, so another attempt is scheduled two seconds later.
                    this.timer.Start();
                }
            });
        }

        System.Threading.SynchronizationContext context;
        System.Timers.Timer timer;
        void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.timer.Stop();

            Try();
        } 
         
         
        bool closed;
        bool canGo;
        /// <summary>
        /// A false parameter is always allowed; true is allowed only after a device code has
        /// arrived. A parameter that is not a bool leaves CanExecute at its default of false, but
        /// the event is still marked handled.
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
                    e.CanExecute = this.canGo;
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Marks the page closed and re-raises Close with true on the parent element.
        /// </summary>
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.closed = true;
            ApplicationCommands.Close.Execute(true, this.Parent as IInputElement);
        }

        public override string HelpLink
        {
            get
            {
                return base.HelpLink;
            }
        }
    }
}
