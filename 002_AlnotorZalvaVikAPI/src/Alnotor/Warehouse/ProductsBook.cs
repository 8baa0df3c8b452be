using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Справочник товаров базы (файл products.json)
    /// </summary>
    public class ProductsBook
    {
        private const string FileName = "products.json";
        internal static readonly object Lock = new object();

        public static ProductCollection Products { get; private set; } = new ProductCollection();

        /// <summary>
        /// Поиск по справочнику товаров включён
        /// </summary>
        public static bool ProductsSearchAvaible { get; set; }

        internal static void Load()
        {
            Products = StorageManager.ReadFile<ProductCollection>(FileName) ?? new ProductCollection();
        }

        internal static void Persist()
        {
            StorageManager.WriteFile(FileName, Products);
        }

        /// <summary>
        /// Версия справочника: время последнего сохранения файла
        /// </summary>
        public static string Version
        {
            get
            {
                string path = StorageManager.GetPath(FileName);
                return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Версия файла изменений справочника (изменения отдельно от справочника не хранятся)
        /// </summary>
        public static string UpdateFileVersion
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Справочник в zip-файле для устройств (products.zip рядом с файлом справочника, пересоздаётся после его изменения)
        /// </summary>
        public static string GetProductZipFilePath()
        {
            string source = StorageManager.GetPath(FileName);
            string zip = StorageManager.GetPath("products.zip");
            lock (Lock)
            {
                if (File.Exists(source) && (!File.Exists(zip) || File.GetLastWriteTimeUtc(zip) < File.GetLastWriteTimeUtc(source)))
                {
                    using (var stream = new ZipOutputStream(File.Create(zip)))
                    {
                        stream.PutNextEntry(new ZipEntry(FileName));
                        byte[] data = File.ReadAllBytes(source);
                        stream.Write(data, 0, data.Length);
                    }
                }
            }
            return zip;
        }

        /// <summary>
        /// Файл изменений справочника (products.update.zip, если есть)
        /// </summary>
        public static string GetProductUpdateZipFilePath()
        {
            return StorageManager.GetPath("products.update.zip");
        }
    }

    /// <summary>
    /// Изменение справочника товаров
    /// </summary>
    public static class ProductsBookAsync
    {
        /// <summary>
        /// Удаляет товары по идентификаторам и сохраняет справочник
        /// </summary>
        public static void RemoveProducts(List<string> ids)
        {
            lock (ProductsBook.Lock)
            {
                foreach (var product in ProductsBook.Products.Where(p => ids.Contains(p.Id)).ToList())
                    ProductsBook.Products.Remove(product);
                ProductsBook.Persist();
            }
        }
    }

    /// <summary>
    /// Загрузка товаров в справочник
    /// </summary>
    public class ProductsExchange : StorageUploadManager<ProductCollection, Product>
    {
        protected override void Apply(string key, List<Product> items, bool overwrite)
        {
            lock (ProductsBook.Lock)
            {
                var products = ProductsBook.Products;
                if (overwrite)
                    products.Clear();
                foreach (var product in items)
                {
                    var old = products.FindById(product.Id);
                    if (old != null)
                        products[products.IndexOf(old)] = product;
                    else
                        products.Add(product);
                }
                ProductsBook.Persist();
            }
            BaseRuntimeContext.Current.PluginManager.FireEvent(EventType.OnProductsUploaded, null, true, overwrite, false);
        }
    }
}
