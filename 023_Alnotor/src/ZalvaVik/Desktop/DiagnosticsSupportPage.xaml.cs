/*
 * Wizard page that starts automatic problem fixing as soon as it loads and holds navigation until
 * fixing finishes. A ProblemsViewModel is built from a given problem list or, when none is given,
 * from the factory's base and common problems for the current app instance. When the model reports
 * completion, the page clears Processing, allows Close, and notifies the hosting wizard through
 * OnPropertiesChanged so the navigation buttons re-read their state. Moving forward stores the
 * model's verdict in SupportData.
 */
using Alnotor.ZalvaVik.Desktop.Support;
using Alnotor.Requirements;
using Alnotor.Requirements.GUI;
using Alnotor.Requirements.GUI.Model;
using Problems = Alnotor.Requirements.Problems;
using MultiLang;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Alnotor.ZalvaVik.Desktop
{
    public partial class DiagnosticsSupportPage : UserForm, INavigationController
    {
        private ICommand fixCommand;
        private ProblemsViewModel model;
        /// <summary>
        /// Becomes true only when fixing has completed, and gates the Close command.
        /// </summary>
        private bool canGo;
        private bool processing;

        /// <summary>
        /// Passes null so that the model is built in OnLoaded from the problem factory.
        /// </summary>
        public DiagnosticsSupportPage() : this(null)
        {
        }
        
        /// <summary>
        /// Returns an empty id when no app instance exists.
        /// </summary>
        private static string GetAppInstanceIdIfAvailable()
        {
            var appInstance = App.Instance;
            if (appInstance != null)
            {
                return appInstance.Id;
            }
            return string.Empty;
        }

        public DiagnosticsSupportPage(List<ProblemWrapper> list)
        {
            // Set first so that every navigation button reports disabled until fixing completes.
            Processing = true;
            InitializeComponent();

            if (list != null)
            {
                model = new ProblemsViewModel(list);
                model.FixExecutionCompleted += Model_FixExecutionCompleted;
            }

            ProblemFix.Focus();
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                if (model == null)
                {
                    model = new ProblemsViewModel(Problems.ProblemsFactory.GetBaseAndCommonProblemsWrappers(GetAppInstanceIdIfAvailable()));
                    model.FixExecutionCompleted += Model_FixExecutionCompleted;
                }

                fixCommand = model.FixCommand;

                ProblemFix.DataContext = model;
                // Fixing starts on load with no user action; completion arrives through
                // Model_FixExecutionCompleted.
                fixCommand.Execute(null);
            });
        }

        private void Model_FixExecutionCompleted(object sender, EventArgs e)
        {
            Processing = false;
            canGo = true;

            // StartWizard sets this callback to its OnPageChanges, which raises PropertyChanged
            // for all properties; InvalidateRequerySuggested then makes Close_CanExecute see
            // canGo.
            OnPropertiesChanged?.Invoke();
            CommandManager.InvalidateRequerySuggested();
        }

        public override string Title
        {
            get
            {
                return MultiLang.TR.Translate("AV46Hw-361", "Diagnostics and error correction");
            }
        }

        public bool ForwardEnabled
        {
            get
            {
                return !Processing;
            }
        }

        public bool BackEnabled
        {
            get
            {
                return !Processing;
            }
        }

        public bool FinishEnabled
        {
            get
            {
                return false;
            }
        }

        public Action OnPropertiesChanged { get; set; }

        private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = canGo;
            e.Handled = true;
        }

        /// <summary>
        /// Re-issues Close with parameter true, starting at the page's parent so this page's own
        /// handler is not reached again; StartWizard.Close_Executed moves forward on true when the
        /// sender is the page or mainContent.
        /// </summary>
        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ((RoutedUICommand)ApplicationCommands.Close).Execute((bool)true, this.Parent as IInputElement);
        }

        public void RefreshOnShow()
        {
        }

        public bool Processing
        {
            get
            {
                return processing;
            }
            set
            {
                processing = value;
                OnPropertyChanged();
            }
        }

        public bool AbortEnabled
        {
            get
            {
                return !Processing;
            }
        }

        public string ForwardButtonText
        {
            get
            {
                return TR.Translate("AV43VQ-284", "Next");
            }
        }

        public bool SkipVisible
        {
            get
            {
                return false;
            }
        }

        public bool SkipEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returning false lets StartWizard.Forward continue. This needs model, which exists once
        /// the constructor got a list or OnLoaded has run.
        /// </summary>
        public bool DoSomethingBeforeForward()
        {
            SupportData.Verdict = model.DiagnosticsVerdict;
            return false;
        }

        public void OnClosing()
        {
        }
    }
}
