using System;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Alnotor.Warehouse.SQLite
{
    /// <summary>
    /// Файл SQLite базы
    /// </summary>
    public class SQLiteFile : IDisposable
    {
        /// <summary>
        /// Режим открытия файла
        /// </summary>
        public enum OpenType
        {
            /// <summary>
            /// Чтение и запись, файл создаётся при записи
            /// </summary>
            Full,
            /// <summary>
            /// Только чтение
            /// </summary>
            ReadOnly
        }

        private SqliteConnection _connection;

        public SQLiteFile(string path, OpenType openType)
        {
            FilePath = path;
            Type = openType;
        }

        public string FilePath { get; private set; }

        public OpenType Type { get; private set; }

        public bool FileExists
        {
            get { return File.Exists(FilePath); }
        }

        /// <summary>
        /// Соединение с файлом (открывается при первом обращении)
        /// </summary>
        protected SqliteConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    var builder = new SqliteConnectionStringBuilder
                    {
                        DataSource = FilePath,
                        Mode = Type == OpenType.ReadOnly ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWriteCreate,
                        Pooling = false
                    };
                    SQLitePCL.Batteries_V2.Init();
                    _connection = new SqliteConnection(builder.ToString());
                    _connection.Open();
                }
                return _connection;
            }
        }

        protected internal SqliteCommand CreateCommand(string sql, params object[] args)
        {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
                command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return command;
        }

        /// <summary>
        /// Файл таблицы базы по имени файла
        /// </summary>
        public static SQLiteTableFile GetEnvironmentTableFileByFileName(string fileName, DocumentTableInfo tableInfo, OpenType openType)
        {
            return new SQLiteTableFile(fileName, openType, tableInfo);
        }

        public virtual void Dispose()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
