using System;
using System.Collections.Generic;
using System.Linq;
using Alnotor.Warehouse;
using Alnotor.ZalvaVik;

namespace Alnotor.DataCollection.DataAccess
{
    /// <summary>
    /// Доступ конвертеров к хранилищу базы через подключение StorageConnector:
    /// загрузка товаров, таблиц, ячеек, пользователей, контейнеров и документов в базу.
    /// </summary>
    public class ComBasedStorageAccessProvider : IStorageAccessProvider
    {
        readonly StorageConnector connector;

        public ComBasedStorageAccessProvider(StorageConnector connector)
        {
            this.connector = connector;
        }

        public StorageConnector Connector
        {
            get { return this.connector; }
        }

        public Alnotor.Warehouse.Environment GetEnvironment()
        {
            return this.connector.GetEnvironment();
        }

        public DocumentTypeCollection GetDocumentTypes()
        {
            return GetEnvironment().DocumentTypes;
        }

        public DocumentTableInfoCollection GetTableInfos()
        {
            return GetEnvironment().Tables;
        }

        public ProductCollection GetProducts()
        {
            this.connector.GetProducts();
            return ProductsBook.Products;
        }

        public WarehouseCollection GetWarehouses()
        {
            GetEnvironment();
            return Alnotor.Warehouse.Environment.Warehouses;
        }

        public event EventHandler<TableExchangeEventArgs> UploadingTableBegining;
        public event EventHandler<TableExchangeEventArgs> UploadingTableRowAdding;
        public event EventHandler<TableExchangeEventArgs> UploadingTableRowAdded;
        public event EventHandler<TableExchangeEventArgs> UploadingTableEnding;

        Dictionary<string, int> fieldSize = new Dictionary<string, int>();

        public Dictionary<string, int> FieldSize
        {
            set { this.fieldSize = value ?? new Dictionary<string, int>(); }
        }

        /// <summary>
        /// Значение поля, выровненное по ширине поля фиксированной длины
        /// </summary>
        object FitSize(string field, object value)
        {
            int size;
            string s = value as string;
            if (s != null && this.fieldSize.TryGetValue(field, out size))
                return s.Length > size ? s.Substring(0, size) : s.PadRight(size);
            return value;
        }

        void Fill(Expandable obj, string[] schema, object[] values)
        {
            for (int i = 0; i < schema.Length && i < values.Length; i++)
                obj.SetField(schema[i], FitSize(schema[i], values[i]));
        }

        #region Tables

        string[] tableSchema;
        string tableName;
        bool tableOverwrite;
        RowCollection tableRows;

        public void BeginUploadTableArr(string[] schema, string tableName, bool overwriteExisting)
        {
            GetEnvironment();
            this.tableSchema = schema;
            this.tableName = tableName;
            this.tableOverwrite = overwriteExisting;
            this.tableRows = new RowCollection();
            var handler = UploadingTableBegining;
            if (handler != null)
                handler(this, new TableExchangeEventArgs { Rows = this.tableRows });
        }

        public void AddRowToUploadTableArr(object[] values)
        {
            var args = new TableExchangeEventArgs { Rows = this.tableRows };
            var adding = UploadingTableRowAdding;
            if (adding != null)
                adding(this, args);
            Row row = args.Row ?? new Row();
            Fill(row, this.tableSchema, values);
            args = new TableExchangeEventArgs { Rows = this.tableRows, Row = row };
            var added = UploadingTableRowAdded;
            if (added != null)
                added(this, args);
            if (added == null || args.Handled)
                this.tableRows.Add(args.Row ?? row);
        }

        public void EndUploadTableArr()
        {
            var args = new TableExchangeEventArgs { Rows = this.tableRows };
            var handler = UploadingTableEnding;
            if (handler != null)
                handler(this, args);
            var tables = BaseRuntimeContext.Current.TablesManager;
            tables.BeginUpload(this.tableName, this.tableOverwrite, false, false, false);
            tables.Upload(this.tableName, args.Rows ?? this.tableRows);
            tables.EndUpload(this.tableName, this.tableOverwrite, false);
            this.tableRows = null;
        }

        #endregion

        #region Cells

        string[] cellsSchema;
        bool cellsOverwrite;
        List<Cell> cells;

