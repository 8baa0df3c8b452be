using System;
using System.Windows.Forms;

namespace Alnotor.BS
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // The application exits when MainForm closes.
            Application.Run(new MainForm());
        }
    }
}
