using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Товар
    /// </summary>
    public class Product : Expandable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Barcode { get; set; }

        public string Marking { get; set; }

        public string BasePackingId { get; set; }

        public PackingCollection Packings { get; set; } = new PackingCollection();
    }

    public class ProductCollection : Collection<Product>
    {
        public Product FindById(string id)
        {
            return this.FirstOrDefault(p => p.Id == id);
        }
    }

    /// <summary>
    /// Упаковка товара
    /// </summary>
    public class Packing : Expandable
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Количество базовых единиц в упаковке
        /// </summary>
        public decimal UnitsQuantity { get; set; }

        public StringCollection Barcodes { get; set; } = new StringCollection();

        /// <summary>
        /// Штрихкод, заданный полем Barcode или Barcodes (загрузка товаров, колонка Packing.Barcode), добавляется к штрихкодам упаковки
        /// </summary>
        public override void SetField(string name, object value)
        {
            if (value is string && (string.Equals(name, "Barcode", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "Barcodes", StringComparison.OrdinalIgnoreCase)))
                Barcodes.Add((string)value);
            else
                base.SetField(name, value);
        }
    }

    public class PackingCollection : Collection<Packing>
    {
        public Packing FindById(string id)
        {
            return FindById(id, false);
        }

        public Packing FindById(string id, bool ignoreCase)
        {
            return this.FirstOrDefault(p => string.Equals(p.Id, id, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
        }

        public PackingCollection FindByName(string name)
        {
            var result = new PackingCollection();
            foreach (var p in this.Where(p => p.Name == name))
                result.Add(p);
            return result;
        }

        public PackingCollection FindByUnitsQuantity(decimal unitsQuantity)
        {
            var result = new PackingCollection();
            foreach (var p in this.Where(p => p.UnitsQuantity == unitsQuantity))
                result.Add(p);
            return result;
        }
    }

    /// <summary>
    /// Схема справочника товаров: дополнительные поля товаров и упаковок
    /// </summary>
    public class ProductSchema
    {
        /// <summary>
        /// Ключ единственной записи схемы в API
        /// </summary>
        public string ODataKey { get; set; } = "ProductSchema";

        public FieldInfoCollection ProductFields { get; set; } = new FieldInfoCollection();

        public FieldInfoCollection PackingFields { get; set; } = new FieldInfoCollection();
    }

    /// <summary>
    /// Изображение
    /// </summary>
    public class Picture
    {
        public Picture()
        {
        }

        /// <summary>
        /// Изображение из картинки (PNG)
        /// </summary>
        public Picture(System.Drawing.Bitmap bitmap)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                Data = stream.ToArray();
            }
        }

        public string Name { get; set; }

        public byte[] Data { get; set; }

        public byte[] GetBytes()
        {
            return Data;
        }
    }
}
