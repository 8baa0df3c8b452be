namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Соединения клиента с сервером данных
    /// </summary>
    public static class ConnectionManager
    {
        /// <summary>
        /// Закрывает соединение с сервером данных открытой базы
        /// </summary>
        public static void Dispose()
        {
            DefaultDataStorageService service = MainApp.DataStorageService as DefaultDataStorageService;
            MainApp.DataStorageService = null;
            if (service != null && service.DataStorage != null)
                service.DataStorage.Dispose();
        }
    }
}
