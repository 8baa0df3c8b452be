/*
 * Keeps signing tasks in one process-wide, lock-guarded dictionary keyed by task id, reached
 * through a lazily created singleton. Also adapts ILogger text to the static Log.
 */
using Alnotor.ExtensionServer.v1;
using System.Collections.Generic;

namespace Alnotor.ExtensionServer
{
    public class Logger : ILogger
    {
        public void Write(string text)
        {
            Log.Write(text);
        }
    }

    public class SignedEntityStorageFactory
    {
        private static SignedEntityStorage _instance;
        private static readonly object _instanceLock = new object();

        public static ITaskStorageApi<SignedEntity, string> Instance
        {
            get
            {
                lock (_instanceLock)
                {
                    // The instance is created on first access under the lock, so concurrent first
                    // calls share one instance.
                    _instance = _instance ?? (_instance = new SignedEntityStorage());
                    return _instance;
                }
            }
        }
    }

    public class SignedEntityStorage : ITaskStorageApi<SignedEntity, string>
    {
        private object _lockObj = new object();

        private Dictionary<string, TaskApi<SignedEntity, string>> _dic = new Dictionary<string, TaskApi<SignedEntity, string>>();

        public TaskLifetime Lifetime { get; set; }

        public TaskApi<SignedEntity, string> Add(string taskType, SignedEntity data)
        {
            lock (_lockObj)
            {
                var task = new TaskApi<SignedEntity, string>(taskType, data);
                // The id is a new GUID produced by the TaskApi constructor.
                _dic[task.Id] = task;
                return task;
            }
        }

        public TaskApi<SignedEntity, string> Get(string id)
        {
            lock (_lockObj)
            {
                if (_dic.ContainsKey(id))
                {
                    var task = _dic[id];
                    // With BeforeGetCompleteResult, a finished task (Ready or Error) is removed on
                    // the first Get that sees it and is still returned, so a second Get for the
                    // same id returns null. Unfinished tasks stay. Under other lifetimes, tasks
                    // stay until Remove.
                    if (Lifetime == TaskLifetime.BeforeGetCompleteResult)
                    {
                        if (task.State == TaskState.Ready || task.State == TaskState.Error)
                        {
                            _dic.Remove(id);
                        }
                    }
                    return task;
                }
                return null;
            }
        }

        public bool Remove(string id)
        {
            lock (_lockObj)
            {
                // Returns true only when the id was present.
                if (_dic.ContainsKey(id))
                {
                    return _dic.Remove(id);
                }
                return false;
            }
        }
    }
}
