using System.IO;

namespace Alnotor.Warehouse.SQLite
{
    /// <summary>
    /// Загрузка таблицы в её файл SQLite: BeginUpdate создаёт временный файл (ITableExchangeFileCoreSupport.GetTableFileName),
    /// UploadRows пишет строки, EndUpdate ставит новую версию и отдаёт файл поддержке (EndUpdateFile), ResetUpdate
    /// отменяет незавершённую загрузку.
    /// </summary>
    public class TableExchangeFileCoreSQLite
    {
        private readonly DocumentTableInfo _tableInfo;
        private readonly ITableExchangeFileCoreSupport _support;
        private readonly bool _keepObject;
        private SQLiteTableFile _file;
        private DocumentTable _table;

        /// <param name="keepObject">собирать строки и в DocumentTable (SaveObject/EndUpdateFile получают таблицу)</param>
        public TableExchangeFileCoreSQLite(DocumentTableInfo tableInfo, ITableExchangeFileCoreSupport support, bool keepObject)
        {
            _tableInfo = tableInfo;
            _support = support;
            _keepObject = keepObject;
        }

        /// <summary>
        /// Начинает загрузку; fullUpdate - таблица пишется заново, иначе строки добавляются к прежним
        /// </summary>
        public void BeginUpdate(bool fullUpdate)
        {
            ResetUpdate();
            string fileName = _support.GetTableFileName(_tableInfo);
            string resultFileName = _support.GetResultTableFileName(_tableInfo);
            long version = 0;
            if (File.Exists(resultFileName))
            {
                using (var result = new SQLiteTableFile(resultFileName, SQLiteFile.OpenType.ReadOnly, _tableInfo))
                    version = result.EnvironmentTable.Version;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            if (File.Exists(fileName))
                File.Delete(fileName);
            if (!fullUpdate && File.Exists(resultFileName))
                File.Copy(resultFileName, fileName);
            _file = new SQLiteTableFile(fileName, SQLiteFile.OpenType.Full, _tableInfo);
            _file.Create(version + 1);
            if (_keepObject)
                _table = (fullUpdate ? null : _support.GetObject(_tableInfo)) ?? new DocumentTable { Name = _tableInfo.Name, Info = _tableInfo };
        }

        public void UploadRows(RowCollection rows)
        {
            _file.InsertRows(rows);
            if (_table != null)
            {
                foreach (Row row in rows)
                    _table.Rows.Add(row);
                _support.SaveObject(_table, _tableInfo);
            }
        }

        /// <summary>
        /// Завершает загрузку: временный файл становится файлом таблицы
        /// </summary>
        public void EndUpdate()
        {
            _file.Dispose();
            _file = null;
            _support.EndUpdateFile(_table, _tableInfo);
            _table = null;
        }

        /// <summary>
        /// Отменяет незавершённую загрузку (временный файл удаляется)
        /// </summary>
        public void ResetUpdate()
        {
            if (_file == null)
                return;
            string fileName = _file.FilePath;
            _file.Dispose();
            _file = null;
            _table = null;
            if (File.Exists(fileName))
                File.Delete(fileName);
        }
    }
}
