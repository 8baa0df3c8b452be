/*
 * Backs the updates info bar with bindable text, background brush, link labels, visibility flags
 * and an optional update ButtonView, plus three commands behind the links. It holds an optional
 * platform update and a set of instance wrappers, and both feed PathForManualDownload and the
 * change-list window. The factory calls at most one build method per view model. Each build method
 * sets only the properties its case uses, leaving the rest at their defaults: text visible, links
 * and download path hidden. The update button captures the download path at the moment of the
 * build, while PathForManualDownload itself is recomputed on each read.
 */
using Alnotor.Infrastructure.Forms.Controls;
using Alnotor.Requirements.GUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media;

namespace Alnotor.Infrastructure.Forms.ViewModels
{
    /// <summary>
    /// Представление отображения информации о подписке и обновлениях
    /// </summary>
    internal class UpdatesInfoBarViewModel : INotifyPropertyChanged
    {        
        /// <summary>
        /// Обновление платформы
        /// </summary>
        private readonly UpdatePlatformInfo _platformUpdate;
        /// <summary>
        /// обновления продуктов инстансов
        /// </summary>
        private readonly IEnumerable<InstanceDisplay> _appsUpdates;
        /// <summary>
        /// цвет инфо блока - жёлтый
        /// </summary>
        private readonly Brush yellow;
        /// <summary>
        /// цвет инфо блока - розовый
        /// </summary>
        private readonly Brush pink;
        /// <summary>
        /// цвет инфо блока - зелёный
        /// </summary>
        private readonly Brush green;
        /// <summary>
        /// цвет инфо блока - голубой
        /// </summary>
        private readonly Brush lightBlue;

        public UpdatesInfoBarViewModel(UpdatePlatformInfo platformUpdate, IEnumerable<InstanceDisplay> appsUpdates)
        {           
            // Either argument may be null; PathForManualDownload and ShowUpdateDescription check
            // both before use.
            _platformUpdate = platformUpdate;
            _appsUpdates = appsUpdates;

            // Commands are wired once here, so they exist before any build method runs.
            this.ShowUpdateDescriptionCommand = new Command(arg => this.ShowUpdateDescription());
            this.ShowWhatSubscriptionGivesCommand = new Command(arg => this.ShowWhatSubscriptionGives());
            this.ShowDownloadPathCommand = new Command(arg => this.ShowDownloadPath());

            // Brushes are created once per view model, and each build method assigns one of them
            // as Background.
            BrushConverter converter = new BrushConverter();
            this.yellow = (Brush)converter.ConvertFrom("#FFFBF1BB");
            this.pink = (Brush)converter.ConvertFrom("#FFF4C8C8");
            this.green = (Brush)converter.ConvertFrom("#b4e3c3");
            this.lightBlue= (Brush)converter.ConvertFrom("#D6EEFC");
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Starts true, and no method here changes it.
        /// </summary>
        private bool _textVisibility = true;
        public bool TextVisibility
        {
            get => _textVisibility;
            private set
            {
                if (_textVisibility != value)
                {
                    _textVisibility = value;
                    OnPropertyChanged(nameof(TextVisibility));
                }
            }
        }

        private bool _downloadPathVisible;
        public bool DownloadPathVisible
        {
            get => _downloadPathVisible;
            private set
            {
                if (_downloadPathVisible != value)
                {
                    _downloadPathVisible = value;
                    OnPropertyChanged(nameof(DownloadPathVisible));
                    // Also notifies PathForManualDownload, because that value is computed on read
                    // and its binding refreshes when the path becomes visible.
                    OnPropertyChanged(nameof(PathForManualDownload));
                }
            }
        }


        private string _text;
        public string Text
        {
            get => _text;
            private set
            {
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged(nameof(Text));
                }
            }
        }

