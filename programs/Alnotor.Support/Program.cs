using System;

namespace Alnotor.Support.Program
{
    /// <summary>
    /// Start of Support.exe (the support wizard): App.Main reads /id &lt;base id&gt; and runs the wizard.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Alnotor.ZalvaVik.Desktop.Support.App.Main(args);
        }
    }
}
