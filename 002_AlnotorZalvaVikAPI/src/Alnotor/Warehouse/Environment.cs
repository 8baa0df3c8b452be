using System;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Конфигурация базы: таблицы, типы документов, операции, склады, схема товаров
    /// (файлы environment.json и productschema.json)
    /// </summary>
    public static class Environment
    {
        private const string FileName = "environment.json";
        private const string SchemaFileName = "productschema.json";

        private class Data
        {
            public string Id { get; set; } = Guid.NewGuid().ToString();
            public int Version { get; set; }
            public DateTime LastUpdate { get; set; }
            public DocumentTableInfoCollection Tables { get; set; } = new DocumentTableInfoCollection();
            public DocumentTypeCollection DocumentTypes { get; set; } = new DocumentTypeCollection();
            public OperationCollection Operations { get; set; } = new OperationCollection();
            public WarehouseCollection Warehouses { get; set; } = new WarehouseCollection();
        }

        private static Data _data = new Data();

        /// <summary>
        /// Конфигурация изменена (таблицы, типы документов)
        /// </summary>
        public static event EventHandler ConfigurationChanged;

        /// <summary>
        /// Конфигурация сохранена
        /// </summary>
        public static event EventHandler OnEnvironmentUpdated;

        public static string Id
        {
            get { return _data.Id; }
        }

        public static int Version
        {
            get { return _data.Version; }
            set { _data.Version = value; }
        }

        public static DateTime LastUpdate
        {
            get { return _data.LastUpdate; }
            set { _data.LastUpdate = value; }
        }

        public static DocumentTableInfoCollection Tables
        {
            get { return _data.Tables; }
        }

        public static DocumentTypeCollection DocumentTypes
        {
            get { return _data.DocumentTypes; }
        }

        public static OperationCollection Operations
        {
            get { return _data.Operations; }
        }

        public static WarehouseCollection Warehouses
        {
            get { return _data.Warehouses; }
        }

        public static ProductSchema ProductSchema { get; set; } = new ProductSchema();

        internal static void Load()
        {
            _data = StorageManager.ReadFile<Data>(FileName) ?? new Data();
            ProductSchema = StorageManager.ReadFile<ProductSchema>(SchemaFileName) ?? new ProductSchema();
            ConfigurationChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Сохраняет конфигурацию; changed - сообщить об изменении конфигурации
        /// </summary>
        public static void Persist(bool changed)
        {
            StorageManager.WriteFile(FileName, _data);
            if (changed)
                ConfigurationChanged?.Invoke(null, EventArgs.Empty);
            OnEnvironmentUpdated?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Увеличивает версию конфигурации; persist - сохранить, changed - сообщить об изменении
        /// </summary>
        public static void UpdateEnvironmentVersion(bool persist, bool changed)
        {
            _data.Version++;
            _data.LastUpdate = DateTime.Now;
            if (persist)
                Persist(changed);
            else if (changed)
                ConfigurationChanged?.Invoke(null, EventArgs.Empty);
        }

        public static void PersistProductSchema()
        {
            StorageManager.WriteFile(SchemaFileName, ProductSchema);
            OnEnvironmentUpdated?.Invoke(null, EventArgs.Empty);
        }
    }
}
