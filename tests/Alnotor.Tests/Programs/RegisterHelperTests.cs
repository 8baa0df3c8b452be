using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace Alnotor.Tests.Programs
{
    [ComVisible(true), ProgId("AlnotorTests.Registered")]
    public class ComRegisteredSample { }

    [ComVisible(true), ProgId("AlnotorTests.RegisteredOther")]
    public class ComRegisteredOtherSample { }

    /// <summary>005: SetupProject.Register.x64 -install / -uninstall through the regasm stand-in.</summary>
    public class RegisterHelperTests
    {
        [Fact]
        public void InstallThenUninstallRegistersAndRemovesTheAssembly()
        {
            string dir = ProgramRunner.TempDir();
            string registry = Path.Combine(dir, "registry.txt");
            string exe = Path.Combine(ProgramRunner.Dir, "SetupProject.Register.x64.exe");
            string dll = typeof(ComRegisteredSample).Assembly.Location;

            ProgramRunner.Run(exe, "-install \"" + dll + "\"", psi => psi.EnvironmentVariables["REGASM_REGISTRY"] = registry);
            Assert.True(ProgramRunner.WaitFor(() => File.Exists(registry) && File.ReadAllText(registry).Contains("AlnotorTests.Registered")));
            Assert.Contains(new System.Uri(dll).AbsoluteUri, File.ReadAllText(registry));
            // classes without [Guid] get CLSIDs of their own
            var classIds = File.ReadAllLines(registry).Where(l => l.Contains("AlnotorTests.Registered")).Select(l => l.Split('\t')[2]).ToList();
            Assert.Equal(2, classIds.Distinct().Count());
            Assert.DoesNotContain(Guid.Empty.ToString("B").ToUpperInvariant(), classIds);

            ProgramRunner.Run(exe, "-uninstall \"" + dll + "\"", psi => psi.EnvironmentVariables["REGASM_REGISTRY"] = registry);
            Assert.True(ProgramRunner.WaitFor(() => !File.ReadAllText(registry).Contains("AlnotorTests.Registered")));
        }
    }
}
