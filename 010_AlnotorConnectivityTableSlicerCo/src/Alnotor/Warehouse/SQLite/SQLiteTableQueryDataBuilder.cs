using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnotor.Warehouse.SQLite
{
    /// <summary>
    /// Значение поля строки, прочитанной из файла таблицы
    /// </summary>
    public class SQLiteFieldValue
    {
        public string FieldName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Строит запрос DocumentQuery к файлу таблицы
    /// </summary>
    public class SQLiteTableQueryDataBuilder
    {
        private readonly string _tableName;
        private readonly SQLiteTableFile _file;

        public SQLiteTableQueryDataBuilder(string tableName, SQLiteTableFile file)
        {
            _tableName = tableName;
            _file = file;
        }

        /// <summary>
        /// Запрос строк таблицы: условия Where (поле = значение), порядок SortBy; строки читаются страницами по pageSize.
        /// fields - читаемые поля (null - все); filterSession - значения условий, которые не вошли в запрос
        /// </summary>
        public SQLiteQueryData MakeQuery(IList<string> fields, object filterSession, DocumentQuery query, int pageSize)
        {
            var args = new List<object>();
            string sql = "SELECT " + (fields == null ? "*" : string.Join(", ", fields.Select(SQLiteTableFile.Quote)))
                + " FROM " + SQLiteTableFile.Quote(_tableName);
            if (query.Where.Count > 0)
            {
                sql += " WHERE " + string.Join(" AND ", query.Where.Select(fv =>
                {
                    args.Add(fv.Value);
                    return SQLiteTableFile.Quote(fv.FieldName) + " = @p" + (args.Count - 1);
                }));
            }
            if (query.SortBy.Count > 0)
                sql += " ORDER BY " + string.Join(", ", query.SortBy.Select(SQLiteTableFile.Quote));
            return new SQLiteQueryData(_file, sql, args.ToArray(), pageSize);
        }
    }

    /// <summary>
    /// Результат запроса: число строк и строки по номеру (читаются страницами)
    /// </summary>
    public class SQLiteQueryData : IDisposable
    {
        private readonly SQLiteTableFile _file;
        private readonly string _sql;
        private readonly object[] _args;
        private readonly int _pageSize;
        private int _pageStart = -1;
        private List<List<SQLiteFieldValue>> _page = new List<List<SQLiteFieldValue>>();

        internal SQLiteQueryData(SQLiteTableFile file, string sql, object[] args, int pageSize)
        {
            _file = file;
            _sql = sql;
            _args = args;
            _pageSize = pageSize > 0 ? pageSize : int.MaxValue;
            using (var command = file.CreateCommand("SELECT COUNT(*) FROM (" + sql + ")", args))
                RowCount = Convert.ToInt32(command.ExecuteScalar());
        }

        public int RowCount { get; private set; }

        public List<SQLiteFieldValue> GetRow(int index)
        {
            if (_pageStart < 0 || index < _pageStart || index >= _pageStart + _page.Count)
                ReadPage(index - index % _pageSize);
            return _page[index - _pageStart];
        }

        private void ReadPage(int start)
        {
            _page = new List<List<SQLiteFieldValue>>();
            _pageStart = start;
            using (var command = _file.CreateCommand(_sql + " LIMIT " + _pageSize + " OFFSET " + start, _args))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new List<SQLiteFieldValue>();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row.Add(new SQLiteFieldValue { FieldName = reader.GetName(i), Value = reader.IsDBNull(i) ? null : reader.GetValue(i) });
                    _page.Add(row);
                }
            }
        }

        public void Dispose()
        {
            _page = null;
        }
    }
}
