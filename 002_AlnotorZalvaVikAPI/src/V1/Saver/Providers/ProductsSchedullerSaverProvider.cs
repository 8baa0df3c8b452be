/*
 * Adapts the product book to the object save scheduler: begin, upload, end and reset go to the
 * runtime products exchange under the same blank upload name whatever Type is passed. Every call
 * shares the id 'ProductBook' and a 30000 timeout.
 */
using System;
using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Saver.Providers
{
    internal class ProductsSchedullerSaverProvider : IObjectSaverSchedulerProvider<Type, ProductCollection>
    {
        public void BeginUpdate(Type obj, bool overwrite, int timeout)
        {
            BaseRuntimeContext.Current.ProductsExchange.BeginUpload("", overwrite, true, true, true);
        }

        /// <summary>
        /// Commit has no work of its own for products.
        /// </summary>
        public void Commit(Type obj)
        {
        }

        public void EndUpdate(Type obj, bool overwrite)
        {
            BaseRuntimeContext.Current.ProductsExchange.EndUpload("", overwrite, true);
        }

        public void Update(Type obj, ProductCollection collection)
        {
            BaseRuntimeContext.Current.ProductsExchange.Upload("", collection);
        }

        public string GetId(Type obj)
        {
            return "ProductBook";
        }

        public int GetTimeOut()
        {
            return 30000;
        }

        public void Remove(Type obj, ProductCollection collection)
        {
            // Null or empty collections return at once; otherwise the product ids are collected
            // and removed through ProductsBookAsync rather than the exchange upload.
            if (collection == null || collection.Count == 0)
            {
                return;
            }
            List<string> ids = new List<string>();
            
            foreach (Product product in collection)
            {
                ids.Add(product.Id);
            }
            ProductsBookAsync.RemoveProducts(ids);
        }

        public void Reset(Type obj)
        {
            BaseRuntimeContext.Current.ProductsExchange.ResetUpload("");
        }
    }
}
