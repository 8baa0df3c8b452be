/*
 * Check passes when reading the machine hardware id returns without throwing. An exception becomes
 * an Error carrying its message, and Fix simply repeats Check.
 */
using System;
using System.Collections.Generic;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
	/// <summary>
	/// Проверка доступности WMI-системы на компьютере
	/// </summary>
	public class WMIProblem : IProblem
	{
		public CheckResult Check(Dictionary<string, object> param)
		{
			CheckResult mp = new CheckResult();
			try
			{
				// The value is discarded; only whether this call throws matters.
				var key = WinMachineHardwareId.Value();
			}
			catch (Exception ex)
			{
				mp.ProcessMessage(TR.Translate("ARwCyA-79", "Error getting the computer ID via the WMI system:") + " " + ex.Message, CheckResult.MessageType.Error, false);
				mp.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;
			}
			return mp;
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			return this.Check(param);	// На данный момент устранить проблему программным способом нельзя
		}

		public bool NeedFix() { return true; }
	}
}
