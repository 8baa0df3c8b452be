/*
 * Checks for, and on Fix adds, a deny rule for the Network Service account on the app's Server
 * folder. Check and Fix share ProcessInternal, which first creates the PrintService and
 * DataService subfolders in both modes. It then reads the folder ACL through CheckDenyFolder and,
 * only when fixing, adds the rule with DenyFolder and reads the ACL again to choose Fixed or
 * Warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Alnotor.Infrastructure;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
	public class SecurityProblem : IProblem
	{
		private AppInstance _app;

		public SecurityProblem(AppInstance app)
		{
			this._app = app;
		}

		public CheckResult Check(Dictionary<string, object> param)
		{
			return ProcessInternal(true);
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			return ProcessInternal(false);
		}

		/// <summary>
		/// When a deny rule is already present, the result keeps its default verdict and gets no
		/// message. Any exception, for example from creating the folders, becomes a Warning
		/// carrying the exception message.
		/// </summary>
		private CheckResult ProcessInternal(bool onlyCheck)
		{
			var result = new CheckResult();

			try
			{
				string serverFolder = Path.Combine(_app.Folder, "Server");
				string printServicerFolder = Path.Combine(serverFolder, "PrintService");
				if (!Directory.Exists(printServicerFolder))
				{
					Directory.CreateDirectory(printServicerFolder);
				}
				string dataServerFolder = Path.Combine(serverFolder, "DataService");
				if (!Directory.Exists(dataServerFolder))
				{
					Directory.CreateDirectory(dataServerFolder);
				}

				// Запрещаем запись в папку Server любым запущенным задачам
				if (!CheckDenyFolder(serverFolder))
				{
					// Check mode only reports; the ACL is changed only in the else branch.
					if (onlyCheck)
					{
						result.ProcessMessage(TR.Translate("AV4REg-160", "Folder write permitted:") + serverFolder, CheckResult.MessageType.Warning, false);
						result.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
					}
					else
					{
						DenyFolder(serverFolder);
						if (CheckDenyFolder(serverFolder))
						{
							result.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
						}
						else
						{
							result.ProcessMessage(TR.Translate("AV4REg-160", "Folder write permitted:") + serverFolder, CheckResult.MessageType.Warning, false);
							result.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
						}
					}
				}
			}
			catch (Exception ex)
			{
				result.ProcessMessage(TR.Translate("AV4RHg-161", "Setup error:") + ex.Message, CheckResult.MessageType.Warning, false);
				result.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
			}

			return result;
		}

		private static void DenyFolder(string path)
		{
			if (!Directory.Exists(path))
				return;

			var dInfo = new DirectoryInfo(path);
			var dSecurity = dInfo.GetAccessControl();
			dSecurity.GetAccessRules(true, true, typeof(NTAccount));
			// Adds a Deny rule for Write rights to the Network Service SID; rules already on the
			// folder stay in place.
			dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null), FileSystemRights.Write, AccessControlType.Deny));
			dInfo.SetAccessControl(dSecurity);
		}

		/// <summary>
		/// Any Deny entry for Network Service, explicit or inherited and whatever rights it covers,
		/// counts as denied. A failure reading the ACL returns false, which ProcessInternal treats
		/// as not denied.
		/// </summary>
		private static bool CheckDenyFolder(string path)
		{
			try
			{
				if (!Directory.Exists(path))
					return true; // Папки нет - значит нет доступа

				var dInfo = new DirectoryInfo(path);
				var dSecurity = dInfo.GetAccessControl();
				var rules = dSecurity.GetAccessRules(true, true, typeof(NTAccount));

				bool rule = false;

				SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);

				foreach (FileSystemAccessRule accRule in rules)
				{
					if (accRule.IdentityReference == sid.Translate(typeof(NTAccount)) &&
						accRule.AccessControlType == AccessControlType.Deny)
					{
						rule = true;
					}
				}
				return rule;
			}
			catch
			{
				return false;
			}
		}

		public bool NeedFix() { return true; }
	}
}
