namespace Alnotor.Warehouse
{
    /// <summary>
    /// Пути клиента (см. Alnotor.Warehouse.Compact.PathConfiguration)
    /// </summary>
    public static class PathConfiguration
    {
        /// <summary>
        /// Папка программы
        /// </summary>
        public static string MainPath
        {
            get { return Compact.PathConfiguration.MainPath; }
        }
    }
}
