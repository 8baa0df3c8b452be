using System;
using System.Collections.Generic;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Принтер этикеток базы: имя для устройств, принтер Windows (или порт), модель (папка шаблонов
    /// этикеток) и настройки драйвера (DEVMODE).
    /// </summary>
    public class Printer
    {
        public string Id { get; set; }
        public string PrinterName { get; set; }
        public string ConnectionString { get; set; }
        public string PrinterModel { get; set; }
        public byte[] DevModeData { get; set; }
    }

    public class PrinterCollection : List<Printer>
    {
        public Printer FindById(string id)
        {
            return Find(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// Справочник принтеров базы.
    /// </summary>
    public class PrintersBook
    {
        public PrintersBook()
        {
            Printers = new PrinterCollection();
        }

        public PrinterCollection Printers { get; private set; }
    }
}
