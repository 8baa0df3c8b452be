using System;
using System.IO;
using Alnotor.DataCollection.Xml;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Конфигурация базы: таблицы, типы документов, операции, склады, схема товаров
    /// (файлы environment.json и productschema.json). Текущая конфигурация сервера - Instance;
    /// конфигурация, загруженная из папки базы (Alnotor.Warehouse.Environment.xml), - отдельный объект
    /// (его операции и склады - в ConfigurationOperations и ConfigurationWarehouses)
    /// </summary>
    public class Environment
    {
        private const string XmlFileName = "Alnotor.Warehouse.Environment.xml";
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

        private Data _data = new Data();

        /// <summary>
        /// Текущая конфигурация
        /// </summary>
        public static Environment Instance { get; private set; } = new Environment();

        /// <summary>
        /// Автор конфигурации
        /// </summary>
        public string OwnerUserName { get; set; }

        /// <summary>
        /// Описание конфигурации
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Пользователи базы (у текущей конфигурации - пользователи Authorization)
        /// </summary>
        public UserCollection Users
        {
            get { return this == Instance ? Authorization.Users : _users; }
        }
        private readonly UserCollection _users = new UserCollection();

        /// <summary>
        /// Группы пользователей базы (у текущей конфигурации - группы Authorization)
        /// </summary>
        public UserGroupCollection Groups
        {
            get { return this == Instance ? Authorization.Groups : _groups; }
        }
        private readonly UserGroupCollection _groups = new UserGroupCollection();

        /// <summary>
        /// Конфигурация изменена (таблицы, типы документов)
        /// </summary>
        public static event EventHandler ConfigurationChanged;

        /// <summary>
        /// Конфигурация сохранена
        /// </summary>
        public static event EventHandler OnEnvironmentUpdated;

        public string Id
        {
            get { return _data.Id; }
            set { _data.Id = value; }
        }

        public static int Version
        {
            get { return Instance._data.Version; }
            set { Instance._data.Version = value; }
        }

        public DateTime LastUpdate
        {
            get { return _data.LastUpdate; }
            set { _data.LastUpdate = value; }
        }

        public DocumentTableInfoCollection Tables
        {
            get { return _data.Tables; }
        }

        public DocumentTypeCollection DocumentTypes
        {
            get { return _data.DocumentTypes; }
        }

        /// <summary>
        /// Конфигурация базы, открытой клиентом (Compact.Environment.Current): операции и склады - её, а не Instance
        /// </summary>
        internal static Environment Opened { get; set; }

        /// <summary>
        /// Операции текущей конфигурации (клиента - открытой им базы)
        /// </summary>
        public static OperationCollection Operations
        {
            get { return (Opened ?? Instance)._data.Operations; }
        }

        /// <summary>
        /// Склады текущей конфигурации (клиента - открытой им базы)
        /// </summary>
        public static WarehouseCollection Warehouses
        {
            get { return (Opened ?? Instance)._data.Warehouses; }
        }

        /// <summary>
        /// Операции этой конфигурации (в файле - Operations)
        /// </summary>
        [System.Xml.Serialization.XmlElement("Operations")]
        public OperationCollection ConfigurationOperations
        {
            get { return _data.Operations; }
        }

        /// <summary>
        /// Склады этой конфигурации (в файле - Warehouses)
        /// </summary>
        [System.Xml.Serialization.XmlElement("Warehouses")]
        public WarehouseCollection ConfigurationWarehouses
        {
            get { return _data.Warehouses; }
        }

        public static ProductSchema ProductSchema { get; set; } = new ProductSchema();

        internal static void Load()
        {
            Instance = new Environment { _data = StorageManager.ReadFile<Data>(FileName) ?? new Data() };
            ProductSchema = StorageManager.ReadFile<ProductSchema>(SchemaFileName) ?? new ProductSchema();
            ConfigurationChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Сохраняет конфигурацию; changed - сообщить об изменении конфигурации
        /// </summary>
        public static void Persist(bool changed)
        {
            StorageManager.WriteFile(FileName, Instance._data);
            if (changed)
                ConfigurationChanged?.Invoke(null, EventArgs.Empty);
            OnEnvironmentUpdated?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Увеличивает версию конфигурации; persist - сохранить, changed - сообщить об изменении
        /// </summary>
        public static void UpdateEnvironmentVersion(bool persist, bool changed)
        {
            Instance._data.Version++;
            Instance._data.LastUpdate = DateTime.Now;
            if (persist)
                Persist(changed);
            else if (changed)
                ConfigurationChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Заменяет конфигурацию базы загруженной и сохраняет её с новой версией
        /// </summary>
        public static void SetInstance(Environment environment)
        {
            environment._data.Version = Instance._data.Version;
            Instance = environment;
            UpdateEnvironmentVersion(true, true);
        }

        public static void PersistProductSchema()
        {
            StorageManager.WriteFile(SchemaFileName, ProductSchema);
            OnEnvironmentUpdated?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Загружает конфигурацию из Alnotor.Warehouse.Environment.xml папки базы path, а если там её нет
        /// или она не читается - из папки копии backupFolder; null, если нигде не прочитана
        /// </summary>
        public static Environment LoadFromDirectory(string path, string backupFolder)
        {
            foreach (string folder in new[] { path, backupFolder })
            {
                if (string.IsNullOrEmpty(folder) || !File.Exists(Path.Combine(folder, XmlFileName)))
                    continue;
                try
                {
                    var env = new XmlSerializer().DeserializeFile(Path.Combine(folder, XmlFileName)) as Environment;
                    if (env != null)
                        return env;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}