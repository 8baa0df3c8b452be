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
                if (table.Info != null && table.Info.IsSQLTable)
                    WriteSQLiteTable(table);
            }
        }

        /// <summary>
        /// SQL-таблица пишется и в свой файл SQLite (Tables\env_имя.db) со следующей версией
        /// </summary>
        private static void WriteSQLiteTable(DocumentTable table)
        {
            string path = GetSQLiteTablePath(table.Name);
            string temp = path + "_temp";
            long version = 0;
            if (File.Exists(path))
            {
                using (var file = new SQLite.SQLiteTableFile(path, SQLite.SQLiteFile.OpenType.ReadOnly, table.Info))
                    version = file.EnvironmentTable.Version;
            }
            if (File.Exists(temp))
                File.Delete(temp);
            using (var file = new SQLite.SQLiteTableFile(temp, SQLite.SQLiteFile.OpenType.Full, table.Info))
            {
                file.Create(version + 1);
                file.InsertRows(table.Rows);
            }
            File.Copy(temp, path, true);
            File.Delete(temp);
        }

        /// <summary>
        /// Файл таблицы в папке базы
        /// </summary>
        internal static string GetTablePath(string name)
        {
            return StorageManager.GetPath(GetFile(name));
        }

        /// <summary>
        /// Файл SQLite SQL-таблицы в папке базы (Tables\env_имя.db)
        /// </summary>
        internal static string GetSQLiteTablePath(string name)
        {
            return StorageManager.GetPath(Path.Combine(Folder, SQLite.SQLiteTableFile.GetEnvironmentTableFileName(name)));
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

        /// <summary>
        /// Удаляет таблицу из базы по имени
        /// </summary>
        public static void RemoveTable(string name)
        {
            lock (_tables)
            {
                _tables.Remove(name);
                StorageManager.DeleteFile(GetFile(name));
            }
        }

        /// <summary>
        /// Добавленная сюда таблица записывается в базу (SetTable); сама коллекция таблиц не хранит
        /// </summary>
        public static DocumentTableCollection Tables { get; } = new StoredTableCollection();

        private class StoredTableCollection : DocumentTableCollection
        {
            protected override void InsertItem(int index, DocumentTable item)
            {
                SetTable(item);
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
            DataStorage.RaiseApplyTableEnded(name);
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
            DataStorage.RaiseUploadTableEnded(key);
        }

        /// <summary>
        /// Таблицы, которые коннекторы-обменщики нарезают по устройствам (их спрашивают за общую папку устройств SHARE)
        /// </summary>
        public List<string> GetSplitTableNames()
        {
            var plugins = BaseRuntimeContext.Current.PluginManager;
            return Environment.Instance.Tables
                .Where(t => plugins.NeedExchangeTables(t, new DeviceInfo { DeviceId = "SHARE" }, string.Empty, new List<string>(), new List<string>(), true) == true)
                .Select(t => t.Name).ToList();
        }

        /// <summary>
        /// Версия таблицы: время последнего сохранения её файла, "0" - таблица пуста
        /// </summary>
        public static string GetTableVersion(string name)
        {
            string path = TableStorage.GetTablePath(name);
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks.ToString() : "0";
        }

        /// <summary>
        /// Таблицы, которые нужно выгрузить устройству: в verInfo "#Table:имя" - версия таблицы на устройстве
        /// (пусто - таблицы нет). Результат - строки "имя*версия" (SQL-таблицы - "файл env_имя.db*версия").
        /// Таблицу, за которую коннектор-обменщик отвечает (true), выгружает он: свой файл (срез) он добавляет сам
        /// </summary>
        public void IntNeedExchangeTables(DeviceInfo deviceInfo, InvokeArgs verInfo, ref List<string> forExchange, ref List<string> forExchangeSQL,
            bool isCheck, ref bool notHistoryVersion, bool onlyChanged)
        {
            var plugins = BaseRuntimeContext.Current.PluginManager;
            foreach (var info in Environment.Instance.Tables)
            {
                string key = "#Table:" + info.Name;
                if (!verInfo.Contains(key))
                    continue;
                if (plugins.NeedExchangeTables(info, deviceInfo, verInfo.GetString(key), forExchange, forExchangeSQL, isCheck) == true)
                    continue;
                string version = GetTableVersion(info.Name);
                if (verInfo.GetString(key) == version)
                    continue;
                if (info.IsSQLTable)
                    forExchangeSQL.Add(TableStorage.GetSQLiteTablePath(info.Name) + "*" + version);
                else
                    forExchange.Add(info.Name + "*" + version);
            }
        }

        /// <summary>
        /// Версии SQL-таблиц со счётчиком строк: "файл*версия*счётчик" (-1 - без счётчика)
        /// </summary>
        public List<string> AddSQLiteCounter(List<string> forExchangeSQL)
        {
            return forExchangeSQL.Select(v => v.Split('*').Length > 2 ? v : v + "*-1").ToList();
        }

        /// <summary>
        /// Упаковывает файлы таблиц в zip (по файлу на таблицу)
        /// </summary>
        public void ZipTablesToFile(string zipFileName, ref List<string> forExchange, ref List<string> forExchangeSQL, InvokeArgs verInfo, bool full)
        {
            var files = forExchange.Select(v => TableStorage.GetTablePath(v.Split('*')[0]))
                .Concat(forExchangeSQL.Select(v => v.Split('*')[0])).Where(File.Exists).ToList();
            if (files.Count == 0)
                return;
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(zipFileName)))
            {
                foreach (var file in files)
                {
                    zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(Path.GetFileName(file)));
                    byte[] data = File.ReadAllBytes(file);
                    zip.Write(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// Версии выгружаемых таблиц по имени: "версия*счётчик"
        /// </summary>
        public static Dictionary<string, string> GetTableVersions(List<string> forExchange, List<string> forExchangeSQL)
        {
            var result = new Dictionary<string, string>();
            foreach (var item in forExchange)
            {
                string[] parts = item.Split('*');
                result[parts[0]] = (parts.Length > 1 ? parts[1] : string.Empty) + "*-1";
            }
            foreach (var item in forExchangeSQL)
            {
                string[] parts = item.Split('*');
                string name = SQLite.SQLiteTableFile.RemoveEnvironmentTablePrefix(Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(parts[0])));
                result[name] = (parts.Length > 1 ? parts[1] : string.Empty) + "*" + (parts.Length > 2 ? parts[2] : "-1");
            }
            return result;
        }
    }
}
