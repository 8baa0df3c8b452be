using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    /// <summary>
    /// Класс словарных данных
    /// </summary>
    public class DictionaryData : IData
    {
        public DictionaryData(string table, bool replace): this(table)
        {
            Replace = replace;
        }

        public DictionaryData(string table)
        {
            Table = table;
            Fields = new Dictionary<string, object>();
        }

        /// <summary>
        /// Идентификатор записи
        /// </summary>
        public IDField Id { get; set; }

        /// <summary>
        /// Ключи и значения
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> Fields { get; set; }

        /// <summary>
        /// Имя таблицы куда нужно записать данные
        /// </summary>
        public string Table { get; private set; }

        /// <summary>
        /// Доступна ли перезапись данных
        /// </summary>
        public virtual bool Replace { get; set; }

        /// <summary>
        /// Добавление данных
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="value">Значение</param>
        public void Add(string key, object value)
        {
            ((Dictionary<string, object>)Fields).Add(key, value);
        }
    }
}
