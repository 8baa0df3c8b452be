/*
 * Wraps one IProblem for data binding, exposing its busy state and last CheckResult as notifying
 * properties. Check and Fix share one flow: mark busy, run the problem with Parameters, turn any
 * exception into an error result, then clear busy and re-announce Working, NotWorking and
 * TextResult.
 */
using Alnotor.Requirements.Problems;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Alnotor.Requirements.GUI.Model
{
	public class ProblemWrapper : NotifyPropertyChanged
	{
		private IProblem _problem;
		CheckResult checkResult;
		/// <summary>
		/// Does nothing unless the wrapped problem implements ILoggable.
		/// </summary>
		public void SetLogAppender(Action<string> l)
		{
			if(_problem != null && _problem is ILoggable)
				((ILoggable)_problem).SetLogAppender(l);
		}

		public ProblemWrapper(string group, string name, IProblem problem)
		{
			this.Name = name;
			this._problem = problem;
			this.Group = group;
		}

		/// <summary>
		/// Handed unchanged to the problem's Check and Fix; it stays null unless a caller sets it.
		/// </summary>
		public Dictionary<string, object> Parameters { get; set; }

		/// <summary>
		/// Starts true, so a new wrapper takes part in bulk runs until it is unchecked.
		/// </summary>
		bool isChecked = true;
		public bool IsChecked
		{
			get
			{
				return isChecked;
			}
			set
			{
				isChecked = value;
				OnPropertyChanged(() => IsChecked);
			}
		}

		public CheckResult CheckResult
		{
			get
			{
				return checkResult;
			}
			set
			{
				checkResult = value;
				OnPropertyChanged(() => CheckResult);
			}
		}

		string group;
		public string Group
		{
			get
			{
				return group;
			}
			private set
			{
				group = value;
			}
		}

		string name;
		public string Name
		{
			get
			{
				return name;
			}
			private set
			{
				name = value;
			}
		}

		/// <summary>
		/// Derived from CheckResult, whose setter announces only itself, so Check, Fix and
		/// ResetResult raise this change explicitly.
		/// </summary>
		public string TextResult
		{
			get
			{
				if (checkResult != null)
				{
					return checkResult.Text;
				}
				return string.Empty;
			}
		}

		bool working;
		public bool Working
		{
			get
			{
				return working;
			}
			private set
			{
				working = value;
			}
		}

		public bool NotWorking
		{
			get
			{
				return !working;
			}
		}

		public void Check(bool isVisualAction)
		{
			this.Working = true;
			OnPropertyChanged(() => this.Working);
			OnPropertyChanged(() => this.NotWorking);

			// A visual run blocks the calling thread for 500 ms after the busy state is announced.
			if (isVisualAction)
			{
				Thread.Sleep(500);
			}
			try
			{
				this.CheckResult = _problem.Check(Parameters);
			}
			catch (Exception exc)
			{
				// Check reports the message and the stack trace, while Fix reports only the
				// message.
				CheckResult r = CheckResult.CreateError(exc.Message + System.Environment.NewLine + exc.StackTrace);
				this.CheckResult = r;
			}
			finally
			{
				// Sits in finally, so a wrapper never stays marked busy after a call.
				this.Working = false;
				OnPropertyChanged(() => this.Working);
				OnPropertyChanged(() => this.NotWorking);
				OnPropertyChanged(() => this.TextResult);
			}
		}

		public void Fix(bool isVisualAction)
		{
			this.Working = true;
			OnPropertyChanged(() => this.Working);
			OnPropertyChanged(() => this.NotWorking);

			if (isVisualAction)
			{
				Thread.Sleep(500);
			}
			try
			{
				this.CheckResult = _problem.Fix(Parameters);
			}
			catch (Exception exc)
			{
				CheckResult r = CheckResult.CreateError(exc.Message);
				this.CheckResult = r;
			}
			finally
			{
				this.Working = false;
				OnPropertyChanged(() => this.Working);
				OnPropertyChanged(() => this.NotWorking);
				OnPropertyChanged(() => this.TextResult);
			}
		}

		public void ResetResult()
		{
			this.CheckResult = null;
			this.Working = false;
			OnPropertyChanged(() => this.Working);
			OnPropertyChanged(() => this.TextResult);
		}
	}
}
