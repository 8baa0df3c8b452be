/*
 * Base window for a step-by-step wizard that shows one page at a time inside mainContent and
 * leaves page choice to virtual hooks, which all return null here. Forward moves ask
 * GetPageForwardNullBefore for the first page and GetPageForward afterwards, pushing the page
 * being left onto a stack. Back moves pop that stack, and a null page ends the wizard through
 * Finish. Pages implementing INavigationController decide button state and can run their own
 * forward step. The Close command doubles as navigation: true moves forward, false moves back from
 * step 2 on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Alnotor.ZalvaVik.Desktop
{
    /// <summary>
    /// Interaction logic for StartWizard.xaml
    /// </summary>
    public partial class StartWizard : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Changed only by Begin, Back and Forward; the Close command handlers compare it with 2 to
        /// allow a backward move.
        /// </summary>
        private int _wizardStep;

        private OptionsLevel _exchangeOptionsLevel;

        private FrameworkElement _currentPage;
        /// <summary>
        /// Pages left by forward moves, newest on top; Back returns these same instances rather
        /// than recreating them.
        /// </summary>
        private readonly Stack<FrameworkElement> _callStack = new Stack<FrameworkElement>();

        /// <summary>
        /// Holds the most recently constructed wizard; it is set in the constructor and not cleared
        /// here.
        /// </summary>
        protected static Window wizardWindow;

        public static Window WizardWindow
        {
            get
            {
                return wizardWindow;
            }
        }

        private bool _skippedCloud = false;
        /// <summary>
        /// True only from Skip_Executed until the next OpenPage, so hooks called during that
        /// forward move can tell it was a skip.
        /// </summary>
        private bool _wasSkipExecuted = false;

        public StartWizard()
        {
            InitializeComponent();

            //Сделаем окно полноэкранным, если экран совсем маленький
            if (SystemParameters.PrimaryScreenHeight < Height ||
                SystemParameters.PrimaryScreenWidth < Width)
            {
                // Triggered when the primary screen is smaller than the window's designed Height
                // or Width.
                WindowState = System.Windows.WindowState.Maximized;
            }

            wizardWindow = this;
            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;
        }

        private static VersionProductWizard _wizardVersion = VersionProductWizard.NotSelected;
        public static VersionProductWizard WizardVersion
        {
            get
            {
                // Recomputed on every read: "v1" in any letter case selects v1, and anything else,
                // including a null setting, selects v0, so NotSelected is never returned.
                switch (Desktop.Support.App.AppDescription.VersionProductWizard?.ToLower())
                {
                    case "v1":
                        {
                            _wizardVersion = VersionProductWizard.v1;
                        }
                        break;
                    default:
                        {
                            _wizardVersion = VersionProductWizard.v0;
                        }
                        break;
                }

                return _wizardVersion;
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// An empty name, the default, tells WPF bindings that all properties changed; most calls
        /// here rely on that to refresh every button and header.
        /// </summary>
        protected void OnPropertyChanged(string name = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion INotifyPropertyChanged

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (Desktop.Support.App.AppIcon != null)
            {
                System.IO.MemoryStream imgStream = new System.IO.MemoryStream();
                Desktop.Support.App.AppIcon.Save(imgStream);
                // Rewinds the stream that Save left at its end, so BitmapFrame reads the icon from
                // the start.
                imgStream.Seek(0, System.IO.SeekOrigin.Begin);
                Icon = BitmapFrame.Create(imgStream);
            }

            //Обработка шагов визарда
            Begin();

            MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        public virtual bool NumerationVisible
        {
            get
            {
                return true;
            }
        }

        public virtual bool AbortEnabled
        {
            get
            {
                // A controller page decides; otherwise abort is turned off only on the final step.
                INavigationController forPage = _currentPage as INavigationController;
                if (forPage != null)
                {
                    return forPage.AbortEnabled;
                }

                if (IsFinish())
                {
                    return false;
                }

                return true;
            }
        }

        public virtual string ForwardButtonText
        {
            get
            {
                if (IsFinish())
                {
                    return MultiLang.TR.Translate("AV46Xw-370", "Done");
                }

                return MultiLang.TR.Translate("AV43VQ-284", "Next");
            }
        }

        public int WizardStep
        {
            get
            {
                return _wizardStep;
            }
            set
            {
                _wizardStep = value;
                OnPropertyChanged();
            }
        }

        public OptionsLevel ExchangeOptionsLevel
        {
            get
            {
                return _exchangeOptionsLevel;
            }
            set
            {
                _exchangeOptionsLevel = value;
                OnPropertyChanged("ExchangeOptionsLevel");
            }
        }

        /// <summary> Перейти по страницам визарда прямо с начала </summary>
        private void Begin()
        {
            // Sets the field, not the property; OpenPage raises the change notification once the
            // page exists.
            _wizardStep = 0;
            OpenPage(_wizardStep, true);
        }

        /// <summary> Отрисовать страницу </summary>
        private void OpenPage(int step, bool forward)
        {
            if (_currentPage != null)
            {
                mainContent.Children.Remove(_currentPage);
                // Only forward moves push the page being left, so Back can pop it; a backward move
                // drops it.
                if (forward)
                {
                    _callStack.Push(_currentPage);
                }
            }

            // GetPage receives the page being left, or null on the first call, which selects
            // GetPageForwardNullBefore.
            _currentPage = GetPage(step, _currentPage, forward);

            // Cleared for every new page, after GetPage has had the chance to read it.
            _wasSkipExecuted = false;

            if (_currentPage != null)
            {
                mainContent.Children.Add(_currentPage);
                _currentPage.Focus(); // Вроде бы обязательно, иначе пэйдж не интерактивный и дочерние элементы при клике получают фокус, но не текстовый курсор
                OnPropertyChanged();
            }
            else
            {
                // A null page ends the wizard: both a forward hook returning null and a Back with
                // an empty stack lead to Finish.
                Finish();
            }
        }

        public virtual string PageHeader
        {
            get
            {
                if (_currentPage == null)
                {
                    return string.Empty;
                }

                if (_currentPage is ITitledWizardPage)
                {
                    return ((ITitledWizardPage)_currentPage).Title;
                }

                return string.Empty;
            }
        }

        public virtual string PageHeaderDescription
        {
            get
            {
                if (_currentPage is ITitledWizardPage)
                {
                    return (_currentPage as ITitledWizardPage).Subtitle;
                }
                return string.Empty;
            }
        }

        public virtual ImageSource PageIcon
        {
            get
            {
                UserForm form = _currentPage as UserForm;
                if (form != null)
                {
                    return form.Icon;
                }
                return null;
            }
        }

        private FrameworkElement CreateSelectConnectionTypePage(string def = "OneC")
        {
            return CreateAfterConnectionTypePage();
        }

        protected virtual FrameworkElement CreateAfterConnectionTypePage()
        {
            return null;
        }

        /// <summary> Предыдущая страница </summary>
        protected virtual FrameworkElement GetPageBack(int step)
        {
            if (_callStack.Count == 0)
            {
                return null;
            }
            else
            {
                FrameworkElement page = _callStack.Pop();
                if (page is INavigationController)
                {
                    _skippedCloud = false; //Отмена состояния пропуска "облака" после перехода назад
                }
                // Refresh is executed with the popped page as target, so it can reload its data
                // before it is shown again.
                NavigationCommands.Refresh.Execute(null, page);
                return page;
            }
        }

        protected virtual FrameworkElement GetPageForwardNullBefore(int step)
        {
            return null;
        }

        protected virtual bool NeedSetup1CConfigId(FrameworkElement before)
        {
            return false;
        }

        /// <summary> Следующая страница, определить по номеру шага и образца предыдущей</summary>
        protected virtual FrameworkElement GetPageForward(int step, FrameworkElement currentPage)
        {
            return null;
        }

        protected virtual FrameworkElement GetPageForwardExtended(int step, FrameworkElement before)
        {
            return null;
        }

        protected void OnPageChanges()
        {
            OnPropertyChanged();
        }

        /// <summary> Следующая страница </summary>
        protected virtual FrameworkElement GetPage(int step, FrameworkElement before, bool forward = true)
        {
            FrameworkElement returnPage = null;

            //Просто вернемся
            if (!forward)
            {
                returnPage = GetPageBack(step);
            }

            //Перейдем на следующую
            else
            {
                // Only the very first forward step has no previous page.
                if (before == null)
                {
                    returnPage = GetPageForwardNullBefore(step);
                }
                else
                {
                    returnPage = GetPageForward(step, before);
                }

                //Если нужно, заправляем контекст страницы
                if (returnPage != null)
                {
                    // Forward pages without their own context are bound to themselves; pages from
                    // the back stack keep theirs.
                    if (returnPage.DataContext == null)
                    {
                        returnPage.DataContext = returnPage;
                    }
                }
            }

            // Runs in both directions: the page's change callback is pointed at OnPageChanges, and
            // RefreshOnShow is called each time the page is shown.
            INavigationController forPage = returnPage as INavigationController;
            if (forPage != null)
            {
                (returnPage as INavigationController).OnPropertiesChanged = OnPageChanges;
                (returnPage as INavigationController).RefreshOnShow();
            }

            return returnPage;
        }

        #region hotkeys

        //Есть ли данные на текущей странице, если пусто - не закрываемся на Escape
        protected virtual void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no page, CanExecute stays false but the event is still marked handled.
            if (_currentPage != null)
            {
                // The page or mainContent may always request navigation; other senders also need
                // the page itself to allow Close.
                if (sender == _currentPage || sender == mainContent)
                {
                    e.CanExecute = true;
                }
                else if (((RoutedUICommand)ApplicationCommands.Close).CanExecute(e.Parameter, _currentPage))
                {
                    // A non-null parameter must be a bool. False, meaning go back, is refused
                    // below step 2, so on step 1 the back request is disabled.
                    if (e.Parameter != null && !(bool)e.Parameter && _wizardStep < 2)
                    {
                        e.CanExecute = false;
                    }
                    else
                    {
                        e.CanExecute = true;
                    }
                }
            }
            e.Handled = true;
        }

        //Что делать если закрываем страницу
        protected virtual void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentPage != null)
            {
                if (sender == _currentPage || sender == mainContent)
                {
                    if (e.Parameter != null)
                    {
                        // True moves forward; false moves back only from step 2 on and is
                        // otherwise ignored.
                        if (((bool)e.Parameter))
                        {
                            Forward();
                            e.Handled = true;
                            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                        }
                        else
                        {
                            if (!(bool)e.Parameter && _wizardStep >= 2)
                            {
                                Back();
                                MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                            }
                        }
                    }
                }
                else if (e.Parameter != null && !(bool)e.Parameter && _wizardStep >= 2)
                {
                    Back();
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }
                else
                {
                    ((RoutedUICommand)ApplicationCommands.Close).Execute(true, _currentPage);
                }
                e.Handled = true;
            }
        }

        public bool WasSkipExecuted
        {
            get
            {
                return _wasSkipExecuted;
            }
            private set
            {
                _wasSkipExecuted = value;
            }
        }

        public bool CanSkip
        {
            get
            {
                return CanSkipPage(_currentPage);
            }
        }

        public virtual bool SkipEnabled
        {
            get
            {
                INavigationController forPage = _currentPage as INavigationController;
                if (forPage != null)
                {
                    return forPage.SkipEnabled;
                }

                return CanSkip;
            }

            // The assigned value is ignored; assigning only tells bindings to re-read the getter.
            set
            {
                OnPropertyChanged("SkipEnabled");
            }
        }

        protected virtual bool CanSkipPage(FrameworkElement element)
        {
            return false;
        }

        private void Skip_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (_currentPage != null)
            {
                // Handled is set only when skipping is allowed, so otherwise the command keeps
                // routing to other bindings.
                var canSkip = CanExecuteSkip(_currentPage);
                e.CanExecute = canSkip;
                e.Handled = canSkip;
            }
        }

        protected virtual bool CanExecuteSkip(FrameworkElement currentPage)
        {
            return false;
        }

        protected virtual bool ExecutedSkip(FrameworkElement currentPage)
        {
            return false;
        }

        private void Skip_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (_currentPage != null)
            {
                // ExecutedSkip decides whether the skip happened; only then is the flag set and
                // the wizard moved forward.
                if (ExecutedSkip(_currentPage))
                {
                    _wasSkipExecuted = true;
                    Forward();
                    MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                    e.Handled = true;
                }
            }
        }

        #endregion hotkeys

        #region commands

        internal void Back()
        {
            // Decrements before opening, so the step number matches the page popped from the
            // stack.
            _wizardStep--;
            OpenPage(_wizardStep, false);
        }

        /// <summary>
        /// A page returning true takes over the forward action itself and the wizard does not move;
        /// DiagnosticsSupportPage returns false after saving its verdict.
        /// </summary>
        protected virtual bool DoSomethingBeforeForward()
        {
            INavigationController forPage = _currentPage as INavigationController;
            if (forPage != null)
            {
                return forPage.DoSomethingBeforeForward();
            }
            return false;
        }

        protected void Forward()
        {
            // Order matters: the page hook runs first, then the CanForward veto, then either
            // Finish on the last step or the next step's page.
            if (!DoSomethingBeforeForward() && CanForward(_currentPage))
            {
                if (IsFinish())
                {
                    Finish();
                }
                else
                {
                    _wizardStep++;
                    OpenPage(_wizardStep, true);
                }
            }
        }

        /// <summary>
        /// Returns false with no page, true for plain pages, and the page's own answer for
        /// controller pages.
        /// </summary>
        public virtual bool BackEnabled
        {
            get
            {
                if (_currentPage == null)
                {
                    return false;
                }
                INavigationController forPage = _currentPage as INavigationController;
                if (forPage == null)
                {
                    return true;
                }
                return forPage.BackEnabled;
            }

            // As with SkipEnabled, the assigned value is ignored and only a notification is
            // raised.
            set
            {
                OnPropertyChanged("BackEnabled");
            }
        }

        public virtual bool ForwardEnabled
        {
            get
            {
                if (_currentPage == null)
                {
                    return false;
                }
                INavigationController forPage = _currentPage as INavigationController;
                if (forPage == null)
                {
                    return true;
                }
                return forPage.ForwardEnabled;
            }

            set
            {
                OnPropertyChanged("ForwardEnabled");
            }
        }

        //Можем ли двигаться вперед
        protected virtual bool CanForward(FrameworkElement currentPage)
        {
            return true;
        }

        //Закончен ли визард
        protected virtual bool IsFinish()
        {
            return false;
        }

        protected virtual void Finish()
        {
            // Close still passes through OnClosing, which asks for confirmation unless IsFinish
            // returns true.
            DialogResult = true; // We will check it after wiazrd close
            Close();
        }

        private void BreakWizard_Click(object sender, RoutedEventArgs e)
        {
            // Closing this way still passes through OnClosing's confirmation.
            Close();
        }

        protected virtual string BreakWizardText
        {
            get
            {
                return MultiLang.TR.Translate("AV46Ow-364", "Abort the setup wizard?");
            }
        }

        protected virtual string BreakWizardCaptionText
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Confirmation is asked only when not on the final step; any answer but Yes cancels
            // the close.
            if (!IsFinish())
            {
                var app = Application.Current as Desktop.Support.App;
                // During application shutdown this returns at once, so neither the page's
                // OnClosing nor base.OnClosing runs.
                if (app != null && app.IsShuttingDown)
                {
                    return;
                }

                var answer = System.Windows.MessageBox.Show(this, BreakWizardText, BreakWizardCaptionText, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (answer != MessageBoxResult.Yes)
                {
                    e.Cancel = true;
                }
            }

            // The page is notified even when the user has just cancelled the close.
            INavigationController forPage = _currentPage as INavigationController;
            if (forPage != null)
            {
                forPage.OnClosing();
            }

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Puts focus back on the page whenever the window is activated, for the same reason as
            // in OpenPage.
            if (_currentPage != null)
            {
                _currentPage.Focus();
            }
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            //Подключаем кнопку со ссылкой на саппорт
            var helpLink = "http://www.vendor.example/support";

            // The application's own support link replaces the default when it is set and
            // non-empty.
            if (Desktop.Support.App.AppDescription != null &&
                !string.IsNullOrEmpty(Desktop.Support.App.AppDescription.AppSupportLink))
            {
                helpLink = Desktop.Support.App.AppDescription.AppSupportLink;
            }
            Desktop.Support.App.OpenPage(helpLink);
        }

        #endregion commands
    }
}
