using System.Collections.ObjectModel;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Ячейка склада
    /// </summary>
    public class Cell : Expandable
    {
        public string Id { get; set; }

        public string Barcode { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }

    public class CellCollection : Collection<Cell>
    {
        public Cell FindById(string id)
        {
            return this.FirstOrDefault(c => c.Id == id);
        }
    }

    /// <summary>
    /// Склад
    /// </summary>
    public class Warehouse
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string StorageId { get; set; }

        public CellCollection Cells { get; set; } = new CellCollection();
    }

    public class WarehouseCollection : Collection<Warehouse>
    {
        public Warehouse FindById(string id)
        {
            return this.FirstOrDefault(w => w.Id == id);
        }
    }
}
