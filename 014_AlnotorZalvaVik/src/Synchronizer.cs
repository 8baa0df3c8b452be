/*
 * Moves warehouse data between local folders and a storage connector for one selected app
 * instance. Uploading reads the environment, users, products, pallets, tables, cells and documents
 * from files through an IDataConverter and pushes them to the connector in that order. Downloading
 * exports finished documents, and in server mode internal messages, through one or more
 * converters. SelectApp has to run first, because nearly every path uses the connector and app
 * instance it sets. Progress accumulates in currentProgressInfo and goes out through
 * ProgressChanged until WorkCompleted resets it. The Begin methods run the synchronous Upload,
 * Download and GetTerminalId on new threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using Alnotor.Common;
using Alnotor.DataCollection;
using Alnotor.DataCollection.DataExchange;
using Alnotor.Warehouse;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.DataCollection.Xml;
using Alnotor.DataCollection.DataAccess;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// The class provides a functionality for upload/download operations performing.
    /// </summary>
    /// <remarks>One instance of the class is able to perform only one operation a time,
    /// besides busy state property exists that allows to check if another operation is performed.</remarks>
    public class Synchronizer
    {
        public Synchronizer()
        {
            // The most recently constructed instance becomes the shared target of the static
            // ShowOnProgress, so code without an instance reference reports to it.
            curSync = this;
        }

        #region Static functions
        
        /// <summary>
        /// Built lazily on first access and then shared by every instance for the process lifetime.
        /// </summary>
        private static Alnotor.DataCollection.Xml.XmlSerializer serializer = null;
        internal static Alnotor.DataCollection.Xml.XmlSerializer Serializer 
        {
            get 
            {
                if (serializer == null)
                {
                    serializer = new Alnotor.DataCollection.Xml.XmlSerializer();
                    // Registers every type of the assembly that contains WarehouseModelReference,
                    // so serialized warehouse objects can be resolved back to their types.
                    foreach (Type t in typeof(Alnotor.Warehouse.WarehouseModelReference).Assembly.GetTypes())
                    {
                        serializer.TypeProvider.Add(t);
                    }
                    // These namespaces are added to the global SerializationContext each time the
                    // serializer is built. Type lookup during deserialization can then try them
                    // for unqualified names.
                    SerializationContext.TryOutNamespaces.Add("Alnotor.Warehouse");
                    SerializationContext.TryOutNamespaces.Add("Alnotor.DataCollection");
                }
                return serializer;
            }
        }
        /// <summary>
        /// A null object becomes an empty string. LoadObjectFromString turns an empty string back
        /// into null, so null survives a save and load round trip.
        /// </summary>
        private static string SaveObjectToString(object obj)
        {
            if (obj == null)
                return "";
            return Serializer.Serialize(obj);
        }

        private static object LoadObjectFromString(string objectXml)
        {
            // Both null and empty text give null without calling the serializer. A missing file
            // read through LoadXmlContent therefore loads as null.
            if (objectXml == null || objectXml == "")
                return null;
            return Serializer.Deserialize(objectXml);
        }        

        private static void SaveXmlContent(string filename, string content)
        {
            // The false argument makes the writer overwrite any existing file rather than append,
            // and it writes UTF-8.
            using (StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8))
            {
                sw.Write(content);
            }
        }

        private static string LoadXmlContent(string filename)
        {
            // A missing file yields an empty string instead of an exception. Callers then see a
            // null object.
            if (!File.Exists(filename))
                return "";
            string objectXml = "";
            using (StreamReader sr = new StreamReader(filename))
            {
                objectXml = sr.ReadToEnd();
            }
            return objectXml;
        }

        internal object LoadObjectFromFile(string fileName)
        {
            // Read errors from LoadXmlContent happen outside the try and reach the caller. Only
            // deserialization failures are caught below.
            string content = LoadXmlContent(fileName);
            try
            {
                return LoadObjectFromString(content);
            }
            catch (Exception ex)
            {
                // A deserialization failure is shown as an error progress message and logged, and
                // the method returns null. Callers cannot tell a corrupt file from a missing or
                // empty one.
                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6ig-83", "Failed to download file {0}"), fileName), true);
                Log.Write("Syncronizer::LoadObjectFromFile failed", ex);
                return null;
            }
        }

        private static void SaveObjectToFile(object obj, string fileName)
        {
            string content = SaveObjectToString(obj);
            SaveXmlContent(fileName, content);
        }


        private static void SaveProducts(ProductsBook products, string folder)
        {
        }
        /// <summary>
        /// Holds pipe-separated candidate base names without extension. GetQuantityPoliciesFileName
        /// tries "QuantityPolicies.xml" first, then "qty_pol.xml", both in uploadFolder.
        /// </summary>
        private static string quantityPoliciesFileName = "QuantityPolicies|qty_pol";
        public static string productsBookFileName = "Alnotor.Warehouse.ProductsBook.xml";
        public static string unitsBookFileName = "Alnotor.Warehouse.UnitsBook.xml";
        public static string palletsBookFileName = "Alnotor.Warehouse.PalletsBook.xml";
        public string GetQuantityPoliciesFileName()
        {
            // Candidates are checked in their listed order. The first one that exists wins, even
            // if a later one also exists.
            var names = quantityPoliciesFileName.Split('|');
            string fname = null;
            foreach (var name in names)
            {
                string fullname = Path.Combine(this.uploadFolder, name + ".xml");
                if (File.Exists(fullname))
                {
                    fname = fullname;
                    break;
                }
            }

            // Returns null when no candidate exists in uploadFolder. GetQuantityPolicies treats
            // that as "no policies".
            return fname;
        }
        /// <summary>
        /// Yields null when no policy file is found, when loading fails, or when the file holds
        /// some other type, because of the "as" cast.
        /// </summary>
        public QuantityPolicyCollection GetQuantityPolicies()
        {
            string fname = GetQuantityPoliciesFileName();
            
            if (fname == null || fname == "")
                return null;
            var obj = LoadObjectFromFile(fname);
            return obj as QuantityPolicyCollection;
        }

        /// <summary>
        /// Validates the license for the connected device against both license folders, passing the
        /// environment id or an empty string when none is loaded. Failures are logged with the
        /// device id and rethrown. UploadInternal and DownloadInternal catch them and report demo
        /// mode instead of stopping.
        /// </summary>
        private void CheckLicense()
        {
            string devId = "";
            try
            {
                devId = this._connector.GetConnectedDeviceId();
                LicenseManager.CheckLicense(
                    new string[] { this.LicenseFolder, this.SecondLicenseFolder }, 
                    devId, this._appInstance, "", this.environment == null ? "" : this.environment.Id);
            }
            catch (Exception e)
            {
                Log.Write(String.Format( MultiLang.TR.Translate("AUz6mg-85", "Error validating a license for the mobile device '{0}'"), devId), e);
                throw;
            }
        }
        #endregion

        #region Synchronization settings
        /// <summary>
        /// Gets or sets a path to a folder into which files will be uploaded.
        /// </summary>
        public string UploadFolder
        {
            get
            {
                return uploadFolder;
            }
            set
            {
                uploadFolder = value;
            }
        }
        /// <summary>
        /// Source folder for the environment file, quantity policies, products book, pallets book
        /// and products index files. UploadInternal throws SyncException when it is empty.
        /// </summary>
        private string uploadFolder;

        /// <summary>
        /// Gets or sets a path to a folder from which files will be downloaded.
        /// </summary>
        public string DownloadFolder
        {
            get
            {
                return downloadFolder;
            }
            set
            {
                downloadFolder = value;
            }
        }
        /// <summary>
        /// Root for reading ExchangeInfo.xml packages. DownloadInternal and ExportMessages throw
        /// SyncException when it is empty.
        /// </summary>
        private string downloadFolder;

        /// <summary>
        /// Target for archived upload files, used by BackupUpload and by ExchangeHelper.BackupFile
        /// in UploadDocuments. BackupUpload does nothing while it is null or empty.
        /// </summary>
        public string UploadArchiveFolder
        {
            get
            {
                return uploadArchiveFolder;
            }
            set
            {
                uploadArchiveFolder = value;
            }
        }
        private string uploadArchiveFolder;

        /// <summary>
        /// This folder and SecondLicenseFolder are passed together, in that order, to
        /// LicenseManager.CheckLicense.
        /// </summary>
        public string LicenseFolder
        {
            get
            {
                return licenseFolder;
            }
            set
            {
                licenseFolder = value;
            }
        }
        private string licenseFolder;

        public string SecondLicenseFolder
        {
            get
            {
                return secondlicenseFolder;
            }
            set
            {
                secondlicenseFolder = value;
            }
        }
        private string secondlicenseFolder;

        #endregion Synchronization settings

        /// <summary>
        /// Current progress for the synchronizer object.
        /// For informational purposes only.
        /// </summary>
        private ProgressInfo currentProgressInfo = null;
        /// <summary>
        /// Null between operations, because OnWorkCompleted clears it. During an operation it holds
        /// the running progress total and the last message.
        /// </summary>
        public ProgressInfo CurrentProgressInfo
        {
            get
            {
                return currentProgressInfo;
            }
        }
        /// <summary>
        /// When empty, documents of every type are exported on download. Otherwise only documents
        /// whose DocumentTypeName is listed here are exported and removed; the rest are skipped
        /// with a message.
        /// </summary>
        private List<string> outputDocumentTypeNames = new List<string>();
        public List<string> OutputDocumentTypeNames
        {
            get
            {
                return outputDocumentTypeNames;
            }
        }

        /// <summary>
        /// An event informing about the progress of tasks performing.
        /// </summary>
        public event ProgressEventHandler ProgressChanged;
        /// <summary>
        /// Static and shared across all instances. It is reassigned by every constructor call.
        /// </summary>
        public static Synchronizer curSync = null;
        internal static void ShowOnProgress(int progress, string message, bool iserror)
        {
            // Does nothing until some Synchronizer has been constructed.
            if (curSync != null)
            {
                curSync.OnProgress(progress, message, iserror);
            }
        }

        /// <summary>
        /// Raises the progress triggering event.
        /// </summary>
        public void OnProgress(int progress, string message, bool iserror, Exception ex = null)
        {
            if (ex != null)
            {
                // The exception text is appended on a new line, so the handler sees the context
                // message and the cause together.
                message = String.Format("{0}\r\n{1}", message, ex.Message);
            }
            // Progress is cumulative: each call adds its value to the previous total. For example,
            // calls with 0, 10 and 10 give totals of 0, 10 and 20. The message and error flag are
            // replaced on each call.
            if (this.currentProgressInfo == null)
                this.currentProgressInfo = new ProgressInfo(progress, message, iserror);
            else 
                this.currentProgressInfo = new ProgressInfo(this.currentProgressInfo.Progress + progress, message, iserror);
            
            // Handlers run synchronously on the calling thread. For BeginUpload, BeginDownload and
            // BeginGetTerminalId that is the worker thread, not the UI thread.
            if (ProgressChanged != null)
            {
                ProgressChanged(this, this.currentProgressInfo);
            }
        }
        /// <summary>
        /// An event informing about the completion of a task performing.
        /// </summary>
        public event WorkCompletedEventHandler WorkCompleted;
        /// <summary>
        /// Raises the execution completion triggering event.
        /// </summary>
        void OnWorkCompleted(object result, string description)
        {
            // Progress is cleared before raising the event, so the next operation's OnProgress
            // starts again from zero.
            this.currentProgressInfo = null;
            if (WorkCompleted != null)
            {
                WorkCompleted(this, new WorkCompleteInfo(result, description));
            }
        }        
        #region Busy state

        /// <summary>
        /// Busy state property.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
        }

        /// <summary>
        /// Upload and Download set this for their own duration. GetTerminalId and the other public
        /// methods leave it unchanged.
        /// </summary>
        private bool isBusy;
        #endregion

        /// <summary>
        /// Captured once from the culture current when the type is initialized. Upload and Download
        /// apply it to their thread, so worker threads started by the Begin methods format and
        /// parse with it rather than the thread default.
        /// </summary>
        public static CultureInfo CultureInfo = CultureInfo.CurrentCulture;

        /// <summary>
        /// Every upload step calls this converter, so it must be set before Upload. Download uses
        /// it for document and message export only while OutputDataConverters is empty.
        /// </summary>
        IDataConverter dataConverter = null;
        public IDataConverter DataConverter { get { return dataConverter; } set { dataConverter = value; } }

        /// <summary>
        /// When non-empty, these converters replace dataConverter for document and message export,
        /// and each item is exported through every one of them.
        /// </summary>
        List<IDataConverter> outputDataConverters = new List<IDataConverter>();
        public List<IDataConverter> OutputDataConverters { get { return outputDataConverters; } }

        IStorageAccessProvider exchangeProvider = null;
        public IStorageAccessProvider ExchangeProvider
        {
            get
            {
                // Created on first read around whatever _connector holds at that moment, then kept
                // for later reads.
                if (this.exchangeProvider == null)
                {
                    this.exchangeProvider = new ComBasedStorageAccessProvider(this._connector);

                }
                return this.exchangeProvider;
            }
        }

        #region Support routines

        private void BackupUpload(string file)
        {
            // Without an archive folder the file is left in place.
            if (String.IsNullOrEmpty(this.uploadArchiveFolder))
                return;
            // Copies the file with a "dd.MM.yy HH.mm " timestamp prefix and then deletes the
            // source. Overwrite is true, so two backups of the same file name within one minute
            // replace each other.
            File.Copy(file, Path.Combine(this.uploadArchiveFolder, DateTime.Now.ToString("dd.MM.yy HH.mm") + " " + Path.GetFileName(file)), true);
            File.Delete(file);
        }
        #endregion

        /// <summary>
        /// Cached configuration. UploadEnvironment and DownloadInternal reassign it at each run,
        /// and table and document upload need it.
        /// </summary>
        Alnotor.Warehouse.Environment environment = null;
        /// <summary>
        /// Filled lazily by GetProductsBook and never cleared afterwards.
        /// </summary>
        ProductsBook productsBook = null;

        /// <summary>
        /// Filled only by PreloadPallets.
        /// </summary>
        PalletsBook palletsBook = null;
        public StorageConnector Connector
        {
            get
            {
                // Null until SelectApp creates the connector.
                return this._connector;
            }
        }

        // Для обмена устройства через сервер (ServerSynchronizer)
        public StorageConnector StorageConnector
        {
            // Returns the same connector instance as Connector.
            get { return this._connector; }
        }

        /// <summary>
        /// Хранилище, с которым идёт обмен, доступно
        /// </summary>
        public bool IsDeviceConnected
        {
            get
            {
                try
                {
                    // A null connector, a failed check or any exception thrown by the check all
                    // count as not connected.
                    return this._connector != null && this._connector.CheckConnection();
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Папка базы на устройстве
        /// </summary>
        public static string GetTerminalDatabaseFolder(AppInstanceInfo appInfo)
        {
            // The database folder name is simply the app instance id.
            return appInfo.Id;
        }

        /// <summary>
        /// Пакет последнего обмена (ExchangeInfo.xml), который устройство оставило в папке folder (относительно папки
        /// "с терминала"); null, если его нет
        /// </summary>
        public string GetLastExchangeInfo(string folder)
        {
            // Looks for DownloadFolder\folder\ExchangeInfo.xml and returns its whole text.
            // Path.Combine needs DownloadFolder to be set.
            string file = Path.Combine(Path.Combine(this.DownloadFolder, folder), "ExchangeInfo.xml");
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        public void OnDownloadStarted(string message)
        {
            // Adds zero progress and only shows the message.
            OnProgress(0, message, false);
        }

        /// <summary>
        /// Copied into dataConverter at the start of upload, download and message export, and
        /// immediately by the NotReadFirstString setter.
        /// </summary>
        bool notReadFirstString = false;
        private bool CheckIsGoodBad(IDataConverter dataConverter, string sourceFilePath)
        {
            // True when a path is given and the converter is in good/bad mode. Callers OR this
            // with ExchangeInfo.IsNeedConvertXml, so in that mode a file is imported again even if
            // its recorded version says it was already uploaded.
            return !string.IsNullOrEmpty(sourceFilePath) && dataConverter.IsGoodBad;
        }
        /// <summary>
        /// Imports product files inside a BeginUploadProducts/EndUploadProducts bracket. A file
        /// that throws is moved to bad and rethrown. The outer catch then reports it and calls
        /// ResetUploadProducts instead of EndUploadProducts, so one bad file stops the remaining
        /// files. The exception is not rethrown, so UploadInternal goes on with pallets.
        /// </summary>
        private void UploadProductsBook()
        {
            var fileNames = dataConverter.GetProductsFileNames();
            // Returns before any prompt or Begin call when none of the listed files exists.
            if (fileNames.Where(filepath => !string.IsNullOrEmpty(filepath.FilePath) && File.Exists(filepath.FilePath)).Count() == 0)
                return;

            // The confirmation appears only in interactive mode, when the device already has
            // products and overwrite is requested. Console modes proceed without asking.
            if (this._connector.GetProductsCount() > 0 && this.OverwriteExistingProducts && MainForm.ConsoleModeProp == MainForm.ConsoleMode.None)
            {
                if (MessageBox.Show(MultiLang.TR.Translate("BocWaQ-258", "Nomenclature will be irretrievably deleted! Are you sure you want to overwrite the nomenclature?"),
                                  MultiLang.TR.Translate("BocWcQ-259", "Confirm"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    // Declining skips all product files but the upload as a whole continues.
                    OnProgress(0, MultiLang.TR.Translate("BocWcQ-260", "Nomenclature processing: passed"), false);
                    return;
                }
            }

            {
                try
                {
                    dataConverter.BeginUploadProducts(this.OverwriteExistingProducts);
                    foreach (FilePathWithTemplate fileNamePair in fileNames)
                    {
                        string fileName = fileNamePair.FilePath;
                        try
                        {
                            if (string.IsNullOrEmpty(fileName)) continue;
                            if (!File.Exists(fileName)) continue;
                            // A file is imported only when ExchangeInfo reports it as not yet
                            // converted for the current products version, or when good/bad mode
                            // forces it. Otherwise it is reported as skipped.
                            if (ExchangeInfo.IsNeedConvertXml(fileName, this._connector.GetProductsVersion()) || CheckIsGoodBad(dataConverter, fileName))
                            {
                                OnProgress(0, MultiLang.TR.Translate("AUz6pg-86", "Inventory processing:") + fileName, false);
                                // MoveToTemp may replace fileName through ref, and later steps
                                // work on the moved copy. If the move fails, the whole product
                                // upload is reset and the method returns without
                                // EndUploadProducts.
                                if (!dataConverter.MoveToTemp(ref fileName))
                                {
                                    OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6qg-87", "Error moving table: ‘{0}'."), fileName), true);
                                    dataConverter.ResetUploadProducts();
                                    return;
                                }
                                // Rebuilds the pair so the import reads the moved path but keeps
                                // the original template.
                                var  fileNamePairNew = new FilePathWithTemplate(fileName,fileNamePair.Template);
                                dataConverter.ImportProductsAndUpload(fileNamePairNew, this.OverwriteExistingProducts);
                                if (dataConverter.WereWarnings)
                                {
                                    OnProgress(0, MultiLang.TR.Translate("AUz6rg-88", "Inventory is uploaded, but maybe not all lines were processed correctly. For details, view xlscsv_*.log."), false);
                                }
                                // Records the file against the products version so that the next
                                // run skips it unless the file or version changes.
                                ExchangeInfo.SetConvertInfoXml(fileName, this._connector.GetProductsVersion());
                                dataConverter.MoveIsGoodBad(true, fileName);
                            }
                            else
                            {
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6sQ-89", "File {0} skipped since it was uploaded earlier"), Path.GetFileName(fileName)), false);
                            }
                        }
                        catch (Exception ex)
                        {
                            OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6sg-90", "Error downloading inventory items from file '{0}'."), fileName), true, ex);
                            dataConverter.MoveIsGoodBad(false, fileName);
                            // Wrapping sends control to the outer catch, which resets the product
                            // upload.
                            throw new Exception(MultiLang.TR.Translate("AUz6tA-91", "Downloading inventory items from file returned error:") + ex.Message, ex);
                        }
                    }
                    dataConverter.EndUploadProducts();
                }
                catch (Exception ex)
                {
                    OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6tg-92", "Error completing the downloading '{0}'."), ex.Message), true, ex);
                    // Logs the same message that was shown to the user, then the full exception
                    // separately.
                    Log.Write(String.Format(MultiLang.TR.Translate("AUz6tg-92", "Error completing the downloading '{0}'."), ex.Message));
                    Log.Write(ex);
                    dataConverter.ResetUploadProducts();
                }
            }
        }

        /// <summary>
        /// Imports the users file once per run using the authorization version as its conversion
        /// key. Errors are shown and the file is moved to bad, but nothing is rethrown, so the
        /// upload continues.
        /// </summary>
        private void UploadUsers()
        {
            string fileName = "";
            try
            {
                fileName = dataConverter.GetUsersFileName();
                // A missing or unnamed file returns silently, before any progress message is
                // shown.
                if (string.IsNullOrEmpty(fileName)) return;
                if (!File.Exists(fileName)) return;

                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6uw-93", "User directory processing:\t‘{0}'"), Path.GetFileName(fileName)), false);
                if (ExchangeInfo.IsNeedConvertXml(fileName, this._connector.GetAuthorization().Version) || CheckIsGoodBad(dataConverter, fileName))
                {

                    // A failed move shows an error and stops only the user import.
                    if (!dataConverter.MoveToTemp(ref fileName))
                    {
                        OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6qg-87", "Error moving table: ‘{0}'."), Path.GetFileName(fileName)), true);
                        return;
                    }
                    dataConverter.ImportUsersAndUpload(fileName, this.OverwriteExistingUsers);
                    if (dataConverter.WereWarnings)
                    {
                        OnProgress(0, MultiLang.TR.Translate("AUz6vA-94", "User directory is uploaded, but maybe not all lines were processed correctly. For details, view xlscsv_*.log."), false);
                    }
                    ExchangeInfo.SetConvertInfoXml(fileName, this._connector.GetAuthorization().Version);
                    dataConverter.MoveIsGoodBad(true, fileName);
                }
                else
                {
                    OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6sQ-89", "File {0} skipped since it was uploaded earlier"), Path.GetFileName(fileName)), false);
                }
            }
            catch (Exception ex)
            {
                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6vw-95", "Error downloading users from file '{0}'."),
                    Path.GetFileName(fileName)), true, ex);
                dataConverter.MoveIsGoodBad(false, fileName);
            }
        }

        /// <summary>
        /// Imports pallets with an empty version string as the conversion key. A failed move
        /// returns silently. Any exception is moved to bad and rethrown; it leaves UploadInternal,
        /// so Upload ends early without tables, cells or documents and reports the exception
        /// through WorkCompleted.
        /// </summary>
        private void UploadPallets()
        {
            string fileName = "";
            try
            {
                fileName = dataConverter.GetPalletsFileName();
                // No empty-name or existence check comes before this call, unlike the user and
                // cell uploads.
                if (ExchangeInfo.IsNeedConvertXml(fileName, string.Empty) || CheckIsGoodBad(dataConverter , fileName))
                {
                    OnProgress(0, MultiLang.TR.Translate("AUz6wQ-96", "Pallet directory processing"), false);
                    if (!dataConverter.MoveToTemp(ref fileName))
                        return;
                    dataConverter.ImportPalletsAndUpload(fileName);
                    if (dataConverter.WereWarnings)
                    {
                        OnProgress(0, MultiLang.TR.Translate("AUz6wg-97", "Pallet directory is uploaded, but maybe not all lines were processed correctly. For details, view xlscsv_*.log."), false);
                    }
                    ExchangeInfo.SetConvertInfoXml(fileName, string.Empty);
                    dataConverter.MoveIsGoodBad(true, fileName);
                    OnProgress(0, MultiLang.TR.Translate("AUz6xA-98", "Pallet uploading completed successfully."), false);
                }
            }
            catch (Exception ex)
            {
                dataConverter.MoveIsGoodBad(false, fileName);
                throw new Exception(MultiLang.TR.Translate("AUz6xg-99", "Error downloading pallets from file:") + ex.Message, ex);
            }
        }
        /// <summary>
        /// For each table the environment defines, asks the converter for files until
        /// GetTableFilename returns false. Each changed file is imported and marked good. A
        /// per-file exception is reported and the file is moved to bad, and the loop continues. A
        /// failed MoveToTemp returns from the whole method, so remaining files and tables are
        /// skipped.
        /// </summary>
        private void UploadTables()
        {
            string fileName = string.Empty;
            try
            {
                // Ensures a configuration is loaded when this runs without UploadEnvironment
                // having been called first.
                if (environment == null)
                {
                    UploadEnvironment();
                }
                // Makes sure the "Table processing" header is shown once, and only when at least
                // one existing file is found.
                bool wasFirstLine = false;
                string lastTableName = string.Empty;
                foreach (DocumentTableInfo info in environment.Tables)
                {
                    bool wasConvert = false;
                    // The continue statements below re-enter this condition, which fetches the
                    // next file name. The loop therefore ends only when the converter reports no
                    // more files.
                    while (dataConverter.GetTableFilename(info.Name, out fileName))
                    {
                        try
                        {
                            if (string.IsNullOrEmpty(fileName)) continue;
                            if (!File.Exists(fileName)) continue;

                            if (!wasFirstLine)
                            {
                                OnProgress(0, MultiLang.TR.Translate("AUz6yA-100", "Table processing"), false);
                                wasFirstLine = true;
                            }
                            // Skips a file already converted for this table's version unless
                            // good/bad mode forces it again.
                            if (!ExchangeInfo.IsNeedConvertXml(fileName, this._connector.GetTableVersion(info.Name)) && !CheckIsGoodBad(dataConverter, fileName))
                            {
                                OnProgress(0, string.Format(MultiLang.TR.Translate("AUz6sQ-89", "File {0} skipped since it was uploaded earlier"), Path.GetFileName(fileName)), false);
                                continue;
                            }
                            // Consecutive files of the same table show only their file name. The
                            // table header is shown when the table changes.
                            if (info.Name == lastTableName)
                            {
                                OnProgress(0, Path.GetFileName(fileName), false);
                            }
                            else
                            {
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz61Q-101", "Table processing: '{0}'"), info.Name), false);
                                OnProgress(0, Path.GetFileName(fileName), false);
                                lastTableName = info.Name;
                            }
                            if (!dataConverter.MoveToTemp(ref fileName))
                            {
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz62g-102", "Error moving table: ‘{0}'!"), fileName), true);
                                return;
                            }
                            dataConverter.ImportTableAndUpload(fileName, info);
                            if (dataConverter.WereWarnings)
                            {
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz63Q-103", "Table '{0}' from file {1} is uploaded, but maybe not all lines were processed correctly; for details, view xlscsv_*.log"), info.Name, Path.GetFileName(fileName)), false);
                            }
                            ExchangeInfo.SetConvertInfoXml(fileName, this._connector.GetTableVersion(info.Name));
                            dataConverter.MoveIsGoodBad(true, fileName);
                            wasConvert = true;
                        }
                        catch (Exception ex)
                        {
                            Log.Write(MultiLang.TR.Translate("AUz64g-104", "Error downloading table to the mobile device"), ex);
                            OnProgress(0, String.Format(MultiLang.TR.Translate("AUz65A-105", "Error downloading table: ‘{0}'\r\n{1}"), fileName, ex.Message), true);
                            dataConverter.MoveIsGoodBad(false, fileName);
                        }
                    }
                    // The per-table summary appears only if at least one file was imported. Its
                    // warning variant reflects WereWarnings as left by the last import.
                    if (wasConvert)
                        OnProgress(0, String.Format(dataConverter.WereWarnings ? MultiLang.TR.Translate("AUz66g-107", "Table '{0}' is uploaded, but maybe not all lines were processed correctly; for details, view xlscsv_*.log") :
                                            MultiLang.TR.Translate("AUz65g-106", "Table uploaded successfully: \t‘{0}'"), info.Name), false);
                }
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AUz64g-104", "Error downloading table to the mobile device"), ex);
                OnProgress(0, MultiLang.TR.Translate("AUz67w-108", "Error downloading tables") + ex.Message, true);
                dataConverter.MoveIsGoodBad(false, fileName);
            }
        }

        /// <summary>
        /// The environment upload only happens when this file exists in uploadFolder.
        /// </summary>
        public static string environmentFileName = "Alnotor.Warehouse.Environment.xml";
        private void UploadEnvironment()
        {
            // When the file exists and loads, it is pushed to the device as the new configuration.
            if (File.Exists(Path.Combine(uploadFolder, environmentFileName)))
            {
                environment = Alnotor.Warehouse.Environment.LoadFromDirectory(uploadFolder, null);
                if (environment != null)
                {
                    this._connector.SetEnvironment(environment);
                    OnProgress(0, MultiLang.TR.Translate("AUz68g-109", "Configuration uploaded."), false);
                    return;
                }
            }
            // Without a usable file the device's current configuration is read back instead.
            // Tables and documents then still have an environment to work with.
            this.environment = _connector.GetEnvironment();
            OnProgress(0, MultiLang.TR.Translate("AUz68w-110", "Configuration uploading skipped."), false);
        }
        string EnvironmentVersionString()
        {
            string envVersionStr = string.Empty;
            // Zero becomes an empty string and any other value its decimal text. For example, 42
            // gives "42", which UploadCells uses as its conversion key.
            long envVersionLong = this._connector.GetEnvironmentVersion();
            if (envVersionLong != 0)
                envVersionStr = envVersionLong.ToString();
            return envVersionStr;
        }
        /// <summary>
        /// Imports cells keyed by the environment version. Unlike the other imports it neither
        /// moves the file to temp nor honours good/bad mode. Errors are logged, shown and the file
        /// is moved to bad, without rethrowing.
        /// </summary>
        private void UploadCells()
        {
            string fileName = "";
            try
            {
                fileName = dataConverter.GetCellsFileName();
                if (string.IsNullOrEmpty(fileName)) return;
                if (!File.Exists(fileName)) return;
                if (ExchangeInfo.IsNeedConvertXml(fileName, EnvironmentVersionString()))
                {
                    OnProgress(0, MultiLang.TR.Translate("AUz69Q-111", "Cell uploading"), false);
                    dataConverter.ImportCellsAndUpload(fileName, this.OverwriteExistingCells);
                    OnProgress(0, MultiLang.TR.Translate("AUz69g-112", "Cell uploading completed successfully."), false);
                    // The version is read again after the import, so the recorded key matches the
                    // environment as it stands once the cells are in place.
                    ExchangeInfo.SetConvertInfoXml(fileName, EnvironmentVersionString());
                    dataConverter.MoveIsGoodBad(true, fileName);
                }
                else
                {
                    OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6sQ-89", "File {0} skipped since it was uploaded earlier"), Path.GetFileName(fileName)), false);
                }
            }
            catch (Exception ex)
            {
                Log.Write(MultiLang.TR.Translate("AUz7AA-117", "Cell uploading error"), ex);
                OnProgress(0, MultiLang.TR.Translate("AUz7AQ-118", "Error uploading cells:") + ex.Message, true);
                dataConverter.MoveIsGoodBad(false, fileName);
            }
        }
        private void CheckIsGoodBadList(IDataConverter dataConverter, List<string> list, bool IsGood)
        {
            // Entries whose files no longer exist are skipped rather than passed to MoveIsGoodBad.
            foreach (var item in list)
            {
                if (File.Exists(item))
                {
                    dataConverter.MoveIsGoodBad(IsGood, item);
                }
            }
        }
        /// <summary>
        /// Imports every listed document file that exists. There is no version check, so files are
        /// handled on every run until they are moved away. Per-file errors are counted and the loop
        /// continues. A failed move returns at once, without the final summary.
        /// </summary>
        private void UploadDocuments()
        {
            // Document upload needs a loaded configuration and does nothing without one.
            if (environment == null) return;
            string[] fileNames = dataConverter.GetDocumentFilenames();
            if (fileNames != null)
            {
                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz_vg-128", "{0} documents found for uploading."), fileNames.Length), false);
                bool hasErrors = false;
                int nuploaded = 0;
                string fileName = "";
                foreach (string fileNameT in fileNames)
                {
                    try
                    {
                        if (!string.IsNullOrEmpty(fileNameT) && File.Exists(fileNameT))
                        {
                            OnProgress(0, MultiLang.TR.Translate("AUz_ug-127", "Uploading document:") + fileNameT, false);

                            // fileName is reassigned for each file so that the catch moves the
                            // current file after a failure, even when MoveToTemp has changed its
                            // path.
                            fileName = fileNameT;
                            if (!dataConverter.MoveToTemp(ref fileName))
                            {
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz6qg-87", "Error moving table: ‘{0}'."), fileNameT), true);
                                return;
                            }
                            dataConverter.ImportDocumentAndUpload(fileName);
                            OnProgress(0, MultiLang.TR.Translate("AUz_sA-126", "Document uploaded successfully: ") + fileNameT, false);
                            // Converters that also implement ISkippedRows report how many rows
                            // were dropped. Such a document is still counted as uploaded; the
                            // error flag only highlights the message.
                            var skippedDataSource = dataConverter as ISkippedRows;
                            if (skippedDataSource != null && skippedDataSource.RowsCount > 0)
                                OnProgress(0, MultiLang.TR.Translate("AUz_rQ-125", "Lines skipped:") + skippedDataSource.RowsCount.ToString(), true);
                            // After a successful import the file is moved to good and then
                            // archived from the same path.
                            dataConverter.MoveIsGoodBad(true, fileName, false);

                            ExchangeHelper.BackupFile(uploadArchiveFolder, fileName);
                            nuploaded++;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write(MultiLang.TR.Translate("AUz_qQ-124", "UploadDocuments failed"), ex);
                        OnProgress(0, String.Format(MultiLang.TR.Translate("AUz_pw-123", "Error downloading {0} document from file: {1}"), fileNameT, ex.Message), true);

                        hasErrors = true;
                        dataConverter.MoveIsGoodBad(false, fileName);
                    }
                }
                // The summary counts only successful documents. For example, 5 files with 1
                // failure give "completed with errors. 4 documents uploaded".
                var res = hasErrors ? String.Format(MultiLang.TR.Translate("AUz_pQ-122", "Document uploading completed with errors. {0} documents uploaded."), nuploaded) : String.Format(MultiLang.TR.Translate("AUz_ow-121", "Document uploading completed successfully. {0} documents uploaded."), nuploaded);
                OnProgress(0, res, hasErrors);

            }
        }
        public ProductsBook GetProductsBook()
        {
            // Returns the cached book on later calls, even if the file or device content has
            // changed since.
            if (productsBook != null)
                return productsBook;
            string bookFileName = Path.Combine(this.UploadFolder, "Alnotor.Warehouse.ProductsBook.xml");
            if (File.Exists(bookFileName))
            {
                productsBook = this.LoadObjectFromFile(bookFileName) as ProductsBook;
            }
            // Falls back to the device's products when the local file is missing or does not load
            // as a ProductsBook.
            if (productsBook == null)
                productsBook = this._connector.GetProducts();
            return productsBook;
        }

        public void SetLocalProductsTrie()
        {

            string bookFileName = Path.Combine(this.UploadFolder, "Alnotor.Warehouse.ProductsBook.xml");
            string trieFileName = Path.Combine(this.UploadFolder, "products.trie");

        }

        public void PreloadPallets()
        {
            string palletsFileName = Path.Combine(this.UploadFolder, palletsBookFileName);

            // A missing file leaves palletsBook unchanged. A file that fails to load or holds
            // another type sets it to null.
            if (File.Exists(palletsFileName))
            {
                palletsBook = this.LoadObjectFromFile(palletsFileName) as PalletsBook;
            }
        }
        public bool CheckDocumentType(Document doc)
        {
            // Without a loaded configuration every document type is accepted. Otherwise the type
            // name must exist in the environment's DocumentTypes.
            if (environment == null)
                return true;
            if (environment.DocumentTypes.FindByName(doc.DocumentTypeName) == null)
                return false;
            return true;
        }
        /// <summary>
        /// Runs the upload steps in a fixed order. The environment comes first because tables and
        /// documents read it. The license check sits right before documents, and its failure only
        /// adds an error-flagged progress entry (+10) while document upload still proceeds.
        /// </summary>
        private void UploadInternal(bool checkLicense)
        {
            // Throws before any connector call, so Upload reports the exception through
            // WorkCompleted.
            if (String.IsNullOrEmpty(this.UploadFolder))
                throw new SyncException( MultiLang.TR.Translate("AUz6CA-77", "Folder with documents to be uploaded is not specified."));

            if (dataConverter != null)
                dataConverter.NotReadFirstString = notReadFirstString;

            // Shows the connector's mode description as the first message.
            OnProgress(0, this._connector.ModeFactoryInfo, false);

            // A lost connection is reported as an error progress entry, and the method returns
            // normally. Upload then raises WorkCompleted with a null result.
            if (!this._connector.CheckConnection())
            {
                OnProgress(0, MultiLang.TR.Translate("AUz5rw-65", "No connection"), true);
                return;
            }
            UploadEnvironment();
            UploadUsers();
            UploadProductsBook();

            UploadPallets();
            UploadTables();
            UploadCells();


            // The license is checked only when requested, the app has cache settings, and device
            // mode is on.
            if (checkLicense && this._appInstance.CacheSettings != null && this._appInstance.CacheSettings.DeviceMode)
            {
                try
                {
                    CheckLicense();
                    OnProgress(10, MultiLang.TR.Translate("AUz52g-74", "License validated."), false);
                }
                catch (Exception ex)
                {
                    OnProgress(10, MultiLang.TR.Translate("AUz52A-73", "DEMO mode. Only three lines of a document are downloaded.") + ex.Message, true);
                }
            }
            OnProgress(0, MultiLang.TR.Translate("AUz53A-75", "Document processing."), false);
            UploadDocuments();

        }

        private string GetLocalXMLFileRootElementName(string fileName)
        {
            // Streams the file only until the first element, so large files are not read in full.
            // The result is that element's name, or an empty string when the file has no elements.
            using (System.Xml.XmlReader r = Alnotor.DataCollection.Xml.XmlSerializer.CreateReader(fileName))
            {
                while (r.Read())
                {
                    if (r.NodeType == System.Xml.XmlNodeType.Element) return r.Name;
                }
                return "";
            }
        }

        private bool CheckLocalFileIsXMLTableFile(string fileName)
        {
            // The extension test ignores case, as does the root-name comparison below.
            if (String.Compare(Path.GetExtension(fileName), ".xml", true) != 0)
                return false;

            return String.Compare(GetLocalXMLFileRootElementName(fileName), "DocumentTable", true) == 0;
        }

        private bool CheckLocalFileIsDocumentFile(string fileName)
        {
            // Only the root element is tested; the file extension is not checked.
            if (String.Compare(GetLocalXMLFileRootElementName(fileName), "Document", true) == 0)
            {

                return true;
            }
            return false;
        }

        private Document LoadLocalDocumentSafe(string fileName)
        {
            // Returns null for a non-document root, and also when deserialization fails, since
            // LoadObjectFromFile catches that.
            if (!CheckLocalFileIsDocumentFile(fileName))
                return null;
            return LoadObjectFromFile(fileName) as Document;
        }

        /// <summary>
        /// When true, documents stay on the device after a successful download.
        /// </summary>
        public bool NotDeleteCompletedDocuments { get; set; }

        /// <summary>
        /// The setter forwards the value to dataConverter immediately when one is set. Otherwise it
        /// is applied at the next upload or download.
        /// </summary>
        public bool NotReadFirstString { get { return notReadFirstString; } set { notReadFirstString = value; if (dataConverter != null) dataConverter.NotReadFirstString = value; } }
        public bool OverwriteExistingProducts { get; set; }
        public bool OverwriteExistingUsers { get; set; }
        public bool OverwriteExistingCells { get; set; }
        public bool IsGoodBad { get; set; }
        public bool OverwriteOutputFiles { get; set; }
        public bool CreateProductsNameLookup { get; set; }
        public IncorrectRowBehaviorEnum IncorrectRowBehavior { get; set; }

        private bool IsTerminalProductsDifferent()
        {
            // All eight local product files must exist for a comparison. If any is missing the
            // result is "different".
            if (File.Exists(Path.Combine(UploadFolder, "Alnotor.Warehouse.ProductsBook.xml")) &&
                File.Exists(Path.Combine(UploadFolder, "productsIndex.txt")) &&
                File.Exists(Path.Combine(UploadFolder, "products.ver")) &&
                File.Exists(Path.Combine(UploadFolder, "products.trie")) &&
                File.Exists(Path.Combine(UploadFolder, "products.trie.1")) &&
                File.Exists(Path.Combine(UploadFolder, "products.trie.2")) &&
                File.Exists(Path.Combine(UploadFolder, "products.trie.3")) &&
                File.Exists(Path.Combine(UploadFolder, "update.txt")))
            {
                string connectedProductsVersion = "";
                { // файл products.ver содержит версию справочника номенклатуры на терминале  
                    using (StreamReader sr = File.OpenText(Path.Combine(UploadFolder, "products.ver")))
                    {
                        // Only the first line of products.ver is used, and an empty file reads as
                        // an empty string.
                        connectedProductsVersion = sr.ReadLine();
                        if (connectedProductsVersion == null) connectedProductsVersion = "";
                    }
                }

                string connectorProductsVersion = this._connector.GetProductsVersion();
                // The products match only when both trimmed versions are equal and non-empty. For
                // example, "17 " and "17" match, while an empty products.ver always counts as
                // different.
                if (connectedProductsVersion.Trim() == connectorProductsVersion.Trim() && connectedProductsVersion.Trim() != "")
                {
                    return false;
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Exports each finished document from the device through the configured converters. A
        /// document is removed from the device only when every export succeeded and
        /// NotDeleteCompletedDocuments is false. Export errors do not stop the loop; each one
        /// overwrites firstException, and the last one recorded is thrown after all documents are
        /// processed.
        /// </summary>
        private void DownloadInternal(bool checkLicense)
        {
            Exception firstException = null;
            try
            {
                if (String.IsNullOrEmpty(this.DownloadFolder))
                    throw new SyncException( MultiLang.TR.Translate("AUz5tA-66", "Folder for document downloading is not specified."));

                if (dataConverter != null)
                    dataConverter.NotReadFirstString = notReadFirstString;

                if (!_connector.CheckConnection())
                {
                    OnProgress(0, MultiLang.TR.Translate("AUz5rw-65", "No connection"), true);
                    return;
                }
                // The environment is refreshed from the device at every download, replacing
                // anything loaded by an earlier upload.
                this.environment = _connector.GetEnvironment();

                OnProgress(0, MultiLang.TR.Translate("AUz53Q-76", "Inventory processing"), false);

                _connector.EnableProductsSearch();

                OnProgress(0, MultiLang.TR.Translate("AUz53A-75", "Document processing."), false);

                // Enables product search a second time only when the static ProductsBook flag says
                // it is still unavailable.
                if (!ProductsBook.ProductsSearchAvaible)
                    _connector.EnableProductsSearch();

                DocumentCollection docs = _connector.GetDocuments(null, false);

                if (checkLicense && this._appInstance.CacheSettings != null && this._appInstance.CacheSettings.DeviceMode)
                {
                    try
                    {
                        CheckLicense();
                        OnProgress(10, MultiLang.TR.Translate("AUz52g-74", "License validated."), false);
                    }
                    catch (Exception ex)
                    {
                        OnProgress(10, MultiLang.TR.Translate("AUz52A-73", "DEMO mode. Only three lines of a document are downloaded.") + ex.Message, true);
                    }
                }
                // Unfinished documents are skipped and left on the device.
                foreach (Document doc in docs)
                {
                    if (doc.Finished)
                    {
                        // The filter applies only when OutputDocumentTypeNames is non-empty.
                        if (outputDocumentTypeNames.Count > 0 && !outputDocumentTypeNames.Contains(doc.DocumentTypeName))
                        {
                            OnProgress(0, String.Format(MultiLang.TR.Translate("AUz51w-72", "Downloading document '{0}' to format '{1}' is skipped since type of the document '{2}' is not specified in the output document list."),
                               doc.Name, this.dataConverter.GetExtension(), doc.DocumentTypeName), false);
                            continue;
                        }

                        
                        // In server mode, a document whose license status is demo is still
                        // exported, with an error-flagged warning naming its device.
                        if (LicenseManager.IsLicenseStatusInDemo(doc) && _appInstance.GetSettings().ServerMode)
                        {
                            OnProgress(0, String.Format(MultiLang.TR.Translate("AUz51g-71", "The document downloaded to the server was cut to three lines since the mobile device '{0}’ license validation failed!"),
                                doc.DeviceId), true);
                        }

                        bool hasError = false;
                        // dataConverter is used only when no output converters are set. With
                        // output converters it does not take part in the export.
                        if (outputDataConverters.Count == 0)
                        {
                            try
                            {
                                dataConverter.ExportDocument(doc);
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz50g-69", "Downloading document '{0}' to format '{1}'"),
                                    doc.Name, this.dataConverter.GetExtension()), false);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(String.Format(MultiLang.TR.Translate("AUz51A-70", "Downloading document '{0} - {1}'"), doc.Id, doc.Name), ex);
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz50Q-67", "Downloading document '{0}' to format '{1}' failed! {2}\r\nFor details, view error log file!"),
                                   doc.Name, this.dataConverter.GetExtension(), ex.Message), true);
                                hasError = true;
                                firstException = ex;
                            }
                        }

                        foreach (IDataConverter converter in this.outputDataConverters)
                        {
                            try
                            {
                                converter.ExportDocument(doc);
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz50g-69", "Downloading document '{0}' to format '{1}'"),
                                    doc.Name, converter.GetExtension()), false);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(String.Format(MultiLang.TR.Translate("AUz50g-68", "Downloading document '{0} - {1}' to format '{2}'"), doc.Id, doc.Name, converter.GetExtension()), ex);
                                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz50Q-67", "Downloading document '{0}' to format '{1}' failed! {2}\r\nFor details, view error log file!"),
                                    doc.Name, converter.GetExtension(), ex.Message), true);
                                hasError = true;
                                firstException = ex;
                            }
                        }

                        // A document that failed in any converter is kept, so it can be exported
                        // again on the next download.
                        if (!hasError && !this.NotDeleteCompletedDocuments)
                        {
                            _connector.RemoveDocument(doc.Id);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            // Rethrowing after the loop lets the other documents finish first. Download's catch
            // then reports this exception, and ExportMessages is not run.
            if (firstException != null)
            {
                throw firstException;
            }
        }
        private StorageConnector _connector;
        private AppInstance _appInstance;
        
        public AppInstance SelectApp(string strId)
        {
            // Only the first call creates and configures a connector. Later calls ignore strId and
            // return the connector's current app.
            if (this._connector == null)
            {
                if (string.IsNullOrEmpty(strId))
                {
                    // With no id given, a single installed instance is picked automatically.
                    // Otherwise the user chooses in a dialog.
                    AppInstanceCollection coll = new AppsManager().GetAppInstances(true);
                    if (coll.Count == 1)
                        _appInstance = coll[0];
                    else
                    {
                        AppSelectForm form = new AppSelectForm();
                        form.InstancesForShowing = coll;
                        // Cancelling returns null and leaves the connector unset, so a later call
                        // starts the selection again.
                        if (form.ShowDialog() != DialogResult.OK) return null;
                        _appInstance = form.SelectedAppInstance;
                    }
                    strId = _appInstance.Id;
                }



                // The connector is registered as an "excel" external system with remote calls
                // disabled before the app is selected.
                _connector = new StorageConnector(false);
                LicenseExternalSystem systemInfo = new LicenseExternalSystem();
                systemInfo.Type = "excel";
                systemInfo.RemoteCallsEnabled = false;
                this._connector.SetExternalSystemInfo(systemInfo);

                this._connector.SelectCurrentApp(strId);

            }
            // The stored instance is always read back from the connector, replacing any instance
            // chosen above.
            this._appInstance = this._connector.GetCurrentApp();
            return this._appInstance;
        }

        public AppInstance SelectApp(AppInstance appInstance)
        {
            // Configures a new connector the same way as the string overload, but only when none
            // exists yet.
            if (this._connector == null)
            {
                _connector = new StorageConnector(false);
                LicenseExternalSystem systemInfo = new LicenseExternalSystem();
                systemInfo.Type = "excel";
                systemInfo.RemoteCallsEnabled = false;
                this._connector.SetExternalSystemInfo(systemInfo);

                this._connector.SelectCurrentApp(appInstance.Id);

            }
            // Stores the argument directly. If a connector already existed, it keeps whichever app
            // it had selected before.
            this._appInstance = appInstance;
            return appInstance;
        }

        internal void InitAfterAuth()
        {
            // Needs a connector from SelectApp, since it is dereferenced without a check.
            this._connector.EnableProductsSearch();
        }

        /// <summary>
        /// Document downloading without asynchronous operation starting. 
        /// This function can be used in a context of another working thread if its necessary for your application.
        /// </summary>
        public void Download()
        {
            // DownloadInternal is followed by ExportMessages, which acts only in server mode. Any
            // exception from either becomes the WorkCompleted result, and success passes null. On
            // failure the event fires before the finally block, so IsBusy is still true inside the
            // handler.
            try
            {
                this.isBusy = true;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo;
                DownloadInternal(true);
                ExportMessages();
            }
            catch (Exception ex)
            {
                OnWorkCompleted(ex, "Download");
                return;
            }
            finally
            {
                this.isBusy = false;
            }
            OnWorkCompleted(null, "Download");
        }
        /// <summary>
        /// Blind terminal upload without asynchronous operation starting. 
        /// This function can be used in a context of another working thread if its necessary for your application.
        /// </summary>
        public void Upload()
        {
            // Any exception leaving UploadInternal is logged and passed as the WorkCompleted
            // result. Problems handled inside the steps arrive only as progress messages, and the
            // result is null. As in Download, IsBusy is still true when the failure event fires.
            try
            {
                this.isBusy = true;
                System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo;
                UploadInternal(true);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                OnWorkCompleted(ex, "Upload");
                return;
            }
            finally
            {
                this.isBusy = false;
            }
            OnWorkCompleted(null, "Upload");
        }
        public string GetTerminalId()
        {
            try
            {
                // Raises WorkCompleted with the id or the exception, and also returns it. An empty
                // string is returned on failure.
                string id = this._connector.GetConnectedDeviceId();
                OnWorkCompleted(id, "GetTerminalId");
                return id;
            }
            catch (Exception ex)
            {
                OnWorkCompleted(ex, "GetTerminalId");
                return "";
            }
        }


        private void GetTerminalIdInternal()
        {
            // Wraps GetTerminalId so it fits the ThreadStart delegate; the returned id reaches
            // callers only through WorkCompleted.
            GetTerminalId();
        }
        #region Asynchronous operations

        public void BeginSynchronize()
        {
        }
        /// <summary>
        /// Terminal upload startup as an asynchronous operation. 
        /// </summary>
        public void BeginUpload()
        {
            // Starts a new thread and returns at once. Progress and completion arrive through
            // events raised on that thread.
            System.Threading.Thread job = new System.Threading.Thread(new System.Threading.ThreadStart(Upload));
            job.Start();
            return;
        }

        /// <summary>
        /// Terminal download startup as an asynchronous operation.
        /// </summary>
        public void BeginDownload()
        {
            // Runs Download on a new thread. The caller learns the outcome only from
            // WorkCompleted.
            System.Threading.Thread job = new System.Threading.Thread(new System.Threading.ThreadStart(Download));
            job.Start();

            return;

        }
        /// <summary>
        /// Connected device ID calculation startup in its own working thread. 
        /// Device ID returns as a result of operation performing 
        /// and informs about the completion of this task using the WorkCompleted event.
        /// </summary>
        public void BeginGetTerminalId()
        {
            // The id is delivered solely through WorkCompleted, raised on the new thread.
            System.Threading.Thread job = new System.Threading.Thread(new System.Threading.ThreadStart(GetTerminalIdInternal));
            job.Start();
        }
        #endregion

        private void ExportMessages()
        {
            // Messages are exported only in server mode. The method returns quietly when there is
            // no app instance or no cache settings.
            if (this._appInstance == null || this._appInstance.CacheSettings == null || !this._appInstance.CacheSettings.ServerMode) return;

            if (String.IsNullOrEmpty(this.DownloadFolder))
                throw new SyncException(MultiLang.TR.Translate("AUz5tA-66", "Folder for document downloading is not specified."));

            if (dataConverter != null)
                dataConverter.NotReadFirstString = notReadFirstString;

            if (!_connector.CheckConnection())
            {
                OnProgress(0, MultiLang.TR.Translate("AUz5rw-65", "No connection"), true);
                return;
            }
            OnProgress(0, MultiLang.TR.Translate("AUz5pw-64", "Message processing"), false);

            // Reads messages from the "#clinternal" channel. The same channel is used for delivery
            // and read acknowledgements below.
            MessageCollection messages = _connector.GetMessages("#clinternal");
            List<string> dels = new List<string>();
            foreach (Alnotor.Warehouse.Message m in messages)
            {
                bool toDel = true;
                if (this.outputDataConverters.Count == 0)
                {
                    // With no output converters, dataConverter alone decides whether a message may
                    // be acknowledged.
                    toDel = ExportMessage(m, dataConverter);
                }
                else
                {
                    foreach (IDataConverter converter in this.outputDataConverters)
                    {
                        // The "&=" operator does not short-circuit, so every converter still gets
                        // the message after an earlier one failed. For example, with two
                        // converters where the first fails, toDel ends false and the second still
                        // exports.
                        toDel &= ExportMessage(m, converter);
                    }
                }
                if (toDel)
                {
                    dels.Add(m.Id);
                }
            }
            if (dels.Count > 0)
            {
                // Only messages exported by every converter are confirmed, first as a single
                // delivery batch and then one read mark per id. Failed messages stay for the next
                // run.
                _connector.MessageDelivered("#clinternal", dels.ToArray());
                foreach (string id in dels)
                {
                    _connector.MessageReaded("#clinternal", id);
                }
            }
        }

        private bool ExportMessage(Alnotor.Warehouse.Message m, IDataConverter con)
        {
            bool success = true;
            try
            {
                // Exports the message under the name "Message {id}".
                con.ExportObject(m, String.Format(MultiLang.TR.Translate("AUz5nQ-63", "Message {0}"), m.Id));
                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz5mQ-62", "Downloading message '{0}' to format '{1}'"), m.Id, con.GetExtension(), m.Text), false);
            }
            catch (Exception ex)
            {
                // A failure is logged and shown as an error, and false is returned so
                // ExportMessages keeps the message unacknowledged.
                success = false;
                Log.Write(String.Format(MultiLang.TR.Translate("AUz5lg-61", "Error uploading message '{0}' to {1}"), m.Id, con.GetExtension()), ex);
                OnProgress(0, String.Format(MultiLang.TR.Translate("AUz5lA-60", "Downloading message '{0}' to format '{1}' failed! '{2}'\r\nFor details, view error log file!"),
                    m.Id, con.GetExtension(), m.Text), true);
            }
            return success;
        }
    }
}
