using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Alnotor.Connectivity.CloudLite
{
    /// <summary>
    /// Блокировка файла или папки; снимается Dispose
    /// </summary>
    public interface IFileLocker : IDisposable
    {
    }

    public interface IFileLockHolder
    {
        /// <summary>
        /// Ждёт, пока путь освободится, и блокирует его
        /// </summary>
        IFileLocker LockFile(string path);
    }

    /// <summary>
    /// Блокировки путей внутри процесса: один поток на путь
    /// </summary>
    public class FileLockHolder : IFileLockHolder
    {
        private readonly Dictionary<string, object> _locks = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public IFileLocker LockFile(string path)
        {
            object lockObject;
            lock (_locks)
            {
                string key = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
                if (!_locks.TryGetValue(key, out lockObject))
                    _locks[key] = lockObject = new object();
            }
            Monitor.Enter(lockObject);
            return new FileLocker(lockObject);
        }

        private class FileLocker : IFileLocker
        {
            private object _lockObject;

            public FileLocker(object lockObject)
            {
                _lockObject = lockObject;
            }

            public void Dispose()
            {
                if (_lockObject != null)
                {
                    Monitor.Exit(_lockObject);
                    _lockObject = null;
                }
            }
        }
    }
}
