using System;
using System.Collections.Generic;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Пакетная загрузка данных: начать, передать порции, завершить или отменить
    /// </summary>
    public interface IStorageUploadManager<T>
    {
        void BeginUpload(string key, bool overwrite, bool checkData, bool fullTextSearch, bool async);
        void Upload(string key, T collection);
        void EndUpload(string key, bool overwrite, bool fullTextSearch);
        void ResetUpload(string key);
    }

    /// <summary>
    /// Сеансы пакетной загрузки по ключу: порции копятся в сеансе и применяются при завершении
    /// (с перезаписью - заменяют все данные ключа, без неё - добавляются и заменяют по идентификатору)
    /// </summary>
    public abstract class StorageUploadManager<T, TItem> : IStorageUploadManager<T> where T : IEnumerable<TItem>
    {
        private readonly Dictionary<string, List<TItem>> _sessions = new Dictionary<string, List<TItem>>();

        protected abstract void Apply(string key, List<TItem> items, bool overwrite);

        public void BeginUpload(string key, bool overwrite, bool checkData, bool fullTextSearch, bool async)
        {
            lock (_sessions)
            {
                if (!_sessions.ContainsKey(key ?? ""))
                    _sessions[key ?? ""] = new List<TItem>();
            }
        }

        public void Upload(string key, T collection)
        {
            lock (_sessions)
            {
                List<TItem> items;
                if (!_sessions.TryGetValue(key ?? "", out items))
                    throw new InvalidOperationException("Загрузка '" + key + "' не начата");
                items.AddRange(collection);
            }
        }

        public void EndUpload(string key, bool overwrite, bool fullTextSearch)
        {
            List<TItem> items;
            lock (_sessions)
            {
                if (!_sessions.TryGetValue(key ?? "", out items))
                    return;
                _sessions.Remove(key ?? "");
            }
            Apply(key, items, overwrite);
        }

        public void ResetUpload(string key)
        {
            lock (_sessions)
                _sessions.Remove(key ?? "");
        }
    }
}
