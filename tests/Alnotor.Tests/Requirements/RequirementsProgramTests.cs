using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Alnotor.Common;
using Alnotor.Common.SSL.SSLConfig;
using Alnotor.Infrastructure;
using Alnotor.Requirements;
using Alnotor.Requirements.Problems;
using Xunit;

namespace Alnotor.Tests.Requirements
{
    /// <summary>030/023: Alnotor.Requirements.exe on a platform folder, firewall rule table and http.sys files made for the run.</summary>
    public class RequirementsProgramTests
    {
        static string Exe => Path.Combine(ProgramRunner.Dir, "Alnotor.Requirements.exe");

        static readonly string[] Variables = { FolderInfo.PLATFORM_DIR_VARIABLE, "NETFW_RULES_FILE", "HTTPSYS_CONFIG_DIR" };

        /// <summary>Points this process and the program at a fresh platform folder, rule file and http.sys folder.</summary>
        static Dictionary<string, string> Environment()
        {
            string dir = ProgramRunner.TempDir();
            var env = new Dictionary<string, string>
            {
                [FolderInfo.PLATFORM_DIR_VARIABLE] = Path.Combine(dir, "platform"),
                ["NETFW_RULES_FILE"] = Path.Combine(dir, "firewall.txt"),
                ["HTTPSYS_CONFIG_DIR"] = Path.Combine(dir, "http.sys")
            };
            foreach (var v in env) System.Environment.SetEnvironmentVariable(v.Key, v.Value);
            return env;
        }

        static void ClearEnvironment()
        {
            foreach (var v in Variables) System.Environment.SetEnvironmentVariable(v, null);
        }

        static (int Code, string Output) Run(string args, Dictionary<string, string> env = null)
        {
            return ProgramRunner.Run(Exe, args, psi => { if (env != null) foreach (var v in env) psi.EnvironmentVariables[v.Key] = v.Value; });
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            return port;
        }

        [Fact]
        public void HelpAndMissingPortPrintTheUsage()
        {
            var help = Run("/h");
            Assert.Equal(0, help.Code);
            Assert.Contains("/r(/run)   - Console run", help.Output);

            var cert = Run("/c app=" + Guid.NewGuid());
            Assert.Equal(1, cert.Code);
            Assert.Contains("Invalid number of parameters!", cert.Output);
            Assert.Contains("Alnotor.Requirements /c port=<port> app=<app guid>", cert.Output);
        }

        // /r checks and fixes the main server and each local server base; the fixes stay (RunProblems checks them again).
        [Fact]
        public void ConsoleRunFixesFirewallAndUrlAclForMainServerAndBase()
        {
            var env = Environment();
            try
            {
                new MainServerSettings { HttpPort = FreePort() }.Save();
                var inst = new AppInstance { Name = "Store", AppId = "RetailMini", Folder = Path.Combine(env[FolderInfo.PLATFORM_DIR_VARIABLE], "Bases", "Store") };
                var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings(), ServerAppInstanceId = inst.Id };
                settings.ServerSettings.DataService.Enabled = true;
                settings.ServerSettings.DataService.Port = (ushort)FreePort();
                settings.ServerSettings.PrintService.Enabled = true;
                settings.ServerSettings.PrintService.Port = (ushort)FreePort();
                inst.SaveSettings(settings);
                new AppsManager().AddInstance(inst);

                var run = Run("/r", env);

                Assert.Contains("[Fixed] Database manager: Firewall settings", run.Output);
                Assert.Contains("[Fixed] Store: Firewall settings (print server)", run.Output);
                Assert.Contains("[Fixed] Store: Permission to listen to ACL address", run.Output);
                Assert.Contains("[Error] Main: WMI subsystem check", run.Output);
                Assert.Equal(1, run.Code);
                string rules = File.ReadAllText(env["NETFW_RULES_FILE"]);
                Assert.Contains("ZalvaVik_Data_Store_" + inst.Id + "\t6\t" + settings.ServerSettings.DataService.Port, rules);

                var again = Startup.RunProblems(inst.Id, false);
                Assert.All(again.Where(p => p.Name.StartsWith("Firewall") || p.Name.StartsWith("Permission")),
                    p => Assert.Equal(CheckResult.DiagnosticsVerdict.OK, p.CheckResult.ResultVerdict));
                Assert.Equal(4, again.Count(p => p.Name.StartsWith("Firewall") || p.Name.StartsWith("Permission")));
            }
            finally { ClearEnvironment(); }
        }

        // /c /s app= port= makes a localhost certificate through 001's CertMainModule and binds it to the port.
        [Fact]
        public void CertificateSwitchBindsACertificateToThePort()
        {
            var env = Environment();
            try
            {
                var app = Guid.NewGuid();
                int port = FreePort();
                var run = Run("/c /s app=" + app + " port=" + port, env);
                Assert.Equal(0, run.Code);
                var binding = Assert.Single(SslConfigItem.GetApplicationSslItems(app, port, null));
                Assert.Equal(binding.HashString, run.Output.Trim());
            }
            finally { ClearEnvironment(); }
        }

        // Firewall-rule switches; /set_folder_rights without sddl= prints the usage.
        [Fact]
        public void FirewallRuleSwitchesAddAndRemoveTheRule()
        {
            var env = Environment();
            try
            {
                Assert.Equal(0, Run("setfirewallrule=ZalvaVik_Test port=9123", env).Code);
                Assert.Equal(FirewallManager.FirewallCheckResult.RuleCreated, FirewallManager.CheckPort("ZalvaVik_Test", "9123"));
                Assert.Equal(0, Run("removefirewallrule=ZalvaVik_Test", env).Code);
                Assert.Equal(FirewallManager.FirewallCheckResult.AccessDenied, FirewallManager.CheckPort("ZalvaVik_Test", "9123"));

                var rights = Run("/set_folder_rights folder=" + ProgramRunner.TempDir(), env);
                Assert.Equal(1, rights.Code);
                Assert.Contains("Invalid number of parameters!", rights.Output);
            }
            finally { ClearEnvironment(); }
        }

        [Fact]
        public void FirewallRuleOnAnotherPortAndBusyPortAreWarnings()
        {
            Environment();
            try
            {
                FirewallHelper.AllowForDataServer("Store_1", "1000");
                var mismatch = new FirewallProblem("Store_1", 2000, FirewallProblem.PortType.DataServer).Check(null);
                Assert.Equal(CheckResult.DiagnosticsVerdict.Warning, mismatch.ResultVerdict);
                Assert.Contains("Rule exists, but port does not match!", mismatch.Warnings);
                Assert.Equal(CheckResult.DiagnosticsVerdict.Fixed, new FirewallProblem("Store_1", 2000, FirewallProblem.PortType.DataServer).Fix(null).ResultVerdict);
                Assert.Equal(FirewallManager.FirewallCheckResult.AccessDenied, FirewallHelper.CheckForPrintServer("Store_1", "2000"));

                var listener = new TcpListener(IPAddress.Any, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                Assert.Equal(CheckResult.DiagnosticsVerdict.Warning, new PortFreeProblem(port).Check(null).ResultVerdict);
                listener.Stop();
                Assert.Equal(CheckResult.DiagnosticsVerdict.OK, new PortFreeProblem(port).Check(null).ResultVerdict);
                Assert.Equal(CheckResult.DiagnosticsVerdict.Error, new PortFreeProblem(70000).Check(null).ResultVerdict);
            }
            finally { ClearEnvironment(); }
        }
    }
}
