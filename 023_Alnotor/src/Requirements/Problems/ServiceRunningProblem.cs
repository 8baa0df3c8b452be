/*
 * Check adds a Critical message when the signer service reports a state other than Running; a null
 * or empty state adds nothing. Fix adds the comment from ExtensionServerOk as a Critical message
 * when that call returns false.
 */
using Alnotor.ZalvaVik.Desktop.Products.ISMP;
using MultiLang;
using System.Collections.Generic;

namespace Alnotor.Requirements.Problems
{
	public class ServiceRunningProblem : IProblem
	{
		public CheckResult Check(Dictionary<string, object> param)
		{
			CheckResult mp = new CheckResult();
			string state = SignerServiceHelper.GetServiceState();
			if (!string.IsNullOrEmpty(state) && state != "Running")
			{
				mp.ProcessMessage(TR.Translate("AkOcvw-184", "The signature service is not running"), CheckResult.MessageType.Critical, false);
			}
			return mp;
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			CheckResult mp = new CheckResult();
			string comment;
			if (!SignerServiceHelper.ExtensionServerOk(out comment))
			{
				mp.ProcessMessage(comment, CheckResult.MessageType.Critical, false);
			}
			return mp;
		}

		public bool NeedFix() { return true; }
	}
}
