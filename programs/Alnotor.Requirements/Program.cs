using System;

namespace Alnotor.Requirements.Program
{
    /// <summary>
    /// Start of Alnotor.Requirements.exe: Startup.Main parses the switches and runs the chosen mode.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            return Startup.Main(args);
        }
    }
}
