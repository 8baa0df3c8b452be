/*
 * Buffers product rows laid out by a caller-supplied column schema and passes them in batches to
 * an IProductUploadProvider. BeginUploadProducts finds the Product.Id and Packing.Id columns and
 * tells the provider to begin. Rows then arrive one list per row, or several rows in one flat
 * list, and each row is merged into a Product with one Packing built from its remaining columns.
 * When a new product arrives and the buffer holds 500 or more packings, the buffer is flushed to
 * the provider. EndUploadProducts sends what is left and ends the session, while
 * ResetUploadProducts abandons it; both clear the schema and buffer and remove the 1 GiB memory
 * pressure added at begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Alnotor.Warehouse
{
    public class ProductUploadManager
    {
        /// <summary>
        /// Checked before the buffer search in _AddProductToUpload, so a row whose id equals this
        /// product's skips FindById; ReleaseMemory clears it.
        /// </summary>
        private Product lastProduct;
        /// <summary>
        /// 1 GiB (1024 × 1024 × 1024 bytes), reported to the GC when a session begins and removed
        /// when it ends or is reset, so the GC accounts for it while rows are buffered.
        /// </summary>
        private const long _lMemoryPressure = 1024L * 1024L * 1024L;
        /// <summary>
        /// Column names in row order, copied from the begin call; null outside a session, which
        /// CheckUploadBegin uses to reject rows.
        /// </summary>
        private string[] product_schema;
        /// <summary>
        /// Schema position of the first column named Product.Id (case-insensitive), or -1 when none
        /// has been found.
        /// </summary>
        private int prodIdIndex = -1;
        private int packIdIndex = -1;
        /// <summary>
        /// Products collected since the last flush; replaced by a new collection after each batch
        /// is sent, and null when no session is active.
        /// </summary>
        protected ProductCollection UploadProducts { get; private set; }
        /// <summary>
        /// Held for the whole of _AddProductToUpload, so concurrent row additions on one instance
        /// run one after another.
        /// </summary>
        private readonly Object asyncUploadLock = new Object();
        private IProductUploadProvider _provider;
        public ProductUploadManager(IProductUploadProvider provider)
        {
            _provider = provider;
        }
        /// <summary>
        /// True while either id column index is -1, which holds before any successful begin and
        /// after a failed one; End and Reset leave the indexes as they were.
        /// </summary>
        internal bool UploadingProducts { get { if (prodIdIndex == -1 || packIdIndex == -1) return true; return false; } }
        /// <summary>
        /// Any failure leaves no buffer, no schema and both indexes at -1 before being rethrown, so
        /// a later row call fails in CheckUploadBegin instead of using a half-set schema.
        /// </summary>
        public bool BeginUploadProducts(List<string> lschema, bool rewriteProductsBook, bool useFullTextSearch)
        {
            try
            {
                _BeginUploadProducts(lschema, rewriteProductsBook, useFullTextSearch);

                return true;
            }
            catch (Exception)
            {
                // Error case 2 - something wrong with schema, just roll back variables
                UploadProducts = null;
                product_schema = null;
                prodIdIndex = -1;
                packIdIndex = -1;

                throw;
            }
        }
        private void _BeginUploadProducts(List<string> schema, bool overwriteProducts, bool fullTextSearch)
        {
            try
            {
                // Drops any previous buffer and cached product without telling the provider.
                ReleaseMemory();

                UploadProducts = new ProductCollection();
                product_schema = schema.ToArray();
                prodIdIndex = -1;
                packIdIndex = -1;
                // Only the first match counts for each id; e.g. schema [Product.Name, product.id,
                // Packing.Id, Product.Id] gives prodIdIndex 1 and packIdIndex 2.
                for (int i = 0; i < product_schema.Length; i++)
                {
                    if (prodIdIndex < 0 && String.Compare("Product.Id", product_schema[i], true) == 0) prodIdIndex = i;
                    if (packIdIndex < 0 && String.Compare("Packing.Id", product_schema[i], true) == 0) packIdIndex = i;
                }

                // Both id columns are required because every row is keyed by product id and
                // packing id.
                if (prodIdIndex < 0) throw new KnownException("Колонка кода товара не задана в схеме выгрузки.");
                if (packIdIndex < 0) throw new KnownException("Колонка кода упаковки не задана в схеме выгрузки.");
            }
            catch
            {
                // Error case 1 - something wrong (when lost connection too) reset stuff
                UploadProducts = null;
                product_schema = null;
                prodIdIndex = -1;
                packIdIndex = -1;

                throw;
            }

            // Send a signal into background upload that we begin adding rows soon
            _provider.BeginUploadProducts(false, overwriteProducts, fullTextSearch);

            // Reached only after the schema was accepted and the provider began, so a failed begin
            // adds no pressure.
            GC.AddMemoryPressure(_lMemoryPressure);
        }
        /// <summary>
        /// Adds one row whose values follow the schema order. This finally shares the static
        /// counter with the one inside _AddProductToUpload, so each row counts twice: from 0, the
        /// 501st row brings it to 1001, forces a full collection and restarts the count.
        /// </summary>
        public bool AddProductToUpload(List<object> values)
        {
            try
            {
                _AddProductToUpload(values);
            }
            finally
            {
                // Some kind of anti-Out-of-memory suppression
                if (_nAddedRowToProductUploading++ > 1000)
                {
                    _nAddedRowToProductUploading = 0;

                    // Blocking full collection plus a wait for finalizers, to reclaim garbage
                    // during long uploads.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                }
            }
            return true;
        }

        /// <summary>
        /// Takes many rows in one flat list, row after row, each row holding exactly as many values
        /// as the schema has columns.
        /// </summary>
        public bool AddProductsToUploadFromList(IList flds)
        {
            CheckUploadBegin();
            // A list that does not divide into whole rows is rejected before any row is added.
            if (flds.Count % product_schema.Length != 0)
            {
                throw new Exception(string.Format("Количество строк в выгружаемом списке должно быть кратно количеству полей, переданных в НачатьВыгрузкуТоваров. Строк {0}, полей {1}.", flds.Count, product_schema.Length));
            }
            int rows = flds.Count / product_schema.Length;
            // Row rowCnt covers the inclusive range rowCnt × n to rowCnt × n + n − 1; with 3
            // columns and 6 values, rows are 0–2 and 3–5.
            for (int rowCnt = 0; rowCnt < rows; rowCnt++)
                _AddProductToUpload(flds, rowCnt * product_schema.Length, (rowCnt * product_schema.Length) + product_schema.Length - 1);
            return true;
        }

        public void CheckUploadBegin()
        {
            if (product_schema == null || UploadProducts == null) throw new Exception("Перед непосредственно выгрузкой позиций Вы должны проинициализировать выгрузку функцией 'НачатьВыгрузкуТоваров'.");
        }

        /// <summary>
        /// Throws when a value count differs from the schema length; needs a begun session, since
        /// product_schema is read.
        /// </summary>
        public void CheckColumnCount(int count)
        {
            if (count != product_schema.Length) throw new Exception("Количество передаваемых значений не совпадает с заданной схемой выгрузки.");
        }

        /// <summary>
        /// Static, so the collection countdown is shared by every ProductUploadManager in the
        /// process and by both add paths.
        /// </summary>
        static uint _nAddedRowToProductUploading;

        /// <summary>
        /// Merges one row into the buffer: finds or creates the product, builds a packing from the
        /// other columns, then attaches or merges that packing.
        /// </summary>
        private void _AddProductToUpload(IList values, int startIndex = 0, int endIndex = 0)
        {
            lock (asyncUploadLock)
            {
                try
                {
                    CheckUploadBegin();
                    int count;
                    // An inclusive range applies only when endIndex exceeds startIndex; the
                    // default 0, 0 treats the whole list as one row.
                    if (endIndex > startIndex)
                        count = endIndex - startIndex + 1;
                    else
                        count = values.Count;

                    if (count != product_schema.Length)
                        throw new Exception("Количество передаваемых значений не совпадает с заданной схемой выгрузки.");

                    // Only string ids are accepted: any other value becomes null through as, and
                    // the row is rejected as empty.
                    string productId = values[startIndex + prodIdIndex] as string;
                    if (String.IsNullOrEmpty(productId))
                        throw new Exception("Код объекта в строке пустой или неопределенный.");

                    productId = productId.Trim();

                    bool autogenPacking = false;
                    string packingId = values[startIndex + packIdIndex] as string;
                    if (String.IsNullOrEmpty(packingId))
                    {
                        autogenPacking = true;
                        packingId = "шт";
                    }

                    // Trimming follows the empty check, so an id made only of spaces passes it and
                    // becomes empty; for an existing product, that empty id also selects the
                    // match-or-generate branch.
                    packingId = packingId.Trim();

                    Product prod = null;
                    bool prodExists = false;
                    // The cached product is tried first; otherwise the buffer is searched, and the
                    // buffer only holds products added since the last flush.
                    if (lastProduct != null && lastProduct.Id == productId)
                        prod = lastProduct;
                    else
                        prod = UploadProducts.FindById(productId);
                    if (prod != null)
                    {
                        prodExists = true;
                    }
                    else
                    {
                        // Flushing happens only when a new product is about to be created, so that
                        // product goes into the new buffer; e.g. 250 buffered products with 2
                        // packings each give 500, and the next unseen product id triggers the
                        // flush.
                        int packingCount = 0;
                        foreach (Product p in UploadProducts)
                        {
                            packingCount += p.Packings.Count;
                        }
                        if (packingCount >= 500)
                        {
                            // Before a batch leaves, each product without a base packing gets its
                            // first packing as base, or a new "шт" packing of 1 unit if it has
                            // none, as EndUploadProducts does for the last batch.
                            foreach (Product p in UploadProducts)
                            {
                                if (String.IsNullOrEmpty(p.BasePackingId))
                                {
                                    if (p.Packings.Count > 0)
                                        p.BasePackingId = p.Packings[0].Id;
                                    else
                                    {
                                        Packing pn = new Packing();
                                        pn.Id = "шт";
                                        pn.Name = "шт";
                                        pn.UnitsQuantity = 1;
                                        p.Packings.Add(pn);
                                        p.BasePackingId = pn.Id;
                                        Log.Write(String.Format("Товар {0}, {1} выгружается без упаковок, добавлена упаковка шт.", p.Id, p.Name));
                                    }
                                }
                            }
                            _provider.UploadProducts(UploadProducts);
                            // A new collection is assigned instead of clearing, so the batch
                            // object passed to the provider is not emptied here afterwards.
                            UploadProducts = new ProductCollection();
                        }

                        prod = new Product();
                        prod.Id = productId;
                        UploadProducts.Add(prod);
                    }

                    // Fill packing
                    Packing packing = new Packing();
                    // Each row yields one packing defaulting to 1 unit; the two id columns are
                    // skipped in the loop because they are applied separately.
                    packing.UnitsQuantity = 1;

                    // index runs over list positions, while index − startIndex is the schema
                    // column; e.g. the second row of a 3-column flat list reads positions 3–5 as
                    // columns 0–2.
                    for (int index = startIndex; index < (startIndex + count); index++)
                    {
                        if (index - startIndex == prodIdIndex) continue;
                        if (index - startIndex == packIdIndex) continue;
                        string fieldName = product_schema[index - startIndex];
                        if (fieldName.StartsWith("Product.", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Product field
                            if (values[index] != null && !(values[index] is DBNull) && (!(values[index] is String) || (((values[index] as String) != ""))))
                            {
                                // Product columns holding null, DBNull or an empty string are
                                // ignored; BasePackingId is applied on every row, other product
                                // fields only on the row that created the product, so later rows
                                // cannot overwrite them.
                                if (fieldName.Equals("Product.BasePackingId", StringComparison.CurrentCultureIgnoreCase))
                                    prod.BasePackingId = values[index] as String;
                                else
                                    if (!prodExists)
                                {
                                    fieldName = fieldName.Substring(8); //7+1, remove Product.
                                    try
                                    {
                                        // The field name is passed without its Product. prefix; a
                                        // failure is rethrown with the field name and value
                                        // attached.
                                        prod.SetField(fieldName, values[index]);
                                    }
                                    catch (Exception e)
                                    {
                                        throw new Exception(String.Format("Ошибка заполнения поля товара {0} значением {1}!", fieldName, values[index].ToString()), e);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Packing field
                            if (values[index] != null && !(values[index] is DBNull))
                            {
                                if (!(values[index] is String) || (((values[index] as String) != "")))
                                {
                                    // Any column not starting with Product. is treated as a
                                    // packing field; a Packing. prefix is stripped, and other
                                    // names go to SetField unchanged.
                                    if (fieldName.StartsWith("Packing.", StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        fieldName = fieldName.Substring(8); // 7+1, remove Packing.
                                    }
                                    try
                                    {
                                        packing.SetField(fieldName, values[index]);
                                    }
                                    catch (Exception e)
                                    {
                                        throw new Exception(String.Format("Ошибка заполнения поля упаковки '{0}' значением '{1}'!", fieldName, values[index].ToString()), e);
                                    }
                                }
                            }
                        }
                    }

                    // The name defaults to the packing id when no name column was filled.
                    if (String.IsNullOrEmpty(packing.Name)) packing.Name = packingId;

                    // Add unit packing, or generate one if needed
                    if (!prodExists)
                    {
                        // Newly added product, generate packing id if needed
                        packing.Id = packingId;
                        prod.Packings.Add(packing);
                    }
                    else if (String.IsNullOrEmpty(packingId) || autogenPacking)
                    {
                        // Product exists and no packing is specified as Id or flag to generate specified, reuse a packing with the same fields and name
                        Packing eqPack = FindEqPacking(packing, prod.Packings.FindByName(packing.Name).FindByUnitsQuantity(packing.UnitsQuantity));

                        // Candidates must already share the packing's name and units quantity
                        // before FindEqPacking compares their other fields.
                        if (eqPack == null)
                        {
                            // No packing with the same fields found, generate packing id and add it to the product
                            packing.Id = GenerateUniquePackingId(packingId, prod.Packings);
                            prod.Packings.Add(packing);
                        }
                        else
                        {
                            // Packing with the same fields found, merge barcodes and exit
                            MergeBarcodes(ref packing, eqPack);
                        }
                    }
                    else
                    {
                        // Specified packing Id for an existing product, check if it exists name is not checked
                        Packing packingVer = prod.Packings.FindById(packingId);
                        // An id new to the product adds the packing; an existing id with the same
                        // name (case-insensitive) merges barcodes; an existing id with a different
                        // name matches neither branch, so this row's packing is not stored on the
                        // product.
                        if (packingVer == null)
                        {
                            packing.Id = packingId;
                            prod.Packings.Add(packing);
                        }
                        // Packing with the same Id exists, check if its name is the same as one we're adding
                        else if (packingVer.Name.Equals(packing.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Packing with the same Id found and same name, merge barcodes and exit
                            MergeBarcodes(ref packing, packingVer);
                        }
                    }

                    // Пропишем базовую единицу, если не указано
                    if (prod.BasePackingId == null || prod.BasePackingId.Length == 0)
                    {
                        // After a merge, packing refers to the product's existing packing, so its
                        // id becomes the base packing.
                        prod.BasePackingId = packing.Id;
                    }

                    // Штрихкод товара совпадает с маркировкой - штрихкод не выгружается.
                    if (prod.Barcode == prod.Marking)
                        prod.Barcode = "";
                }
                finally
                {
                    // Some kind of anti-Out-of-memory suppression
                    if (_nAddedRowToProductUploading++ > 1000)
                    {
                        _nAddedRowToProductUploading = 0;

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the upload packing's barcodes onto the already stored packing, then repoints the
        /// caller's variable at the stored one so later steps use its id.
        /// </summary>
        private static void MergeBarcodes(ref Packing uploadPacking, Packing oldVer)
        {
            foreach (string s in uploadPacking.Barcodes)
            {
                // Only non-empty barcodes not already present are added, so merging the same
                // barcodes twice changes nothing.
                if (!oldVer.Barcodes.Contains(s) && !String.IsNullOrEmpty(s)) oldVer.Barcodes.Add(s);
            }

            // Done now just overwrite old version
            uploadPacking = oldVer;
        }

        /// <summary>
        /// Returns the first packing whose fields match the new packing's fields, ignoring the
        /// price and quantity fields, or null when none does.
        /// </summary>
        private static Packing FindEqPacking(Packing newP, PackingCollection packs)
        {
            if (packs == null || packs.Count == 0) return null;

            FieldValueCollection newFields = newP.Fields;

            foreach (Packing p in packs)
            {
                bool eq = true;
                FieldValueCollection longFields, shortFields;
                // The larger field set is walked and each of its fields must exist and be equal in
                // the smaller one; on equal counts the stored packing's set is walked.
                if (newFields.Count > p.Fields.Count)
                {
                    longFields = newFields;
                    shortFields = p.Fields;
                }
                else
                {
                    shortFields = newFields;
                    longFields = p.Fields;
                }

                // E.g. new fields {Name, Weight, price} against stored {Name, Weight}: the new set
                // is longer, price is skipped, and equal Name and Weight make a match.
                foreach (FieldValue fv in longFields)
                {
                    if (fv.FieldName == "price") continue;
                    if (fv.FieldName == "qty") continue;
                    if (fv.FieldName == "Цена") continue;
                    if (fv.FieldName == "Колво") continue;
                    FieldValue fldShort = shortFields.FindByFieldName(fv.FieldName);
                    if (fldShort != null)
                    {
                        if (!fldShort.Equals(fv))
                        {
                            eq = false;
                            break;
                        }
                    }
                    else
                    {
                        eq = false;
                        break;
                    }
                }
                if (eq) return p;
            }

            return null;
        }

        /// <summary>
        /// Returns basedOn when no packing has that id; otherwise appends an underscore and the
        /// number of ids already starting with basedOn plus an underscore, plus one.
        /// </summary>
        private static string GenerateUniquePackingId(string basedOn, PackingCollection packs)
        {
            if (packs.FindById(basedOn, true) == null)
            {
                return basedOn;
            }
            else
            {
                int count = 0;
                foreach (Packing p in packs)
                {
                    // E.g. packings шт and шт_1 give count 1 and the result шт_2.
                    if (p.Id.StartsWith(basedOn + "_")) ++count;
                }
                return String.Format("{0}_{1}", basedOn, count + 1);
            }
        }
        /// <summary>
        /// Fills missing base packings in the last batch, sends it and ends the provider's upload.
        /// </summary>
        public bool EndUploadProducts()
        {
            try
            {
                // With no buffer (no session, or already ended) the provider is not called, but
                // the finally still clears state and removes the pressure.
                if (UploadProducts != null)
                {
                    // Проверим все спецификации. В упаковках должны добавиться базовые единицы.
                    foreach (Product p in UploadProducts)
                    {
                        if (String.IsNullOrEmpty(p.BasePackingId))
                        {
                            if (p.Packings.Count > 0)
                                p.BasePackingId = p.Packings[0].Id;
                            else
                            {
                                Packing pn = new Packing();
                                pn.Id = "шт";
                                pn.Name = "шт";
                                pn.UnitsQuantity = 1;
                                p.Packings.Add(pn);
                                p.BasePackingId = pn.Id;
                                Log.Write(String.Format("Товар {0}, {1} выгружается без упаковок, добавлена упаковка шт.", p.Id, p.Name));
                            }
                        }
                    }
                    // Upload products left in the buffer
                    _provider.UploadProducts(UploadProducts);

                    // Server will be notified that we finish adding products, and will be busy for some minutes dealing with uploaded data
                    _provider.EndUploadProducts();
                }
            }
            finally
            {
                // Runs even when the provider throws, so the session is closed either way and rows
                // need a new BeginUploadProducts; the id column indexes keep their values.
                UploadProducts = null;
                product_schema = null;

                GC.RemoveMemoryPressure(_lMemoryPressure);
            }
            return true;
        }
        /// <summary>
        /// Abandons the session at the provider; the local buffer and schema are dropped and the
        /// pressure removed even if the provider call throws.
        /// </summary>
        public bool ResetUploadProducts()
        {
            try
            {
                _provider.ResetUploadProducts();
            }
            finally
            {
                UploadProducts = null;
                product_schema = null;

                GC.RemoveMemoryPressure(_lMemoryPressure);
            }
            return true;
        }
        /// <summary>
        /// Clears the buffer, cached product and schema but not the id column indexes or the GC
        /// memory pressure.
        /// </summary>
        internal void ReleaseMemory()
        {
            UploadProducts = null;
            lastProduct = null;
            product_schema = null;
        }
    }
}