        public void BeginUploadCellsArr(string[] schema, bool overwriteExisting)
        {
            GetEnvironment();
            this.cellsSchema = schema;
            this.cellsOverwrite = overwriteExisting;
            this.cells = new List<Cell>();
        }

        public void AddCellToUploadArr(object[] values)
        {
            var cell = new Cell();
            Fill(cell, this.cellsSchema, values);
            if (string.IsNullOrEmpty(cell.Id))
                cell.Id = cell.Barcode;
            this.cells.Add(cell);
        }

        /// <summary>
        /// Ячейки загружаются на склад из колонки WarehouseId, без неё - на первый склад базы
        /// </summary>
        public void EndUploadCellsArr()
        {
            var manager = BaseRuntimeContext.Current.CellManager;
            var warehouses = GetWarehouses();
            foreach (var group in this.cells.GroupBy(c => Convert.ToString(c.GetField("WarehouseId"))))
            {
                string key = string.IsNullOrEmpty(group.Key) && warehouses.Count > 0 ? warehouses[0].Id : group.Key;
                var collection = new CellCollection();
                foreach (Cell c in group)
                    collection.Add(c);
                manager.BeginUpload(key, this.cellsOverwrite, false, false, false);
                manager.Upload(key, collection);
                manager.EndUpload(key, this.cellsOverwrite, false);
            }
            this.cells = null;
        }

        #endregion

        #region Products

        /// <summary>
        /// Передаёт товары, собранные ProductUploadManager, в начатую загрузку справочника
        /// </summary>
        class ProductsSession : IProductUploadProvider
        {
            public void BeginUploadProducts(bool v, bool overwriteProducts, bool fullTextSearch)
            {
            }

            public void UploadProducts(ProductCollection uploadProducts)
            {
                BaseRuntimeContext.Current.ProductsExchange.Upload("", uploadProducts);
            }

            public void EndUploadProducts()
            {
            }

            public void ResetUploadProducts()
            {
            }
        }

        ProductUploadManager products;
        bool productsOverwrite;

        public void BeginUploadProducts(bool clearSearchIndex, bool overwriteExisting, bool createNameLookup)
        {
            GetEnvironment();
            this.productsOverwrite = overwriteExisting;
            BaseRuntimeContext.Current.ProductsExchange.BeginUpload("", overwriteExisting, false, false, false);
        }

        void FlushProducts()
        {
            if (this.products != null)
                this.products.EndUploadProducts();
            this.products = null;
        }

        public void InitProductSchema(string[] schema, bool overwriteExisting)
        {
            FlushProducts();
            this.products = new ProductUploadManager(new ProductsSession());
            this.products.BeginUploadProducts(schema.ToList(), this.productsOverwrite, false);
        }

        public void BeginUploadProductsArr(string[] schema, bool clearSearchIndex, bool overwriteExisting, bool createNameLookup, bool checkSchema)
        {
            BeginUploadProducts(clearSearchIndex, overwriteExisting, createNameLookup);
            InitProductSchema(schema, overwriteExisting);
        }

        public void AddProductToUploadArr(object[] values)
        {
            this.products.AddProductToUpload(values.ToList());
        }

        public void EndUploadProductsArr()
        {
            FlushProducts();
            BaseRuntimeContext.Current.ProductsExchange.EndUpload("", this.productsOverwrite, false);
        }

        public void ResetUploadProductsArr()
        {
            this.products = null;
            BaseRuntimeContext.Current.ProductsExchange.ResetUpload("");
        }

        #endregion

        public void SetUsers(UserCollection users, bool overwriteAllExisting)
        {
            GetEnvironment();
            if (overwriteAllExisting)
                Authorization.Users.Clear();
            foreach (User user in users)
            {
                User old = Authorization.Users.FindById(user.Id);
                if (old != null)
                    Authorization.Users[Authorization.Users.IndexOf(old)] = user;
                else
                    Authorization.Users.Add(user);
            }
            Authorization.Persist();
        }

        public void SetPallets(PalletCollection pallets)
        {
            GetEnvironment();
            new PalletsBook { Pallets = pallets }.Persist();
        }

        public void UploadDocument(Document doc)
        {
            GetEnvironment();
            if (string.IsNullOrEmpty(doc.Id))
                doc.Id = Guid.NewGuid().ToString();
            StorageManager.Instance.DocumentStorage.SetDocumentsInternal(new[] { doc }, false, null);
        }
    }
}
