/*
 * Runs the support wizard as a fixed sequence of page types and keeps cross-page results in static
 * SupportData properties. SupportWizard holds two stacks: pageTypesStack with the pages still
 * ahead and oldpageTypesStack with those already passed. Moving forward pops the next type, pushes
 * it onto the passed stack and creates a new page. Moving back lets the base wizard supply the
 * earlier page, then returns types until the shown page's type is on top of the passed stack.
 * Buttons, header and finish state come from the current page when it implements the page
 * interfaces, else from the base wizard.
 */
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik.Desktop.Products.ISMP;
using Alnotor.Requirements.Problems;
using static Alnotor.Requirements.Problems.CheckResult;

using Alnotor.Warehouse.SupportHelpers;


using MultiLang;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor.ZalvaVik.Desktop.Support {
	/// <summary>
	/// Static state shared by all support pages; values last for the whole process, so they outlive
	/// a single wizard unless reset.
	/// </summary>
	public class SupportData {
		public static bool SelectBaseSkipped { get; set; }
		public static DiagnosticsVerdict Verdict { get; set; }

		public static bool Reporting { get; set; }
		/// <summary>
		/// file with tiket's attachments if exists.
		/// </summary>		
		public static string TicketFileName { get; set; }
		/// <summary>
		/// folder with tiket's attachments if exists.
		/// </summary>
		public static string TicketFolder { get; set; }
		public static string TicketNumber { get; set; }
		public static string BackupLogsFolder { get; set; }
		public static string OldLogsArchiveFileName { get; set; }
		public static string LogsArchiveFileName { get; set; }
		public static string LicensesArchiveFileName { get; set; }
		public static string MSBaseArchiveFileName { get; set; }
		public static string CommonArchiveFileName { get; set; }

	}

	public class SupportWizard : StartWizard {

		#region consctructors
		Stack<Type> pageTypesStack = new Stack<Type>();
		/// <summary>
		/// Page types already passed, most recent on top; GetPage moves them back onto
		/// pageTypesStack when going backward.
		/// </summary>
		Stack<Type> oldpageTypesStack = new Stack<Type>();

		AppDescription _appDescr;
		void _ctor( AppDescription descr ) {
			wizardWindow = this;
			_appDescr = descr;
			// Without this reset, static values would carry the ticket and archive names of an
			// earlier wizard run into this one.
			SupportData.TicketFolder = null;
			SupportData.TicketNumber = null;
			SupportData.LicensesArchiveFileName = null;
			SupportData.CommonArchiveFileName = null;
			SupportData.LogsArchiveFileName = null;
			SupportData.MSBaseArchiveFileName = null;

			// A stack built from an array pushes its items in order, so the last is on top and
			// pages come out as SelectBase, SelectMode, Diagnostics, DiagnosticsVerdict, Preclear,
			// MakeArchive, SendOrSave.
			pageTypesStack = new Stack<Type>( new[]{
				typeof(SendOrSaveSupportPage),
				typeof(MakeArchiveSupportPage),
				typeof(PreclearSupportPage),
				typeof(DiagnosticsVerdictSupportPage),
				typeof(DiagnosticsSupportPage),
				typeof(SelectModeSupportPage),
				typeof(SelectBaseSupportPage)
			}
			);
		}

		public SupportWizard( AppInstance instance ) {
			// The global instance is set first because GetPage skips the base selection page when
			// it is not null.
			App.Instance = instance;
			_ctor( instance?.GetAppDescription() );
		}

		public SupportWizard( AppDescription descr ) {
			_ctor( descr );
		}

		#endregion

		FrameworkElement currentPage;

		protected override bool DoSomethingBeforeForward() {
			var ss = currentPage as INavigationController;
			return ss != null ? ss.DoSomethingBeforeForward() : base.DoSomethingBeforeForward();
		}
		public override string ForwardButtonText {
			get {
				var ss = currentPage as INavigationController;
				var r = ss != null ? ss.ForwardButtonText : base.ForwardButtonText;
				return r;
			}
		}

		public override bool AbortEnabled {
			get {
				var ss = currentPage as INavigationController;
				return ss != null ? ss.AbortEnabled : base.AbortEnabled;
			}
		}

		public override string PageHeader {
			get {
				var ss = currentPage as ITitledWizardPage;
				return ss != null ? ss.Title : base.PageHeader;
			}
		}

		protected override string BreakWizardText {
			get {
				return TR.Translate( "AV428Q-279", "Abort the wizard? " );
			}
		}

		protected override string BreakWizardCaptionText {
			get {
				return TR.Translate( "AV428A-278", "Support Wizard" );
			}
		}

		protected override void OnClosed(EventArgs e) {
			var i = App.Instance;
			if(i != null) {
				// Resets the base's temporary debug logging level when the wizard window closes.
				MSSupportHelper.ResetBaseTempDebugLoggingLevel(i);
			}
			base.OnClosed( e );
		}

		protected bool NeedShowPage( Type typeofPage, FrameworkElement before ) {
			Log.Write( string.Format( "NeedShowPage({0}, {1})", typeofPage == null ? "<null>" : typeofPage.ToString(), before == null ? "<null>" : before.ToString() ), Log.LogType.Debug );

			// Every page type is shown, so the loop in GetPage returns on its first pass.
			return true;
		}
		protected override bool IsFinish() {
			var ss = currentPage as INavigationController;
			if(ss != null)
				return ss.FinishEnabled;
			if(pageTypesStack.Count == 0)
				return true;
			return base.IsFinish();
		}

		public override bool BackEnabled {
			get {
				return currentPage != null && currentPage is INavigationController ? (currentPage as INavigationController).BackEnabled : base.BackEnabled;
			}
			set {
				// The value is ignored; raising the change only makes bindings read the getter
				// again, which asks the current page.
				OnPropertyChanged( nameof( BackEnabled ) );
			}
		}

		public override bool ForwardEnabled {
			get {
				return currentPage != null && currentPage is INavigationController ? (currentPage as INavigationController).ForwardEnabled : base.ForwardEnabled;
			}
			set {
				OnPropertyChanged( nameof( ForwardEnabled ) );
			}
		}

		protected override bool CanForward( FrameworkElement currentPage ) {
			return true;
		}

		protected override void Close_Executed( object sender, ExecutedRoutedEventArgs e ) {
			if(currentPage != null ) {
				if(sender == currentPage || sender == mainContent) {
					base.Close_Executed( sender, e );
				} else if(e.Parameter != null && (false == (bool)e.Parameter)) {
					Back();
					MoveFocus( new TraversalRequest( FocusNavigationDirection.First ) );
				} else {
					// Re-raises Close with true, aimed at the current page.
					ApplicationCommands.Close.Execute( true, currentPage );
				}

				e.Handled = true;
			}
		}

		protected override void Close_CanExecute( object sender, CanExecuteRoutedEventArgs e ) {
			if(currentPage == null) {
				e.Handled = true;
				return;
			}
			if(sender == currentPage) {
				e.CanExecute = true;
			} else if(sender == mainContent) {
				e.CanExecute = true;
			} else if(ApplicationCommands.Close.CanExecute( e.Parameter, currentPage )) {
				if(e.Parameter != null && (false == (bool)e.Parameter)) {
					var navc = currentPage as INavigationController;
					if(navc != null) {
						e.CanExecute = navc.BackEnabled;
					} else {
						// Without a navigation controller, going back is allowed only from wizard
						// step 2 on.
						e.CanExecute = this.WizardStep >= 2; // not for previous & checking pages.
					}
				} else {
					e.CanExecute = true;
				}
			}
			e.Handled = true;
		}

		protected override bool CanSkipPage( FrameworkElement element ) {
			return false;
		}

		protected override bool CanExecuteSkip( FrameworkElement currentPage ) {
			return false;
		}

		protected override bool ExecutedSkip( FrameworkElement currentPage ) {
			return true;
		}

		protected override FrameworkElement GetPage( int step, FrameworkElement before, bool forward = true ) {

			if(!forward) {
				var current = base.GetPage( step, before, forward );
				currentPage = current;
				if(currentPage is INavigationController) {
					(currentPage as INavigationController).RefreshOnShow();
				}
				// Example: after SelectBase, SelectMode and Diagnostics, going back to SelectMode
				// moves Diagnostics back onto pageTypesStack, so the next forward step shows it
				// again.
				while(oldpageTypesStack.Count > 0 && oldpageTypesStack.Peek() != current.GetType()) {
					pageTypesStack.Push( oldpageTypesStack.Pop() );
				}
				return current;
			}

			if(pageTypesStack.Count == 0) return null;

			while(pageTypesStack.Count > 0) {
				// A null before means the first page is being chosen; the base selection page is
				// skipped when an instance is already set or no app instances exist, and
				// SelectBaseSkipped records it.
				if(before == null) {
					if(App.Instance != null) { // pass base selection page
						Type ptop = pageTypesStack.Pop();
						oldpageTypesStack.Push( ptop );
						SupportData.SelectBaseSkipped = true;
					} else if(new AppsManager().GetAppInstances( true ).Count == 0) {
						Type ptop = pageTypesStack.Pop();
						oldpageTypesStack.Push( ptop );
						SupportData.SelectBaseSkipped = true;
					}
				}
				//pass mode selection page and do one more step
				if(before is SelectModeSupportPage && SupportData.Reporting) {
					Type ptop = pageTypesStack.Pop();
					oldpageTypesStack.Push( ptop );
					ptop = pageTypesStack.Pop();
					oldpageTypesStack.Push( ptop );
				}

				Type p = pageTypesStack.Pop();
				oldpageTypesStack.Push( p );
				if(NeedShowPage( p, before )) {
					currentPage = ActivatePage( p );
					// The callback lets the page make the wizard refresh its buttons, and
					// RefreshOnShow runs on each newly created page.
					if(currentPage is INavigationController) {
						(currentPage as INavigationController).OnPropertiesChanged = OnPageChanges;
						(currentPage as INavigationController).RefreshOnShow();
					}

					return currentPage;
				}
			}
			return null;
		}

		/// <summary>
		/// An empty property name tells WPF that all properties changed, so every binding on the
		/// wizard is re-read.
		/// </summary>
		void OnPageChanges() {
			//To cause a binded on buttons with Command etc effect
			OnPropertyChanged( "" );
		}

		FrameworkElement ActivatePage( Type tp ) {
			var res = System.Activator.CreateInstance( tp ) as FrameworkElement;
			res.DataContext = res;
			return res;
		}
	}

}
