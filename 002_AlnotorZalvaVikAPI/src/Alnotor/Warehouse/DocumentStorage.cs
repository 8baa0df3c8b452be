using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Документы базы: по файлу на документ в папке Documents
    /// </summary>
    public class DocumentStorage
    {
        private const string Folder = "Documents";
        private const string BackupFolder = "Backup";
        private static readonly object _lock = new object();
        private static readonly Dictionary<string, object> _documentLocks = new Dictionary<string, object>();

        public static DocumentCollection Documents { get; private set; } = new DocumentCollection();

        /// <summary>
        /// Документ удалён
        /// </summary>
        public event EventHandler<RemoveDocumentEventArgs> DocumentRemoved;

        /// <summary>
        /// Перед выдачей всех документов устройству (коннекторы успевают принять новые)
        /// </summary>
        public static event EventHandler OnPrepareAllDocuments;

        internal static void Load()
        {
            var documents = new DocumentCollection();
            string folder = StorageManager.GetPath(Folder);
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal))
                {
                    var doc = StorageManager.ReadFile<Document>(Path.Combine(Folder, Path.GetFileName(file)));
                    if (doc != null)
                        documents.Add(doc);
                }
            }
            ProcessDocumentFields(documents.ToArray());
            Documents = documents;
        }

        /// <summary>
        /// Все сохранённые документы
        /// </summary>
        public static DocumentCollection GetAllDocumentsWithFinishedCheck()
        {
            lock (_lock)
                return new DocumentCollection(Documents.ToList());
        }

        /// <summary>
        /// Сохранённые документы типа
        /// </summary>
        public static DocumentCollection GetAllDocumentsWithFinishedCheck(string documentTypeName)
        {
            lock (_lock)
                return new DocumentCollection(Documents.Where(d => string.Equals(d.DocumentTypeName, documentTypeName, StringComparison.OrdinalIgnoreCase)).ToList());
        }

        /// <summary>
        /// Документу без идентификатора даётся новый, пустые коллекции создаются
        /// </summary>
        public static void SimpleCheckDocuments(Document[] documents)
        {
            foreach (var doc in documents)
            {
                if (string.IsNullOrEmpty(doc.Id))
                    doc.Id = Guid.NewGuid().ToString();
                if (doc.Tables == null)
                    doc.Tables = new DocumentTableCollection();
                if (doc.DeclaredItems == null)
                    doc.DeclaredItems = new DocumentItemCollection();
                if (doc.CurrentItems == null)
                    doc.CurrentItems = new DocumentItemCollection();
                foreach (var item in doc.DeclaredItems.Concat(doc.CurrentItems))
                {
                    if (string.IsNullOrEmpty(item.Uid))
                        item.Uid = Guid.NewGuid().ToString();
                }
            }
        }

        /// <summary>
        /// Связывает таблицы документов с их описаниями и строки с таблицами
        /// </summary>
        public static void ProcessDocumentFields(Document[] documents)
        {
            foreach (var doc in documents)
            {
                if (doc.Tables == null)
                    continue;
                foreach (var table in doc.Tables)
                {
                    if (table.Info == null)
                        table.Info = Environment.Instance.Tables.FindByName(table.Name);
                    table.Rows = table.Rows;
                }
            }
        }

        /// <summary>
        /// Объект блокировки изменения документа
        /// </summary>
        public static object GetDocumentLock(string id)
        {
            lock (_documentLocks)
            {
                object result;
                if (!_documentLocks.TryGetValue(id ?? "", out result))
                {
                    result = new object();
                    _documentLocks[id ?? ""] = result;
                }
                return result;
            }
        }

        /// <summary>
        /// Копия документа в папке Backup с пометкой
        /// </summary>
        public static void BackupDocument(Document document, string mark)
        {
            StorageManager.WriteFile(Path.Combine(BackupFolder, StorageManager.ToFileName(document.Id + "_" + mark + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"))), document);
        }

        /// <summary>
        /// Сохраняет документ в файл
        /// </summary>
        public static void Persist(Document document)
        {
            StorageManager.WriteFile(Path.Combine(Folder, StorageManager.ToFileName(document.Id)), document);
        }

        /// <summary>
        /// Записывает документы в базу, заменяя документы с теми же идентификаторами
        /// </summary>
        public void SetDocumentsInternal(Document[] documents, bool fromDevice, string deviceId)
        {
            SimpleCheckDocuments(documents);
            ProcessDocumentFields(documents);
            lock (_lock)
            {
                foreach (var doc in documents)
                {
                    if (fromDevice && string.IsNullOrEmpty(doc.DeviceId))
                        doc.DeviceId = deviceId;
                    var old = Documents.FindById(doc.Id);
                    if (old != null)
                        Documents[Documents.IndexOf(old)] = doc;
                    else
                        Documents.Add(doc);
                    Persist(doc);
                }
            }
            foreach (var doc in documents)
                BaseRuntimeContext.Current.PluginManager.FireDocumentEvent(EventType.AfterSaveDocumentOnServer,
                    fromDevice ? DeviceStorage.Devices.FindByDeviceId(deviceId) : null, doc);
        }

        /// <summary>
        /// Записывает документы, полученные с устройства deviceInfo
        /// </summary>
        public static void SetDocumentsInternal(List<Document> documents, bool fromDevice, bool checkOnly, DeviceInfo deviceInfo,
            string clientAddress, Action<Document> afterSave, bool backup)
        {
            StorageManager.Instance.DocumentStorage.SetDocumentsInternal(documents.ToArray(), fromDevice, deviceInfo.DeviceId);
            foreach (var doc in documents)
                afterSave(doc);
        }

        /// <summary>
        /// Удаляет документ из базы
        /// </summary>
        public void RemoveDocument(Document document, string id)
        {
            lock (_lock)
            {
                var stored = Documents.FindById(id ?? document.Id);
                if (stored != null)
                    Documents.Remove(stored);
                StorageManager.DeleteFile(Path.Combine(Folder, StorageManager.ToFileName(id ?? document.Id)));
            }
        }

        public void RaiseRemoveDocumentEvent(Document document, string clientAddress)
        {
            DocumentRemoved?.Invoke(this, new RemoveDocumentEventArgs(document, clientAddress));
        }
    }

    public class RemoveDocumentEventArgs : EventArgs
    {
        public RemoveDocumentEventArgs(Document document, string clientAddress)
        {
            Document = document;
            ClientAddress = clientAddress;
        }

        public Document Document { get; private set; }

        public string ClientAddress { get; private set; }
    }
}
