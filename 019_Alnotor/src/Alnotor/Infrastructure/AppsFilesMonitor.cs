using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Следит за файлом списка баз и (если задано имя файла настроек) за файлами настроек баз.
    /// Изменения сообщаются не чаще, чем раз в delay миллисекунд: после последнего изменения выжидается delay.
    /// </summary>
    public class AppsFilesMonitor : IDisposable
    {
        readonly string _appsListPath;
        readonly string _settingsFileName;
        readonly int _delay;
        readonly Dictionary<string, FileSystemWatcher> _watchers = new Dictionary<string, FileSystemWatcher>(StringComparer.OrdinalIgnoreCase);
        readonly Timer _timer;
        Action<string, WatcherChangeTypes> _onChanged;
        string _lastFile;
        WatcherChangeTypes _lastChange;

        public AppsFilesMonitor(string appsListPath, string settingsFileName, int delay)
        {
            _appsListPath = appsListPath;
            _settingsFileName = settingsFileName;
            _delay = delay;
            _timer = new Timer(OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        public void SetOnChanged(Action<string, WatcherChangeTypes> onChanged)
        {
            _onChanged = onChanged;
        }

        /// <summary>
        /// Начинает следить за файлом.
        /// </summary>
        public void StartWatcher(string filePath)
        {
            lock (_watchers)
            {
                if (_watchers.ContainsKey(filePath))
                    return;
                string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!Directory.Exists(dir))
                    return;
                FileSystemWatcher w = new FileSystemWatcher(dir, Path.GetFileName(filePath));
                w.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size;
                w.Changed += OnFileEvent;
                w.Created += OnFileEvent;
                w.Deleted += OnFileEvent;
                w.Renamed += OnFileEvent;
                w.EnableRaisingEvents = true;
                _watchers.Add(filePath, w);
            }
        }

        /// <summary>
        /// Следит за списком баз.
        /// </summary>
        public void StartAppsWatcher()
        {
            StartWatcher(_appsListPath);
        }

        public void StopWatchers(List<string> filePaths)
        {
            lock (_watchers)
            {
                foreach (string path in filePaths)
                {
                    FileSystemWatcher w;
                    if (_watchers.TryGetValue(path, out w))
                    {
                        w.Dispose();
                        _watchers.Remove(path);
                    }
                }
            }
        }

        public void StopAllWatchers()
        {
            lock (_watchers)
            {
                StopWatchers(new List<string>(_watchers.Keys));
            }
        }

        /// <summary>
        /// Следит за списком баз и за файлами настроек перечисленных баз.
        /// </summary>
        public void UpdateWatchers(IEnumerable<AppInstance> instances)
        {
            lock (_watchers)
            {
                StopAllWatchers();
                StartAppsWatcher();
                if (!string.IsNullOrEmpty(_settingsFileName))
                {
                    foreach (AppInstance inst in instances)
                    {
                        if (!string.IsNullOrEmpty(inst.Folder))
                            StartWatcher(Path.Combine(inst.Folder, _settingsFileName));
                    }
                }
            }
        }

        void OnFileEvent(object sender, FileSystemEventArgs e)
        {
            _lastFile = e.FullPath;
            _lastChange = e.ChangeType;
            _timer.Change(_delay, Timeout.Infinite);
        }

        void OnTimer(object state)
        {
            Action<string, WatcherChangeTypes> handler = _onChanged;
            if (handler != null)
            {
                try
                {
                    handler(_lastFile, _lastChange);
                }
                catch (Exception err)
                {
                    Log.Write("Ошибка обработки изменения файла " + _lastFile, err);
                }
            }
        }

        public void Dispose()
        {
            StopAllWatchers();
            _timer.Dispose();
        }
    }
}
