/*
 * Starts the license manager: sets up logging and assembly resolution, reads the command line,
 * makes sure an application instance is chosen, then shows the WPF wizard or the WinForms main
 * form. The chosen instance is shared state: setting CurrentInstance also sets the instance's log
 * file and the licensing view, and the lazily built Connector uses its connection string. Nothing
 * runs if no instance is chosen from the arguments or the selection dialog.
 */
using System;
using System.Windows.Forms;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Alnotor;
using Alnotor.Common;

namespace Alnotor.Licensing.LM
{
    static class Program
    {
        static AppInstance currentInstance;
        public static StorageConnector sc = null;
        
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The log is set up first so that anything later in startup, including assembly
            // resolution, can be logged.
            Alnotor.Log.Initialize(FolderInfo.GetLogFilePath(FolderInfo.LevelType.Global, FolderInfo.LogFunction.Wizard));

            AssemblyAllPathsResolver.Register();

            bool defaultMode = false;

            // Arguments are lower-cased for matching, with or without a leading slash, but the id
            // value after "id" is read with its original case.
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i].ToLower();

                if (arg == "/id" || arg == "id")
                {
                    // Skips past the id value so the loop does not treat it as another switch.
                    i++;
                    string id = args[i];
                    AppInstance inst = new AppsManager().FindById(id);
                    CurrentInstance = inst;
                    // The null-conditional allows an id that matches no instance, which leaves the
                    // product name null and the instance unset.
                    LicenseWizardState.CurrentProductName = inst?.AppName;                        
                }

                if (arg == "/nowizard" || arg == "nowizard")
                {
                    defaultMode = true;
                }
                
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The selection dialog appears only when no valid id was given on the command line.
            if (currentInstance == null)
            {
                SelectInstance();
            }
            
            // Main checks the field again rather than the return value of SelectInstance, so a
            // dialog closed without a choice ends the program.
            if (currentInstance != null)
            {
                if (defaultMode)
                {

                    LicenseWizardState.ActionMode = LicenseActionMode.Default;

                    RunMainForm();

                }
                else
                {
                    RunWizard();
                }

            }

        }

        // Мастер (WPF) - в отдельном методе: Main компилируется целиком, и с /nowizard окна WPF не загружаются.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RunWizard()
        {
            LicenseWizard wiz = new LicenseWizard(IntPtr.Zero, null);
                    
            wiz.ShowDialog();

            // The wizard can hand over to the main form by leaving ActionMode at DefaultMode; the
            // mode is reset to Default before the form opens.
            if (LicenseWizardState.ActionMode == LicenseActionMode.DefaultMode)
            {
                LicenseWizardState.ActionMode = LicenseActionMode.Default;
                RunMainForm();
            }
        }

        static void RunMainForm()
        {
            Application.Run(new MainForm()); 

        }

        /// <summary>
        /// Returns true only when the dialog ends with a selected instance, which is then stored
        /// through the CurrentInstance setter.
        /// </summary>
        static bool SelectInstance()
        {
            bool selected_exists = false;

            AppSelectForm frmAppSelect = new AppSelectForm();
            frmAppSelect.ShowDialog();

            if (frmAppSelect.SelectedAppInstance != null)
            {
                CurrentInstance = frmAppSelect.SelectedAppInstance;
                selected_exists = true;
            }

            return selected_exists;
        }


        

        public static AppInstance CurrentInstance
        {
            set
            {
                currentInstance = value;
                
                // The per-instance log path is set only for a non-null value, while the licensing
                // view always receives the value, null included.
                if (value != null)
                {
                    Alnotor.Log.SecondFilePath = FolderInfo.GetLogFilePath(FolderInfo.LevelType.Local, FolderInfo.LogFunction.Wizard, "", currentInstance);
                }

                Alnotor.Licensing.LM.LicensingView.instance = currentInstance;
            }
            get
            {
                return currentInstance;
            }
        }

        public static StorageConnector Connector
        {
            get
            {
                // The connector is built on first use and kept in the static field sc for the rest
                // of the run.
                if (sc == null)
                {
                    sc = new StorageConnector(false);
                    if (CurrentInstance != null)
                    {
                        sc.SelectCurrentApp(CurrentInstance.ConnectionString);
                    }
                }

                // Covers a connector created before any instance was chosen: once CurrentAppId is
                // empty and an instance exists, the app is selected on the next access.
                if (string.IsNullOrEmpty(sc.CurrentAppId) && CurrentInstance != null) 
                {
                    sc.SelectCurrentApp(CurrentInstance.ConnectionString);
                }

                return sc;
            }
        }

        public static string CurrentDeviceCode { get; set; }
        /// <summary>
        /// Recomputed from CurrentDeviceCode on every read, so it always follows the latest value.
        /// </summary>
        public static string CurrentDeviceCleanedCode => DeviceIdHelper.CleanAndNormalizeDeviceId(CurrentDeviceCode);
    }

    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Walks up the visual tree to find the object, of the specified type, that is the closest parent of current object. 
        /// </summary>
        /// <typeparam name="T">Имя типа объекта, который нам нужен.</typeparam>
        /// <param name="child">Текущий объект. Поиск начнется с его родителей.</param>
        /// <returns>Ближайший родительский объект или null, если родительских объектов нужно типа не найдено.</returns>
        public static T GetVisualParent<T>(this System.Windows.DependencyObject child) where T : System.Windows.Media.Visual
        {
            // The starting object is tested first, so if it is already of type T it is returned
            // itself; the result is null when the tree top is reached without a match.
            while ((child != null) && !(child is T))
            {
                child = System.Windows.Media.VisualTreeHelper.GetParent(child);
            }
            return child as T;
        }
    }
}
