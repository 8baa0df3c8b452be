using System;
using System.IO;
using System.Linq;
using Alnotor.Infrastructure;
using Alnotor.Requirements.GUI;
using Alnotor.Requirements.Problems;
using Xunit;

namespace Alnotor.Tests.Support
{
    /// <summary>The wizard's diagnostics for one database (DiagnosticsSupportPage: 023's problems of the main server and of
    /// that database, each fixed as ProblemsViewModel's fix command does, then the verdict the page hands on), on a platform
    /// folder and firewall rule table made for the run.</summary>
    public class SupportDiagnosticsTests
    {
        static AppInstance ServerDatabase(string platform, string name, int port)
        {
            var inst = new AppInstance { Name = name, AppId = "RetailMini", Folder = Path.Combine(platform, "Bases", name) };
            var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings(), ServerAppInstanceId = inst.Id };
            settings.ServerSettings.DataService.Enabled = true;
            settings.ServerSettings.DataService.Port = (ushort)port;
            inst.SaveSettings(settings);
            new AppsManager().AddInstance(inst);
            return inst;
        }

        [Fact]
        public void DiagnosticsFixTheChosenDatabaseOnly()
        {
            string dir = ProgramRunner.TempDir();
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(dir, "platform"));
            Environment.SetEnvironmentVariable("NETFW_RULES_FILE", Path.Combine(dir, "firewall.txt"));
            Environment.SetEnvironmentVariable("HTTPSYS_CONFIG_DIR", Path.Combine(dir, "http.sys"));
            try
            {
                var chosen = ServerDatabase(Path.Combine(dir, "platform"), "Store", 18001);
                var other = ServerDatabase(Path.Combine(dir, "platform"), "Depot", 18002);

                var list = ProblemsFactory.GetBaseAndCommonProblemsWrappers(chosen.Id);
                Assert.Contains(list, p => p.Group == "Store");
                Assert.DoesNotContain(list, p => p.Group == "Depot");
                foreach (var problem in list.Where(p => p.IsChecked))
                    problem.Fix(true);

                Assert.Equal(CheckResult.DiagnosticsVerdict.WarningOrError, new ProblemsViewModel(list).DiagnosticsVerdict);   // WMI cannot be checked here
                string rules = File.ReadAllText(Path.Combine(dir, "firewall.txt"));
                Assert.Contains("ZalvaVik_Data_Store_" + chosen.Id + "\t6\t18001", rules);
                Assert.DoesNotContain(other.Id, rules);
            }
            finally
            {
                Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);
                Environment.SetEnvironmentVariable("NETFW_RULES_FILE", null);
                Environment.SetEnvironmentVariable("HTTPSYS_CONFIG_DIR", null);
            }
        }
    }
}
