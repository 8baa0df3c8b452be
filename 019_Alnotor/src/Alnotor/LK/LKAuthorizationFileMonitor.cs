using System;
using System.IO;

namespace Alnotor.LK
{
    /// <summary>
    /// Следит за файлом входа в личный кабинет (LKConnectionSettings.AuthorizationFilePath):
    /// событие AuthorizationFileChanged - файл создан или изменён (например, входом в другой программе).
    /// </summary>
    public static class LKAuthorizationFileMonitor
    {
        static FileSystemWatcher _watcher;
        static event Action _changed;

        public static event Action AuthorizationFileChanged
        {
            add
            {
                lock (typeof(LKAuthorizationFileMonitor))
                {
                    _changed += value;
                    StartWatcher();
                }
            }
            remove
            {
                lock (typeof(LKAuthorizationFileMonitor))
                {
                    _changed -= value;
                }
            }
        }

        static void StartWatcher()
        {
            if (_watcher != null)
                return;
            string path = LKConnectionSettings.AuthorizationFilePath;
            string dir = Path.GetDirectoryName(path);
            try
            {
                Directory.CreateDirectory(dir);
                _watcher = new FileSystemWatcher(dir, Path.GetFileName(path));
                _watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size;
                _watcher.Changed += OnFileEvent;
                _watcher.Created += OnFileEvent;
                _watcher.Renamed += OnFileEvent;
                _watcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                _watcher = null;
                Log.Write("LKAuthorizationFileMonitor", ex);
            }
        }

        static void OnFileEvent(object sender, FileSystemEventArgs e)
        {
            Action handler = _changed;
            if (handler != null)
                handler();
        }
    }
}
