using System;
using System.Collections.Generic;
using System.Threading;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Блокировки записи документов по идентификатору. Блокировку может снять другой поток
    /// (снятие приходит отдельным запросом или по таймеру).
    /// </summary>
    public class DocumentWriteLocker
    {
        private readonly Dictionary<string, SemaphoreSlim> _locks = new Dictionary<string, SemaphoreSlim>();

        private SemaphoreSlim GetLock(string id)
        {
            lock (_locks)
            {
                SemaphoreSlim result;
                if (!_locks.TryGetValue(id ?? "", out result))
                {
                    result = new SemaphoreSlim(1, 1);
                    _locks[id ?? ""] = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Ждёт освобождения документа не дольше timeout мс и блокирует его
        /// </summary>
        public void WriteLock(string id, int timeout)
        {
            if (!GetLock(id).Wait(timeout))
                throw new TimeoutException("Документ '" + id + "' заблокирован");
        }

        /// <summary>
        /// Снимает блокировку документа (без блокировки ничего не делает)
        /// </summary>
        public void WriteUnLock(string id)
        {
            var sem = GetLock(id);
            lock (sem)
            {
                if (sem.CurrentCount == 0)
                    sem.Release();
            }
        }

        /// <summary>
        /// Документ заблокирован
        /// </summary>
        public bool IsLocked(string id)
        {
            return GetLock(id).CurrentCount == 0;
        }
    }
}
