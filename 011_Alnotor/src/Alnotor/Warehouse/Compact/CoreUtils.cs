using System;
using Alnotor.Diagnostics;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Доступ диагностики (Alnotor.Diagnostics) к ядру клиента: сканирование, память, папки.
    /// </summary>
    public class CoreUtils : ICoreUtils
    {
        private readonly string _dataBaseFolder;

        /// <param name="dataBaseFolder">Папка текущей базы</param>
        public CoreUtils(string dataBaseFolder)
        {
            _dataBaseFolder = dataBaseFolder;
        }

        /// <summary>
        /// Штрихкод приходит в клиент так, как будто его считал сканер устройства
        /// </summary>
        public void PerformScan(string barcode)
        {
            MobileComputer device = CommonDevice.Current;
            if (device == null || device.Scanner == null)
            {
                Log.Write("PerformScan: " + LR.Get("no barcode scanner"));
                return;
            }
            device.Scanner.OnScan(barcode);
        }

        public void PrintMemory(string addInfo)
        {
            Log.Write(string.Format("{0}. Memory: {1} KB", addInfo, GC.GetTotalMemory(false) / 1024));
        }

        public string GetDataBaseFolder()
        {
            return _dataBaseFolder;
        }

        public string GetMainFolder()
        {
            return PathConfiguration.MainPath;
        }
    }
}
