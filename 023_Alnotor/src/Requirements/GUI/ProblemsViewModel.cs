/*
 * Drives the problem list. The Check and Fix commands disable both commands, then walk the checked
 * wrappers one at a time on a thread-pool thread, selecting each one before it runs. Steps bound
 * to the UI, such as clearing old results and re-enabling the commands, go back through the
 * dispatcher captured at construction. DiagnosticsVerdict folds the stored results into one
 * summary.
 */
using Alnotor.Requirements.GUI.Model;
using Alnotor.Requirements.Problems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DiagnosticsVerdict = Alnotor.Requirements.Problems.CheckResult.DiagnosticsVerdict;

namespace Alnotor.Requirements.GUI
{
	public class ProblemsViewModel : NotifyPropertyChanged
	{
		private ProblemWrapper selected;
		/// <summary>
		/// Taken from the constructing thread, so the view model must be built on the UI thread for
		/// Invoke to reach that thread.
		/// </summary>
		readonly Dispatcher _dispatcher;
		DiagnosticsVerdict verdict;
		public ProblemsViewModel()
			: this(ProblemsFactory.GetAllProblemsWrapper("", null, false))
		{
		}

		public ProblemsViewModel(List<ProblemWrapper> list)
		{
			_dispatcher = Dispatcher.CurrentDispatcher;

			// A null list gives an empty collection rather than a null Problems.
			this.Problems = list != null
				? new ObservableCollection<ProblemWrapper>(list)
				: new ObservableCollection<ProblemWrapper>();

			CheckCommand = new Command(Check);
			FixCommand = new Command(Fix);
		}

		public Command CheckCommand { get; private set; }
		public Command FixCommand { get; private set; }

		public ObservableCollection<ProblemWrapper> Problems
		{
			get;
			private set;
		}

		public ProblemWrapper SelectedProblem
		{
			get
			{
				return selected;
			}
			set
			{
				selected = value;
				OnPropertyChanged(() => SelectedProblem);
			}
		}

		void ResetBuildResult()
		{
			foreach (var g in this.Problems)
			{
				g.ResetResult();
			}
		}


		public event EventHandler FixExecutionCompleted;
		private void OnFixExecutionCompleted()
		{
			FixExecutionCompleted?.Invoke(null, EventArgs.Empty);
		}

		private void Check(object parameter)
		{
			DisableCommands();

			ThreadPool.QueueUserWorkItem(
				s =>
				{
					InternalCheck();
				}
			);
		}

		void InternalCheck()
		{
			try
			{
				// The worker waits here until every old result is cleared on the UI thread, and
				// only then starts running problems.
				Invoke(ResetBuildResult);
				foreach (var g in this.Problems)
				{
					if (g.IsChecked)
					{
						SelectedProblem = g;
						g.Check(true);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
			finally
			{
				// Sits in finally, so the commands and the cursor come back even after an
				// exception.
				Invoke(EnableCommands);
			}
		}

		private void Fix(object parameter)
		{
			DisableCommands();

			ThreadPool.QueueUserWorkItem(
				s =>
				{
					InternalFix();
				}
			);
		}

		void InternalFix()
		{
			try
			{
				Invoke(ResetBuildResult);
				foreach (var g in this.Problems)
				{
					if (g.IsChecked)
					{
						SelectedProblem = g;
						g.Fix(true);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
			finally
			{
				Invoke(EnableCommands);
				// Raised after the commands are enabled again, with a null sender.
				Invoke(OnFixExecutionCompleted);
			}
		}

		/// <summary>
		/// Fixed sets one flag; Warning, Error and WarningOrError set the other, which wins. For
		/// example, one Fixed and one Error result give WarningOrError, only Fixed results give
		/// Fixed, and no results at all give OK.
		/// </summary>
		public DiagnosticsVerdict DiagnosticsVerdict
		{
			get
			{
				bool warningCheck = false;
				bool errorCheck = false;

				foreach (var g in Problems) {
					if (g.CheckResult != null) {
						switch (g.CheckResult.ResultVerdict) {
							case DiagnosticsVerdict.Fixed:
								warningCheck = true;
								break;
							case DiagnosticsVerdict.Warning:
								errorCheck = true;
								break;
							case DiagnosticsVerdict.Error:
								errorCheck = true;
								break;
							case DiagnosticsVerdict.WarningOrError:
								errorCheck = true;
								break;
							default:
								break;
						}
					}
				}
				if (errorCheck) {
					verdict = DiagnosticsVerdict.WarningOrError;
				} else {
					if (warningCheck) {
						verdict = DiagnosticsVerdict.Fixed;
					} else {
						verdict = DiagnosticsVerdict.OK;
					}
				}
				return verdict;
			}
		}

		void DisableCommands()
		{
			// The wait cursor applies across the whole application until EnableCommands sets it
			// back to null.
			Mouse.OverrideCursor = Cursors.Wait;
			this.CheckCommand.Disable();
			this.FixCommand.Disable();
		}

		void EnableCommands()
		{
			Mouse.OverrideCursor = null;
			this.CheckCommand.Enable();
			this.FixCommand.Enable();
		}

		void Invoke(Action action)
		{
			_dispatcher.Invoke(action);
		}
	}
}
