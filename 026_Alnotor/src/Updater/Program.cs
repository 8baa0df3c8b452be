/*
 * Waits for a given process to exit, then installs updated files: each file in the updater's own
 * folder whose name starts with an underscore is copied over the same name without it and removed.
 * It optionally starts a program afterwards. Arguments are the process id and an optional file to
 * start.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.IO;

namespace Updater
{
    class Program
    {
        // Аргументы: ID процесса [имя файла для запуска]
        static void Main(string[] args)
        {
            // The log path is relative, so the file lands in the current working directory.
            Alnotor.Log.Initialize("update");

            if (args.Length != 1 && args.Length != 2)
            {
                Console.WriteLine("updater.exe <ID процесса> [Имя файла для запуска]");
                return;
            }

            int pid = 0;
            try
            {
                // A non-numeric id is logged and ends the run; an id of 0 skips waiting entirely.
                pid = int.Parse(args[0]);
            }
            catch (Exception ex)
            {
                string strErr = "Неправильный ID процесса: " + args[0];
                Alnotor.Log.Write(strErr, ex);
                Console.WriteLine(strErr);
                return;
            }

            string runFilePath = null;
            if (args.Length == 2)
                runFilePath = args[1];

            if (pid != 0)
            {
                try
                {
                    // GetProcessById throws when no such process exists; that is logged and the
                    // update proceeds anyway.
                    Process proc = Process.GetProcessById(pid);
                    if (proc != null)
                    {
                        Alnotor.Log.Write("Wait for process terminate: " + pid.ToString());
                        Console.WriteLine("Ждем завершения процесса {0}...", pid.ToString());
                        proc.WaitForExit();
                        while (!proc.HasExited) // Mono returns from WaitForExit at once for a process it did not start
                            System.Threading.Thread.Sleep(100);
                    }
                }
                catch (Exception ex)
                {
                    Alnotor.Log.Write("Wait for process failed", ex);
                }
            }

            string pathCurExe = Assembly.GetExecutingAssembly().Location;
            string pathRoot = Path.GetDirectoryName(pathCurExe);

            // For example "_app.exe" is copied to "app.exe"; any exception in this loop is
            // uncaught and ends the update part-way.
            string[] newFiles = Directory.GetFiles(pathRoot, "_*");
            foreach (string tempPath in newFiles)
            {
                string filePath = Path.Combine(Path.GetDirectoryName(tempPath), Path.GetFileName(tempPath).Substring(1));
                if (File.Exists(filePath))
                    File.Delete(filePath);

                Console.WriteLine("Копируем {0} в {1}", tempPath, filePath);
                Alnotor.Log.Write("Copy from " + tempPath + " to " + filePath);
                File.Copy(tempPath, filePath, true);
                File.Delete(tempPath);
            }

            if (!string.IsNullOrEmpty(runFilePath))
            {
                // A relative run path is resolved against the updater's folder, not the working
                // directory.
                if (!Path.IsPathRooted(runFilePath))
                    runFilePath = Path.Combine(pathRoot, runFilePath);
                Process.Start(runFilePath, null);
            }
        }
    }
}
