/*
 * Entry point of the wizard program: it parses command-line switches into static flags, resolves
 * which installed application instance to work on, and then shows the wizard form. The Instance
 * property resolves the instance lazily. It tries an explicit ID, then a single installed
 * instance, then the folder this program runs from, and finally a selection dialog. If nothing is
 * chosen, Main returns without showing the wizard. With /fromdesktop the wizard opens as a modal
 * dialog owned by a running desktop process's main window, when that process is found.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Alnotor;
using Alnotor.Collections;
using Alnotor.Infrastructure;

namespace PrinterSetup.InstallWizard
{
    static class Program
    {
        static AppInstance instance;
        /// <summary>
        /// Adapts a raw window handle to IWin32Window, so another process's window can be passed to
        /// ShowDialog as the owner.
        /// </summary>
        class Wrapper : IWin32Window
        {
            public Wrapper(IntPtr handle)
            {
                Handle = handle;
            }
            public IntPtr Handle { get; private set; }
        }

        public static string ArgumentsAppInstanceId { get; set; }

        public static bool UpdateMode { get; private set; }

        public static bool SupportPageStart { get; private set; }

        [STAThread]
        static void Main(string[] args)
        {
            var loaded = LR.Loaded;

            bool fromDesktop = false;
            // Switches are matched case-insensitively by prefix, so "/UPDATE=1" also sets
            // UpdateMode; unrecognized arguments are ignored.
            for (int i = 0; i < args.Length; i++)
            {
                if (!string.IsNullOrEmpty(args[i]))
                {
                    // The exact "/id" test comes before the prefix test, so "/id" takes the next
                    // argument trimmed of spaces and quotes. The loop does not skip that value, so
                    // it is checked as a switch on the next pass.
                    if (args[i].ToLower() == "/id")
                    {
                        if (i == args.Length - 1)
                            break;
                        ArgumentsAppInstanceId = args[i + 1].Trim(new[] { ' ', '"', '\'' });
                    }
                    else if (args[i].ToLower().StartsWith("/id"))
                    {
                        // In the joined form, such as "/idABC", the ID is everything after the
                        // first three characters, keeps its casing and is not trimmed.
                        ArgumentsAppInstanceId = args[i].Substring(3);
                    }
                    else if (args[i].ToLower().StartsWith("/update"))
                    {
                        UpdateMode = true;
                    }
                    else if (args[i].ToLower().StartsWith("/supportpage"))
                    {
                        SupportPageStart = true;
                    }
                    else if (args[i].ToLower().StartsWith("/fromdesktop"))
                    {
                        fromDesktop = true;
                    }
                }
            }

            // This must run before any window is created, and the Instance lookup below can show a
            // selection form.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Reading Instance runs the search. Null means the dialog was cancelled or the lookup
            // threw, so nothing is shown.
            if (Instance == null)
            {
                return;
            }

            if (!fromDesktop)
            {
                Application.Run(global::InstallWizard.SampleWizard.SampleWizard.Instance);
            }
            else
            {              
                // Only the first process with this exact name is used, and its main window becomes
                // the wizard's owner.
                var desktop = Process.GetProcesses().Where(x => x.ProcessName == "Alnotor.ZalvaVik.DesktopMain").FirstOrDefault();
                if (desktop != null)
                {
                    Wrapper parent = new Wrapper(desktop.MainWindowHandle);
                    global::InstallWizard.SampleWizard.SampleWizard.Instance.ShowDialog(parent);
                }
                else
                {
                    Application.Run(global::InstallWizard.SampleWizard.SampleWizard.Instance);
                }
            }
        }

        public static AppInstance Instance
        {
            get
            {
                // A null result is not cached, so each later read repeats the search and may show
                // the selection form again.
                if (instance == null)
                {
                    instance = SearchAppInstance();
                }
                return instance;
            }
            set { instance = value; }
        }

        public static string BaseDirectory
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        static AppInstance SearchAppInstance()
        {
            try
            {
                AppsManager manager = new AppsManager();
                AppInstanceCollection collection = manager.GetAppInstances(true);

                // If an ID is given but not found, the single-instance shortcut is skipped and the
                // search moves on to the folder match.
                if (!string.IsNullOrEmpty(ArgumentsAppInstanceId))
                {
                    AppInstance selectedInstance = collection.FindById(ArgumentsAppInstanceId);
                    if (selectedInstance != null)
                    {
                        return selectedInstance;
                    }
                }
                else
                {
                    if (collection.Count == 1)
                    {
                        return collection[0];
                    }
                }

                // Matches an instance against this program's base directory, using a freshly
                // fetched instance list.
                AppInstance ai = manager.GetAppInstances(true).FindByFolder(BaseDirectory, true);
                if (ai != null)
                {
                    return ai;
                }

                AppSelectForm selectForm = new AppSelectForm();
                if (selectForm.ShowDialog() == DialogResult.OK)
                {
                    return selectForm.SelectedAppInstance;
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // Any exception during the search is swallowed and treated as "no instance", which
                // makes Main exit.
                return null;
            }
        }
    }
}
