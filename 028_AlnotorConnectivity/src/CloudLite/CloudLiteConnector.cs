/*
 * Links the warehouse server to a cloud exchange service, with every call going through one
 * CloudExchangeService instance. Initialize subscribes to the service's new-document and
 * product-request events and to the storage table events, starts the service and registers the
 * connector as a connection-barcode converter. Deinitialize, and Dispose through it, undoes all of
 * this. Server events (document saved, products uploaded, environment updated, license uploaded)
 * are forwarded to the service only while Enabled is true. InvokeMethod runs named commands
 * against the service and returns either a result or error text in an InvokeResult.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Alnotor.Common;
using Alnotor.Connectivity.CloudLite.Extensions;
using Alnotor.Connectivity.CloudLite.Models;
using Alnotor.Connectivity.CloudLite.Models.Request;
using Alnotor.DataCollection.Xml;
using Alnotor.Execution;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.Security;
using Alnotor.Warehouse;
using LogType = Alnotor.Log.LogType;
using TimeoutBehavaior = Alnotor.Infrastructure.TimeoutBehavaior;
using DeviceInfo = Alnotor.Warehouse.DeviceInfo;

namespace Alnotor.Connectivity.CloudLite
{
    /// <summary>
    /// Enabled and Initialized are separate flags: Enabled gates forwarding of server events, while
    /// Initialized gates barcode conversion and is set only by Initialize and Deinitialize.
    /// </summary>
    public class CloudLiteConnector : IConnector, IConnectivityBase, IConnectionBarcodeConverter, IEventsProcessor, IDisposable
    {
        /// <summary>
        /// Id returns this constant, and Initialize and Deinitialize use it as the key for the
        /// barcode converter registration.
        /// </summary>
        public static readonly string ConnectorId = "InternetExchangeConnector";

        private readonly CloudExchangeService
            _exchService = new CloudExchangeService();
        

        public bool Enabled
        {
            get
            {
                return _enabled; 
            }
            set
            {
                _enabled = value;
                // Disabling detaches the handlers and stops the service. Enabling again does not
                // restart anything, because StartEventProcessor is only called from Initialize.
                if (!_enabled)
                {
                    StopEventProcessor();
                }
            }
        }

        /// <summary>
        /// Unique identifier for the provider.
        /// </summary>
        [Description("Идентификатор.")]
        public string Id
        {
            get { return ConnectorId; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether initialized.
        /// </summary>
        [XmlSerializable(XmlSerializationType.Property)]
        public bool Initialized { get; private set; }

        /// <summary>
        /// Provides information to the server how long the connection is allowed to stay idle.
        /// </summary>
        public int Timeout { get; set; }


        public TimeoutBehavaior TimeoutBehavaior { get; set; }

        /// <summary>
        /// Gets a value indicating whether is self timeout behavior.
        /// </summary>
        public bool IsSelfTimeoutBehavior
        {
            get { return false; }
        }

        public bool IsSupportDeviceInfoInArgs
        {
            get { return true; }
        }

        /// <summary>
        /// The value is stored in the exchange service, not in the connector.
        /// </summary>
        public long UploadPartSize    
        {
            get { return _exchService.UploadPartSize; }
            set { _exchService.UploadPartSize = value; }
        }

        private bool _enabled;

        public void CheckLicenseLimitations(List<LicenseExternalSystem> supportedSystems)
        {
        }

        /// <summary>
        /// Initializes the communication system.
        /// </summary>
        public void Initialize()
        {
            // The service is wired and started before Initialized is set and before the converter
            // is registered, so ConvertBarcode only rewrites barcodes once the service is running.
            StartEventProcessor();

            Initialized = true;

            ConnectionBarcode.AddConverter(DataStorage.AppInstance.Id, Id, this);

        }

         /// <summary>
        /// Shuts down the communication system.
        /// </summary>
        public void Deinitialize()
        {
            // Initialized is cleared first, so ConvertBarcode returns strings unchanged while
            // teardown runs.
            Initialized = false;

            ConnectionBarcode.RemoveConverter(DataStorage.AppInstance.Id, Id);
            StopEventProcessor();
        }

        /// <summary>
        /// Адрес для соединения с сервером.
        /// </summary>
        public string ConnectionUrl
        {
            get { return _exchService.ConnectionUrl; }
            set
            {
                // A null or empty value falls back to a fixed default gateway address, so the
                // service never receives an empty URL.
                if (string.IsNullOrEmpty(value))
                {
                    _exchService.ConnectionUrl = "https://cloud-gateway.example";
                }
                else
                {
                    _exchService.ConnectionUrl = value;
                }
            }
        }

        /// <summary>
        /// Обработчик события "Добавлен новый документ"
        /// </summary>
        //Нам нужен для передачи документа в облако становимся в очередь на обработку этого события
        [EventHandlerProperty(EventType.AfterSaveDocumentOnServer, true)]
        public string DocumentAddedHandler { get { return "processing"; } set { } }

        /// <summary>
        /// Обработчик события "появился новый документ в облаке"
        /// </summary>
        [EventHandlerProperty(EventType.NewExternalDocumentList, true)]
        public string NewExternalDocumentListHandler { get; set; }


        /// <summary>
        /// Обработчик события "добавлен файл справочников"
        /// </summary>
        [EventHandlerProperty(EventType.OnProductsUploaded, true)]
        public string ProductsUploadedHandler { get { return "processing"; } set { } }

        /// <summary>
        /// Обработчик события "обновлено окружение"
        /// </summary>
        [EventHandlerProperty(EventType.EnvironmentUpdated, true)]
        public string EnvironmentUpdatedHandler { get { return "processing"; } set { } }

        /// <summary>
        /// Обработчик события "загружена лицензия"
        /// </summary>
        //Нам нужен для передачи лицензии в облако становимся в очередь на обработку этого события
        [EventHandlerProperty(EventType.AfterLicenseUpload, true)]
        public string LicenseUploadedHandler { get { return "processing"; } set { } }

        [DocumentEventProcessor(DocumentType = "*", EventType = EventType.AfterSaveDocumentOnServer)]
        public virtual object DocumentAdded(DeviceInfo di, string documentTypeName, Document doc)
        {
            // Every exit path returns the same document instance, changed or not.
            if (!Enabled) { return doc; }

            Log.Write($"Begin uploading document Id = '{doc.Id}' to Internet exchange service", LogType.Debug);

            // The per-document lock makes the InProcess check and the state change below one step
            // with respect to any other code that takes the same lock.
            lock (DocumentStorage.GetDocumentLock(doc.Id))
            {
                // Skips documents already in process, already finished, or with no Appointment.
                // Appointment holds the device id used below.
                if (doc.InProcess || doc.Finished || string.IsNullOrEmpty(doc.Appointment))
                    return doc;

                var deviceId = doc.Appointment;
                var device = DeviceStorage.Devices.FindByDeviceId(deviceId);
                // If the Appointment names an unknown device, the document is returned without
                // being changed.
                if (device == null)
                {
                    Log.Write($"Could not find a device with Id = '{deviceId}'", LogType.Debug);
                    return doc;
                }

                doc.AutoAppointed = true;
                // The document is marked in process before the upload. A second call for the same
                // document, once it gets the lock, then hits the InProcess check and returns.
                doc.SetStateInProcess(string.Empty, true);

                try
                {
                    _exchService.SendDocument(doc, deviceId);
                }
                catch (Exception ex)
                {
                    // If the upload fails, the in-process state is rolled back and nothing is
                    // persisted, so the stored document keeps its earlier state.
                    doc.SetStateInProcess(string.Empty, false);
                    Log.Write($"Failed to upload document Id = '{doc.Id}' to Internet exchange service", ex, LogType.Error);
                    return doc;
                }
                // The document is persisted only after a successful send.
                DocumentStorage.Persist(doc);
                Log.Write($"End uploading document Id = '{doc.Id}' to Internet exchange service", LogType.Debug);
            }
            return doc;
        }

        /// <summary>
        /// Reads the device id from the session first and falls back to the document field of the
        /// same name. Appending string.Empty turns a missing value into an empty string so that
        /// IsNullOrEmpty catches it. Throws when neither source has a value.
        /// </summary>
        private string GetDeviceId(Document doc, ActionSession session)
        {
            //в таком порядке - чтобы дать возможность установить
            //в обработчике документ на ТСД, о котором "точно знаем"
            string result = session["ИдУстройства"]?.ToString() + string.Empty;
            if (string.IsNullOrEmpty(result))
            {
                result = doc.Fields["ИдУстройства"]?.ToString() + string.Empty;
                if (string.IsNullOrEmpty(result)) { throw new Exception(LR.GetLog($"У документа не указан ИдУстройства!")); }
            }

            return result;
        }

        [EventProcessor(EventType = EventType.OnProductsUploaded)]
        public virtual void ProductsUploaded(DeviceInfo di, bool success, bool overwriteExisting, bool generateFullTextSearch)
        {
            if (!Enabled) { return; }

            // The same three product values are built in _exchService_OnNeedProducts. This path
            // sends them without a device id, while that one sends them to a single device.
            var valueCollection = new ActionSession();

            valueCollection["Products"] = ProductsBook.Products;
            valueCollection["ProductsVersion"] = ProductsBook.Version;
            valueCollection["ProductsUpdateVersion"] = ProductsBook.UpdateFileVersion;

            _exchService.SendProducts(valueCollection);
        }

        /// <summary>
        /// Raised by the service for one device. There is no Enabled check here, but
        /// StopEventProcessor detaches this handler when the connector is disabled.
        /// </summary>
        private void _exchService_OnNeedProducts(object sender, string deviceId)
        {
            var valueCollection = new ActionSession();

            valueCollection["Products"] = ProductsBook.Products;
            valueCollection["ProductsVersion"] = ProductsBook.Version;
            valueCollection["ProductsUpdateVersion"] = ProductsBook.UpdateFileVersion;

            _exchService.SendProducts(valueCollection, deviceId);
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            // Only the first element of args is read. If it is not an InvokeArgs, the call logs an
            // error and returns null instead of an InvokeResult. An empty args array throws before
            // the try block.
            var invokeArgs = args[0] as InvokeArgs;
            if (invokeArgs == null)
            {
                Log.Write("MarkirovkaConnector.InvokeMethod: invokeArgs == null", LogType.Error);
                return null;
            }
            Log.Write("InvokeMethod." + methodName, LogType.Debug);
            var invokeResult = new InvokeResult();
            try
            {

                Log.Write("InvokeMethod." + methodName, LogType.Debug);
                // Each case stores its value in invokeResult.Result. An unrecognized name throws,
                // and the catch below turns that into an error result.
                switch (methodName)
                {
                        case "ПроверитьСоединение":
                            invokeResult.Result = _exchService.CheckConnection();
                            break;
                    case "СписокУстройство":

                        var key = invokeArgs.GetString("SessionKey");
                        Log.Write("InvokeMethod." + methodName, LogType.Debug);

                        var deviceList = _exchService.DeviceList(key);

                        invokeResult.Result = deviceList;

                        break;

                    case "ЗарегистрироватьУстройство":

                        var deviceId = invokeArgs.GetString("DeviceId");

                        Log.Write("InvokeMethod." + methodName + " DeviceId:" + deviceId, LogType.Debug);

                        var regDevice = _exchService.RegDevice(deviceId);

                        invokeResult.Result = regDevice;
                        break;

                    case "УдалитьУстройство":

                        var deviceIdUnReg = invokeArgs.GetString("DeviceId");
                        Log.Write("InvokeMethod." + methodName + " DeviceId:" + deviceIdUnReg, LogType.Debug);

                        var bResultUnReg = _exchService.UnRegDevice(deviceIdUnReg);

                        invokeResult.Result = bResultUnReg;

                        break;

                    case "ПолучитьШтрихкодРегистрации":

                        var dataIdRegLoad = invokeArgs.GetString("DataId");
                        var regDataBarcode = _exchService.GetRegisterData(dataIdRegLoad);

                        invokeResult.Result = regDataBarcode;

                        break;


                    case "УстановитьШтрихкодРегистрации":

                        var barcodeData = invokeArgs.GetString("BarcodeRegisterData");
                        var dataIdRegSave = invokeArgs.GetString("DataId");

                        var bResult = _exchService.SetRegisterData(dataIdRegSave, barcodeData);

                        invokeResult.Result = bResult;

                        break;

                    case "ОчиститьШтрихкодРегистрации":

                        var dataIdNotReg = invokeArgs.GetString("DataId");

                        var cResult = _exchService.ClearRegisterData(dataIdNotReg);

                        invokeResult.Result = cResult;
                        break;

                    case "ПолучитьАрхДокументы":
                        var periodFrom = invokeArgs.GetValue<DateTime>("PeriodFrom");
                        var periodTo = invokeArgs.GetValue<DateTime>("PeriodTo");
                        var skip = invokeArgs.GetInt("Skip");
                        var top = invokeArgs.GetInt("Top");
                        var FilterObj = invokeArgs.GetArg("Filter");
                        var OrderByObj = invokeArgs.GetArg("OrderBy");
                        var filter = (FilterObj as IEnumerable<Row>).CastRowCollectionToType<FilterRow>();
                        var orderBy = (OrderByObj as IEnumerable<Row>).CastRowCollectionToType<OrderRow>();
                        DateTime? backupTimeFrom = null;
                        DateTime? backupTimeTo = null;
                        int? take = null;
                        int? skipParam = null;
                        // A default DateTime, or a Skip or Top of zero, counts as not given and is
                        // passed to the service as null.
                        if (periodFrom != default(DateTime))
                        {
                            backupTimeTo = periodFrom;
                        }
                        if (periodTo != default(DateTime))
                        {
                            backupTimeFrom = periodTo;
                        }
                        if (skip != 0)
                        {
                            skipParam = skip;
                        }
                        if (top != 0)
                        {
                            take = top;
                        }
                        var bkInfo = _exchService.GetDeletedDocuments(filter, orderBy, backupTimeTo, backupTimeFrom, skipParam, take);

                        // The returned entries are flattened into rows, one field per public
                        // property.
                        invokeResult.Result = CastToRowCollection(bkInfo);
                        break;

                    case "ВосстановитьДокументы":
                        var valueFilesInfoObj = invokeArgs.GetArg("FilesInfo");

                        // FilesInfo must be a sequence of Guid. Any other type reaches the service
                        // as null through the as cast.
                        invokeResult.Result = _exchService.RestoreDocuments(valueFilesInfoObj as IEnumerable<Guid>);
                        break;

                    case "ПолучитьServerLogin":

                        invokeResult.Result = _exchService.Settings.Token;

                        break;

                    default:
                        throw new Exception("Неизвестный метод");
                }
                return invokeResult;
            }
            catch (Exception ex)
            {
                // Any exception, including the unknown-method one, is logged and returned in an
                // InvokeResult whose Error entry holds the message followed by the stack trace.
                // Result keeps whatever a case set before the throw.
                Log.Write("InvokeMethod." + methodName, ex, LogType.Error);
                invokeResult.Results["Error"] = ex.Message + " " + ex.StackTrace;
                return invokeResult;
            }
        }

        [EventProcessor(EventType = EventType.EnvironmentUpdated)]
        public virtual void EnvironmentUpdated(DeviceInfo deviceInfo)
        {
            // Forwarded only while enabled.
            if (!Enabled) { return; }

            _exchService.SendEnvironment();
        }

        [EventProcessor(EventType = EventType.AfterLicenseUpload)]
        public virtual void LicenseUploaded(DeviceInfo deviceInfo, string fileName, string deviceId)
        {
            // Forwarded only while enabled, passing the file name and device id unchanged.
            if (!Enabled) { return; }

            _exchService.SendLicense(fileName, deviceId);
        }

        /// <summary>
        /// Returns an empty collection for a null or empty sequence. Otherwise it builds one Row
        /// per element, with one field per public property, keyed by property name.
        /// </summary>
        private RowCollection CastToRowCollection<T>(IEnumerable<T> val)
        {
            RowCollection collection = new RowCollection();

            if (val == null || !val.Any()) { return collection; }

            // Properties are read from the runtime type of the first element and applied to every
            // element, so all elements are expected to share that type.
            Type type = val.FirstOrDefault().GetType();

            foreach (T data in val)
            {
                Row row = new Row();

                foreach (var prop in type.GetProperties())
                {
                    // Enum values are stored by name, so a ContentTypeEnum property becomes its
                    // name string. Other values are stored as the getter returns them.
                    var propValue = prop.GetValue(data) is Enum ? prop.GetValue(data).ToString() : prop.GetValue(data);

                    row.Fields.Add(prop.Name, propValue);
                }

                collection.Add(row);
            }

            return collection;
        }

        private void StartEventProcessor()
        {
            // The service is stopped, and each handler is removed before it is added. Calling
            // Initialize again therefore restarts the service without leaving duplicate
            // subscriptions.
            _exchService.Stop();
            _exchService.OnNewDocument -= _exchService_OnNewDocument;
            _exchService.OnNewDocument += _exchService_OnNewDocument;

            _exchService.OnNeedProducts -= _exchService_OnNeedProducts;
            _exchService.OnNeedProducts += _exchService_OnNeedProducts;

            DataStorage.UploadTableEnded -= DataStorage_UploadTableEnded;
            DataStorage.UploadTableEnded += DataStorage_UploadTableEnded;

            // Both the upload-ended and apply-ended storage events go to the same handler.
            DataStorage.ApplyTableEnded -= DataStorage_UploadTableEnded;
            DataStorage.ApplyTableEnded += DataStorage_UploadTableEnded;

            _exchService.Start();
        }

        /// <summary>
        /// Because this is async void, callers such as Deinitialize and the Enabled setter cannot
        /// await it. They return at the first await while the inner service may still be stopping,
        /// so failures from that stop are logged here and never reach the caller.
        /// </summary>
        private async void StopEventProcessor()
        {
            _exchService.OnNewDocument -= _exchService_OnNewDocument;

            _exchService.OnNeedProducts -= _exchService_OnNeedProducts;

            DataStorage.UploadTableEnded -= DataStorage_UploadTableEnded;

            DataStorage.ApplyTableEnded -= DataStorage_UploadTableEnded;

            _exchService.Stop();

            try
            {
                await _exchService.UnicornExchangeService.Stop();
            }
            catch (Exception ex)
            {
                Log.Write("Failed to stop Internet exchange service", ex, LogType.Error);
            }
        }

        private void _exchService_OnNewDocument(object sender, OnNewDocumentEventArgs ea)
        {
            // Result starts false and becomes true only when the configured operation completes
            // successfully. No handler name, a failed operation or an exception all leave it
            // false.
            ea.Result = false;
            if (string.IsNullOrEmpty(NewExternalDocumentListHandler)) { return; }

            try
            {
                if (ExecuteOperationHandler(NewExternalDocumentListHandler, ea.Session) != null) { ea.Result = true; }
            }
            catch (Exception e)
            {
                Log.Write(LR.GetLog("Ошибка загрузка документа из облака"), e, LogType.Error);
            }
        }

        private void DataStorage_UploadTableEnded(object sender, EventArgs e)
        {
            // Shared by UploadTableEnded and ApplyTableEnded. Tables are sent only while the
            // connector is enabled.
            if (!Enabled) { return; }

            _exchService.SendTables();
        }

        /// <summary>
        /// Runs the warehouse operation named operationName and returns the session on success.
        /// Returns null when no operation has that name, when it is not server-hosted, when it
        /// reports failure or when it throws, so callers only need to test for null.
        /// </summary>
        private ActionSession ExecuteOperationHandler(string operationName, ActionSession session, Document doc = null)
        {
            Operation operation = Warehouse.Environment.Operations.FindByName(operationName);
            if (operation == null)
            {   // handler not ssigned
                return null;
            }

            if (!operation.ServerHosted)
            {   // handler not executable on server
                Log.Write("Операция '" + operationName + "' задана как обработчик для события документа, но не отмечена как выполняемая на сервере.", LogType.Error);
                return null;
            }

            try
            {
                // With no session supplied, a new one is created, bound to doc and its document
                // type when a document is given.
                if (session == null)
                {
                    if (doc != null)
                    {
                        session = new ActionSession(doc, doc.DocumentType);
                    }
                    else
                    {
                        session = new ActionSession();
                    }
                }
                ActionResult result = OperationAction.Execute(operation, session, null);
                if (!result.IsSuccess)
                {
                    // A failed result is logged only when it carries error text.
                    if (!string.IsNullOrEmpty(result.Error))
                    {
                        Log.Write("Операция '" + operationName + "' вернула ошибку: " + result.Error + ".", LogType.Warning);
                    }
                    return null;
                }
                return session;
            }
            catch (Exception ex)
            {
                Log.Write("Не удалось выполнить операцию '" + operationName + "'.", ex, LogType.Error);
                return null;
            }
        }

        public void Dispose()
        {
            // Disposing runs Deinitialize, which unregisters the converter and stops the service.
            Deinitialize();
        }

        /// <summary>
        /// Rewrites a connection barcode so it routes through the cloud gateway. It sets the gate,
        /// alternate-host and CRC flags and takes the gateway URL and connection id from the
        /// service. Before Initialize, or if parsing or building the Uri throws, the input string
        /// is returned unchanged.
        /// </summary>
        public string ConvertBarcode(string connectionBarcodeString)
        {
            if (Initialized)
            {
                try
                {
                    var cs = MSConnectionString.Parse(connectionBarcodeString);
                    cs.HaveGate = true;
                    cs.HaveAltHosts = true;
                    cs.HaveCrc = true;
                    var uri = new Uri(_exchService.ConnectionUrl);
                    // Uri.AbsoluteUri adds a trailing slash to a bare host address, and TrimEnd
                    // removes all trailing slashes, so the stored gateway URL never ends in '/'.
                    cs.GateUrl = uri.AbsoluteUri.TrimEnd('/');
                    cs.GateConnectionId = _exchService.Hash;
                    return cs.Print();
                }
                catch (Exception ex)
                {
                    Log.Write("Ошибка установки строки подключения", ex);
                }
            }
            return connectionBarcodeString;
        }

        /// <summary>
        /// Appends the service's temporary connection string when the service returns one. The
        /// caller's list instance is modified and returned.
        /// </summary>
        public List<string> AddAdditionalConnectionString(List<string> connectionStrings)
        {
            return AddAdditioanlConnectionString(connectionStrings, true);
        }

        private List<string> AddAdditioanlConnectionString(List<string> connectionStrings, bool addToEnd)
        {
            // A null or empty string from the service leaves the list unchanged. Otherwise
            // addToEnd chooses between appending and inserting at index 0.
            var additionalCS = _exchService.GetTempuidConnectionString();

            if (!string.IsNullOrEmpty(additionalCS))
            {
                if (addToEnd)
                {
                    connectionStrings.Add(additionalCS);
                }
                else
                {
                    connectionStrings.Insert(0, additionalCS);
                }
            }
            return connectionStrings;
        }

    }
}
