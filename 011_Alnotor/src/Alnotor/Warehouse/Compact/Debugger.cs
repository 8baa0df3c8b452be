using System;
using Alnotor.Diagnostics;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Диагностика действий клиента: профилировщик Alnotor.Diagnostics получает доступ к ядру (CoreUtils)
    /// </summary>
    public class Debugger : IDisposable
    {
        public Debugger()
        {
            ExternalInterface.CoreUtils = new CoreUtils(null);
        }

        /// <summary>
        /// Папка открытой базы для диагностики
        /// </summary>
        public void SetDataBaseFolder(string folder)
        {
            ExternalInterface.CoreUtils = new CoreUtils(folder);
        }

        /// <summary>
        /// Записывает накопленные замеры
        /// </summary>
        public void Dispose()
        {
            ExternalInterface.WriteToLog();
        }
    }
}
