using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Alnotor
{
    /// <summary>
    /// Мастер лицензий: выбор действия, затем страницы. Получение лицензии: DeviceCodePage, код устройства
    /// (DeviceCodeObtainedPage или ввод), ExtraUserInfo, SuccessPage. Восстановление: код устройства, SuccessPage.
    /// Установка из файлов: FileAddingPage. Если код устройства передан, страницы кода пропускаются.
    /// Страницы переходят дальше командой Close с параметром true, назад - с false.
    /// </summary>
    public class LicenseWizard : Window, INotifyPropertyChanged
    {
        enum Step { Action, DeviceCodeMode, DeviceCode, HolderInfo, Success, Files, Done }

        readonly bool _deviceCodeGiven;
        readonly ContentControl _host = new ContentControl();
        readonly Button _back = new Button();
        readonly Button _next = new Button();
        readonly TextBox _activationCode = new TextBox();
        readonly TextBox _manualCode = new TextBox();
        Step _step = Step.Action;
        Visibility _connecting = Visibility.Visible;
        Visibility _obtained = Visibility.Collapsed;
        Visibility _successError = Visibility.Collapsed;
        Visibility _successObtaining = Visibility.Visible;
        Visibility _successOk = Visibility.Collapsed;
        bool _backEnabled = true;
        bool _nextEnabled = true;

        public LicenseWizard(IntPtr owner, string deviceId)
        {
            Title = MultiLang.TR.Translate("LicenseWizard-1", "License wizard");
            Width = 560;
            Height = 400;
            WindowStartupLocation = owner == IntPtr.Zero ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            if (owner != IntPtr.Zero)
                new WindowInteropHelper(this).Owner = owner;
            DataContext = this;

            LicenseWizardState.SuccessLicenseObtained = false;
            LicenseWizardState.Licenses.Clear();
            _deviceCodeGiven = !string.IsNullOrEmpty(deviceId);
            if (_deviceCodeGiven)
                ObtainedDeviceCode = deviceId;

            _back.Content = MultiLang.TR.Translate("LicenseWizard-2", "Back");
            _next.Content = MultiLang.TR.Translate("LicenseWizard-3", "Next");
            _back.Click += (s, e) => Go(false);
            _next.Click += (s, e) => Go(true);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10) };
            buttons.Children.Add(_back);
            buttons.Children.Add(_next);
            DockPanel root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(_host);
            Content = root;

            // Страницы шлют Close(true) - дальше, Close(false) - назад.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (s, e) =>
            {
                if (e.Parameter is bool)
                    Go((bool)e.Parameter);
            }));
            Show(Step.Action);
        }

        #region Свойства для страниц

        public string ObtainedDeviceCode
        {
            get { return LicenseWizardState.ObtainedDeviceCode; }
            set { LicenseWizardState.ObtainedDeviceCode = value; OnPropertyChanged("ObtainedDeviceCode"); }
        }

        public Visibility Connecting { get { return _connecting; } set { _connecting = value; OnPropertyChanged("Connecting"); } }
        public Visibility Obtainded { get { return _obtained; } set { _obtained = value; OnPropertyChanged("Obtainded"); } }
        public Visibility SuccessPageErrorVisibility { get { return _successError; } set { _successError = value; OnPropertyChanged("SuccessPageErrorVisibility"); } }
        public Visibility SuccessPageObtaining { get { return _successObtaining; } set { _successObtaining = value; OnPropertyChanged("SuccessPageObtaining"); } }
        public Visibility SuccessPageOkVisibility { get { return _successOk; } set { _successOk = value; OnPropertyChanged("SuccessPageOkVisibility"); } }
        public bool BackEnabled { get { return _backEnabled; } set { _backEnabled = value; _back.IsEnabled = value; OnPropertyChanged("BackEnabled"); } }
        public bool NextEnabled { get { return _nextEnabled; } set { _nextEnabled = value; _next.IsEnabled = value; OnPropertyChanged("NextEnabled"); } }

        // Данные владельца лицензии хранятся в LicenseWizardState, откуда их берёт SuccessPage.
        public string LicHolderName { get { return LicenseWizardState.LicHolderName; } set { LicenseWizardState.LicHolderName = value; } }
        public string LicHolderPatronym { get { return LicenseWizardState.LicHolderPatronym; } set { LicenseWizardState.LicHolderPatronym = value; } }
        public string LicHolderInn { get { return LicenseWizardState.LicHolderInn; } set { LicenseWizardState.LicHolderInn = value; } }
        public string LicHolderEmail { get { return LicenseWizardState.LicHolderEmail; } set { LicenseWizardState.LicHolderEmail = value; } }
        public string LicHolderPhone { get { return LicenseWizardState.LicHolderPhone; } set { LicenseWizardState.LicHolderPhone = value; } }

        public void RequeryCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        FrameworkElement ActionPage()
        {
            StackPanel p = new StackPanel { Margin = new Thickness(10) };
            AddChoice(p, MultiLang.TR.Translate("LicenseWizard-4", "Get a license with an activation code"), LicenseActionMode.GetLicense);
            p.Children.Add(_activationCode);
            AddChoice(p, MultiLang.TR.Translate("LicenseWizard-5", "Restore an issued license"), LicenseActionMode.Restore);
            AddChoice(p, MultiLang.TR.Translate("LicenseWizard-6", "Install license files"), LicenseActionMode.AddFiles);
            AddChoice(p, MultiLang.TR.Translate("LicenseWizard-7", "Open the license manager"), LicenseActionMode.DefaultMode);
            return p;
        }

        void AddChoice(Panel panel, string text, LicenseActionMode mode)
        {
            RadioButton r = new RadioButton { Content = text, GroupName = "ActionMode", Margin = new Thickness(0, 5, 0, 0) };
            r.Checked += (s, e) => LicenseWizardState.ActionMode = mode;
            panel.Children.Add(r);
        }

        FrameworkElement ManualCodePage()
        {
            StackPanel p = new StackPanel { Margin = new Thickness(10) };
            p.Children.Add(new TextBlock { Text = MultiLang.TR.Translate("LicenseWizard-8", "Mobile device code:") });
            _manualCode.Text = ObtainedDeviceCode ?? "";
            p.Children.Add(_manualCode);
            return p;
        }

        void Show(Step step)
        {
            _step = step;
            BackEnabled = step != Step.Action;
            NextEnabled = true;
            switch (step)
            {
                case Step.Action: _host.Content = ActionPage(); break;
                case Step.DeviceCodeMode: _host.Content = new DeviceCodePage(); break;
                case Step.DeviceCode:
                    if (LicenseWizardState.DeviceCodeMode == 0)
                    {
                        Connecting = Visibility.Visible;
                        Obtainded = Visibility.Collapsed;
                        NextEnabled = false;
                        _host.Content = new DeviceCodeObtainedPage(this);
                    }
                    else
                    {
                        _host.Content = ManualCodePage();
                    }
                    break;
                case Step.HolderInfo: _host.Content = new ExtraUserInfo(this); break;
                case Step.Success:
                    SuccessPageObtaining = Visibility.Visible;
                    SuccessPageErrorVisibility = Visibility.Collapsed;
                    SuccessPageOkVisibility = Visibility.Collapsed;
                    BackEnabled = false;
                    _next.Content = MultiLang.TR.Translate("LicenseWizard-9", "Finish");
                    _host.Content = new SuccessPage(this);
                    break;
                case Step.Files: _host.Content = new FileAddingPage(); break;
                case Step.Done: Close(); break;
            }
        }

        Step Following()
        {
            switch (_step)
            {
                case Step.Action:
                    LicenseWizardState.ActivationCode = _activationCode.Text.Trim();
                    if (LicenseWizardState.ActionMode == LicenseActionMode.AddFiles) return Step.Files;
                    if (LicenseWizardState.ActionMode == LicenseActionMode.GetLicense || LicenseWizardState.ActionMode == LicenseActionMode.Restore)
                        return _deviceCodeGiven ? AfterDeviceCode() : Step.DeviceCodeMode;
                    return Step.Done;
                case Step.DeviceCodeMode: return Step.DeviceCode;
                case Step.DeviceCode:
                    if (LicenseWizardState.DeviceCodeMode != 0)
                        ObtainedDeviceCode = _manualCode.Text.Trim();
                    return string.IsNullOrEmpty(ObtainedDeviceCode) ? Step.DeviceCode : AfterDeviceCode();
                case Step.HolderInfo: return Step.Success;
                default: return Step.Done;
            }
        }

        Step AfterDeviceCode()
        {
            return LicenseWizardState.ActionMode == LicenseActionMode.Restore ? Step.Success : Step.HolderInfo;
        }

        Step Previous()
        {
            switch (_step)
            {
                case Step.DeviceCode: return Step.DeviceCodeMode;
                case Step.HolderInfo: return _deviceCodeGiven ? Step.Action : Step.DeviceCode;
                default: return Step.Action;
            }
        }

        void Go(bool forward)
        {
            if (forward && _step == Step.Action && LicenseWizardState.ActionMode == LicenseActionMode.Default)
                return;
            Show(forward ? Following() : Previous());
        }
    }
}
