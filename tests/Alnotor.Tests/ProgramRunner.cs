using System;
using System.Diagnostics;
using System.IO;

namespace Alnotor.Tests
{
    /// <summary>Starts a program of the build as its user does: mono Program.exe args.</summary>
    static class ProgramRunner
    {
        public static string Dir => AppDomain.CurrentDomain.BaseDirectory;

        public static (int Code, string Output) Run(string exe, string args, Action<ProcessStartInfo> setup = null, int timeoutMs = 60000)
        {
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            setup?.Invoke(psi);
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(timeoutMs)) { p.Kill(); throw new TimeoutException(exe); }
                return (p.ExitCode, output + err.Result);
            }
        }

        public static bool WaitFor(Func<bool> condition, int timeoutMs = 30000)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                if (condition()) return true;
                System.Threading.Thread.Sleep(100);
            }
            return condition();
        }

        public static string TempDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "alnotor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
