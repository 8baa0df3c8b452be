/*
 * Starts the server admin application as a single instance. The constructor takes a named mutex
 * and sets up logging. When the mutex already existed, the Startup handler looks for another
 * running copy and brings its window forward, shutting this one down if that succeeds. OpenPage
 * launches an executable directly, a non-http path through explorer, or an http address through
 * the shell, and ignores any launch error.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows;
using Alnotor.Infrastructure;
using Alnotor.Requirements; 

namespace Alnotor.ZalvaVik.ServerAdmin
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private Mutex _appMutex;
        private bool _appCreatedNewMutex = false;
        public App() : base()
        {
            _ = LR.Loaded; //кострыль что бы язык проинициализировался

            // With initiallyOwned true, _appCreatedNewMutex becomes true only when no process held
            // this name yet. Keeping the mutex in a field keeps it referenced for the lifetime of
            // the App object.
            _appMutex = new Mutex(true, "Alnotor.ZalvaVik.ServerAdmin-D2D7F906-E7A4-4bf9-8F71-2D8AB4E0A5D6", out _appCreatedNewMutex);
            Startup += App_Startup;
            Log.Initialize(FolderInfo.GetLogFilePath(FolderInfo.LevelType.Server, FolderInfo.LogFunction.ServerMessages), false);
        }
        ~App()
        {
            if (_appMutex != null)
            {
                _appMutex.Close();
                _appMutex = null;
            }
        }

        void App_Startup(object sender, StartupEventArgs e)
        {
            // This is the first instance, so it starts normally.
            if (_appCreatedNewMutex)
            {
                return;
            }

            Process runningProc = Utils.FindRunningProcess();
            if (runningProc == null)
            {
                // No other copy was found, so this instance keeps running.
                return;
            }

            // This instance only shuts down if the other copy's window was actually found and
            // raised; otherwise both keep running.
            if (Utils.OpenStartedMainWindow(runningProc))
            {
                Current.Shutdown();
            }
        }

        /// <summary>
        /// Открывает указанный URL или файл.
        /// </summary>
        public static void OpenPage(string url, string args = "")
        {
            try
            {
                ProcessStartInfo pi = null;
                // The check is case-sensitive and needs no dot, so "notepad.exe" runs with args,
                // while both other branches drop args.
                if (url.EndsWith("exe"))
                {
                    pi = new ProcessStartInfo(url, args);
                }
                else if (!url.StartsWith("http"))
                {
                    // Quoting keeps a path with spaces as a single explorer argument.
                    url = "\"" + url + '"';
                    pi = new ProcessStartInfo("explorer.exe", url);
                }
                else
                {
                    pi = new ProcessStartInfo(url);
                }
                Process.Start(pi);
            }
            catch
            {
            }
        }
    }
}
