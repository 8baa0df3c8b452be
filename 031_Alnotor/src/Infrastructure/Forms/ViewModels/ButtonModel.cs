/*
 * Provides a base button state whose change-notifying text, brush, size and font properties only
 * subclasses can set, plus a public ClickCommand. UpdateButtonViewModel fixes the button's look.
 * Its ClickCommand downloads an update file through a modal DownloadProgressForm and, on success,
 * passes the downloaded path and installer arguments to DownloadProgressForm.OpenPage.
 */
using Alnotor.Requirements.GUI;
using System.ComponentModel;
using System.Windows.Media;

namespace Alnotor.Infrastructure.Forms.ViewModels
{
    internal class ButtonModel : INotifyPropertyChanged
    {        
        private string _text;
        private Brush _background;
        private int _width;
        private int _height;
        /// <summary>
        /// The 14 default applies to subclasses that never set FontSize.
        /// </summary>
        private int _fontSize = 14;
        protected Brush green;
        protected Brush gray;

        public ButtonModel()
        {
            // Creates the green and gray brushes once per button, for subclasses to pick as
            // Background.
            var converter = new BrushConverter();
            this.green = (Brush)converter.ConvertFrom("#b4e3c3");
            this.gray = (Brush)converter.ConvertFrom("#dddddd");
        }

        public string Text
        {
            get => _text;
            protected set
            {
                // Notifies only on a real change, so assigning the same text again triggers no
                // binding refresh. The other setters follow the same rule.
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        public Brush Background
        {
            get => _background;
            protected set
            {
                if (_background != value)
                {
                    _background = value;
                    OnPropertyChanged(nameof(Background));
                }
            }
        }

        public int Width
        {
            get => _width;
            protected set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged(nameof(Width));
                }
            }
        }

        public int Height
        {
            get => _height;
            protected set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged(nameof(Height));
                }
            }
        }

        public int FontSize
        {
            get => _fontSize;
            protected set
            {
                if (_fontSize != value)
                {
                    _fontSize = value;
                    OnPropertyChanged(nameof(FontSize));
                }
            }
        }

        /// <summary>
        /// The setter is public, but the shown subclass assigns it once in its constructor.
        /// </summary>
        public Command ClickCommand { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Представление кнопки обновления
    /// </summary>
    internal class UpdateButtonViewModel : ButtonModel
    {        
        public UpdateButtonViewModel(string downloadUpdatePath, string argsForInstaller)
        {
            // The translation key with an English fallback provides the caption.
            this.Text = MultiLang.TR.Translate("AVS8WA-149", "Update");
            this.Background = this.gray;
            this.Width = 95;
            this.Height = 35;
            this.FontSize = 14;
            // The path and arguments are captured at construction, so later changes to the
            // source's download path do not reach this button.
            ClickCommand = new Command(arg => UpdateClick(downloadUpdatePath, argsForInstaller));                
        }
        /// <summary>
        /// Обработка нажатия кнопки обновления
        /// </summary>
        private void UpdateClick(string downloadUpdatePath, string argsForInstaller)
        {
            // A missing download path turns the click into a no-op.
            if (string.IsNullOrEmpty(downloadUpdatePath)) return;
            var downloadForm = new DownloadProgressForm
            {
                ServerPath = downloadUpdatePath,
                DownloadedFileName = System.IO.Path.GetFileName(downloadUpdatePath)
            };            
            // Modal; only an explicit true result goes on to launch the installer step.
            var dialogResult = downloadForm.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                // Hands the local download location, not the server path, to OpenPage together
                // with the installer arguments, then closes the form.
                DownloadProgressForm.OpenPage(downloadForm.DownloadPath, argsForInstaller);
                downloadForm.Close();
            }
        }
    }
}
