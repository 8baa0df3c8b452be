namespace Alnotor.Infrastructure.Statistics.Storage.DB
{
    /// <summary>
    /// Таблица статистики в хранилище
    /// </summary>
    public abstract class StatisticTable
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="connection">Подключение к хранилищу</param>
        /// <param name="tableName">Имя таблицы</param>
        protected StatisticTable(IDBConnection connection, string tableName)
        {
            Connection = connection;
            Table = tableName;
        }

        /// <summary>
        /// Подключение к хранилищу
        /// </summary>
        public IDBConnection Connection { get; private set; }

        /// <summary>
        /// Имя таблицы
        /// </summary>
        public string Table { get; private set; }
    }
}
