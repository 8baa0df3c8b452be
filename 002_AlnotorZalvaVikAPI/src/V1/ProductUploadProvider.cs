/*
 * Forwards product upload calls to the current runtime context's products exchange, passing an
 * empty string as the first argument each time. BeginUploadProducts stores the overwrite and
 * full-text flags so EndUploadProducts can pass the same values back; an instance that never
 * begins passes false for both.
 */
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1
{
    internal class ProductUploadProvider : IProductUploadProvider
    {
        private bool overwriteProductsBook;
        private bool useFullTextSearch;
        public void BeginUploadProducts(bool v, bool overwriteProducts, bool fullTextSearch)
        {
            overwriteProductsBook = overwriteProducts;
            useFullTextSearch = fullTextSearch;
            Alnotor.Warehouse.BaseRuntimeContext.Current.ProductsExchange.BeginUpload("", overwriteProducts, v, fullTextSearch, true);
        }

        public void EndUploadProducts()
        {
            Alnotor.Warehouse.BaseRuntimeContext.Current.ProductsExchange.EndUpload("", overwriteProductsBook, useFullTextSearch);
        }

        public void ResetUploadProducts()
        {
            Alnotor.Warehouse.BaseRuntimeContext.Current.ProductsExchange.ResetUpload("");
        }

        public void UploadProducts(ProductCollection uploadProducts)
        {
            Alnotor.Warehouse.BaseRuntimeContext.Current.ProductsExchange.Upload("", uploadProducts);
        }
    }
}
