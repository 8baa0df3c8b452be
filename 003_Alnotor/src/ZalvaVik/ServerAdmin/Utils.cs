/*
 * Helpers for detecting an already running copy of the admin application, raising its window, and
 * launching files. FindRunningProcess scans every process for another one whose main module name
 * contains this assembly's name. OpenStartedMainWindow then finds the window by its translated
 * title and shows it in front. The thread-window enumeration pair shares the static
 * _foundedMainWindowPtr: EnumCheckProc stores the first matching handle, and
 * EnumerateProcessWindowHandles stops walking threads once it is non-zero.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace Alnotor.ZalvaVik.ServerAdmin
{
    public class Utils
    {
        #region Args

        /// <summary>
        /// Written only by EnumCheckProc and never reset here, so after the first match every later
        /// enumeration stops after its first thread.
        /// </summary>
        private static IntPtr _foundedMainWindowPtr = IntPtr.Zero;

        #endregion //Args

        #region DLL

        [DllImport("user32.dll", SetLastError=true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Callback for EnumThreadWindows: returning true continues the enumeration, false stops
        /// it.
        /// </summary>
        private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        static extern bool EnumThreadWindows(int dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

        // Get Windows text method
        [DllImport("user32.dll")]
        static extern int GetWindowText(IntPtr hWnd,  StringBuilder text, int count);

        #endregion //DLL

        #region Public method

        /// <summary>
        /// Открывает указанный URL или файл.
        /// </summary>
        public static void OpenPage(string url, string args = "")
        {
            try
            {
                ProcessStartInfo pi = null;
                // Case-sensitive suffix test, so "notepad.exe" with a file argument runs directly;
                // everything else, http addresses included, goes through explorer.
                if (url.EndsWith("exe"))
                {
                    pi = new ProcessStartInfo(url, args); 
                }
                else
                {
                    // Quotes are added only where missing, so C:\Logs\a b.txt becomes "C:\Logs\a
                    // b.txt" and an already quoted path is not double-quoted.
                    if (!url.StartsWith("\""))
                    {
                        url = "\"" + url;
                    }
                    if (!url.EndsWith("\""))
                    {
                        url += "\"";
                    }
                    pi = new ProcessStartInfo("explorer.exe", url);
                }
                Process.Start(pi);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ищет другой запущенный экземпляр этого приложения.
        /// </summary>
        public static Process FindRunningProcess()
        {
            // Each Process object holds native resources, so every one except the match is
            // disposed in the finally block.
            Process[] processlist = Process.GetProcesses();
            Process proc = Process.GetCurrentProcess();
            string appName = typeof(Utils).Assembly.GetName().Name;
            Process found = null;
            foreach (Process tempProcess in processlist)
            {
                try
                {
                    // After a match, the remaining iterations skip straight to finally, so they
                    // are still disposed.
                    if (found != null)
                    {
                        continue;
                    }
                    // Reading MainModule can throw for processes that cannot be inspected; the
                    // empty catch just skips them.
                    if (tempProcess.MainModule == null)
                    {
                        continue;
                    }
                    if (tempProcess.Id == proc.Id)
                    {
                        continue;
                    }
                    if (!String.IsNullOrEmpty(tempProcess.MainModule.ModuleName))
                    {
                        // Ordinal, case-sensitive substring test: for an assembly named Foo, a
                        // module named Foo.exe matches.
                        if (tempProcess.MainModule.ModuleName.IndexOf(appName) >= 0)
                        {
                            found = tempProcess;
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The matched process is not disposed here; the caller receives it and owns
                    // it.
                    if (!ReferenceEquals(tempProcess, found))
                    {
                        tempProcess.Dispose();
                    }
                }
            }
            proc.Dispose();
            return found;
        }

        private static void EnumerateProcessWindowHandles(Process proc, EnumThreadDelegate visitFunc)
        {
            foreach (ProcessThread thread in proc.Threads)
            {
                // Windows calls visitFunc for each top-level window of this thread until it
                // returns false.
                EnumThreadWindows(thread.Id, visitFunc, IntPtr.Zero);
                if (_foundedMainWindowPtr != IntPtr.Zero)
                {
                    return; // Found the main window pointer
                }
            }
        }

        private static bool EnumCheckProc(IntPtr hWnd, IntPtr lParam)
        {
            Log.Write(hWnd.ToString());
            StringBuilder sb = new StringBuilder(128);
            // The title is cut to at most 127 characters by the 128-character buffer.
            GetWindowText(hWnd, sb, sb.Capacity);
            // The title is compared with the translated caption, so the match follows the current
            // UI language.
            if (sb.ToString().IndexOf(MultiLang.TR.TKTranslate("ARw6ug-53/ Administering ZalvaVik servers")) >= 0)
            {
                _foundedMainWindowPtr = hWnd;
                // stop the enumeration
                return false; // We found it, not need to continue
            }
            return true;  // continue enumeration
        }

        /// <summary>
        /// Открыть окно запущенного процесса и вывести его в начало. Если не запущен, то вернуть false.
        /// </summary>
        public static bool OpenStartedMainWindow(Process proc)
        {
            // A null class name matches any top-level window whose title equals the translated
            // caption exactly.
            IntPtr hWnd = FindWindow(null, MultiLang.TR.TKTranslate("ARw6ug-53/ Administering ZalvaVik servers"));
            if (hWnd == IntPtr.Zero)
            {
                return false;
            }
            ShowWindow(hWnd, 3);
            // Raising the window after showing it brings the existing copy to the front for the
            // user.
            SetForegroundWindow(hWnd);
            return true;
        }

        #endregion //Public method
    }
}
