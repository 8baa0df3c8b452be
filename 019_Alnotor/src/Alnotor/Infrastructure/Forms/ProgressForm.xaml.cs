/*
 * Runs a progress window on its own STA thread with its own dispatcher, so it keeps updating while
 * the calling thread is busy. The static current field links the three entry points. OpenInThread
 * replaces any open form and blocks until the new one exists. InstallationProcessCallBack posts
 * percentages to that form's dispatcher. CloseInThread closes the form, which also shuts down its
 * dispatcher and ends the thread.
 */
using System;
using System.Windows.Forms;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Interaction logic for ProgressForm.xaml
    /// </summary>
    public partial class ProgressForm : Window
    {
        static ProgressForm current;
        public ProgressForm()
        {
            InitializeComponent();
        }

        public System.Windows.Forms.Screen CurrentScreen(Window window)
        {
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)window.Left, (int)window.Top));
        }

        /// <summary>
        /// Toggling Topmost brings the window to the front without leaving it permanently on top.
        /// </summary>
        void OnTop()
        {
            this.Activate();
            this.Topmost = true;
            this.Topmost = false;
            this.Focus();
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
        }

        public static void OpenInThread(bool hiddenWhileZero = true)
        {
            CloseInThread();
            // Signalled once current is assigned, or in the catch, so the caller is released even
            // if construction throws.
            ManualResetEvent formReady = new ManualResetEvent(false);
            Thread newWindowThread = new Thread(
                () =>
                {
                    try
                    {
                        ProgressForm form = new ProgressForm();
                        current = form;
                        formReady.Set();
                        // Shutting down the dispatcher lets Dispatcher.Run return and the thread
                        // finish.
                        form.Closed += (s, e) => form.Dispatcher.BeginInvokeShutdown(DispatcherPriority.Background);
                        if (hiddenWhileZero) form.Visibility = System.Windows.Visibility.Hidden;
                        form.Show();

                        // Show makes the window visible, so the hidden state is applied again
                        // after it.
                        if (hiddenWhileZero) form.Visibility = System.Windows.Visibility.Hidden;
                        else
                        {
                            form.Visibility = System.Windows.Visibility.Visible;
                            form.OnTop();
                        }
                        System.Windows.Threading.Dispatcher.Run();
                    }
                    catch { formReady.Set(); }
                }
            );
            newWindowThread.SetApartmentState(ApartmentState.STA);
            newWindowThread.Priority = ThreadPriority.AboveNormal;
            // A background thread does not keep the process alive on exit.
            newWindowThread.IsBackground = true;
            newWindowThread.Start();
            formReady.WaitOne();
        }

        public static void CloseInThread()
        {
            if (current != null)
            {
                try
                {
                    current.Dispatcher.Invoke(new Action(() =>
                    {
                        current.Close();
                    }));
                }
                catch
                { }
                // Cleared even if closing failed.
                current = null;
            }
        }

        public static void InstallationProcessCallBack(int percent)
        {
            ProgressForm form = current;
            if (form == null) return;
            form.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Skips an update that was posted before the form was replaced or closed.
                if (current != form) return;
                // The window first appears on a positive percentage; a run of zeros keeps a hidden
                // form hidden.
                if (percent > 0 && form.Visibility != System.Windows.Visibility.Visible)
                    form.Visibility = System.Windows.Visibility.Visible;
                form.OnTop();
                form.progressBar.Value = percent;
            }));
        }

    }
}
