using System.Diagnostics;
using System.IO;
using Xunit;

namespace Alnotor.Tests.Programs
{
    /// <summary>026: Updater &lt;pid&gt; [file] waits, replaces the _files and starts the file; bad arguments print the usage.</summary>
    public class UpdaterTests
    {
        static string CopyUpdater(string dir)
        {
            foreach (var name in new[] { "Updater.exe", "Alnotor.dll" })
                File.Copy(Path.Combine(ProgramRunner.Dir, name), Path.Combine(dir, name));
            return Path.Combine(dir, "Updater.exe");
        }

        [Fact]
        public void ReplacesStagedFilesAfterTheProcessEndsAndStartsTheFile()
        {
            string dir = ProgramRunner.TempDir();
            string exe = CopyUpdater(dir);
            File.WriteAllText(Path.Combine(dir, "data.txt"), "old");
            File.WriteAllText(Path.Combine(dir, "_data.txt"), "new");
            File.WriteAllText(Path.Combine(dir, "run.sh"), "#!/bin/sh\necho started > \"$(dirname \"$0\")/started.txt\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(dir, "run.sh") + "\"").WaitForExit();
            var waited = Process.Start("sleep", "2");

            var result = ProgramRunner.Run(exe, waited.Id + " run.sh");

            Assert.True(waited.HasExited, result.Output + File.ReadAllText(Path.Combine(dir, "update")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "data.txt")));
            Assert.False(File.Exists(Path.Combine(dir, "_data.txt")));
            Assert.True(ProgramRunner.WaitFor(() => File.Exists(Path.Combine(dir, "started.txt"))), result.Output);
            Assert.Contains("Copy from", File.ReadAllText(Path.Combine(dir, "update")));
        }

        [Fact]
        public void WrongArgumentsPrintTheUsageOnce()
        {
            string exe = CopyUpdater(ProgramRunner.TempDir());
            var none = ProgramRunner.Run(exe, "");
            var bad = ProgramRunner.Run(exe, "notanumber");

            Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(none.Output, "updater.exe <").Count);
            Assert.Contains("notanumber", bad.Output);
        }
    }
}
