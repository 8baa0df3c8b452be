using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
	/// <summary>
	/// Права пользователя NetworkService на COM-коннектор 1С: службы сервера создают коннектор от его имени
	/// </summary>
	public class OneCConnectorProblem : IProblem
	{
		static readonly string[] ConnectorProgIds = { "V83.COMConnector", "V82.COMConnector" };

		public CheckResult Check(Dictionary<string, object> param)
		{
			return ProcessInternal(true);
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			return ProcessInternal(false);
		}

		public bool NeedFix()
		{
			return true;
		}

		/// <summary>
		/// Each registered connector's CLSID key must give NetworkService read access. No
		/// registered connector (1C is not installed) passes.
		/// </summary>
		private CheckResult ProcessInternal(bool onlyCheck)
		{
			CheckResult res = new CheckResult();
			bool fixedAny = false;
			SecurityIdentifier networkService = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
			foreach (string progId in ConnectorProgIds)
			{
				try
				{
					string clsid = null;
					using (RegistryKey progKey = Registry.ClassesRoot.OpenSubKey(progId + @"\CLSID"))
					{
						if (progKey != null)
							clsid = progKey.GetValue("") as string;
					}
					if (string.IsNullOrEmpty(clsid))
						continue;

					using (RegistryKey clsidKey = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + clsid, !onlyCheck))
					{
						if (clsidKey == null)
						{
							res.ProcessMessage(TR.Translate("ARwCzA-80", "1C connector class is not registered:") + " " + progId, CheckResult.MessageType.Error, false);
							continue;
						}
						if (HasReadAccess(clsidKey, networkService))
							continue;
						if (onlyCheck)
						{
							res.ProcessMessage(TR.Translate("ARwCzQ-81", "No access rights for the NetworkService user to the 1C connector:") + " " + progId, CheckResult.MessageType.Warning, false);
						}
						else
						{
							RegistrySecurity security = clsidKey.GetAccessControl();
							security.AddAccessRule(new RegistryAccessRule(networkService, RegistryRights.ReadKey, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
							clsidKey.SetAccessControl(security);
							fixedAny = true;
						}
					}
				}
				catch (Exception ex)
				{
					res.ProcessMessage(progId + ": " + ex.Message, CheckResult.MessageType.Error, false);
				}
			}

			if (res.HasWarning)
				res.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
			if (res.HasCritical || res.HasError)
				res.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;
			else if (fixedAny)
				res.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
			return res;
		}

		private static bool HasReadAccess(RegistryKey key, SecurityIdentifier sid)
		{
			AuthorizationRuleCollection rules = key.GetAccessControl().GetAccessRules(true, true, typeof(SecurityIdentifier));
			foreach (RegistryAccessRule rule in rules)
			{
				if (rule.IdentityReference.Equals(sid) && rule.AccessControlType == AccessControlType.Allow
					&& (rule.RegistryRights & RegistryRights.ReadKey) == RegistryRights.ReadKey)
					return true;
			}
			return false;
		}
	}
}
