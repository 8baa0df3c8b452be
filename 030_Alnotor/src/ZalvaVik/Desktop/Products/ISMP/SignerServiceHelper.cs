/*
 * Checks that the signing Windows service is installed and running, and tries to repair it if not.
 * ExtensionServerOk reads the service state through WMI. It then installs and starts the service
 * from the platform install folder, starts a stopped one with net start, or accepts a running one.
 * Both repair paths launch an elevated process and wait up to 15 seconds. The result is a bool
 * plus a translated diagnostics string.
 */
using Alnotor.Infrastructure;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;


namespace Alnotor.ZalvaVik.Desktop.Products.ISMP {
    public class SignerServiceHelper {

        public static bool ExtensionServerOk(out string diagnostics) {
            diagnostics = String.Empty;
            string state = GetServiceState();
            // A null state means WMI found no such service or no State value, so it is treated as
            // not installed. Other states, such as a pending transition, fall through to false
            // with empty diagnostics.
            if (String.IsNullOrEmpty(state)) {
                if (InstallAndStartService(out diagnostics)) {
                    return true;
                }
            } else if (state == "Running") {
                diagnostics = MultiLang.TR.Translate((object)"AV4Pfg-123", "OK");
                return true;
            } else if (state == "Stopped") {
                if (StartService()) {
                    diagnostics = MultiLang.TR.Translate((object)"AV4Pfw-124", "Corrected");
                    return true;
                } else {
                    diagnostics = MultiLang.TR.Translate((object)"AmiW0g-207", "Signing service failed to start");
                }
            }
            return false;
        }

        private static bool StartService() {
            try {
                // The "runas" verb requests elevation and needs UseShellExecute set to true;
                // declining the prompt makes Process.Start throw, and the catch turns that into
                // false.
                var psi = new ProcessStartInfo("net", "start ZalvavikServiceEx") {
                    Verb = "runas", // admins permission need
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                };
                var p = Process.Start(psi);
                // If the process is still running after the wait, reading ExitCode throws, so a
                // slow start is logged and returned as false.
                p.WaitForExit(15 * 1000);
                if (p.ExitCode == 0) {
                    // An exit code of zero is confirmed by querying WMI again, so the result
                    // reflects the actual service state.
                    return GetServiceState() == "Running";
                }
            } catch (Exception ex) {
                Log.Write(MultiLang.TR.Translate((object)"AmiW2Q-208", "ExtensionServer service start failed."), ex);
            }
            return false;
        }

        private static bool InstallAndStartService(out string diagnostics) {
            diagnostics = string.Empty;
            try {
                string exServerPath = Path.Combine(PlatformRegistry.GetPlatformInstallDir(), @"Server\SignService\Alnotor.ExtensionServer.exe");
                if (File.Exists(exServerPath)) {
                    var psi = new ProcessStartInfo(exServerPath, " /install /start") {
                        Verb = "runas",
                        UseShellExecute = true,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };
                    var p = Process.Start(psi);
                    p.WaitForExit(15 * 1000);
                    // Here success rests on the installer's exit code alone, with no second state
                    // query.
                    if (p.ExitCode == 0) {
                        diagnostics = MultiLang.TR.Translate((object)"AV4Pfw-124", "Corrected");
                        return true;
                    }
                } else {
                    Log.Write(MultiLang.TR.Translate((object)"AmiW4A-209", "The signing service could not be installed. File not found") + "'" + exServerPath + "'");
                    diagnostics = MultiLang.TR.Translate((object)"AmiW4A-209", "The signing service could not be installed. File not found") + exServerPath;
                }
            } catch (Exception ex) {
                diagnostics = MultiLang.TR.Translate((object)"AmiW8Q-210", "failed to install or start the service.");
                Log.Write(MultiLang.TR.Translate((object)"AmiW8w-211", "ExtensionServer service install/start failed."), ex);
            }
            return false;
        }
    
        public static string GetServiceState() {
            using (ManagementObjectSearcher objectQuery = new ManagementObjectSearcher("root\\cimv2", "select * from Win32_Service where Name='ZalvavikServiceEx'"))
            using (ManagementObjectCollection resultCollection = objectQuery.Get()) {
            // Returns the State text of the first matching service, for example "Running" or
            // "Stopped", and null when none is found. The searcher and the collection are disposed
            // on every path, including the early return.
            if(resultCollection != null && resultCollection.Count > 0) {
                foreach (ManagementObject mgmtObject in resultCollection) {
                    foreach (PropertyData Property in mgmtObject.Properties) {
                        if (Property.Value != null && Property.Name == "State") {
                            return Property.Value.ToString();
                        }
                    }
                }
            }
            }
            return null;
        }
    }
}
