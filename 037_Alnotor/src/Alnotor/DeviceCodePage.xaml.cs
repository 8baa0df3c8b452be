/*
 * Lets the user pick a device code mode with radio buttons. Checking any button stores its
 * CommandParameter as an integer in LicenseWizardState.DeviceCodeMode and unlocks the forward
 * Close command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor
{
    /// <summary>
    /// Interaction logic for DeviceCodePage.xaml
    /// </summary>
    public partial class DeviceCodePage : UserForm1
    {
        public DeviceCodePage()
        {
            InitializeComponent();
        }
         
         
        bool closed;
        bool canGo;
        /// <summary>
        /// Close with false is always allowed; with true it is allowed only after a radio button
        /// has been checked. Any parameter that is not a bool leaves CanExecute false but still
        /// handles the event.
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

        /// <summary>
        /// canGo is set even when the sender is not a RadioButton. Convert.ToInt32 turns a
        /// parameter of "2" into 2, turns null into 0, and throws on non-numeric text.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.canGo = true;
            var s = sender as RadioButton;
            if (s != null)
            {
                LicenseWizardState.DeviceCodeMode = Convert.ToInt32(s.CommandParameter);
            }

        }
    }
}
