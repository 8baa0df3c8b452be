using Alnotor.Infrastructure;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Сервер данных открытой базы
    /// </summary>
    public interface IDataStorageService
    {
        /// <summary>
        /// Адрес, по которому программа обновления берёт новую версию клиента
        /// </summary>
        string UpdateServiceUrl { get; }
    }

    /// <summary>
    /// Сервер данных локальной базы (DataStorage её настроек)
    /// </summary>
    public class DefaultDataStorageService : IDataStorageService
    {
        private readonly AppInstance _instance;

        public DefaultDataStorageService(AppInstance instance)
        {
            _instance = instance;
        }

        public DataStorage DataStorage
        {
            get { return _instance.GetDataStorage(); }
        }

        public string UpdateServiceUrl
        {
            get
            {
                DataStorage storage = DataStorage;
                return storage == null ? null : storage.Url;
            }
        }
    }
}
