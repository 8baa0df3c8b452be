/*
 * A folder-picker control whose Folder property can be typed in or filled from a Windows Forms
 * folder dialog. Every change to the property raises FolderChanged through the registered
 * callback. Pressing Enter in a bound text box commits its text to the binding source at once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Interaction logic for FolderSelectControl.xaml
    /// </summary>
    public partial class FolderSelectControl : UserControl
    {
        public FolderSelectControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered as attached, with an empty-string default, and binds two-way unless a binding
        /// says otherwise.
        /// </summary>
        public static DependencyProperty FolderProperty = DependencyProperty.RegisterAttached("Folder", typeof(string), typeof(FolderSelectControl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnFolderPropertyChanged)));
        
        public event DependencyPropertyChangedEventHandler FolderChanged;

        protected void OnFolderChanged(DependencyPropertyChangedEventArgs e)
        {
            if (FolderChanged != null)
                FolderChanged(this, e);
        }

        public string Folder
        {
            get
            {
                return this.GetValue(FolderProperty) as string;
            }
            set
            {
                // Null is stored as an empty string, so this setter never writes null.
                if (value == null) value = "";
                SetValue(FolderProperty, value);
            }
        }

        static void OnFolderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FolderSelectControl).OnFolderChanged(e);
        }


        private void folderSelect_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            dialog.SelectedPath = this.Folder;

            // Exceptions from showing the dialog are discarded and its result is not checked;
            // whatever path the dialog holds afterwards is applied when it is non-empty.
            try
            {
                System.Windows.Forms.DialogResult rslt = dialog.ShowDialog();
            }
            catch
            {
            }
            
            if (!string.IsNullOrEmpty(dialog.SelectedPath))
            {
                this.Folder = dialog.SelectedPath;
            }
        }

        private void tb_Keydown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox)) return;
            // Enter pushes the current text to the source immediately instead of waiting for the
            // binding's normal update trigger.
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                BindingExpression b = (sender as TextBox).GetBindingExpression(TextBox.TextProperty);
                if (b != null)
                {
                    b.UpdateSource();
                }
            }
        }

    }
}
