using System;
using System.IO;

namespace Alnotor.Warehouse.Managers
{
    /// <summary>
    /// Справочник ячеек для выгрузки на устройства
    /// </summary>
    public interface ICellsManager
    {
        event EventHandler CellsChanged;

        string GetVersion();

        bool WriteBookZip(Stream stream);
    }
}
