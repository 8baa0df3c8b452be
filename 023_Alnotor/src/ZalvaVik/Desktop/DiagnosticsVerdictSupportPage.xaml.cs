using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alnotor.ZalvaVik.Desktop.Support;
using Alnotor.Requirements.Problems;
using Alnotor.Warehouse.SupportHelpers;
using MultiLang;

namespace Alnotor.ZalvaVik.Desktop
{
    /// <summary>
    /// Логика взаимодействия для DiagnosticsVerdictSupportPage.xaml
    /// </summary>
    public partial class DiagnosticsVerdictSupportPage : UserForm, INavigationController
    {
        #region Constructor
        public DiagnosticsVerdictSupportPage()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Override methods and properties
        public override string Title => TR.Translate("AV46Iw-362", "Diagnostics result");//"Результат диагностики";
        #endregion Override methods and properties

        #region INavigationContoller
        /// <summary>
        /// Может ли пользователь перейти к следующей странице
        /// </summary>
        public bool ForwardEnabled => true;
        /// <summary>
        /// Может ли пользователь вернуться к предыдущей странице
        /// </summary>
        public bool BackEnabled => false;
        /// <summary>
        /// Видна ли кнопка прекращения работы мастера
        /// </summary>
        public bool FinishEnabled => true;
        /// <summary>
        /// Необходимо ли вызвать инициализацию
        /// </summary>
        public Action OnPropertiesChanged { get; set; }
        #endregion INavigationContoller

        #region Me properties
        public bool Error
        {
            get { return SupportData.Verdict== CheckResult.DiagnosticsVerdict.WarningOrError; }
        }
        public bool Ok
        {
            get { return SupportData.Verdict == CheckResult.DiagnosticsVerdict.OK; }
        }
        public bool Fixed
        {
            get { return SupportData.Verdict == CheckResult.DiagnosticsVerdict.Fixed; }
        }
        #endregion Me properties

        #region Control Events
        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplicationCommands.Close.Execute(true, (Parent as IInputElement));
        }
        #endregion Control Events

        #region Other methods
        public void RefreshOnShow()
        {

        }
        #endregion Other methods

        #region INavigatingPages
        public bool AbortEnabled
        {
            get { return false; }
        }

        public string ForwardButtonText
        {
            get { return TR.Translate("AV46JQ-363", "Complete"); }
        }

        /// <summary>
        /// Должна ли появиться кнопка пропуска страницы
        /// </summary>
        public bool SkipVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Должна ли кнопка пропуска страницы быть активна
        /// </summary>
        public bool SkipEnabled
        {
            get { return false; }
        }

        /// <summary>
        /// Выполняет событие перед переходом к следующей странице
        /// </summary>
        public bool DoSomethingBeforeForward()
        {
            return false;
        }

        public void OnClosing()
        {

        }
        #endregion INavigatingPages
    }
}
