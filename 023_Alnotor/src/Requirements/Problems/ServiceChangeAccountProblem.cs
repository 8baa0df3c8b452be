/*
 * Check always returns an empty CheckResult, so the work happens only in Fix. On Windows with
 * major version 10 or higher, Fix runs ChangService for two named services. Each service is
 * stopped, switched by WMI to the LocalSystem logon account, given a registry value, then started
 * again.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.ServiceProcess;
using MultiLang;

namespace Alnotor.Requirements.Problems
{
	/// <summary>
	/// Смена учетной записи для службы Windows на учетную запись Local System.
	/// </summary>
	public class ServiceChangeAccountProblem : IProblem
	{
		public ServiceChangeAccountProblem()
		{
		}

		public CheckResult Check(Dictionary<string, object> param)
		{
			return new CheckResult();
		}

		public CheckResult Fix(Dictionary<string, object> param)
		{
			var result = new CheckResult();
			try
			{
				if (IsWin10())
				{
					this.ChangService("RapiMgr", result);
					this.ChangService("WcesComm", result);

					// Each helper swallows its own exceptions, so the verdict becomes Fixed once
					// both calls return. On older versions the result keeps its default verdict.
					result.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
				}
			}
			catch (Exception ex)
			{
				result.ProcessMessage(TR.Translate("AV4Q_w-159", "Failed to fix the service") + ex.Message, CheckResult.MessageType.Error, false);
				result.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;
			}
			return result;
		}

		private void ChangService(string serviceName, CheckResult res)
		{
			try
			{
				// Stopping first and starting last means the new account and registry value are in
				// effect when the service starts again.
				this.StopService(serviceName);
				this.ChangeAccount(serviceName);
				this.ChangeReg(serviceName);
				this.StartService(serviceName);
			}
			catch (Exception ex)
			{
				res.ProcessMessage(TR.Translate("AV4Q_g-158", "Failed to fix the service") + serviceName + ": " + ex.Message, CheckResult.MessageType.Error, false);
			}
		}

		private bool IsWin10()
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 10)
			{
                return true;
			}
			return false;
		}

		private void StopService(string serviceName)
		{
			ServiceController sc = new ServiceController(serviceName);
			try
			{
				// Waits at most five seconds; a timeout or a failure to stop is ignored, and the
				// following steps still run.
				var timeout = TimeSpan.FromMilliseconds(5000);
				sc.Stop();
				sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

			}
			catch
			{
			}
			finally
			{
				sc.Dispose();
			}
		}

		private void ChangeAccount(string serviceName)
		{
			try
			{
				ManagementBaseObject inputParams = null;
				ManagementObject service = new ManagementObject(
					   @"Win32_Service.Name='" + serviceName + "'");

				// Obtain in-parameters for the method
				inputParams =
					service.GetMethodParameters("Change");
				// Only StartName is set among the Change method's input parameters, so the other
				// service settings stay as they are.
				inputParams["StartName"] = ".\\LocalSystem";

				ManagementBaseObject outParams =
					service.InvokeMethod("Change", inputParams, null);
			}
			catch
			{
			}
		}

		private void ChangeReg(string serviceName)
		{
			try
			{
				// Writes DWORD 1 to SvcHostSplitDisable under the service's key in the local
				// machine hive.
				Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Services\\" + serviceName, "SvcHostSplitDisable", 1, Microsoft.Win32.RegistryValueKind.DWord);
			}
			catch
			{
			}
		}

		private void StartService(string serviceName)
		{
			ServiceController sc = new ServiceController(serviceName);
			try
			{
				var timeout = TimeSpan.FromMilliseconds(5000);
				sc.Start();
				sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
			}
			catch
			{
			}
			finally
			{
				sc.Dispose();
			}
		}

		public bool NeedFix() { return true; }
	}
}