        private bool _showUpdateDescriptionVisibility;
        public bool ShowUpdateDescriptionVisibility
        {
            get => _showUpdateDescriptionVisibility;
            private set
            {
                if(_showUpdateDescriptionVisibility != value)
                {
                    _showUpdateDescriptionVisibility = value;
                    OnPropertyChanged(nameof(ShowUpdateDescriptionVisibility));
                }
            }
        }

        private string _firstLinkText;
        public string FirstLinkText
        {
            get => _firstLinkText;
            // Unlike most properties here this setter is public, so code outside the build methods
            // can relabel the link.
            set
            {
                if(_firstLinkText != value)
                {
                    _firstLinkText = value;
                    OnPropertyChanged(nameof(FirstLinkText));
                }
            }
        }

        private bool _showWhatSubscriptionGivesVisibility;
        public bool ShowWhatSubscriptionGivesVisibility
        {
            get => _showWhatSubscriptionGivesVisibility;
            private set
            {
                if(_showWhatSubscriptionGivesVisibility != value)
                {
                    _showWhatSubscriptionGivesVisibility = value;
                    OnPropertyChanged(nameof(ShowWhatSubscriptionGivesVisibility));
                }
            }
        }

        private string _secondLinkText;
        public string SecondLinkText
        {
            get => _secondLinkText;
            set
            {
                if (_secondLinkText != value)
                {
                    _secondLinkText = value;
                    OnPropertyChanged(nameof(SecondLinkText));
                }
            }
        }
        

        private Brush _background;
        public Brush Background
        {
            get => _background;
            private set
            {
                if (_background!=value)
                {
                    _background = value;
                    OnPropertyChanged(nameof(Background));
                }
            }
        }

        private ButtonView _buttonForUpdateView;
        public ButtonView ButtonView
        {
            // Null unless a build method that offers an update button has run.
            get => _buttonForUpdateView;
            private set
            {
                if (_buttonForUpdateView != value)
                {
                    _buttonForUpdateView = value;
                    OnPropertyChanged(nameof(ButtonView));
                }
            }
        }

        /// <summary>
        /// Команда открытия ссылки списка изменений.
        /// </summary>
        public Command ShowUpdateDescriptionCommand { get; set; }
        /// <summary>
        /// Команда открытия ссылки - Что дает подписка.
        /// </summary>
        public Command ShowWhatSubscriptionGivesCommand { get; set; }
        /// <summary>
        /// Команда открытия папки с загрузками(или загруженным файлом).
        /// </summary>
        public Command ShowDownloadPathCommand { get; set; }
        /// <summary>
        /// Путь для скачивания обновления
        /// </summary>
        public string PathForManualDownload
        {
            get
            {
                // Uses the platform file path first. The null-conditionals skip to the instances
                // when there is no platform update or no description.
                var ofPlatform = ((UpdateInfo)_platformUpdate)?.UpdDescr?.FilePath;
                if (!string.IsNullOrEmpty(ofPlatform))
                    return ofPlatform;
                // Example: if the platform gives no path and the wrappers are A without
                // NewVersionInfo and B with a file path, B's path is returned. With no path
                // anywhere the result is null.
                var ofApp = _appsUpdates?.FirstOrDefault(update => !string.IsNullOrEmpty(update.NewVersionInfo?.FilePath))
                                        ?.NewVersionInfo?.FilePath;
                if (!string.IsNullOrEmpty(ofApp))
                    return ofApp;
                return null;                
            }
        }
        /// <summary>
        /// Отображение окна списка изменений
        /// </summary>
        private void ShowUpdateDescription()
        {           
            // The window is shown even when neither branch sets VersionInfo.
            var populateDescriptionWindow = new ShowDescriptionWindow();
            //при формировании этого окна полагаюсь на порядок в котором поступают сведения об обновлениях
            if (_platformUpdate != null && _platformUpdate.CanUpgrade)
            {
                // A platform that can upgrade takes precedence over instance updates in the
                // change-list window.
                populateDescriptionWindow.VersionInfo = ((UpdateInfo)_platformUpdate).UpdDescr;                
            }
            else
            {
                if (_appsUpdates != null && _appsUpdates.Any())
                {
                    // Picks the first wrapper with a new version and shows the instance's
                    // installed AppVersion next to it.
                    var instanceToUpdate = _appsUpdates?.FirstOrDefault(t => t.NewVersionInfo != null);
                    if (instanceToUpdate != null)
                    {
                        populateDescriptionWindow.VersionInfo = instanceToUpdate.NewVersionInfo;
                        populateDescriptionWindow.SetCurrentVersion(instanceToUpdate.NewVersionInfo.ProductName,
                                                                    instanceToUpdate.Instance.GetAppDescription().AppVersion);
                    }
                }
            }
            // Non-modal, so the info bar stays usable while the window is open.
            populateDescriptionWindow.Show();
        }
        /// <summary>
        /// Открытие страницы сайта с описанием подписки
        /// </summary>
        private void ShowWhatSubscriptionGives()
        {
            // The link target comes from the translation table; an empty result opens nothing.
            string linkAddr = MultiLang.TR.Translate("what_subscription_gives_url");
            if (!string.IsNullOrEmpty(linkAddr))
                Process.Start(linkAddr);
        }
        /// <summary>
        /// Открытие папки или файла в проводнике
        /// </summary>
        private void ShowDownloadPath()
        {
            // Opens the same path the update button downloads from, whichever source supplied it.
            string path = PathForManualDownload;
            if (!string.IsNullOrEmpty(path))
                Process.Start(path);
        }


