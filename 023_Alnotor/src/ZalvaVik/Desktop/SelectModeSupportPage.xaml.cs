using Alnotor.Infrastructure;
using MultiLang;
using Alnotor.ZalvaVik.Desktop.Support;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor.ZalvaVik.Desktop
{
	/// <summary>
	/// Interaction logic for SelectModeSupportPage.xaml
	/// </summary>
	public partial class SelectModeSupportPage : UserForm, INavigationController
	{
		public SelectModeSupportPage()
		{
			InitializeComponent();
			if (SupportData.Reporting)
				reporting.IsChecked = true;
			else
				diagnostics.IsChecked = true;
		}
		/// <inheritdoc cref="UserForm{TFormModel}.Title"/>
		public override string Title => TR.Translate("AV43HA-281", "Mode selection");
		/// <inheritdoc cref="INavigationController.ForwardEnabled"/>
		public bool ForwardEnabled => true;
		/// <inheritdoc cref="INavigationController.BackEnabled"/>
		public bool BackEnabled => !SupportData.SelectBaseSkipped;
		/// <inheritdoc cref="INavigationController.FinishEnabled"/>
		public bool FinishEnabled => false;
		/// <summary>
		/// Refresh triggers for tab, need to call this every time with property change
		/// </summary>
		public Action OnPropertiesChanged { get; set; }
		/// <summary>
		/// Closes page
		/// </summary>
		private void Close_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
			e.Handled = true;
		}
		/// <summary>
		/// Closes page
		/// </summary>
		private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			//got to go out
			ApplicationCommands.Close.Execute(true, Parent as IInputElement);
		}
		/// <summary>
		/// Return true while the control can be remove from the form
		/// </summary>
		public bool AbortEnabled => true;
		public string ForwardButtonText => TR.Translate("AV43VQ-284", "Next");
		/// <summary>
		/// Skip property is only visible if we want to skip
		/// </summary>
		public bool SkipVisible => false;
		/// <summary>
		/// Skip property is only enabled, if we have something to skip
		/// </summary>
		public bool SkipEnabled => false;
		/// <summary>
		/// Refresh page on show
		/// </summary>
		public void RefreshOnShow()
		{ 
		}
		/// <summary>
		/// Trigger before go to the next page. Should return true - if we need to forward or false if we have to stop here because of some reason
		/// </summary>
		/// <returns></returns>
		public bool DoSomethingBeforeForward()
		{
			SupportData.Reporting = (reporting.IsChecked.HasValue && reporting.IsChecked.Value);
			return false;
		}

		private void diagnostics_Checked(object sender, RoutedEventArgs e)
		{
			if (sender is RadioButton rd)
				if (rd.IsChecked.HasValue)
					if (rd.IsChecked.Value)
						SupportData.Reporting = (rd == reporting);
		}

		/// <summary>
		/// Opportunity to do something before closing the dialogue
		/// </summary>
		public void OnClosing()
		{
		}
	}
}
