using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web.Services;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;
using Alnotor.WindowsPrintingLblLabels;
using ICSharpCode.SharpZipLib.Zip;
using Environment = Alnotor.Warehouse.Environment;
using Authorization = Alnotor.Warehouse.Authorization;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Сервер данных базы (ZalvaVik/DataStorage.asmx): менеджер серверов открывает в нём базу (InitializeService),
    /// проверяет его работу (CheckConnection) и закрывает базу (DisposeService); клиенты (Alnotor.DataStorage)
    /// берут конфигурацию и пользователей базы в XML (GetEnvironment, GetAuthorization) и включают на время
    /// отладочный лог (SetTemporaryLogLevelDebug, ResetTemporaryLogLevelDebug), печатают этикетки на принтеры базы
    /// (PrintLabelTemplate). Уровень лога и журнал запросов (Global) - из настроек сервера базы, которые сохраняет
    /// Server Admin (&lt;AppId&gt;.config.xml каталога сервера данных базы).
    /// </summary>
    [WebService(Namespace = "http://alnotor.ru/EasyWarehouse")]
    public class DataStorage : WebService
    {
        private static readonly object _lock = new object();
        private static AppInstance _instance;
        private static ServiceConfigValues _config = new ServiceConfigValues();
        private static readonly CachedDesignPageInfo _layouts = new CachedDesignPageInfo();

        [WebMethod]
        public void InitializeService(string strAppInstance)
        {
            AppInstance instance = AppsManager.LoadObjectFromString(strAppInstance) as AppInstance;
            if (instance == null)
                throw new ArgumentException("Не передана база данных сервера данных.");
            lock (_lock)
            {
                Directory.CreateDirectory(instance.Folders.MainLogFolder);
                _config = new AppInstanceDataServiceConfig(instance.AppId, instance.Folders.DataServicePath, FolderInfo.GetPlatformDataServiceDir()).Config;
                Log.Initialize(Path.Combine(instance.Folders.MainLogFolder, "dataserver.log"), logLevel: _config.LogLevel.ToString());
                StorageManager.Open(instance.Folder, instance);
                _instance = instance;
            }
            Log.Write(String.Format("Сервер данных базы данных '{0}' инициализирован", instance.Name));
        }

        [WebMethod]
        public bool CheckConnection(string xml)
        {
            return _instance != null;
        }

        [WebMethod]
        public void DisposeService()
        {
            lock (_lock)
            {
                if (_instance != null)
                    Log.Write(String.Format("Сервер данных базы данных '{0}' остановлен", _instance.Name));
                _instance = null;
            }
        }

        /// <summary>
        /// Временно пишет в лог сервера и отладочные сообщения (для обращения в поддержку)
        /// </summary>
        [WebMethod]
        public void SetTemporaryLogLevelDebug()
        {
            CheckInitialized();
            Log.Initialize(Log.FilePath, true);
        }

        /// <summary>
        /// Возвращает уровень лога из настроек сервера базы
        /// </summary>
        [WebMethod]
        public void ResetTemporaryLogLevelDebug()
        {
            CheckInitialized();
            Log.Initialize(Log.FilePath, logLevel: _config.LogLevel.ToString());
        }

        /// <summary>
        /// Журнал запросов из настроек сервера базы
        /// </summary>
        internal static LoggerDebugSettings RequestLogSettings
        {
            get { return _config.LoggerDebugSettings; }
        }

        /// <summary>
        /// Конфигурация базы в XML; null, если она не менялась после lastUpdate
        /// </summary>
        [WebMethod]
        public string GetEnvironment(object lastUpdate)
        {
            CheckInitialized();
            if (lastUpdate is DateTime && Environment.Instance.LastUpdate <= (DateTime)lastUpdate)
                return null;
            return new XmlSerializer().Serialize(Environment.Instance);
        }

        /// <summary>
        /// Пользователи базы в XML
        /// </summary>
        [WebMethod]
        public string GetAuthorization(object lastUpdate)
        {
            CheckInitialized();
            return new XmlSerializer().Serialize(new Authorization());
        }

        /// <summary>
        /// Печать этикетки на принтер базы (Printers.xml): макет labelTemplate с данными keys/values рисуется
        /// в картинку "<подключение принтера>.jpg"; если модель принтера (PrinterModels.xml) говорит на языке
        /// принтера, его команды (copies раз) пишутся в файл "<подключение принтера>" вместо порта.
        /// Модели нет в PrinterModels.xml - печать на принтер Windows (PrintDocument). false - принтера нет или макет не читается (причина в логе).
        /// </summary>
        [WebMethod]
        public bool PrintLabelTemplate(string printerId, string labelTemplate, string[] keys, object[] values, int copies)
        {
            CheckInitialized();
            try
            {
                Printer printer = new StorageConnector(_instance.Id).GetPrintersBook().Printers.FindById(printerId);
                if (printer == null)
                    return false;
                PrinterSetting model;
                using (Stream stream = typeof(PrinterSetting).Assembly.GetManifestResourceStream(PrinterModelsReader.ResourceName))
                    model = PrinterModelsReader.Read(stream).FirstOrDefault(m => m.Name == printer.PrinterModel);
                DpiScale dpi = model != null ? model.Dpi : DpiScale.PrintDefault;

                DesignPageInfo page = _layouts.GetCachedDesignPageInfo(labelTemplate).Clone();   // данные привязываются к копии, макет в кэше остаётся чистым
                PrintPageInfo.PrintLblToImage(page, keys, values, (int)dpi.DpiX, (int)dpi.DpiY, printer.ConnectionString);
                if (model == null)
                {
                    PrintPageInfo.PrintPage(printer.ConnectionString, page, keys, values, copies, printer.DevModeData);   // принтер Windows: через драйвер
                    return true;
                }

                var settings = new PrintLabelSettings();
                settings.Check(model);
                settings.Check(page);
                using (Bitmap bmp = PrintPageInfo.DrawLblToImage(page, keys, values, (int)dpi.DpiX, (int)dpi.DpiY))
                using (var g = ImgPrintingGraphicsCommon.FromSizeInSourcePoints(page.PrintingPageInfo.GetRealSize(), settings, DpiScale.DesignDefault, model.LanguageType))
                using (var port = File.Create(printer.ConnectionString))
                {
                    for (int i = 0; i < copies; i++)
                        g.PrintImage((Bitmap)bmp.Clone(), port, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write(String.Format("Ошибка печати этикетки на принтер '{0}'", printerId), ex);
                return false;
            }
        }

        private static void CheckInitialized()
        {
            if (_instance == null)
                throw new InvalidOperationException("Сервер данных не инициализирован.");
        }
            #region Обмен устройства через сервер (ServerSynchronizer)

        /// <summary>
        /// Какие справочники устройству нужно загрузить заново: по ключу из booksVersion (версия на устройстве) -
        /// true, если версия базы другая или неизвестна
        /// </summary>
        [WebMethod]
        public string CheckUpdateStatus(string booksVersion, string deviceInfo)
        {
            CheckInitialized();
            InvokeArgs versions = (InvokeArgs)new XmlSerializer().Deserialize(booksVersion);
            InvokeResult result = new InvokeResult();
            foreach (string key in versions.Items.Keys)
            {
                string version = BookVersion(key);
                result[key] = version == null || version != versions.GetString(key);
            }
            return new XmlSerializer().Serialize(result);
        }

        private static string BookVersion(string book)
        {
            switch (book)
            {
                case "Environment": return Environment.Version.ToString();
                case "Products": return ProductsBook.Version;
                case "Pallets": return FileVersion(Path.Combine(StorageManager.Instance.Folder, PalletsFile));
                default: return null;
            }
        }

        private const string PalletsFile = "pallets.json";

        private static string FileVersion(string path)
        {
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path).Ticks.ToString() : "0";
        }

        /// <summary>
        /// Конфигурация базы для устройства: zip (base64) с Alnotor.Warehouse.Environment.xml
        /// </summary>
        [WebMethod]
        public string GetEnvironmentThingsAsZip(string deviceInfo)
        {
            CheckInitialized();
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipOutputStream zip = new ZipOutputStream(ms))
                    AddZipEntry(zip, "Alnotor.Warehouse.Environment.xml", Encoding.UTF8.GetBytes(new XmlSerializer().Serialize(Environment.Instance)));
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>
        /// Файлы лицензий базы (папка Licenses), которых нет среди existingFiles: zip (base64); пусто, если таких нет
        /// </summary>
        [WebMethod]
        public string GetLicenseFilesForDevice(string deviceInfo, string[] existingFiles)
        {
            CheckInitialized();
            string folder = _instance.Folders.LicenseFolder;
            if (!Directory.Exists(folder))
                return string.Empty;
            string[] files = Directory.GetFiles(folder).Where(f => existingFiles == null || !existingFiles.Contains(Path.GetFileName(f))).ToArray();
            return files.Length == 0 ? string.Empty : ZipFilesToBase64(files);
        }

        /// <summary>
        /// Справочник контейнеров базы в XML
        /// </summary>
        [WebMethod]
        public string GetPalletsBook(string deviceInfo)
        {
            CheckInitialized();
            PalletsBook book = new PalletsBook();
            string path = Path.Combine(StorageManager.Instance.Folder, PalletsFile);
            if (File.Exists(path))
                book.Pallets = Newtonsoft.Json.JsonConvert.DeserializeObject<PalletCollection>(File.ReadAllText(path, Encoding.UTF8)) ?? new PalletCollection();
            return new XmlSerializer().Serialize(book);
        }

        /// <summary>
        /// Справочник касс: база касс не хранит
        /// </summary>
        [WebMethod]
        public string GetCashRegistersBook()
        {
            CheckInitialized();
            return string.Empty;
        }

        /// <summary>
        /// Шаблоны этикеток базы (папка LabelTemplates): zip (base64); пусто, если их нет
        /// </summary>
        [WebMethod]
        public string GetLabelTemplatesAsZip(string deviceInfo)
        {
            CheckInitialized();
            string folder = _instance.Folders.LabelTemplatesFolder;
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            return files.Length == 0 ? string.Empty : ZipFilesToBase64(files);
        }

        [WebMethod]
        public string GetProductsVersion()
        {
            CheckInitialized();
            return ProductsBook.Version;
        }

        /// <summary>
        /// Кладёт zip справочника товаров (полного или изменений) в папку обмена сервера; возвращает его адрес
        /// относительно сервера данных (пусто, если файла нет)
        /// </summary>
        [WebMethod]
        public string BeginGetProductsBookZip(string deviceInfo, bool fullBook)
        {
            CheckInitialized();
            string source = fullBook ? ProductsBook.GetProductZipFilePath() : ProductsBook.GetProductUpdateZipFilePath();
            return File.Exists(source) ? PublishExchangeFile(source, DeviceFileName(deviceInfo, "products.zip")) : string.Empty;
        }

        [WebMethod]
        public void EndGetProductsBookZip(string deviceInfo)
        {
            CheckInitialized();
            File.Delete(ExchangeFilePath(DeviceFileName(deviceInfo, "products.zip")));
        }

        /// <summary>
        /// Таблицы, версии которых на устройстве (versions, "#Table:имя") отстают от базы: zip в папке обмена;
        /// возвращает адреса файлов по строке (пусто, если выгружать нечего)
        /// </summary>
        [WebMethod]
        public string BeginGetTablesZip(string versions, string deviceInfo)
        {
            CheckInitialized();
            InvokeArgs verInfo = (InvokeArgs)new XmlSerializer().Deserialize(versions);
            TablesManager manager = new TablesManager();
            List<string> forExchange = new List<string>(), forExchangeSQL = new List<string>();
            bool notHistoryVersion = false;
            manager.IntNeedExchangeTables(ReadDeviceInfo(deviceInfo), verInfo, ref forExchange, ref forExchangeSQL, false, ref notHistoryVersion, false);
            string name = DeviceFileName(deviceInfo, "tables.zip");
            string zip = ExchangeFilePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            manager.ZipTablesToFile(zip, ref forExchange, ref forExchangeSQL, verInfo, verInfo.GetBoolean("#NeedFullTables:"));
            return File.Exists(zip) ? ExchangeFileUri(name) : string.Empty;
        }

        [WebMethod]
        public void EndGetTablesZip(string deviceInfo)
        {
            CheckInitialized();
            File.Delete(ExchangeFilePath(DeviceFileName(deviceInfo, "tables.zip")));
        }

        /// <summary>
        /// Документы, которые устройство должно взять в работу: не завершённые, не в работе, назначенные ему или
        /// никому (XML StringCollection их Id)
        /// </summary>
        [WebMethod]
        public string GetDocumentIdsForProcessing(string deviceInfo, bool all)
        {
            CheckInitialized();
            DeviceInfo device = ReadDeviceInfo(deviceInfo);
            StringCollection ids = new StringCollection(DocumentStorage.Documents
                .Where(d => !d.Finished && !d.InProcess && (string.IsNullOrEmpty(d.Appointment) || d.Appointment == device.DeviceId))
                .Select(d => d.Id).ToArray());
            return new XmlSerializer().Serialize(ids);
        }

        /// <summary>
        /// Документ в zip (Id.xml) в папке обмена; возвращает адрес файла
        /// </summary>
        [WebMethod]
        public string BeginGetDocumentInZip(string deviceInfo, string documentId)
        {
            CheckInitialized();
            Document document = DocumentStorage.Documents.FindById(documentId);
            if (document == null)
                throw new ArgumentException("Документ не найден: " + documentId);
            string name = DeviceFileName(deviceInfo, SafeName(documentId) + ".zip");
            string zip = ExchangeFilePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            using (ZipOutputStream stream = new ZipOutputStream(File.Create(zip)))
                AddZipEntry(stream, SafeName(documentId) + ".xml", Encoding.UTF8.GetBytes(new XmlSerializer().Serialize(document)));
            return ExchangeFileUri(name);
        }

        [WebMethod]
        public void EndGetDocumentInZip(string deviceInfo, string documentId)
        {
            CheckInitialized();
            File.Delete(ExchangeFilePath(DeviceFileName(deviceInfo, SafeName(documentId) + ".zip")));
        }

        /// <summary>
        /// Документы, загруженные устройством: назначены ему и в работе от его пользователя
        /// </summary>
        [WebMethod]
        public void SubmitDocuments(string[] documentIds, string deviceInfo)
        {
            CheckInitialized();
            DeviceInfo device = ReadDeviceInfo(deviceInfo);
            foreach (string id in documentIds)
            {
                Document document = DocumentStorage.Documents.FindById(id);
                if (document == null)
                    continue;
                lock (DocumentStorage.GetDocumentLock(id))
                {
                    document.Appointment = device.DeviceId;
                    document.SetStateInProcess(device.UserId, true);
                    DocumentStorage.Persist(document);
                }
            }
        }

        /// <summary>
        /// Документ (XML) с устройства: записывается в базу
        /// </summary>
        [WebMethod]
        public bool SetDocumentFromTerminal(string document, string deviceInfo)
        {
            CheckInitialized();
            Document doc = (Document)new XmlSerializer().Deserialize(document);
            StorageManager.Instance.DocumentStorage.SetDocumentsInternal(new[] { doc }, true, ReadDeviceInfo(deviceInfo).DeviceId);
            return true;
        }

        /// <summary>
        /// Файл лицензии с устройства: в папку лицензий базы; коннекторы базы (AfterLicenseUpload) получают его
        /// для каждого устройства лицензии
        /// </summary>
        [WebMethod]
        public void AddLicense(string fileName, byte[] content)
        {
            CheckInitialized();
            string folder = _instance.Folders.LicenseFolder;
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, Path.GetFileName(fileName));
            File.WriteAllBytes(path, content);
            foreach (DeviceLicensingInfo device in LicenseManager.GetLicensingInfo(path).Devices)
                BaseRuntimeContext.Current.PluginManager.FireEvent(EventType.AfterLicenseUpload, null, Path.GetFileName(path), device.DeviceId);
        }

        private static DeviceInfo ReadDeviceInfo(string deviceInfo)
        {
            return (DeviceInfo)new XmlSerializer().Deserialize(deviceInfo);
        }

        // Файлы обмена лежат в www/exchange/<база>/<устройство>_<имя> папки сервера данных, откуда их и берёт устройство
        private static string DeviceFileName(string deviceInfo, string name)
        {
            return SafeName(ReadDeviceInfo(deviceInfo).DeviceId) + "_" + name;
        }

        private static string SafeName(string id)
        {
            return new string((id ?? string.Empty).Select(c => char.IsLetterOrDigit(c) || c == '-' ? c : '_').ToArray());
        }

        private static string ExchangeFileUri(string name)
        {
            return "www/exchange/" + _instance.Id + "/" + name;
        }

        private static string ExchangeFilePath(string name)
        {
            return Path.Combine(_instance.Folders.DataServicePath, "www", "exchange", _instance.Id, name);
        }

        private static string PublishExchangeFile(string source, string name)
        {
            string path = ExchangeFilePath(name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(source, path, true);
            return ExchangeFileUri(name);
        }

        private static string ZipFilesToBase64(string[] files)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipOutputStream zip = new ZipOutputStream(ms))
                    foreach (string file in files)
                        AddZipEntry(zip, Path.GetFileName(file), File.ReadAllBytes(file));
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        private static void AddZipEntry(ZipOutputStream zip, string name, byte[] data)
        {
            zip.PutNextEntry(new ZipEntry(name));
            zip.Write(data, 0, data.Length);
        }

        #endregion
    }
}
