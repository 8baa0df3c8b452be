using System.Collections.Generic;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Запрос строк таблицы: таблица, условия (поле = значение), порядок
    /// </summary>
    public class DocumentQuery
    {
        public string From { get; set; }

        public List<string> SortBy { get; } = new List<string>();

        public FieldValueCollection Where { get; } = new FieldValueCollection();

        /// <summary>
        /// Условия Where входят в запрос к файлу; иначе их значения передаются сессией фильтра
        /// </summary>
        public bool WhereCompiled { get; set; } = true;
    }
}
