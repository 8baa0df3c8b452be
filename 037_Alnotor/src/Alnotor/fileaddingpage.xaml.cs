/*
 * Imports licence files that the user picks. The Close command can always run. Executing it opens
 * a multi-select XML file dialog and saves each file with LicenseHelper.TrySaveLicenseFile. If
 * every file saves, it marks success in LicenseWizardState and forwards Close with true; otherwise
 * it exposes the error through ServerError and ErrorText and forwards Close with null. DataContext
 * is the page itself, so the XAML binds to these properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Microsoft.Win32;

namespace Alnotor
{
    /// <summary>
    /// Interaction logic for FileAddingPage.xaml
    /// </summary>
    public partial class FileAddingPage : UserForm1, INotifyPropertyChanged
    {
       
        public FileAddingPage()
        {
            InitializeComponent();
            this.DataContext = this;
        }
      
        /// <summary>
        /// These plain auto-properties raise nothing when set; Close_Executed calls
        /// OnPropertyChanged with an empty name afterwards so every binding refreshes.
        /// </summary>
        public bool ServerError
        {
            get; set;
        }
        public string ErrorText
        {
            get; set;
        }

        /// <summary>
        /// This declaration hides UserForm1's PropertyChanged, and the OnPropertyChanged here
        /// raises this event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name = "")
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        bool closed;
        bool canGo;
        /// <summary>
        /// Always allowed, whatever the parameter.
        /// </summary>
        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = MultiLang.TR.Translate("AU4VZA-55", "License files (*.xml)|*.xml");
            ofd.CheckFileExists = true;
            ofd.Multiselect = true;


            // If the dialog is cancelled, the page is left unchanged.
            if (ofd.ShowDialog() == true)
            {
                string[] s = ofd.FileNames;
                if (s != null)
                {
                    var hasErrrors = false;
                    string Error = "";
                    // The loop stops at the first file that fails, and Error holds that file's
                    // message. With three files where the second fails, the first is already saved
                    // and the third is never tried.
                    foreach (string fileName in s)
                    {

                        if (!Alnotor.Licensing.LM.LicenseHelper.TrySaveLicenseFile(fileName, out Error))
                        {
                            hasErrrors = true;

                            break;
                        }
                    }
                    if (!hasErrrors)
                    {

                        LicenseWizardState.SuccessLicenseObtained = true;
                        this.closed = true;
                        ApplicationCommands.Close.Execute(true, this.Parent as IInputElement);
                    }
                    else
                    {
                        this.ServerError = true;
                        this.ErrorText = Error;
                        this.OnPropertyChanged();
                        // The parent receives null here, not the true sent on success.
                        ApplicationCommands.Close.Execute(null, this.Parent as IInputElement);
                    }
                }
            }


        }

        public override string HelpLink
        {
            get
            {
                return base.HelpLink;
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            this.canGo = true;
        }
    }
}
