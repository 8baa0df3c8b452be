using Alnotor.Infrastructure.Statistics.Storage.DB;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alnotor.Infrastructure.Statistics.Storage.SQLite
{
    /// <summary>
    /// Файл статистики SQLite
    /// </summary>
    public class SQLiteFile : IDBConnection, IDisposable
    {
        private readonly object _lockObject = new object();
        private readonly string _path;
        private readonly string _password;
        private SqliteConnection _connection;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="path">Путь к файлу</param>
        /// <param name="password">Пароль файла (библиотека SQLite без шифрования его не применяет)</param>
        public SQLiteFile(string path, string password)
        {
            _path = path;
            _password = password;
        }

        /// <summary>
        /// Файл был создан заново
        /// </summary>
        public event EventHandler OnAfterRecreate;

        public bool IsOpened
        {
            get
            {
                lock (_lockObject)
                {
                    return _connection != null;
                }
            }
        }

        public void Init()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(_path));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        public bool Open(bool immediately)
        {
            bool recreated = false;
            lock (_lockObject)
            {
                if (_connection != null)
                {
                    return true;
                }
                Init();
                recreated = !File.Exists(_path);
                try
                {
                    _connection = Connect();
                }
                catch (SqliteException)
                {
                    // файл испорчен: создаём заново
                    SqliteConnection.ClearAllPools();
                    File.Delete(_path);
                    _connection = Connect();
                    recreated = true;
                }
            }
            if (recreated)
            {
                OnAfterRecreate?.Invoke(this, EventArgs.Empty);
            }
            return true;
        }

        private SqliteConnection Connect()
        {
            var builder = new SqliteConnectionStringBuilder { DataSource = _path, Pooling = false };
            var connection = new SqliteConnection(builder.ToString());
            try
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT count(*) FROM sqlite_master";
                    cmd.ExecuteScalar();
                }
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return connection;
        }

        public void Close()
        {
            lock (_lockObject)
            {
                if (_connection != null)
                {
                    _connection.Dispose();
                    _connection = null;
                }
            }
        }

        public StatisticTable GetTable(string table)
        {
            if (string.IsNullOrEmpty(table)) { return null; }
            return new SQLiteTable(this, table);
        }

        /// <summary>
        /// Копия файла для отправки; копия удаляется по закрытии потока
        /// </summary>
        public Stream GetStream()
        {
            lock (_lockObject)
            {
                if (!File.Exists(_path))
                {
                    return null;
                }
                bool wasOpened = _connection != null;
                Close();
                string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".stat");
                File.Copy(_path, copy);
                if (wasOpened)
                {
                    _connection = Connect();
                }
                return new FileDeleteFileStream(copy, FileMode.Open);
            }
        }

        public void Add(StatisticTable table, IData data, bool? exist)
        {
            if (table == null || data == null) { return; }
            lock (_lockObject)
            {
                var fields = data.Fields == null ? new List<KeyValuePair<string, object>>() : data.Fields.Where(f => data.Id == null || f.Key != data.Id.FieldName).ToList();
                EnsureColumns(table.Table, data.Id, fields);

                if (exist == null)
                {
                    exist = data.Id != null && GetByField(table, data.Id.FieldName, data.Id.Value).Any();
                }

                using (var cmd = GetConnection().CreateCommand())
                {
                    if (exist == true)
                    {
                        if (!data.Replace || fields.Count == 0 || data.Id == null)
                        {
                            return;
                        }
                        cmd.CommandText = "UPDATE " + Quote(table.Table) + " SET "
                            + string.Join(", ", fields.Select((f, i) => Quote(f.Key) + " = @p" + i))
                            + " WHERE " + Quote(data.Id.FieldName) + " = @id";
                        cmd.Parameters.AddWithValue("@id", data.Id.Value ?? DBNull.Value);
                    }
                    else
                    {
                        var columns = fields.Select(f => f.Key).ToList();
                        var values = fields.Select((f, i) => "@p" + i).ToList();
                        if (data.Id != null)
                        {
                            columns.Insert(0, data.Id.FieldName);
                            values.Insert(0, "@id");
                            cmd.Parameters.AddWithValue("@id", data.Id.Value ?? DBNull.Value);
                        }
                        cmd.CommandText = "INSERT INTO " + Quote(table.Table) + " (" + string.Join(", ", columns.Select(Quote)) + ") VALUES (" + string.Join(", ", values) + ")";
                    }
                    for (int i = 0; i < fields.Count; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + i, ToDbValue(fields[i].Value));
                    }
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public IEnumerable<IData> GetByField(StatisticTable table, string field, object value)
        {
            var result = new List<IData>();
            if (table == null || string.IsNullOrEmpty(field)) { return result; }
            lock (_lockObject)
            {
                if (!GetColumns(table.Table).ContainsKey(field))
                {
                    return result;
                }
                using (var cmd = GetConnection().CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM " + Quote(table.Table) + " WHERE " + Quote(field) + " = @v";
                    cmd.Parameters.AddWithValue("@v", value ?? DBNull.Value);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var data = new DictionaryData(table.Table);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                object val = ReadValue(reader, i);
                                if (reader.GetName(i) == field)
                                {
                                    data.Id = new IDField(field, val);
                                }
                                else
                                {
                                    data.Add(reader.GetName(i), val);
                                }
                            }
                            result.Add(data);
                        }
                    }
                }
            }
            return result;
        }

        public void Dispose()
        {
            Close();
        }

        private SqliteConnection GetConnection()
        {
            if (_connection == null)
            {
                Open(true);
            }
            return _connection;
        }

        private static object ReadValue(SqliteDataReader reader, int i)
        {
            if (reader.IsDBNull(i))
            {
                return null;
            }
            Type type = SQLiteTypeHelper.GetRealType(reader.GetDataTypeName(i));
            if (type == typeof(int)) { return reader.GetInt32(i); }
            if (type == typeof(long)) { return reader.GetInt64(i); }
            if (type == typeof(double)) { return reader.GetDouble(i); }
            if (type == typeof(decimal)) { return reader.GetDecimal(i); }
            if (type == typeof(DateTime)) { return reader.GetDateTime(i); }
            if (type == typeof(byte[])) { return reader.GetFieldValue<byte[]>(i); }
            return reader.GetString(i);
        }

        /// <summary>
        /// Значение для записи: типы, которых SQLite не знает, пишутся текстом
        /// </summary>
        private static object ToDbValue(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            if (GetSQLiteType(value) == "TEXT" && !(value is string) && !(value is char))
            {
                return value.ToString();
            }
            return value;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Столбцы таблицы и их типы
        /// </summary>
        private Dictionary<string, string> GetColumns(string table)
        {
            var columns = new Dictionary<string, string>();
            using (var cmd = GetConnection().CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info(" + Quote(table) + ")";
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns[reader.GetString(1)] = reader.GetString(2);
                    }
                }
            }
            return columns;
        }

        /// <summary>
        /// Создать таблицу и недостающие столбцы
        /// </summary>
        private void EnsureColumns(string table, IDField id, List<KeyValuePair<string, object>> fields)
        {
            var columns = GetColumns(table);
            var needed = fields.Select(f => new KeyValuePair<string, string>(f.Key, GetSQLiteType(f.Value))).ToList();
            if (columns.Count == 0)
            {
                var defs = needed.Select(c => Quote(c.Key) + " " + c.Value).ToList();
                if (id != null)
                {
                    defs.Insert(0, Quote(id.FieldName) + " " + GetSQLiteType(id.Value) + " PRIMARY KEY");
                }
                Execute("CREATE TABLE " + Quote(table) + " (" + string.Join(", ", defs) + ")");
                return;
            }
            if (id != null && !columns.ContainsKey(id.FieldName))
            {
                Execute("ALTER TABLE " + Quote(table) + " ADD COLUMN " + Quote(id.FieldName) + " " + GetSQLiteType(id.Value));
            }
            foreach (var c in needed.Where(c => !columns.ContainsKey(c.Key)))
            {
                Execute("ALTER TABLE " + Quote(table) + " ADD COLUMN " + Quote(c.Key) + " " + c.Value);
            }
        }

        private static string GetSQLiteType(object value)
        {
            return value == null ? "TEXT" : SQLiteTypeHelper.GetSQLiteType(value.GetType());
        }

        private void Execute(string sql)
        {
            using (var cmd = GetConnection().CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Таблица файла SQLite
        /// </summary>
        public class SQLiteTable : StatisticTable
        {
            public SQLiteTable(IDBConnection connection, string strTableName) : base(connection, strTableName)
            {
            }
        }
    }
}
