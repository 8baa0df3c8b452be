/*
 * Makes sure the Windows service named ZalvavikServiceEx is installed and running, and returns a
 * translated diagnostics message. ExtensionServerOk reads the service state through WMI with
 * GetServiceState. A null or empty state runs the bundled installer with /install /start. A
 * Stopped state runs an elevated net start, and Running is accepted as is. Both launches ask for
 * elevation with the runas verb, wait up to 15 seconds and treat exit code 0 as success;
 * exceptions are logged and reported as failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceProcess;

using MultiLang;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.Desktop.Products.ISMP {
	public class SignerServiceHelper {

		public static bool ExtensionServerOk( out string diagnostics ) {
			diagnostics = string.Empty;
			string serviceState = GetServiceState();
			if(string.IsNullOrEmpty( serviceState )) {
				if(InstallAndStartService( out diagnostics )) {
					return true;
				}
			} else if(serviceState == "Running") {
				diagnostics = TR.Translate( "AV4Pfg-123", "OK" );
				return true;
			} else if(serviceState == "Stopped") {
				if(StartService()) {
					diagnostics = TR.Translate( "AV4Pfw-124", "Corrected" );
					return true;
				}
				diagnostics = TR.Translate( "AmiW0g-207", "Signing service failed to start" );
			}

			// Any other state, such as a pending one, ends here with diagnostics left empty.
			return false;
		}

		private static bool StartService() {
			try {
				using(var p = Process.Start( new ProcessStartInfo( "net", "start ZalvavikServiceEx" ) {
					Verb = "runas",
					UseShellExecute = true,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				} )) {
					// If the process has not exited after 15 seconds, reading ExitCode throws, and
					// the catch below logs it and returns false.
					p.WaitForExit( 15000 );
					if(p.ExitCode == 0) {
						// Exit code 0 alone is not enough: the service must also report Running
						// when WMI is queried again.
						return GetServiceState() == "Running";
					}
				}
			} catch(Exception ex) {
				Log.Write( TR.Translate( "AmiW2Q-208", "ExtensionServer service start failed." ), ex );
			}
			return false;
		}

		private static bool InstallAndStartService( out string diagnostics ) {
			diagnostics = string.Empty;
			try {
				// The installer is looked up under the platform install directory; when it is
				// missing, the path is logged and put into diagnostics.
				string signServiceInstallerExePath = Path.Combine( PlatformRegistry.GetPlatformInstallDir(), @"Server\SignService\Alnotor.ExtensionServer.exe" );
				if(File.Exists( signServiceInstallerExePath )) {
					using(var p = Process.Start( new ProcessStartInfo( signServiceInstallerExePath, @" /install /start" ) {
						Verb = "runas",
						CreateNoWindow = true,
						WindowStyle = ProcessWindowStyle.Hidden,
						UseShellExecute = true
					} )) {
						p.WaitForExit( 15000 );

						if(p.ExitCode == 0) {
							diagnostics = TR.Translate( "AV4Pfw-124", "Corrected" );
							return true;
						}
					}
				} else {
					Log.Write( TR.Translate( "AmiW4A-209", "The signing service could not be installed. File not found" ) + "'" + signServiceInstallerExePath + "'" );
					diagnostics = TR.Translate( "AmiW4A-209", "The signing service could not be installed. File not found" ) + signServiceInstallerExePath;
				}
			} catch(Exception ex) {
				diagnostics = TR.Translate( "AmiW8Q-210", "failed to install or start the service." );
				Log.Write( TR.Translate( "AmiW8w-211", "ExtensionServer service install/start failed." ), ex );
			}
			return false;
		}

		public static string GetServiceState() {
			using(var q = new ManagementObjectSearcher( "root\\cimv2", "select * from Win32_Service where Name='ZalvavikServiceEx'" ))
			using(var rc = q.Get()) {
			// Only the first matching service is read, and the result is its State value as text;
			// null comes back when no such service exists or its State is null.
			if(rc != null && rc.Count > 0) {

				foreach(ManagementBaseObject service in rc) {
					foreach(PropertyData p in service.Properties) {
						if(p.Value != null) {
							if(p.Name == "State") {
								return p.Value.ToString();
							}
						}
					}

				}
			}
			}
			return null;
		}
	}
}
