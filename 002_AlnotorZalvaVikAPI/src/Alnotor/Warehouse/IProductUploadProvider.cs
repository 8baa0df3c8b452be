/*
 * Abstracts the receiver of a product upload: a begin call with overwrite and full-text flags,
 * batch uploads, then end or reset.
 */
using System;

namespace Alnotor.Warehouse
{
    public interface IProductUploadProvider
    {
        void BeginUploadProducts(Boolean v, bool overwriteProducts, bool fullTextSearch);
        void UploadProducts(ProductCollection uploadProducts);
        void EndUploadProducts();
        void ResetUploadProducts();
    }
}
