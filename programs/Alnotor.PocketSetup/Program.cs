using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Alnotor.PocketSetup
{
    /// <summary>
    /// Start of the handheld installer: "Setup.exe" with no argument lists the configurations beside
    /// the program (Mode.Common); "Setup.exe <mode> <path>" starts with an instance id (AppId), a
    /// configuration folder (Folder) or a server address (LocalServer).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Mode mode = Mode.Common;
            string path = "";
            if (args.Length > 0 && !Enum.TryParse(args[0], true, out mode))
                mode = Mode.Unknown;
            if (args.Length > 1)
                path = args[1];

            Log.Initialize(Path.Combine(Path.GetTempPath(), "Alnotor.PocketSetup.log"));
            Application.EnableVisualStyles();
            var form = new MainFormAdb(path, mode);
            // The form starts its work on its first activation (later ones do nothing). Windows activates
            // a newly shown window; under Mono nothing may (no window manager, or one that makes the form
            // active without raising Activated), so the start raises it then.
            form.Shown += (s, e) =>
                typeof(Form).GetMethod("OnActivated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { EventArgs.Empty });
            Application.Run(form);
        }
    }
}
