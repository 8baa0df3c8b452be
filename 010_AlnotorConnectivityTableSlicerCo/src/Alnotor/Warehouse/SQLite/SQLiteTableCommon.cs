using System;
using System.Collections.Generic;

namespace Alnotor.Warehouse.SQLite
{
    /// <summary>
    /// Общие действия с таблицами в файлах SQLite
    /// </summary>
    public static class SQLiteTableCommon
    {
        private static readonly Dictionary<string, int> _sliceUpdates = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Начало нарезки таблицы (нарезки одной таблицы могут вкладываться)
        /// </summary>
        public static void BeginSliceUpdates(string tableName)
        {
            lock (_sliceUpdates)
            {
                int count;
                _sliceUpdates.TryGetValue(tableName, out count);
                _sliceUpdates[tableName] = count + 1;
            }
        }

        public static void EndSliceUpdates(string tableName)
        {
            lock (_sliceUpdates)
            {
                int count;
                if (_sliceUpdates.TryGetValue(tableName, out count))
                {
                    if (count > 1)
                        _sliceUpdates[tableName] = count - 1;
                    else
                        _sliceUpdates.Remove(tableName);
                }
            }
        }

        /// <summary>
        /// Строка таблицы из значений полей, прочитанных из файла
        /// </summary>
        public static Row GetRowFromValues(string tableName, List<SQLiteFieldValue> values)
        {
            var row = new Row();
            foreach (var value in values)
            {
                if (value.FieldName == "Uid")
                    row.Uid = value.Value as string;
                else
                    row.SetField(value.FieldName, value.Value);
            }
            return row;
        }
    }
}
