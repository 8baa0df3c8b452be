/*
 * Checks whether three COM types can be resolved by ProgID and, in fix mode, re-registers three
 * assemblies from the platform's Connectivity folder by running regasm.exe. Check only resolves
 * the ProgIDs through IsRegisteredCom. Fix skips that check and runs Register twelve times,
 * unregistering and then registering each assembly against both the 32-bit and 64-bit framework
 * folders. Register writes timeouts and launch failures into the shared CheckResult without
 * touching the verdict, and ProcessInternal derives the final verdict from the collected messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Alnotor.Infrastructure;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Alnotor.Requirements.Problems
{
    public class COMSmartsRegistrationProblem : IProblem
    {
        public CheckResult Check(Dictionary<string, object> param)
        {
            return ProcessInternal(param, true);
        }

        public CheckResult Fix(Dictionary<string, object> param)
        {
            return ProcessInternal(param, false);
        }

        private CheckResult ProcessInternal(Dictionary<string, object> param, bool onlyCheck)
        {
            CheckResult testResult = new CheckResult();
            // Check mode stops here: a missing ProgID yields a Warning, and a registered component
            // yields an empty OK result.
            if (onlyCheck && !IsRegisteredCom())
            {
                testResult.ProcessMessage(MultiLang.TR.Translate("AV4Pmg-127", "ZalvaVik COM component is not registered in the system yet!"), CheckResult.MessageType.Warning, true);
                return testResult;
            }
            if (onlyCheck)
                return testResult;
            try
            {
                string platformInstallDir = FolderInfo.GetPlatformInstallDir();
                // The three assembly paths are combined under the install directory's Connectivity
                // subfolder.
                string connectivityDir = Path.Combine(platformInstallDir, "Connectivity");

                string cwrDll1 = Path.Combine(connectivityDir, "Alnotor.Infrastructure.dll");
                string cwrDll2 = Path.Combine(connectivityDir, "Alnotor.ZalvaVik.ComConnector.dll");
                string cwrDll3 = Path.Combine(connectivityDir, "Alnotor.Warehouse.TerminalConnector.dll");

                // The list initializer evaluates in order, so all three unregistrations (isdel
                // true) run for 32-bit and then for 64-bit before any registration. Every call
                // runs even after an earlier one fails, because each result is only collected
                // here.
                List<bool> registerResults = new List<bool>()
                {
                    Register(cwrDll1, testResult, true, false),
                    Register(cwrDll2, testResult, true, false),
                    Register(cwrDll3, testResult, true, false),

                    Register(cwrDll1, testResult, true, true),
                    Register(cwrDll2, testResult, true, true),
                    Register(cwrDll3, testResult, true, true),

                    Register(cwrDll1, testResult, false, false),
                    Register(cwrDll2, testResult, false, false),
                    Register(cwrDll3, testResult, false, false),

                    Register(cwrDll1, testResult, false, true),
                    Register(cwrDll2, testResult, false, true),
                    Register(cwrDll3, testResult, false, true)
                };

                // Fixed needs all twelve calls to succeed, including the unregistrations and both
                // bitness variants; a single false keeps the collected messages and adds a general
                // Error.
                if (registerResults.All(x => x))
                {
                    testResult.ClearAll();
                    testResult.ResultVerdict = CheckResult.DiagnosticsVerdict.Fixed;
                }
                else
                    testResult.ProcessMessage(MultiLang.TR.Translate("AV4PlQ-126", "Error registering ZalvaVik COM component."), CheckResult.MessageType.Error, true);
            }
            catch (Exception ex)
            {
                testResult.ProcessMessage(ex.Message, CheckResult.MessageType.Error, true);
            }
            // Error outranks Warning because it is applied second; after a successful Fixed the
            // lists are empty and neither branch fires.
            if (testResult.HasWarning)
            {
                testResult.ResultVerdict = CheckResult.DiagnosticsVerdict.Warning;
            }

            if (testResult.HasCritical || testResult.HasError)
                testResult.ResultVerdict = CheckResult.DiagnosticsVerdict.Error;

            return testResult;
        }

        /// <summary>
        /// Returns true only when all three ProgIDs resolve; the thrown NullReferenceException only
        /// routes into the catch that returns false, and that catch also covers any exception from
        /// the lookup itself.
        /// </summary>
        private bool IsRegisteredCom()
        {
            try
            {
                if (Type.GetTypeFromProgID("AddIn.Cl.TerminalConnector") == null)
                    throw new NullReferenceException();
                if (Type.GetTypeFromProgID("Alnotor.Warehouse.StorageConnector") == null)
                    throw new NullReferenceException();
                if (Type.GetTypeFromProgID("Alnotor.Infrastructure.AppInstance") == null)
                    throw new NullReferenceException();
                return true;
            }
            catch
            {
                return false;
            }
        }

       /// <summary>
       /// Runs regasm.exe from the framework folder chosen by is64, with /u when isdel is set and
       /// /codebase otherwise, and reports success only for a zero exit code within the time limit.
       /// </summary>
       private bool Register(string dll, CheckResult res, bool isdel, bool is64)
        {
            // Prefers the v4.0.30319 folder and falls back to v2.0.50727; if neither holds
            // regasm.exe, the call fails without adding any message.
            string fr = System.Environment.GetEnvironmentVariable("windir") + "\\Microsoft.NET\\Framework"+(is64 ? "64" : "")  +"\\v4.0.30319\\regasm.exe";
            if (!File.Exists(fr))
            {
                fr = System.Environment.GetEnvironmentVariable("windir") + "\\Microsoft.NET\\Framework"+ (is64 ? "64" : "")  +"\\v2.0.50727\\regasm.exe";
            }

            if (!File.Exists(fr))
            {
                return false;
            }
            string path = dll;
            var info = new ProcessStartInfo();
            info.FileName = fr;
            var args = "/codebase ";
            if (isdel)
                args = "/u ";
            info.Arguments = args + "\"" + path + "\"";
            // Both output streams are redirected and decoded with the current culture's OEM code
            // page, and no window is shown.
            info.StandardErrorEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;
            info.StandardOutputEncoding = Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
            info.WindowStyle = ProcessWindowStyle.Hidden;
            var proc = new System.Diagnostics.Process();
            proc.StartInfo = info;
            proc.EnableRaisingEvents = true;
            try
            {
                proc.Start();
                // WaitForExit takes milliseconds, so this is a 60-second limit; on timeout the
                // process is killed and a Warning is recorded.
                if (!proc.WaitForExit(60 * 1000))
                {
                    res.ProcessMessage(MultiLang.TR.Translate("AV4Psg-128", "Registration timeout:") + dll, CheckResult.MessageType.Warning, false);
                    proc.Kill();
                    return false;
                }
                // A nonzero exit code fails without a message; only timeouts and start exceptions
                // leave one.
                if (proc.ExitCode != 0)
                    return false;
            }
            catch (Exception ex)
            {
                res.ProcessMessage(MultiLang.TR.Translate("AV4PtQ-129", "Failed to register the library:") + dll + " - " + ex.Message, CheckResult.MessageType.Error, false);
                return false;
            }
            finally
            {
                // Disposes the Process object on every path, including the early returns above.
                proc.Dispose();
            }
            return true;
        }



        #region IProblem Members

        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public bool NeedFix()
        {
            return true;
        }

        #endregion
    }
}
