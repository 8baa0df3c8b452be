/*
 * Collects the licence holder's details. Each text box's TextChanged handler copies its text into
 * the matching LicHolder property on the wizard, and the wrapper properties read straight back
 * from the wizard, so the page keeps no copy of its own. Going forward is allowed only when InnBox
 * and EmailBox are both non-empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor
{
    /// <summary>
    /// Interaction logic for ExtraUserInfo.xaml
    /// </summary>
    public partial class ExtraUserInfo : UserForm1
    {
        /// <summary>
        /// Holds the entered values; it must not be null, because every wrapper property reads
        /// through it.
        /// </summary>
        private LicenseWizard wizard;

        public ExtraUserInfo(LicenseWizard wizard)
        {
            this.wizard = wizard;
            InitializeComponent();




        }


        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
        }
        /// <summary>
        /// Reads and writes the wizard's LicHolderName directly; the other Box properties follow
        /// the same pattern for their own fields.
        /// </summary>
        public string NameBox
        {
            get { return wizard.LicHolderName; }
            set { wizard.LicHolderName = value; }
        }

        /// <summary>
        /// Runs on every keystroke, so the wizard always holds the current text.
        /// </summary>
        private void NameChanged(object sender, TextChangedEventArgs e)
        {
            this.NameBox = this.nameBox.Text;
        }

        public string InnBox
        {
            get { return wizard.LicHolderInn; }
            set
            {
                wizard.LicHolderInn = value;
            }
        }

        private void InnChanged(object sender, TextChangedEventArgs e)
        {
            this.InnBox = this.innBox.Text;
        }


       
       

        public string PatronymBox
        {
            get { return wizard.LicHolderPatronym; }
            set { wizard.LicHolderPatronym = value; }
        }

        private void PatronymChanged(object sender, TextChangedEventArgs e)
        {
            this.PatronymBox = this.patronymBox.Text;
        }



        public string EmailBox
        {
            get { return wizard.LicHolderEmail; }
            set { wizard.LicHolderEmail = value; }
        }

        private void EmailChanged(object sender, TextChangedEventArgs e)
        {
            this.EmailBox = this.emailBox.Text;
        }

        public string PhoneBox
        {
            get { return wizard.LicHolderPhone; }
            set { wizard.LicHolderPhone = value; }
        }

        private void PhoneChanged(object sender, TextChangedEventArgs e)
        {
            this.PhoneBox = this.phoneBox.Text;
        }

        /// <summary>
        /// With true, the command needs InnBox and EmailBox to be non-empty, and text made only of
        /// spaces counts as filled; name, patronym and phone are optional. A false parameter is
        /// always allowed.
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
                    e.CanExecute = !String.IsNullOrEmpty(this.InnBox) && !String.IsNullOrEmpty(this.EmailBox);
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Re-raises Close on the parent with true, whatever parameter arrived.
        /// </summary>
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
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
