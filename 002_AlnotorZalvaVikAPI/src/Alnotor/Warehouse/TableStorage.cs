using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Строки справочников базы: по файлу на таблицу в папке Tables
    /// </summary>
    public static class TableStorage
    {
        private const string Folder = "Tables";
        private static readonly Dictionary<string, DocumentTable> _tables = new Dictionary<string, DocumentTable>(StringComparer.OrdinalIgnoreCase);

        private static string GetFile(string name)
        {
            return Path.Combine(Folder, StorageManager.ToFileName(name));
        }

        internal static void Clear()
        {
            lock (_tables)
                _tables.Clear();
        }

        /// <summary>
        /// Таблица по имени, null - нет такой таблицы в конфигурации
        /// </summary>
        public static DocumentTable GetTableByName(string name)
        {
            var info = Environment.Instance.Tables.FindByName(name);
            if (info == null)
                return null;
            lock (_tables)
            {
                DocumentTable table;
                if (!_tables.TryGetValue(info.Name, out table))
                {
                    table = new DocumentTable { Name = info.Name, Info = info };
                    var rows = StorageManager.ReadFile<RowCollection>(GetFile(info.Name));
                    if (rows != null)
                        table.Rows = rows;
                    _tables[info.Name] = table;
                }
                return table;
            }
        }

        /// <summary>
        /// Таблица по идентификатору описания (Uni), null - нет такой таблицы
        /// </summary>
        public static DocumentTable GetTableByUni(string uni)
        {
            var info = Environment.Instance.Tables.FindByUni(uni);
            return info == null ? null : GetTableByName(info.Name);
        }

        /// <summary>
        /// Записывает таблицу в базу
        /// </summary>
        public static void SetTable(DocumentTable table)
        {
            lock (_tables)
            {
                _tables[table.Name] = table;
                StorageManager.WriteFile(GetFile(table.Name), table.Rows);
            }
        }

        /// <summary>
        /// Удаляет таблицу из базы
        /// </summary>
        public static void RemoveTable(DocumentTable table)
        {
            lock (_tables)
            {
                _tables.Remove(table.Name);
                StorageManager.DeleteFile(GetFile(table.Name));
            }
        }
    }

    /// <summary>
    /// Загрузка и изменение строк справочников; ключ загрузки - имя таблицы. Без перезаписи
    /// загруженная строка обновляет заданные поля строки с тем же Uid.
    /// </summary>
    public class TablesManager : StorageUploadManager<RowCollection, Row>
    {
        // Таблицы, за изменением которых следят (нарезка таблицы): true - таблица изменилась после начала
        private readonly Dictionary<string, bool> _checkChanges = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Начинает следить за изменением таблицы
        /// </summary>
        public void BeginCheckChangesStarted(string name)
        {
            lock (_checkChanges)
                _checkChanges[name] = false;
        }

        public void EndCheckChangesStarted(string name)
        {
            lock (_checkChanges)
                _checkChanges.Remove(name);
        }

        /// <summary>
        /// Началось ли изменение таблицы после BeginCheckChangesStarted
        /// </summary>
        public bool IsChangesStarted(string name)
        {
            lock (_checkChanges)
            {
                bool started;
                return _checkChanges.TryGetValue(name, out started) && started;
            }
        }

        private static DocumentTable GetTable(string name)
        {
            var table = TableStorage.GetTableByName(name);
            if (table == null)
                throw new KeyNotFoundException(string.Format("Таблица'{0}' не существует!", name));
            return table;
        }

        public IQueryable<Row> GetRowsQueryable(string name)
        {
            var table = GetTable(name);
            lock (table)
                return table.Rows.ToList().AsQueryable();
        }

        public Row GetRowByUid(string name, string uid)
        {
            var table = GetTable(name);
            lock (table)
                return table.Rows.FindByUid(uid);
        }

        public void RemoveByKey(string name, string[] uids)
        {
            var table = GetTable(name);
            lock (table)
            {
                foreach (var row in table.Rows.Where(r => uids.Contains(r.Uid)).ToList())
                    table.Rows.Remove(row);
                TableStorage.SetTable(table);
            }
        }

        protected override void Apply(string key, List<Row> items, bool overwrite)
        {
            var table = GetTable(key);
            lock (_checkChanges)
            {
                if (_checkChanges.ContainsKey(key))
                    _checkChanges[key] = true;
            }
            lock (table)
            {
                if (overwrite)
                    table.Rows.Clear();
                foreach (var row in items)
                {
                    row.ParentTable = table;
                    var old = table.Rows.FindByUid(row.Uid);
                    if (old == null)
                    {
                        table.Rows.Add(row);
                        continue;
                    }
                    // Как обновление строки по ключу: заданные поля меняются, остальные остаются
                    foreach (FieldValue field in row.Fields)
                        old.SetField(field.FieldName, field.Value);
                }
                TableStorage.SetTable(table);
            }
        }
    }
}
