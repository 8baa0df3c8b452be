using System.Collections.Generic;
using System.Linq;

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
        }
    }
}
