using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alnotor.Warehouse.SQLite
{
    /// <summary>
    /// Файл таблицы базы: строки таблицы (Uid и поля описания) и её версия (таблица Environment)
    /// </summary>
    public class SQLiteTableFile : SQLiteFile
    {
        private const string Prefix = "env_";
        private const string Extension = ".db";

        /// <summary>
        /// Версия таблицы в файле
        /// </summary>
        public class EnvironmentTableInfo
        {
            public long Version { get; set; }
        }

        public SQLiteTableFile(string path, OpenType openType, DocumentTableInfo tableInfo)
            : base(path, openType)
        {
            TableInfo = tableInfo;
        }

        public DocumentTableInfo TableInfo { get; private set; }

        /// <summary>
        /// Версия таблицы (0 - файла нет)
        /// </summary>
        public EnvironmentTableInfo EnvironmentTable
        {
            get
            {
                var result = new EnvironmentTableInfo();
                if (FileExists)
                {
                    using (var command = CreateCommand("SELECT Version FROM Environment WHERE Name = @p0", TableInfo.Name))
                    {
                        object value = command.ExecuteScalar();
                        if (value != null && value != DBNull.Value)
                            result.Version = Convert.ToInt64(value);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Имена столбцов таблицы: Uid и поля описания
        /// </summary>
        public IList<string> Columns
        {
            get { return new[] { "Uid" }.Concat(TableInfo.Fields.Select(f => f.FieldName).Where(n => n != "Uid")).ToList(); }
        }

        internal static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Создаёт пустую таблицу с версией в новом файле
        /// </summary>
        public void Create(long version)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            using (var command = CreateCommand("CREATE TABLE IF NOT EXISTS Environment (Name TEXT PRIMARY KEY, Version INTEGER)"))
                command.ExecuteNonQuery();
            using (var command = CreateCommand("CREATE TABLE IF NOT EXISTS " + Quote(TableInfo.Name) + " (" + string.Join(", ", Columns.Select(Quote)) + ")"))
                command.ExecuteNonQuery();
            SetVersion(version);
        }

        public void SetVersion(long version)
        {
            using (var command = CreateCommand("INSERT OR REPLACE INTO Environment (Name, Version) VALUES (@p0, @p1)", TableInfo.Name, version))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Записывает строки таблицы
        /// </summary>
        public void InsertRows(IEnumerable<Row> rows)
        {
            var columns = Columns;
            string sql = "INSERT INTO " + Quote(TableInfo.Name) + " (" + string.Join(", ", columns.Select(Quote)) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            using (var transaction = Connection.BeginTransaction())
            {
                foreach (Row row in rows)
                {
                    var values = columns.Select(c => c == "Uid" ? row.Uid : row.GetField(c)).ToArray();
                    using (var command = CreateCommand(sql, values))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Имя файла таблицы базы
        /// </summary>
        public static string GetEnvironmentTableFileName(string tableName)
        {
            return Prefix + tableName + Extension;
        }

        /// <summary>
        /// Имя таблицы из имени файла таблицы (без расширения)
        /// </summary>
        public static string RemoveEnvironmentTablePrefix(string fileName)
        {
            return fileName.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase) ? fileName.Substring(Prefix.Length) : fileName;
        }
    }
}
