using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Ячейки складов; ключ загрузки - идентификатор склада. Ячейки хранятся в конфигурации.
    /// </summary>
    public class CellManager : StorageUploadManager<CellCollection, Cell>, Managers.ICellsManager
    {
        /// <summary>
        /// Ячейки изменены
        /// </summary>
        public event EventHandler CellsChanged;

        /// <summary>
        /// Версия справочника ячеек (файл PathConfiguration.CellsBookPath)
        /// </summary>
        public string GetVersion()
        {
            return PathConfiguration.GetBookVersion(PathConfiguration.CellsBookPath);
        }

        public bool WriteBookZip(Stream stream)
        {
            return PathConfiguration.WriteBookZip(PathConfiguration.CellsBookPath, stream);
        }

        public CellCollection GetCells(string warehouseId)
        {
            var warehouse = Environment.Warehouses.FindById(warehouseId);
            return warehouse == null ? new CellCollection() : warehouse.Cells;
        }

        public void RemoveCellsByIds(StringCollection ids)
        {
            lock (this)
            {
                foreach (var warehouse in Environment.Warehouses)
                {
                    foreach (var cell in warehouse.Cells.Where(c => ids.Contains(c.Id)).ToList())
                        warehouse.Cells.Remove(cell);
                }
                Environment.Persist(false);
            }
            CellsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Apply(string key, List<Cell> items, bool overwrite)
        {
            lock (this)
            {
                var warehouse = Environment.Warehouses.FindById(key);
                if (warehouse == null)
                    throw new KeyNotFoundException("Склад '" + key + "' не существует!");
                if (overwrite)
                    warehouse.Cells.Clear();
                foreach (var cell in items)
                {
                    var old = warehouse.Cells.FindById(cell.Id);
                    if (old != null)
                        warehouse.Cells[warehouse.Cells.IndexOf(old)] = cell;
                    else
                        warehouse.Cells.Add(cell);
                }
                Environment.Persist(false);
            }
            CellsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
