using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Alnotor.Tests.Misc
{
    /// <summary>Starts a stand-in server of stubs/ on a free loopback port; Dispose stops it.</summary>
    sealed class StubServer : IDisposable
    {
        readonly Process _process;
        public int Port { get; }

        public StubServer(string name, string args = "")
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start(); Port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            string exe = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../stubs", name, "bin/Debug", name + ".exe"));
            _process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + args) { UseShellExecute = false, RedirectStandardOutput = true });
            if (_process.StandardOutput.ReadLine() != "listening") throw new InvalidOperationException(name + " did not start");
        }

        public void Dispose() { if (!_process.HasExited) _process.Kill(); }
    }
}
