using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web.Services;
using System.Web.Services.Protocols;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;
using Alnotor.WindowsPrintingLblLabels;
using Environment = Alnotor.Warehouse.Environment;
using Authorization = Alnotor.Warehouse.Authorization;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Сервер данных базы (ZalvaVik/DataStorage.asmx): менеджер серверов открывает в нём базу (InitializeService),
    /// проверяет его работу (CheckConnection) и закрывает базу (DisposeService); клиенты (Alnotor.DataStorage)
    /// берут конфигурацию и пользователей базы в XML (GetEnvironment, GetAuthorization) и включают на время
    /// отладочный лог (SetTemporaryLogLevelDebug, ResetTemporaryLogLevelDebug), печатают этикетки на принтеры базы
    /// (PrintLabelTemplate).
    /// </summary>
    [WebService(Namespace = "http://alnotor.ru/EasyWarehouse")]
    public class DataStorage : WebService
    {
        // Клиент Alnotor.DataStorage обращается к серверу в этом пространстве имён
        private const string ClientNamespace = "http://tempuri.org/";

        private static readonly object _lock = new object();
        private static AppInstance _instance;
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
                Log.Initialize(Path.Combine(instance.Folders.MainLogFolder, "dataserver.log"));
                StorageManager.Open(instance.Folder);
                BaseRuntimeContext.Current.AppInstance = instance;
                _instance = instance;
            }
            Log.Write(String.Format("Сервер данных базы данных '{0}' инициализирован", instance.Name));
        }

        [WebMethod]
        public bool CheckConnection(string xml)
        {
            return _instance != null;
        }

        [WebMethod(MessageName = "CheckClientConnection")]
        [SoapDocumentMethod(ClientNamespace + "CheckConnection", RequestElementName = "CheckConnection", ResponseElementName = "CheckConnectionResponse",
            RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        [return: System.Xml.Serialization.XmlElement("CheckConnectionResult")]
        public bool CheckClientConnection(string clientInfo)
        {
            return CheckConnection(clientInfo);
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
        [SoapDocumentMethod(ClientNamespace + "SetTemporaryLogLevelDebug", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public void SetTemporaryLogLevelDebug()
        {
            CheckInitialized();
            Log.Initialize(Log.FilePath, true);
        }

        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "ResetTemporaryLogLevelDebug", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public void ResetTemporaryLogLevelDebug()
        {
            CheckInitialized();
            Log.Initialize(Log.FilePath, false);
        }

        /// <summary>
        /// Конфигурация базы в XML; null, если она не менялась после lastUpdate
        /// </summary>
        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "GetEnvironment", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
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
        [SoapDocumentMethod(ClientNamespace + "GetAuthorization", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
        public string GetAuthorization(object lastUpdate)
        {
            CheckInitialized();
            return new XmlSerializer().Serialize(new Authorization());
        }

        /// <summary>
        /// Печать этикетки на принтер базы (Printers.xml): макет labelTemplate с данными keys/values рисуется
        /// в картинку "<подключение принтера>.jpg"; если модель принтера (PrinterModels.xml) говорит на языке
        /// принтера, его команды (copies раз) пишутся в файл "<подключение принтера>" вместо порта.
        /// Принтеры Windows отсюда не печатают. false - принтера нет или макет не читается (причина в логе).
        /// </summary>
        [WebMethod]
        [SoapDocumentMethod(ClientNamespace + "PrintLabelTemplate", RequestNamespace = ClientNamespace, ResponseNamespace = ClientNamespace)]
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
                DpiScale dpi = model != null ? model.Dpi : new DpiScale(203, 203);

                DesignPageInfo page = _layouts.GetCachedDesignPageInfo(labelTemplate);
                PrintPageInfo.PrintLblToImage(page, keys, values, (int)dpi.DpiX, (int)dpi.DpiY, printer.ConnectionString);
                if (model == null)
                    return true;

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
    }
}
