using System;

namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Пути клиента.
    /// </summary>
    public static class PathConfiguration {
        /// <summary>
        /// Папка программы
        /// </summary>
        public static string MainPath {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
    }
}