        /// <summary>
        /// Формирование информационного блока для случая когда себя - Платформы требуется обновить и кнопка обновить
        /// </summary>
        public void BuildInfoBarForPlatformIsAvailableUpdate()
        {
            // Offers the platform update with download path, change list and an update button that
            // passes no installer arguments.
            this.Background = this.green;            
            this.Text = MultiLang.TR.Translate("BSn8tb-298", "An update of the ZalvaVik platform is available!");
            this.DownloadPathVisible = true;
            this.ShowUpdateDescriptionVisibility = true;
            this.FirstLinkText = MultiLang.TR.Translate("BSn8tm-300", "List of changes");
            this.ButtonView = new ButtonView
            {
                DataContext = new UpdateButtonViewModel(downloadUpdatePath: this.PathForManualDownload, argsForInstaller: string.Empty)
            };                        
        }
        /// <summary>
        /// Формирование информационного блока для случая когда требуется обновить данные инстанса
        /// </summary>
        public void DatabaseUpdateAvailableBuild(string productName, string argsForInstaller, DateTime updateDate = default )
        {
            // A null or empty product name throws ArgumentNullException before any property
            // changes.
            if (string.IsNullOrEmpty(productName)) throw new ArgumentNullException(nameof(productName));
            string mainText;
            // String.Format ignores the unused date argument in the no-date template. For a
            // product named Foo with no date, the text mentions only Foo; with a date, it is
            // formatted as dd.MM.yyyy.
            if (updateDate == default)
                mainText = MultiLang.TR.Translate("AVTWXQ-60", "The update for product \"{0}\" is available for download");
            else
                mainText = MultiLang.TR.Translate("AVTWXQ-61", "The update for product \"{0}\" is available for download from {1}");
            this.Background = this.lightBlue;
            this.Text = string.Format(mainText, productName, updateDate.ToString("dd.MM.yyyy"));
            this.DownloadPathVisible = true;
            this.ShowUpdateDescriptionVisibility = true;
            this.FirstLinkText = MultiLang.TR.Translate("BSn8tm-300", "List of changes");
            // The button captures the path PathForManualDownload returns now, with the caller's
            // installer arguments.
            this.ButtonView = new ButtonView
            {
                DataContext = new UpdateButtonViewModel(downloadUpdatePath: this.PathForManualDownload, argsForInstaller)
            };            
        }
        /// <summary>
        /// Формирование информационногоблока для случая если скоро истечет период подписки
        /// </summary>
        public void SubscriptionExpirationWarningBuild()
        {   
            // A warning only: no download path and no button, just the subscription link.
            this.Background = this.yellow;
            this.Text = MultiLang.TR.Translate("BSn8vm-294", "Your subscription is about to expire!") + "\n" +
                        MultiLang.TR.Translate("BSn8vn-295", "Updates will be unavailable soon!");
            this.ShowWhatSubscriptionGivesVisibility = true;
            this.SecondLinkText = MultiLang.TR.Translate("BSn8vb-301", "What does a subscription give");
        }
        /// <summary>
        /// Формирование информационного блока для случая когда себя - Платформы требуется обновить и подписка закончилась
        /// </summary>
        public void SubscriptionExpiredPlatformUpdateAvailableBuild()
        {
            // Shows the change list and subscription link but no button or download path, because
            // updating is blocked.
            this.Background = this.pink;            
            this.Text = MultiLang.TR.Translate("BSn8tb-296", "The subscription period has expired!") + "\n" + 
                        MultiLang.TR.Translate("Btz8tb-298", "An update of the ZalvaVik platform is unavailable!");
            this.ShowUpdateDescriptionVisibility = true;
            this.ShowWhatSubscriptionGivesVisibility = true;
            this.FirstLinkText = MultiLang.TR.Translate("BSn8tm-300", "List of changes");
            this.SecondLinkText = MultiLang.TR.Translate("BSn8vb-301", "What does a subscription give");
        }
        /// <summary>
        /// Формирование информационного блока для случая когда требуется обновить данные и подписка закончилась
        /// </summary>
        public void SubscriptionExpiredDatabaseUpdateAvailableBuild(string productName)
        {
            this.Background = this.pink;
            // The product name follows the translated phrase after one space, with "!" appended.
            this.Text = MultiLang.TR.Translate("BSn8tb-296", "The subscription period has expired!") + "\n" +
                        MultiLang.TR.Translate("BSn8tb-297", "Updates are unavailable for the") +" "+ productName + "!";
            this.ShowUpdateDescriptionVisibility = true;
            this.ShowWhatSubscriptionGivesVisibility = true;
            this.FirstLinkText = MultiLang.TR.Translate("BSn8tm-300", "List of changes");
            this.SecondLinkText = MultiLang.TR.Translate("BSn8vb-301", "What does a subscription give");
        }
        /// <summary>
        /// Формирование информационного блока для случая когда есть доступные обновления и подписка закончилась
        /// </summary>
        public void SubscriptionExpiredUpdatesAvailableBuild()
        {
            this.Background = this.pink;
            // Used when several updates are blocked, or a platform update and an instance update
            // both are.
            this.Text = MultiLang.TR.Translate("BSn8tb-296", "The subscription period has expired!") + "\n" +
                        MultiLang.TR.Translate("BSn8tk-297", "Updates are unavailable!");
            this.ShowUpdateDescriptionVisibility = true;
            this.ShowWhatSubscriptionGivesVisibility = true;
            this.FirstLinkText = MultiLang.TR.Translate("BSn8tm-300", "List of changes");
            this.SecondLinkText = MultiLang.TR.Translate("BSn8vb-301", "What does a subscription give");
        }
        /// <summary>
        /// Формирование информационного блока для случая когда подписка закончилась
        /// </summary>
        public void SubscriptionExpiredBuild()
        {
            // Only the subscription link is shown; the change-list link stays hidden.
            this.Background = this.pink;
            this.Text = MultiLang.TR.Translate("BSn8tb-296", "The subscription period has expired!");           
            this.ShowWhatSubscriptionGivesVisibility = true;            
            this.SecondLinkText = MultiLang.TR.Translate("BSn8vb-301", "What does a subscription give");
        }
        protected void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call raises nothing when no view is bound.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
