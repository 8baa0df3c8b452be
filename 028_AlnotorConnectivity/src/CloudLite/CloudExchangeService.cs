/*
 * Runs a background loop that moves data between this database and mobile devices through a cloud
 * relay service. Start loads the settings file and decrypts its secrets, queues MonitorThreadProc
 * on the thread pool, and subscribes to storage events that only raise Resend flags. Each pass of
 * Exchange does one of two things. It imports files dropped into a local exchange folder, or it
 * confirms the service through CheckServer (pinging or registering), pulls and decrypts device
 * files, rebuilds changed books, tables and environment into the ToSend queue, and uploads that
 * queue. Settings is shared state guarded by _lockSettings, and its ToSend count throttles most
 * producers. Stop ends the loop and saves settings.
 */
using Alnotor.Common;
using Alnotor.Connectivity.CloudLite.Extensions;
using Alnotor.Connectivity.CloudLite.Helpers;
using Alnotor.Connectivity.CloudLite.Models;
using Alnotor.Connectivity.CloudLite.Models.Request;
using Alnotor.Connectivity.CloudLite.Unicorn;
using Alnotor.Connectivity.Security;
using Alnotor.Collections;
using Alnotor.Infrastructure;
using Alnotor.ZalvaVik;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alnotor.Warehouse.SQLite;
using System.Web;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Managers;
using Alnotor.Connectivity.CloudLite.Models.Response;
using DeviceInfo = Alnotor.Connectivity.CloudLite.Models.DeviceInfo;

namespace Alnotor.Connectivity.CloudLite
{
    using StringExtensions = System.StringExtensions;
    using WinMachineHardwareId = Alnotor.Connectivity.CloudLite.Helpers.WinMachineHardwareId;

    /// <summary>
    /// Implements the cloud variant of AbstractExchangeService: outgoing files are queued in
    /// Settings.ToSend and posted per device public key, and incoming files are downloaded,
    /// decrypted with an ECC-derived key and handed to ProcessNewDocuments.
    /// </summary>
    public class CloudExchangeService : AbstractExchangeService
    {
        #region Constants

        const string ANDROID_PREFIX = "-ANDROID-";
        const string ANDROID_ORIGINAL_PREFIX = "@";
        /// <summary>
        /// CheckResend does nothing while more than 100 entries wait in ToSend, so flagged resends
        /// wait until the queue drains.
        /// </summary>
        const int MAX_FILES_TO_RESEND = 100;
        /// <summary>
        /// Each Send* producer sets its Resend flag and returns while ToSend holds more than 1000
        /// entries. The ConnectionUrl setter also uses this value as its pause, in milliseconds,
        /// between Stop and Start.
        /// </summary>
        const int MAX_FILES_TO_SEND = 1000;
        const string CLOUD_SETTINGS_FILE_NAME = "CloudLite.json";
        /// <summary>
        /// SaveUpdateSizes asks for a new base table zip after this many update zips in a row.
        /// </summary>
        const int MAX_UPDATE_COUNT = 40;
        /// <summary>
        /// Also asks for a new base once the summed update sizes reach this share of the last base
        /// size; with a 1,000,000-byte base, updates of 300,000, 300,000 and 250,000 bytes sum to
        /// 850,000, which is at least 800,000, so the next pass sends a base.
        /// </summary>
        const double MAX_UPDATE_COEFF = 0.8;
        /// <summary>
        /// Milliseconds that DocumentStorage_OnPrepareAllDocments blocks while waiting for a loop
        /// pass to finish.
        /// </summary>
        const int WAIT_EXCHANGE_TIMEOUT = 4000;

        #endregion

        #region Properties

        /// <summary>
        /// Written by Stop under _lockMonitorObject and read by MonitorThreadProc both before and
        /// after each pass, so a stop request issued during a pass ends the loop right after it.
        /// </summary>
        private bool _needFinish;
        private readonly object _lockSettings = new object();
        private readonly object _lockMonitorObject = new object();
        private readonly object _lockTables = new object();
		
		/// <summary>
		/// Last service version seen from Ping; CheckVersion logs only when it changes, and Stop
		/// writes it to the log.
		/// </summary>
		private string _cloudVersion;

        /// <summary>
        /// Client for every remote call; LoadSettings points its Params at the current Settings
        /// object.
        /// </summary>
        public CloudService _service;

        /// <summary>
        /// Set by the loop after every pass; the document-prepare handler resets it first and then
        /// waits on it.
        /// </summary>
        readonly ManualResetEvent waitExchangeMonitor = new ManualResetEvent(false);

        /// <summary>
        /// LoadSettings replaces this object as a whole, so code that must see one consistent
        /// snapshot reads it under _lockSettings.
        /// </summary>
        public CloudLiteSettings Settings { get; set; } = new CloudLiteSettings();

        /// <summary>
        /// Extra entropy given to ProtectedData; EncryptString and DecryptString must use the same
        /// bytes or stored secrets cannot be unprotected.
        /// </summary>
        byte[] _entropy = { 0x00, 0x00, 0x00 };

        /// <summary>
        /// Read from BaseRuntimeContext.Current on each access, so event subscriptions in Start and
        /// Stop bind to whatever storage the context holds at that moment.
        /// </summary>
        ILabelsStorage LabelsStorage
        {
            get { return BaseRuntimeContext.Current.LabelsStorage; }
        }

        ICashRegistersStorage CashRegistersStorage
        {
            get { return BaseRuntimeContext.Current.CashRegistersStorage; }
        }

        IPalletsStorage PalletsStorage
        {
            get { return BaseRuntimeContext.Current.PalletsStorage; }
        }

        ICellsManager CellStorage
        {
            get {return BaseRuntimeContext.Current.CellManager;}
        }
        
        /// <summary>
        /// Stays null until the public property is read; Exchange tests this field directly, so an
        /// instance that was never created counts as not running.
        /// </summary>
        UnicornExchangeService _unicornExchangeService;
        
        /// <summary>
        /// Creates the Unicorn service on first read and returns the same instance afterwards.
        /// </summary>
        public UnicornExchangeService UnicornExchangeService
        {
            get
            {
                if (_unicornExchangeService == null)
                {
                    _unicornExchangeService = new UnicornExchangeService();
                }
                return _unicornExchangeService;
            }
        }

        #endregion

        #region Override methods

        /// <summary>
        /// Builds the service client around the default Settings; Start later swaps in the loaded
        /// settings through _service.Params.
        /// </summary>
        public CloudExchangeService()
        {
            _service = new CloudService(Settings);
        }

        

        /// <summary>
        /// Stays true until the first pass in which CheckServer succeeds; while it is true,
        /// CheckServer also verifies the published register data, and Exchange logs the service URL
        /// once when clearing it.
        /// </summary>
        private bool _firstExchange = true;
        /// <summary>
        /// Remembers the previous ping result so CheckServer logs only the transitions between
        /// reachable and unreachable, not every failed pass.
        /// </summary>
        private bool _lastCheckPingStatus = true;
        /// <summary>
        /// Serialises CheckServer, which the loop calls from Exchange and callers may also reach
        /// through CheckConnection.
        /// </summary>
        readonly object _lockCheckServer = new object();

        /// <summary>
        /// Reads and writes the service address; setting it while started restarts the service,
        /// pausing 1000 ms between Stop and Start, so the loop reconnects with the new URL and
        /// reloaded settings.
        /// </summary>
        public override string ConnectionUrl
        {
            get
            {
                return _service.AirUrl;
            }
            set
            {
                _service.AirUrl = value;

                if (IsStarted)
                {
                    Stop();
                    Thread.Sleep(MAX_FILES_TO_SEND);
                    Start();
                }
            }
        }

        /// <summary>
        /// Makes document preparation wait for a fresh exchange: it clears the completion event,
        /// wakes the loop, then blocks up to WAIT_EXCHANGE_TIMEOUT. It returns after the timeout
        /// even if the pass has not finished.
        /// </summary>
        void DocumentStorage_OnPrepareAllDocments(object sender, EventArgs e)
        {
            if (waitExchangeMonitor != null)
                waitExchangeMonitor.Reset();

            ProcessExchange();

            if (waitExchangeMonitor != null)
                waitExchangeMonitor.WaitOne(WAIT_EXCHANGE_TIMEOUT);
        }

        /// <summary>
        /// Wakes the monitor loop; taking _lockMonitorObject keeps this Set from landing between
        /// the loop's Reset and its _needFinish check.
        /// </summary>
        void ProcessExchange()
        {
            lock (_lockMonitorObject)
            {
                _processMonitor.Set();
            }
        }

        public string GetTempuidConnectionString()
        {
            return _service.GetTempuidConnectionString();
        }

        /// <summary>
        /// Hash of the "token@publicKey@url" string; CheckRegisterData and
        /// TryRepairUnauthorizedAccessException use the same hash as the id of the register data
        /// published to the service.
        /// </summary>
        public override string Hash
        {
            get
            {
                return StringExtensions.GetHashFromString(CreateRegisterDataString(ConnectionUrl, Settings.PublicKey, Settings.Token));
            }
        }

        /// <summary>
        /// Passed to every PostToDeviceContentFile call in SendFile as the upload chunk size.
        /// </summary>
        public long UploadPartSize { get; set; }

        /// <summary>
        /// Loads settings, starts the loop and subscribes to storage events, in that order. If
        /// LoadSettings throws, the error is logged and the service stays stopped with IsStarted
        /// false.
        /// </summary>
        public override void Start()
        {
            if (IsStarted)
                return;

            Log.Write("CloudLite:CloudExchangeService Exchange service starting.", Log.LogType.Debug);

            // Clears any pending wake-up and stop request left from an earlier run, under the same
            // lock the loop and Stop use.
            lock (_lockMonitorObject)
            {
                _processMonitor.Reset();
                _needFinish = false;
            }   

            // Reset before the loop is queued so that Stop waits for this run's thread rather than
            // returning on a signal from the previous run.
            _stoppedEvent.Reset();

            try
            {
                LoadSettings();

                // When an address and a token are already configured, every resend flag is raised
                // so the first pass re-checks all books and tables against their stored versions.
                if (!String.IsNullOrEmpty(_service.AirUrl) && !String.IsNullOrEmpty(Settings.Token))
                {
                    ResendEnvironment = true;
                    ResendProducts = true;
                    ResendTables = true;
                    ResendLabels = true;
                    ResendCashRegisterBook = true;
                    ResendPallets = true;
                    ResendCells = true;
                }
            }
            catch(Exception ex)
            {
                Log.Write(LR.GetLog("CloudLite:CloudExchangeService Error starting exchange service."), ex, Log.LogType.Error);
                return;
            }

            IsStarted = true;

            // Signalled up front so the first pass runs at once instead of after Timeout.
            _processMonitor.Set();

            // The loop runs on a pool thread; Stop waits on _stoppedEvent, which the loop sets
            // when it exits.
            ThreadPool.QueueUserWorkItem((x) => MonitorThreadProc());

            // Removing before adding keeps each handler attached at most once when Start runs
            // again after Stop.
            DocumentStorage.OnPrepareAllDocuments -= DocumentStorage_OnPrepareAllDocments;
            DocumentStorage.OnPrepareAllDocuments += DocumentStorage_OnPrepareAllDocments;

            LabelsStorage.LabelFilesChanged -= LabelsStorage_LabelFilesChanged;
            LabelsStorage.LabelFilesChanged += LabelsStorage_LabelFilesChanged;

            CashRegistersStorage.CashRegisterBookChanged -= CashRegistersStorage_CashRegisterBookChanged;
            CashRegistersStorage.CashRegisterBookChanged += CashRegistersStorage_CashRegisterBookChanged;

            PalletsStorage.PalletsChanged -= PalletsStorage_PalletsChanged;
            PalletsStorage.PalletsChanged += PalletsStorage_PalletsChanged;

            CellStorage.CellsChanged -= CellStorage_CellsChanhed;
            CellStorage.CellsChanged += CellStorage_CellsChanhed;

            Log.Write("CloudLite:CloudExchangeService Exchange service started successfully.", Log.LogType.Debug);
        }

        /// <summary>
        /// Main exchange loop: wait for a wake-up or Timeout, run one Exchange pass, clear the
        /// wake-up, then release anyone waiting on waitExchangeMonitor. It exits on a stop request
        /// and sets _stoppedEvent on the way out.
        /// </summary>
        private void MonitorThreadProc()
        {
            while (true)
            {
                if (!IsStarted)
                    return;

                // Timeout comes from the service's Ping reply, stored by CheckServer, so the idle
                // interval follows the server.
                _processMonitor.WaitOne(Timeout);

                if (_needFinish)
                    break;

                // Exchange is async; Wait blocks this pool thread until the pass completes. Faults
                // arrive wrapped in an AggregateException and are only logged by InvokeSafe, so
                // one failed pass does not end the loop.
                InvokeSafe(() => Exchange().Wait());

                // The reset and the second stop check share the lock with Stop and
                // ProcessExchange, so a stop requested during the pass is seen here before the
                // loop waits again.
                lock (_lockMonitorObject)
                {
                    _processMonitor.Reset();
                    if (_needFinish)
                        break;
                }

                // Releases DocumentStorage_OnPrepareAllDocments if it is waiting for this pass.
                waitExchangeMonitor.Set();
            }

            Log.Write("Поток обмена с сервисом обмена через Интернет остановлен", Log.LogType.Debug);
            // Lets Stop, which blocks on this event, continue with saving settings.
            _stoppedEvent.Set();
        }

        /// <summary>
        /// One exchange pass. Files waiting in the local import folder take priority; on those
        /// passes the cloud is not contacted at all.
        /// </summary>
        private async Task Exchange()
        {
            if (NeedImportExchangeFolder())
            {
                ProcessImportFilesFromExchangeFolder();
            }
            else
            {
                // CheckServer also registers the database when credentials are missing and
                // refreshes Timeout and the resend flags.
                if (CheckServer())
                {
                    if (_firstExchange)
                    {
                        _firstExchange = false;
                        var uri = new Uri(new Uri(_service.AirUrl), _service.Token);
                        Log.Write(string.Format("Сервис обмена через Интернет запущен. Url: {0}", uri), Log.LogType.Info);
                    }

                    // The Unicorn connection is started on the first pass and restarted on any
                    // later pass that finds it not running.
                    if (_unicornExchangeService == null || !_unicornExchangeService.IsRunning)
                    {
                        await UnicornExchangeServiceStart();
                    }

                    List<DeviceInfo> devices = _service.GetNewDeviceList();

                    // Device work runs only if the service lists devices waiting for registration
                    // or at least one device key is stored.
                    if (devices.Any() || CheckDevicesExists())
                    {
                        InvokeSafe(() =>
                        {
                            // Refreshes the local device registry from the service; Result blocks
                            // until the async call finishes, and a null list is skipped.
                            _service.GetDeviceInfoListAsync().Result?.ForEach(DeviceStorage.Register);
                        });
                        // Order matters: incoming files are imported first, flagged data is then
                        // written into the queue, the queue is uploaded, and only then are delayed
                        // registrations completed.
                        ProcessImportFilesFromCloud();

                        CheckResend();

                        InvokeSafe(SendFilesToCloud);

                        InvokeSafe(() =>
                        {
                            CompleteDelayedRegistrations(devices);
                        });
                    }
                }
            }
        }

        private String GetDatabaseUrlForProxy()
        {
            string result = null;
            var databaseUrl = new Uri(BaseRuntimeContext.Current.AppInstance.CacheSettings.GetDataServerAddress());
            var serverUrl = new Uri($"{databaseUrl.Scheme}://{databaseUrl.Authority}");
            var serverSettings = MainServerSettings.HostIpByName(serverUrl.DnsSafeHost);
            if (serverSettings.Count > 0)
            {
                result = serverUrl.AbsoluteUri.Replace(serverUrl.DnsSafeHost, serverSettings[0]);
                result = result.TrimEnd('/');
            }
            return result;
        }
        
        /// <summary>
        /// Starts the Unicorn link between the local data server and the cloud host. It returns
        /// false and logs a fatal entry when no address could be resolved for the data server.
        /// </summary>
        internal async Task<bool> UnicornExchangeServiceStart()
        {
            string databaseUrl = GetDatabaseUrlForProxy();
            if (!string.IsNullOrEmpty(databaseUrl))
            {
                var cloudUrl = new Uri(_service.InstanceUrl);
                var cloudHost = cloudUrl.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.StrongPort, UriFormat.UriEscaped);

                return await UnicornExchangeService.Initialize(databaseUrl, cloudHost, Settings.Token);
            }
            else
            {
                Log.Write(LR.Get("There is no information about ip-addresses to set up an online connection via internet exchange."), Log.LogType.Fatal);
                return false;
            }            
        }
        
        /// <summary>
        /// Remembers the service version; a null version, as after a failed registration, leaves
        /// the stored one unchanged.
        /// </summary>
        private void CheckVersion(string version)
        {
            if (version != null)
            {
                if (_cloudVersion != version)
                {
                    _cloudVersion = version;
                    Log.Write(String.Format(LR.GetLog("Версия сервиса обмена через Интернет изменена! Версия:{0}"),
                        _cloudVersion), Log.LogType.Debug);
                }
            }
        }

        /// <summary>
        /// Runs an action and logs any exception, so each step of a pass can fail without skipping
        /// the steps after it.
        /// </summary>
        void InvokeSafe(Action act)
        {
            try
            {
                act.Invoke();
            }
            catch (Exception x)
            {
                Log.Write(x);
            }
        }

        /// <summary>
        /// Finishes registration for devices the service reports as partially registered. It does
        /// this only after an environment version has been recorded and no env.zip upload is still
        /// queued, so the devices receive the configuration first.
        /// </summary>
        void CompleteDelayedRegistrations(List<DeviceInfo> devices)
        {
            if (!String.IsNullOrEmpty(Settings.EnvironmentVersion) && (!Settings.ToSend.Exists(x => x.Folder.Contains("env.zip"))))
            {
                foreach (DeviceInfo device in devices.Where(x => x.Status == DeviceStatus.PartiallyRegistered))
                    RegDevice(device.DeviceId);
            }
        }

        /// <summary>
        /// Runs every flagged resend with device checks off, since Exchange reaches this point only
        /// when devices exist or are waiting. It skips the whole round while more than
        /// MAX_FILES_TO_RESEND uploads are queued. Each Send* method resets its own flag.
        /// </summary>
        void CheckResend()
        {
            lock (_lockMonitorObject)
            {
                if (Settings.ToSend.Count > MAX_FILES_TO_RESEND) return;
            }

            if (ResendEnvironment)
                SendEnvironment(false);

            // Raises the base products request for the shared target; the products themselves are
            // written by SendProductsInternal.
            if (ResendProducts)
                FireNeedProducts("SHARE", false);

            if (ResendTables)
                SendTables(false);

            if (ResendLabels)
                SendLabels(false);

            if (ResendCashRegisterBook)
                SendCashRegisterBook(false);

            if (ResendPallets)
                SendPalletsBook(false);

            if (ResendCells)
                SendCells(false);
        }

        /// <summary>
        /// Public entry that raises the products request only when at least one device key is
        /// stored.
        /// </summary>
        public void FireNeedProducts(string deviceId)
        {
            FireNeedProducts(deviceId, true);
        }

        /// <summary>
        /// With checkAllowedDevices false, the request goes out even when no device key is stored
        /// yet; CheckResend uses this path.
        /// </summary>
        public void FireNeedProducts(string deviceId, bool checkAllowedDevices)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            base.FireNeedProducts(deviceId);
        }

        /// <summary>
        /// True when at least one device public key is stored; the Send* methods use it to skip
        /// work when nobody could read the files.
        /// </summary>
        bool CheckDevicesExists()
        {
            return Settings.DevicePublicKeys.Any();
        }

        /// <summary>
        /// True when any device subfolder of the import folder holds at least one file; files
        /// placed directly in the import folder are not counted. Errors are logged and treated as
        /// no work.
        /// </summary>
        bool NeedImportExchangeFolder()
        {
            try
            {
                string fld = GetImportFolder();
                if (!Directory.Exists(fld))
                    return false;

                return Directory.GetDirectories(fld)
                    .SelectMany(s => Directory.EnumerateFiles(s))
                    .Any();
            }
            catch (Exception ex)
            {
                Log.Write(ex, Log.LogType.Error);
            }
            return false;
        }
        
        /// <summary>
        /// Local drop folder with one subfolder per device id; the subfolder name is used as the
        /// device id on import.
        /// </summary>
        string GetImportFolder()
        {
            return Path.Combine(BaseRuntimeContext.Current.AppInstance.Folder, "CloudLite\\Exchange\\FromDevice");
        }

        public string GetConnectionString()
        {
            return BaseRuntimeContext.Current.AppInstance.ConnectionString;
        }
        
        /// <summary>
        /// Creates and returns a new backup folder for downloaded device files:
        /// BackupPath\CloudLite\&lt;formatted device id&gt;\&lt;time stamp&gt;. The stamp reads
        /// hour, underscore, then minutes, seconds and hundredths, so two calls in the same
        /// hundredth of a second share a folder.
        /// </summary>
        string GetBackupFolder(string deviceId)
        {
            string result = Path.Combine(
                 Main.AppInstance.Folders.BackupPath, "CloudLite");
            result = Path.Combine(result, FormatDeviceId(deviceId));
            result = Path.Combine(result, DateTime.Now.ToString("yyyyMMddHH_mmssff"));

            if (!Directory.Exists(result))
                Directory.CreateDirectory(result);

            return result;
        }

        /// <summary>
        /// Applies the Android prefix mapping for folder names and returns null or other ids
        /// unchanged.
        /// </summary>
        string FormatDeviceId(string deviceId)
        {
            if ((deviceId != null) && deviceId.StartsWith(ANDROID_PREFIX))
                return deviceId.Replace(ANDROID_PREFIX, ANDROID_ORIGINAL_PREFIX);

            return deviceId;
        }

        #endregion

        #region Implementation of processing

        /// <summary>
        /// Imports files that were copied by hand into the local drop folder. Each device subfolder
        /// is decrypted into the drop folder itself, which ProcessImportedFiles then processes and
        /// clears.
        /// </summary>
        void ProcessImportFilesFromExchangeFolder()
        {
            string fld = GetImportFolder();
            if (!Directory.Exists(fld))
                return;

            foreach (string device in Directory.GetDirectories(fld))
            {
                string deviceId = new DirectoryInfo(device).Name;
                if (Directory.GetFiles(device)
                    .Any())
                {
                    ProcessImportedFiles(deviceId, Directory.EnumerateFiles(device), fld);
                }
            }
        }

        /// <summary>
        /// Downloads each device's pending files from the cloud into a time-stamped backup folder,
        /// then decrypts them into the device's input folder and imports them. Failures are caught
        /// per file, per device and for the whole listing, so one bad device or file does not stop
        /// the others.
        /// </summary>
        private void ProcessImportFilesFromCloud()
        {
            try
            {
                List<DeviceInfo> devices = _service.GetFromDeviceList();
                foreach (DeviceInfo device in devices)
                {
                    Log.Write("CloudLite:CloudExchangeService imports files from device: " + device, Log.LogType.Debug);

                    try
                    {
                        List<ContentFileInfo> fileList = _service.GetFromDeviceContentList(device.DeviceId);

                        string folder = GetDeviceFolder(InputFolderName, device.DeviceId);
                        string backup = GetBackupFolder(device.DeviceId);

                        var downloadedFileList = new List<string>();
                        foreach (ContentFileInfo file in fileList)
                        {
                            try
                            {
                                Log.Write("CloudLite:CloudExchangeService imports file from device: " + device.DeviceId +
                                          " file: " + file.FileName, Log.LogType.Debug);
                                // DownloadFile deletes the cloud copy only after a local path is
                                // returned, so a failed download is offered again on a later pass.
                                string newFile = DownloadFile(device.DeviceId, backup, file);
                                downloadedFileList.Add(newFile);
                            }
                            catch (Exception ex)
                            {
                                Log.Write(string.Format(LR.GetLog("CloudLite:CloudExchangeService Ошибка обработки файла {1} для устройства {0}."), device.DeviceId, file.FileName), ex, Log.LogType.Error);
                            }
                        }

                        ProcessImportedFiles(device.DeviceId, downloadedFileList, folder);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(string.Format(LR.GetLog("CloudLite:CloudExchangeService Ошибка получения файлов с устройства '{0}' из облака CloudLite"), device.DeviceId), ex, Log.LogType.Error);
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Write(LR.GetLog("CloudLite:CloudEsxchangeService Ошибка импорта обновлений файлов из облака CloudLite"), ex, Log.LogType.Error);
            }
        }
        
        /// <summary>
        /// Decrypts each downloaded zip with the key agreed between the device's public key and
        /// this database's private key, then imports the resulting documents and clears the folder.
        /// Devices with no stored public key are logged and skipped entirely.
        /// </summary>
        void ProcessImportedFiles(string deviceId, IEnumerable<string> fileList, string folder)
        {
            string publicKey = null;
            if (Settings != null)
            {
                lock (_lockSettings)
                {
                    if (Settings.DevicePublicKeys.ContainsKey(deviceId))
                        publicKey = Settings.DevicePublicKeys[deviceId];
                }
                if (string.IsNullOrEmpty(publicKey))
                {
                    Log.Write(String.Format(LR.GetLog("CloudLite:CloudExchangeService Ошибка обработки файлов устройства {0}. Нет публичного ключа для устройства. Не обрабатываем папку."), deviceId), Log.LogType.Error);
                    return;
                }
            }
            else
            {
                Log.Write(string.Format(LR.GetLog("CLoudLite:CloudExchangeService Нет настроек для {0}. Ошибка обработки файлов устройства {1}. Не обрабатываем папку."),
                    _service.AirUrl, deviceId), Log.LogType.Error);
                return;
            }

            foreach (string file in fileList)
            {
                try
                {
                    // The AES key is derived again for every file from the same two keys, so every
                    // file of one device is decrypted with the same key.
                    byte[] aes = SecurityHelper.ECCAgreementFromText(publicKey, _service.PrivateKey);
                    SecurityHelper.DecryptZipFile(file, folder, aes);
                }
                catch (Exception ex)
                {
                    Log.Write(String.Format(LR.GetLog("CloudLite:CloudExchangeService Ошибка обработки файла {1}  для устройства {0}."), deviceId, file), ex, Log.LogType.Error);
                }
            }

            // Import runs before ClearInputFiles, which removes the decrypted files from the
            // folder.
            ProcessNewDocuments(folder, deviceId);
            ClearInputFiles(folder);
        }

        #endregion

        /// <summary>
        /// Stops the loop and saves settings. It blocks until the current pass ends, because the
        /// loop checks _needFinish only between passes.
        /// </summary>
        public override void Stop()
        {
            if (IsStarted)
            {
                DocumentStorage.OnPrepareAllDocuments -= DocumentStorage_OnPrepareAllDocments;
                LabelsStorage.LabelFilesChanged -= LabelsStorage_LabelFilesChanged;

                Log.Write("CloudLite:CloudExchangeService Exchange service stopping.", Log.LogType.Debug);
                Log.Write($"CloudLite remote service version = {_cloudVersion}", Log.LogType.Debug);

                // Setting the flag and waking the loop under one lock guarantees that the loop
                // sees the stop request either before it waits or right after it wakes.
                lock (_lockMonitorObject)
                {
                    _needFinish = true;
                    _processMonitor.Set();
                }

                // Waits without a timeout for MonitorThreadProc to set _stoppedEvent, so settings
                // are saved only after the loop can no longer change them.
                _stoppedEvent.WaitOne();

                SaveSettings(false);

                Log.Write("CloudLite:CloudExchangeService Exchange service stopped succesfully.", Log.LogType.Debug);
                IsStarted = false;
            }
        }

        #region Implementation of files operations

        public string GetDeviceFolder(string folder, string deviceId)
        {
            if(!string.IsNullOrEmpty(deviceId))
            {
                if (deviceId.Contains("/") || deviceId.Contains("\\"))
                {
                    throw new Exception(LR.GetLog("deviceID имеет неверный формат: ") + deviceId);
                }
            }

            string formattedDeviceId = deviceId;
            if (formattedDeviceId != null && formattedDeviceId.StartsWith(ANDROID_PREFIX))
                formattedDeviceId = formattedDeviceId.Replace(ANDROID_PREFIX, ANDROID_ORIGINAL_PREFIX);

            if(!string.IsNullOrEmpty(formattedDeviceId))
            {
                var res = Path.Combine(folder, formattedDeviceId);
                return res;
            }

            return Path.Combine(folder, "ALL");
        }


        /// <summary>
        /// Fetches one file into the backup folder and deletes it from the cloud only when a local
        /// path came back. It returns null for a null entry or after logging any failure.
        /// </summary>
        private string DownloadFile(string deviceId, string folder, ContentFileInfo file)
        {
            if (file == null)
                return null;

            try
            {
                string res = _service.GetFromDeviceContentFile(deviceId, file, string.Empty, folder);
                if (!string.IsNullOrEmpty(res))
                {
                    _service.DeleteFromDeviceContentFile(deviceId, file.DownloadPath);
                }
                return res;
            }
            catch (Exception ex)
            {
                Log.Write(ex, Log.LogType.Error);
            }
            return null;
        }

        /// <summary>
        /// Lock on a path from the base class's _locker; producers hold it while writing a folder,
        /// and SendFile holds it while uploading and deleting the same path.
        /// </summary>
        public IFileLocker GetFolderLock(string path)
        {
            return _locker.LockFile(path);
        }
        /// <summary>
        /// Uploads one queued folder or zip file, once per recipient key, then deletes the local
        /// copy. "ALL" sends to every stored device key, "SHARE" uses the public part of CommonKey,
        /// and any other id uses that device's stored key. A missing path returns at once without
        /// error.
        /// </summary>
        private void SendFile(string deviceId, string folder, string metadata = null)
        {
            using (GetFolderLock(folder))
            {
                if (!Directory.Exists(folder) && !File.Exists(folder))
                    return;

                Log.Write("CloudLite:CloudExchangeService Sending file to device:" + deviceId + "/" + folder, Log.LogType.Debug);
                
                Dictionary<string, string> publicKeys = new Dictionary<string, string>();

                lock (_lockSettings)
                {
                    // The key dictionary is copied under the settings lock so a device registered
                    // during the upload does not change the loop below.
                    if (deviceId == "ALL")
                        publicKeys = new Dictionary<string, string>(Settings.DevicePublicKeys);
                    else if (deviceId == "SHARE")
                        publicKeys.Add(deviceId, SecurityHelper.ExportPublic(Settings.CommonKey));
                    else
                        if (Settings.DevicePublicKeys.ContainsKey(deviceId))
                    {
                        string key = Settings.DevicePublicKeys[deviceId];
                        publicKeys.Add(deviceId, key);
                    }
                }

                foreach (KeyValuePair<string, string> item in publicKeys)
                {
                    string zipName = string.Empty;
                    // The upload name is the file's name without extension, or for a folder the
                    // name of its first file; an empty folder gives a null name.
                    if (System.IO.File.Exists(folder))
                    {
                        zipName = Path.GetFileNameWithoutExtension(folder);
                    }
                    else
                    {
                        zipName = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder).FirstOrDefault());
                    }

                    _service.PostToDeviceContentFile(item.Key, folder, item.Value, zipName, metadata, UploadPartSize);
                }
                
                // A path ending in ".zip" is treated as a single file and anything else as a
                // folder. Failure to delete is only logged, so the upload still counts as done.
                try
                {
                    if (folder.EndsWith(".zip"))
                    {
                        File.Delete(folder);
                    }
                    else
                    {
                        if(Directory.Exists(folder))
                            Directory.Delete(folder, true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(String.Format(LR.GetLog("CloudLite:CloudExchangeService Ошибка удаления '{0}'"), folder), ex, Log.LogType.Error);
                }
            }
        }

        /// <summary>
        /// Queues a path for upload and saves settings right away so the queue survives a restart,
        /// then wakes the loop to send it.
        /// </summary>
        public void SendFilesToClient(string folder, string deviceId, ContentType type,
            string metadata = null)
        {
            lock (_lockSettings)
            {
                Settings.ToSend.Add(new SendInfo(deviceId, folder, type, metadata));
                SaveSettings(false);
            }

            ProcessExchange();
        }

        /// <summary>
        /// Uploads queued entries in order and stops at the first failure, which keeps later
        /// entries queued behind it. The local list is a shallow copy, so status changes land on
        /// the same SendInfo objects held in Settings.ToSend.
        /// </summary>
        void SendFilesToCloud()
        {
            List<SendInfo> toSend;
            bool bSent = false;

            lock (_lockSettings)
            {
                toSend = new List<SendInfo>(Settings.ToSend);
            }

            for (int i = 0; i < toSend.Count; i++)
            {
                try
                {
                    if (toSend[i].Status != SendInfo.EStatus.Sent)
                    {
                        toSend[i].Status = SendInfo.EStatus.Sending;
                        SendFile(toSend[i].DeviceId, toSend[i].Folder, toSend[i].Metadata);
                        toSend[i].Status = SendInfo.EStatus.Sent;
                        bSent = true;
                    }
                }
                catch (Exception x)
                {
                    // The failed entry returns to InQueue so the next pass retries it first.
                    toSend[i].Status = SendInfo.EStatus.InQueue;
                    Log.Write(x, Log.LogType.Debug);
                    break;
                }
            }

            // Entries are filtered from the live Settings.ToSend rather than the snapshot, so
            // items queued while this pass was uploading are kept.
            if (bSent)
            {
                lock (_lockSettings)
                {
                    toSend = Settings.ToSend.Where(v => v.Status != SendInfo.EStatus.Sent).ToList();
                    Settings.ToSend = toSend;
                }
                SaveSettings(false);
            }
        }

        #endregion

        #region Implementation of settings

        /// <summary>
        /// Disposing simply stops the service, which waits for the loop and saves settings.
        /// </summary>
        public override void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Reads the settings file and decrypts its secrets only when the stored DataBaseID matches
        /// this database. On a mismatch, or when no id is stored, the file is copied to backup if
        /// it existed and fresh empty settings are used. The result becomes _service.Params. A
        /// decryption error propagates to Start, which then leaves the service stopped.
        /// </summary>
        void LoadSettings()
        {
            lock (_lockSettings)
            {
                CloudLiteSettings settings = LoadSettingsFromFile(GetSettingsFileName());

                bool bSettingsFileExisted = settings != null;
                Settings = settings != null && settings.DataBaseID != Main.AppInstance.Id ? settings : DecryptSettings(settings);

                if(string.IsNullOrEmpty(Settings.DataBaseID) || Settings.DataBaseID != Main.AppInstance.Id)
                {
                    if(bSettingsFileExisted)
                    {
                        Log.Write(String.Format("Текущий код базы не совпадает с кодом базы из настроек обмена через Интернет. Возможно база перенесена с другого ПК.\nКод базы на ПК: {0}\nКод базы в настройках обмена через Интернет: {1} ", Main.AppInstance.Id, Settings.DataBaseID), Log.LogType.Error);
                        MoveSettingsToBackupFolder();
                    }

                    Settings = new CloudLiteSettings(); 
                }

                _service.Params = Settings;
            }
        }

        /// <summary>
        /// Returns null both when the file is missing and when its JSON cannot be parsed; the parse
        /// error is logged.
        /// </summary>
        CloudLiteSettings LoadSettingsFromFile(string fullName)
        {
            CloudLiteSettings set = null;

            try
            {
                if (System.IO.File.Exists(fullName))
                    set = JsonConvert.DeserializeObject<CloudLiteSettings>(System.IO.File.ReadAllText(fullName));
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("CloudLite:CloudExchangeService Ошибка десериализации файла настроек сервиса: {0}", 
                    fullName), ex); 
            }

            return set;
        }
        
        /// <summary>
        /// Builds the object that is written to disk, with ServerToken, PrivateKey and CommonKey
        /// protected through DPAPI and other listed fields copied as they are. ToSend and
        /// DeviceTableSizes are the same references as in Settings, while device keys are copied
        /// into the new object's own dictionary.
        /// </summary>
        CloudLiteSettings GetEncryptedSettings()
        {
            CloudLiteSettings set = new CloudLiteSettings()
            {
                CreateDate = Settings.CreateDate,
                EnvironmentVersion = Settings.EnvironmentVersion,
                DataBaseID = Settings.DataBaseID,
                AuthorizationVersion = Settings.AuthorizationVersion,
                ProductsVersion = Settings.ProductsVersion,
                LabelsVersion = Settings.LabelsVersion,
                PalletsBookVersion = Settings.PalletsBookVersion,
                ProductsUpdateVersion = Settings.ProductsUpdateVersion,
                DeviceTableSizes = Settings.DeviceTableSizes,
                ToSend = Settings.ToSend,
                Token = Settings.Token,
                ServerLogin = Settings.ServerLogin,
                ServerToken = EncryptString(Settings.ServerToken),
                PrivateKey = EncryptString(Settings.PrivateKey),
                PublicKey = Settings.PublicKey,
                CommonKey = EncryptString(Settings.CommonKey),
            };

            foreach (KeyValuePair<string, string> pair in Settings.DevicePublicKeys)
                set.DevicePublicKeys.Add(pair.Key, pair.Value);

            return set;
        }

        /// <summary>
        /// Decrypts the three protected secrets in place and returns the same object; a null input
        /// gives new empty settings.
        /// </summary>
        CloudLiteSettings DecryptSettings(CloudLiteSettings cloudLiteSettings)
        {
            if (cloudLiteSettings == null)
                return new CloudLiteSettings();

            cloudLiteSettings.ServerToken = DecryptString(cloudLiteSettings.ServerToken);
            cloudLiteSettings.PrivateKey = DecryptString(cloudLiteSettings.PrivateKey);
            cloudLiteSettings.CommonKey = DecryptString(cloudLiteSettings.CommonKey);

            return cloudLiteSettings;
        }

        /// <summary>
        /// Protects a secret with DPAPI in LocalMachine scope and returns it as Base64; null or
        /// empty input gives null. LocalMachine scope lets any account on this computer unprotect
        /// the value, but not another computer.
        /// </summary>
        string EncryptString(string strToEncr)
        {
            if (String.IsNullOrEmpty(strToEncr))
                return null;

            string _result = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(strToEncr),
                _entropy, DataProtectionScope.LocalMachine));

            return _result;
        }

        /// <summary>
        /// Reverses EncryptString. Null or empty input gives null. Any failure, such as a file
        /// copied from another computer, is rethrown with a message asking the user to repeat the
        /// setup.
        /// </summary>
        string DecryptString(string strToDecr)
        {
            try
            {
                if (String.IsNullOrEmpty(strToDecr))
                    return null;

                byte[] _decryptedData = ProtectedData.Unprotect(Convert.FromBase64String(strToDecr),
                    _entropy, DataProtectionScope.LocalMachine);

                return Encoding.UTF8.GetString(_decryptedData);
            }
            catch (Exception ex)
            {
                throw new Exception("Не удалось расшифровать параметры для подключения к сервису обмена через Интернет. Скорее всего вы перенесли базу с другого ПК. Повторите процедуру настройки.", ex);
            }
        }

        /// <summary>
        /// Writes the protected settings as JSON. With makeBackup, the old ".bak2" file is deleted,
        /// ".bak" is renamed to ".bak2", and the file just written is copied to ".bak". Write
        /// errors are logged and not thrown.
        /// </summary>
        protected void SaveSettings(bool makeBackup = false)
        {
            lock (_lockSettings)
            {
                string fullName = GetSettingsFileName();

                try
                {
                    System.IO.File.WriteAllText(fullName, JsonConvert.SerializeObject(GetEncryptedSettings()));
                    if (makeBackup)
                    {
                        if (File.Exists(fullName + ".bak2"))
                            File.Delete(fullName + ".bak2");

                        if (File.Exists(fullName + ".bak"))
                        {
                            File.Move(fullName + ".bak", fullName + ".bak2");
                        }

                        File.Copy(fullName, fullName + ".bak", true);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(string.Format("Не удалось сохранить настройки легкого облака: {0}", fullName), ex);
                }
            }
        }

        /// <summary>
        /// Copies the current settings file to BackupPath under a time-stamped name; the original
        /// stays in place until the next SaveSettings overwrites it.
        /// </summary>
        void MoveSettingsToBackupFolder()
        {
            lock (_lockSettings)
            {
                string fullName = GetSettingsFileName();
                string bakDir = Main.AppInstance.Folders.BackupPath;

                try
                {
                    string dest = Path.Combine(bakDir, (Path.GetFileName(fullName) + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmssff") + ".bak"));
                    File.Copy(fullName, dest, true);
                    Log.Write(String.Format("Настройки обмена через интернет перенесены в бэкап: {0}", dest), Log.LogType.Info);
                }
                catch (Exception ex)
                {
                    Log.Write(string.Format("Не удалось перенести в бэкап настройки обмена через Интернет: {0}", fullName), ex);
                }
            }
        }
		
        private string GetSettingsFileName()
        {
            return Path.Combine(Main.AppInstance.Folder, CLOUD_SETTINGS_FILE_NAME);
        }

        #endregion

        #region Connection checking
        
        /// <summary>
        /// Register data calls pass straight to the service client; the Set and Clear variants
        /// always report true, and failures surface only as exceptions.
        /// </summary>
        public override string GetRegisterData(string dataId)
        {
            return _service.GetRegisterData(dataId);
        }

        public override bool SetRegisterData(string dataId, string regData)
        {
            _service.SetRegisterData(dataId, regData);
            return true;
        }

        public override bool ClearRegisterData(string dataId)
        {
            _service.ClearRegisterData(dataId);
            return true;
        }

        /// <summary>
        /// Removes the device from the cloud, then from the local device registry, and saves that
        /// registry.
        /// </summary>
        public override bool UnRegDevice(string dev2)
        {
            _service.UnRegisterClient(dev2);
            DeviceStorage.Unregister(dev2);
            DeviceStorage.Persist();
            return true;
        }

        /// <summary>
        /// Fetches the device's temporary public key and registers the device. If that fetch
        /// throws, a key already stored for the device is reused; otherwise the error is rethrown.
        /// A missing or empty key throws.
        /// </summary>
        public override bool RegDevice(string deviceId)
        {
            KeyInfo keyInfo;
            try
            {
                keyInfo = _service.GetPublicKey(deviceId);
            }
            catch
            {
                if (Settings.DevicePublicKeys.ContainsKey(deviceId))
                {
                    keyInfo = new KeyInfo() { PublicKey = Settings.DevicePublicKeys[deviceId] };
                }
                else
                    throw;
            }

            if (keyInfo != null && !string.IsNullOrEmpty(keyInfo.PublicKey))
            {
                // Order matters: the key and a fresh table state are stored first, the split
                // tables are queued for the device, the cloud is told to register it under
                // CommonKey, settings are saved with a backup, and only then is the temporary key
                // deleted.
                StoreClientPublic(deviceId, Settings, keyInfo);
                SendTables(Settings, deviceId, new HashSet<string>(BaseRuntimeContext.Current.TablesManager.GetSplitTableNames()), true);
                _service.RegisterClient(deviceId, Settings.CommonKey, keyInfo.PublicKey);
                SaveSettings(true);
                _service.DeletePublicKey(deviceId);

                // The pincode from the cloud's client record is copied into the local registry
                // entry.
                DeviceInfo cloudDeviceInfo = _service.GetClientInfo(deviceId);
                DeviceStorage.Register(
                    new Warehouse.DeviceInfo()
                    {
                        DeviceId = deviceId,
                        Pincode = cloudDeviceInfo.Pincode,
                        LastInfoTime = DateTime.Now
                    });
                DeviceStorage.Persist();

                return true;
            }
            else
                throw new Exception(String.Format("Неверные данные от клиентского устройства {0}!", deviceId));
        }
        
        /// <summary>
        /// Stores or replaces a device's key, resets its table size counters, and drops its saved
        /// table versions, so the next table send to this device starts a new base from counter
        /// zero.
        /// </summary>
        void StoreClientPublic(string deviceId, CloudLiteSettings settings, KeyInfo keyInfo)
        {
            lock (_lockSettings)
            {
                if (settings.DevicePublicKeys.ContainsKey(deviceId))
                {
                    settings.DevicePublicKeys[deviceId] = keyInfo.PublicKey;
                }
                else
                {
                    settings.DevicePublicKeys.Add(deviceId, keyInfo.PublicKey);
                }
                settings.DeviceTableSizes[deviceId] = new DeviceTablesSizes();
                if (settings.DeviceTableVersions.ContainsKey(deviceId))
                    settings.DeviceTableVersions.Remove(deviceId);
            }
        }

        /// <summary>
        /// Returns "id@1" for devices waiting for registration and "id@0" for devices with stored
        /// keys, joined by "|".
        /// </summary>
        public override string DeviceList(string ses1)
        {
            List<DeviceInfo> resultList = new List<DeviceInfo>();
            List<DeviceInfo> newDevices = _service.GetNewDeviceList();
            resultList.AddRange(newDevices);
            lock (_lockSettings)
            {
                foreach (KeyValuePair<string, string> device in Settings.DevicePublicKeys)
                {
                    resultList.Add(new DeviceInfo() { DeviceId = device.Key, IsNew = false });
                }
            }
            return String.Join("|", resultList.Select(x => x.DeviceId + "@" + (x.IsNew ? "1" : "0")).ToArray());
        }

        /// <summary>
        /// Strips PEM markers and line breaks from the public key and joins token, key and URL with
        /// "@". The token "t", the key "ABC" and the URL "u" give "t@ABC@u".
        /// </summary>
        static string CreateRegisterDataString(string connectionUrl, string publicKey, string token)
        {
            publicKey = publicKey.Replace("\n", "").Replace("\r", "")
                .Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
            string registerData = string.Join("@", token, publicKey, connectionUrl);
            return registerData;
        }

        /// <summary>
        /// Read alnotoruser.json file and return informations
        /// </summary>
        /// <returns>null if no file was found</returns>
        AlnotorUserInfo GetUserInfo()
        {
            var path = System.IO.Path.Combine(Alnotor.Warehouse.Main.AppInstance.Folder, "alnotoruser.json");
            if (System.IO.File.Exists(path))
            {
                var cus = JsonConvert.DeserializeObject<AlnotorUserInfo>(System.IO.File.ReadAllText(path));
                return cus;
            }

            return null;
        }

        /// <summary>
        /// Confirms the service is usable, registering the database first when credentials are
        /// missing. It pings the service, raises the resend flags and stores the ping's Timeout and
        /// version. It returns false when no URL is set, the ping fails or registration fails.
        /// </summary>
        private bool CheckServer()
        {
            lock (_lockCheckServer)
            {
                if (string.IsNullOrEmpty(ConnectionUrl))
                {
                    Log.Write(LR.GetLog("Строка подключения к сервису обмена через Интернет не задана!"),
                        Log.LogType.Fatal);
                    return false;
                }

                string version;
                int timeout;
                try
                {
                    // Missing credentials clear the token and stamp CreateDate and DataBaseID if
                    // they are unset, then jump to the registration path through the catch below.
                    // The stamped CreateDate becomes part of the registration string.
                    if (String.IsNullOrEmpty(Settings.Token) || String.IsNullOrEmpty(Settings.PublicKey) || String.IsNullOrEmpty(Settings.PrivateKey))
                    {
                        Settings.Token = null;
                        if(Settings.CreateDate == DateTime.MinValue)
                            Settings.CreateDate = DateTime.Now;
                        if(String.IsNullOrEmpty(Settings.DataBaseID))
                            Settings.DataBaseID = Main.AppInstance.Id;
                        throw new UnauthorizedAccessException();
                    }

                    if (_firstExchange) CheckRegisterData();

                    // Ping also returns the service version and the loop's wait interval in its
                    // out parameters.
                    if (!_service.Ping(out version, out timeout))
                    {
                        if (_lastCheckPingStatus)
                        {
                            _lastCheckPingStatus = false;
                            var uri = new Uri(new Uri(_service.AirUrl), _service.Token);
                            Log.Write(string.Format("Сервис обмена через Интернет недоступен. Url: {0}", uri), Log.LogType.Error);
                        }
                        return false;
                    }
                    
                    if (!_lastCheckPingStatus)
                    {
                        _lastCheckPingStatus = true;
                        var uri = new Uri(new Uri(_service.AirUrl), _service.Token);
                        Log.Write(string.Format("Восстановлена связь с сервисом обмена через Интернет. Url: {0}", uri), Log.LogType.Error);
                    }
                
                    // The environment is resent only when the environment or authorization version
                    // differs from the one recorded at the last send.
                    if ((Warehouse.Environment.Version.ToString() != Settings.EnvironmentVersion) ||
                        (Warehouse.Authorization.Version.ToString() != Settings.AuthorizationVersion))
                    {
                        Log.Write("CloudLite:CloudExchangeService Environment version changed.", Log.LogType.Debug);
                        ResendEnvironment = true;
                    }

                    // The other flags are raised on every successful check; each Send* method then
                    // compares its data against the stored version and skips unchanged data.
                    ResendProducts = true;
                    ResendTables = true;
                    ResendLabels = true;
                    ResendCashRegisterBook = true;
                    ResendPallets = true;
                    ResendCells = true;
                }
                catch (UnauthorizedAccessException)
                {
                    if (!TryRepairUnauthorizedAccessException(out version, out timeout))
                    {
                        return false; 
                    }
                }
                // Timeout is updated only on success, since both failure branches return before
                // this line.
                Timeout = timeout;

                CheckVersion(version);
                
                return true;
            }
        }

        /// <summary>
        /// Ensures the service holds this database's register data under its hash id and writes it
        /// when the service returns an empty value. The surrounding quotes are trimmed from the
        /// reply first.
        /// </summary>
        void CheckRegisterData()
        {
            string data = CreateRegisterDataString(ConnectionUrl, Settings.PublicKey, Settings.Token);
            string id = StringExtensions.GetHashFromString(data);
            string resData = _service.GetRegisterData(id).Trim(new char[] { '"' });
            if (string.IsNullOrEmpty(resData))
            {
                Log.Write(LR.GetLog("Перезапись информации регистрации устройства (gate id) в clgt, т к значение отсутствует"), Log.LogType.Error);
                _service.SetRegisterData(id, data);
            }
        }

        /// <summary>
        /// Reads MachineId from common.config in the platform infrastructure folder. If the file is
        /// missing or the value is empty, it falls back to WinMachineHardwareId.Value().
        /// </summary>
        public static string LoadMachineId()
        {
            string configPath = System.IO.Path.Combine(FolderInfo.GetPlatformInfrastructureDir(), "common.config");
            if (!System.IO.File.Exists(configPath))
            {
                return WinMachineHardwareId.Value();
            }

            ExeConfigurationFileMap configFile = new ExeConfigurationFileMap();
            configFile.ExeConfigFilename = configPath;
            var config = ConfigurationManager.OpenMappedExeConfiguration(
                configFile, ConfigurationUserLevel.None);

            string machineKey = config.AppSettings.Settings["MachineId"]?.Value;
            if (string.IsNullOrEmpty(machineKey))
            {
                return WinMachineHardwareId.Value();
            }

            return machineKey;
        } 

        /// <summary>
        /// Registers the database with the service and stores the returned tokens and login. It
        /// creates missing keys, saves settings and pings again, and on success publishes the
        /// register data. On failure it sets version to null and timeout to Int32.MinValue and
        /// returns false.
        /// </summary>
        bool TryRepairUnauthorizedAccessException(out string version, out int timeout)
        {
            // Registration string: "<machine id>_<database id>_<yyyyMMddHHmmss>", where the time
            // part is left out when CreateDate is unset.
            string regData = LoadMachineId() +
                             "_" + Main.AppInstance.Id +
                             (Settings.CreateDate == DateTime.MinValue ? "" : "_" + Settings.CreateDate.ToString("yyyyMMddHHmmss"));

            AppInfo appInfo = new AppInfo
            {
                AppId = Alnotor.Warehouse.Main.AppInstance.AppId,
                DatabaseName = Alnotor.Warehouse.Main.AppInstance.Name,
                DatabaseId = Alnotor.Warehouse.Main.AppInstance.Id
            };

            // Uses alnotoruser.json when present; otherwise user code and mail are sent as null.
            AlnotorUserInfo userInfo = GetUserInfo();

            Log.Write("Начата регистрация базы в сервисе обмена через Интернет.", Log.LogType.Info);
            ServerInfo serverInfo = _service.RegisterServer(new ServerRegInfo(regData, userInfo?.UserCode, userInfo?.UserMail, appInfo));

            Settings.Token = serverInfo.ClientToken;
            Settings.ServerToken = serverInfo.ServerToken;
            Settings.ServerLogin = serverInfo.ServerLogin;
            GenerateKeysIfNeeded();
            SaveSettings(false);

            if ((String.IsNullOrEmpty(Settings.Token)) || (!_service.Ping(out version, out timeout)))
            {
                version = null;
                timeout = Int32.MinValue;
                Log.Write(String.Format(LR.GetLog("Регистрация базы в сервисе обмена через Интернет не удалась. Адрес:{0} Token:{1} Версия сервиса: {2}"), _service.AirUrl, _service.Token, _cloudVersion), Log.LogType.Fatal);
                return false;
            }
            var uri = new Uri(new Uri(_service.AirUrl), _service.Token);
            Log.Write(string.Format(LR.GetLog("Регистрация базы в сервисе обмена через Интернет прошла успешно! Url: {0}"), uri), Log.LogType.Info);
            // The environment is resent after a new registration so devices linked to the new
            // token receive it.
            ResendEnvironment = true;

            var str = CreateRegisterDataString(ConnectionUrl, Settings.PublicKey, Settings.Token);
            _service.SetRegisterData(StringExtensions.GetHashFromString(str), str);

            return true;
        }

        /// <summary>
        /// Returns "token@publicKey" after a successful check; a failed check throws.
        /// </summary>
        public override string CheckConnection()
        {
            if (!CheckServer())
                throw new Exception(LR.GetLog("Ошибка подключения к сервису обмена через Интернет"));

            return Settings.Token + "@" + Settings.PublicKey;
        }

        /// <summary>
        /// Creates a 256-bit ECC key pair when either half is missing, so both halves always belong
        /// together. It also creates a separate CommonKey, whose public part SendFile uses for
        /// "SHARE" uploads.
        /// </summary>
        void GenerateKeysIfNeeded()
        {
            if (String.IsNullOrEmpty(Settings.PrivateKey) || String.IsNullOrEmpty(Settings.PublicKey))
            {
                Settings.PrivateKey = SecurityHelper.ECCGenKey(256);
                Settings.PublicKey = SecurityHelper.ExportPublic(Settings.PrivateKey);
            }
            if (string.IsNullOrEmpty(Settings.CommonKey))
            {
                Settings.CommonKey = SecurityHelper.ECCGenKey(256);
            }
        }

        #endregion

        #region Implementation of send export files

        /// <summary>
        /// Resend flags are raised by Start, CheckServer and the storage change handlers. The Send*
        /// methods clear them on an attempt, or set them again while the queue is over
        /// MAX_FILES_TO_SEND.
        /// </summary>
        bool ResendEnvironment { get; set; }
        bool ResendLabels { get; set; }
        bool ResendTables { get; set; }
        bool ResendProducts { get; set; }
        bool ResendCashRegisterBook { get; set; }
        bool ResendPallets { get; set; }
        bool ResendCells { get; set; }

        /// <summary>
        /// These handlers only raise flags; the work happens on the next loop pass in CheckResend.
        /// </summary>
        private void LabelsStorage_LabelFilesChanged(object sender, EventArgs e)
        {
            ResendLabels = true;
        }

        private void CashRegistersStorage_CashRegisterBookChanged(object sender, EventArgs e)
        {
            ResendCashRegisterBook = true;
        }

        private void PalletsStorage_PalletsChanged(object sender, EventArgs e)
        {
            ResendPallets = true;
        }

        private void CellStorage_CellsChanhed(object sender, EventArgs e)
        {
            ResendCells = true;
        }

        /// <summary>
        /// Queues the cells book for all devices when its version differs from the one last sent.
        /// The pattern shared by the book senders is: throttle, compare versions, zip under a
        /// folder lock, queue, then record the version. Any error raises ResendCells so the next
        /// pass retries.
        /// </summary>
        public void SendCells(bool checkAllowedDevices = true)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            lock (_lockSettings)
            {
                // Clears the flag when the queue has room; sets it and returns when the queue is
                // over MAX_FILES_TO_SEND, so CheckResend tries again later.
                ResendCells = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                if (ResendCells)
                    return;
            }

            try 
            {
                String _fileName = Alnotor.Warehouse.PathConfiguration.CellsBookPath;
                if (!File.Exists(_fileName))
                    return;

                if (CellStorage.GetVersion() == Settings.CellsBookVersion)
                    return;

                string deviceId = "SHARE";

                string fld = GetDeviceFolder(OutputFolder, deviceId);
                string type = "CellsBook";
                fld = Path.Combine(fld, type);
                // The folder lock keeps SendFile from uploading or deleting this path while the
                // zip is being written.
                using (GetFolderLock(fld))
                {
                    if (!Directory.Exists(fld))
                        Directory.CreateDirectory(fld);

                    byte[] data;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        CellStorage.WriteBookZip(stream);
                        data = stream.ToArray();
                    }
                    fld = Path.Combine(fld, "cellsBook.zip");
                    File.WriteAllBytes(fld, data);
                    SendFilesToClient(fld, deviceId, ContentType.CellsBook);
                }

                // The version is recorded once the file is queued, not when it is uploaded; the
                // queue itself is saved to disk, so the upload is not lost on restart.
                Settings.CellsBookVersion = CellStorage.GetVersion();
                SaveSettings();
            }
            catch (Exception ex) {
                ResendCells = true;
                Log.Write("CloudExchangeService.SendCells(): ", ex, Log.LogType.Fatal);
            }
        }

        /// <summary>
        /// Same flow as SendCells for the pallets book, except that a false result from
        /// WriteBookZip returns without queuing and without recording the version.
        /// </summary>
        public void SendPalletsBook(bool checkAllowedDevices = true)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            lock (_lockSettings)
            {
                ResendPallets = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                if (ResendPallets)
                    return;
            }

            try
            {
                if (!File.Exists(PathConfiguration.PalletsBookPath))
                    return;
                
                if (PalletsStorage.GetVersion() == Settings.PalletsBookVersion)
                    return;

                string deviceId = "SHARE";

                string fld = GetDeviceFolder(OutputFolder, deviceId);
                string type = "PalletsBook";
                fld = Path.Combine(fld, type);
                using (GetFolderLock(fld))
                {
                    if (!Directory.Exists(fld))
                        Directory.CreateDirectory(fld);

                    byte[] data;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        if (!PalletsStorage.WriteBookZip(stream))
                            return;
                        data = stream.ToArray();
                    }
                    fld = Path.Combine(fld, "palletsBook.zip");
                    File.WriteAllBytes(fld, data);
                    SendFilesToClient(fld, deviceId, ContentType.PalletsBook);
                }

                Settings.PalletsBookVersion = PalletsStorage.GetVersion();
                SaveSettings();
            }
            catch (Exception ex)
            {
                ResendPallets = true;
                Log.Write("CloudExchangeService.SendPalletsBook(): ", ex, Log.LogType.Fatal);
            }
        }

        /// <summary>
        /// Same flow for label templates, with no file-existence check. Only this sender leaves
        /// ResendLabels unchanged when an error is caught.
        /// </summary>
        public void SendLabels(bool checkAllowedDevices = true)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            lock (_lockSettings)
            {
                ResendLabels = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                if (ResendLabels)
                    return;
            }

            try
            {
                if (LabelsStorage.GetVersion() == Settings.LabelsVersion)
                    return;

                string deviceId = "SHARE";

                string fld = GetDeviceFolder(OutputFolder, deviceId);
                string type = "LabelTemplates";
                fld = Path.Combine(fld, type);
                using (GetFolderLock(fld))
                {
                    if (!Directory.Exists(fld))
                        Directory.CreateDirectory(fld);

                    byte[] data;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        LabelsStorage.WriteAllLabelsZip(stream, false);
                        data = stream.ToArray();
                    }
                    fld = Path.Combine(fld, "labels.zip");
                    File.WriteAllBytes(fld, data);
                    SendFilesToClient(fld, deviceId, ContentType.Labels);
                }

                Settings.LabelsVersion = LabelsStorage.GetVersion();
                SaveSettings();
            }
            catch (Exception ex)
            {
                Log.Write("CloudExchangeService.SendLabels(): ", ex, Log.LogType.Fatal);
            }
        }

        /// <summary>
        /// Same flow for the cash register book; a false result from WriteBookZip leaves the
        /// version unrecorded.
        /// </summary>
        public void SendCashRegisterBook(bool checkAllowedDevices = true)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            lock (_lockSettings)
            {
                ResendCashRegisterBook = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                if (ResendCashRegisterBook)
                    return;
            }

            try
            {
                if (!File.Exists(PathConfiguration.CashRegistersBookPath))
                    return;
                
                if (CashRegistersStorage.GetVersion() == Settings.CashRegisterBookVersion)
                    return;

                string deviceId = "SHARE";

                string fld = GetDeviceFolder(OutputFolder, deviceId);
                string type = "CashRegisterBook";
                fld = Path.Combine(fld, type);
                using (GetFolderLock(fld))
                {
                    if (!Directory.Exists(fld))
                        Directory.CreateDirectory(fld);

                    byte[] data;
                    using (MemoryStream stream = new MemoryStream())
                    {
                        if (!CashRegistersStorage.WriteBookZip(stream))
                            return;
                        data = stream.ToArray();
                    }
                    fld = Path.Combine(fld, "cashRegistersBook.zip");
                    File.WriteAllBytes(fld, data);
                    SendFilesToClient(fld, deviceId, ContentType.CashRegistersBook);
                }

                Settings.CashRegisterBookVersion = CashRegistersStorage.GetVersion();
                SaveSettings();
            }
            catch (Exception ex)
            {
                ResendCashRegisterBook = true;
                Log.Write("CloudExchangeService.SendCashRegisterBook(): ", ex, Log.LogType.Fatal);
            }
        }

        /// <summary>
        /// Serialises one document into a new subfolder of the device's output folder and queues
        /// that folder for upload, with the document's JSON as metadata.
        /// </summary>
        public override void SendDocument(Document document, string deviceId)
        {
            if (!string.IsNullOrEmpty(deviceId))
            {
                string deviceFld = GetDeviceFolder(OutputFolder, deviceId);

                int attempt = 0;
                // The subfolder name is the hash code of a new GUID string, which can be negative.
                // Each retry, up to five, appends a new candidate to the current path while that
                // path exists.
                while (attempt < 5)
                {
                    attempt++;

                    string newFolderName = Guid.NewGuid().ToString();
                    deviceFld = Path.Combine(deviceFld, newFolderName.GetHashCode().ToString());

                    if (!Directory.Exists(deviceFld))
                        break;
                }

                using (GetFolderLock(deviceFld))
                {
                    if (!Directory.Exists(deviceFld))
                        Directory.CreateDirectory(deviceFld);

                    if (document != null)
                    {
                        string fldDoc = Path.Combine(deviceFld, document.GetDocumentFileNameByDocumentType());
                        // The per-document lock from DocumentStorage keeps the document from
                        // changing while it is written to disk.
                        lock (DocumentStorage.GetDocumentLock(document.Id))
                        {
                            if (File.Exists(fldDoc))
                                File.Delete(fldDoc);

                            DataStorage.Serializer.Serialize(document, fldDoc);
                        }
                    }
                }
                SendFilesToClient(deviceFld, deviceId, ContentType.Document, document.GetJson());
                Log.Write(LR.GetLog("CloudLite:CloudExchangeService Выгружен документ"), Log.LogType.Debug);
            }
        }

        /// <summary>
        /// Builds the environment zip for one target: the environment things from the manager plus
        /// AppDescription.xml. It skips the work when both the environment and authorization
        /// versions match the recorded ones, and records them after queuing. A null or empty id
        /// returns at once.
        /// </summary>
        public void SendEnvironment(string devId)
        {
            if (string.IsNullOrEmpty(devId))
                return;

            try
            {
                string deviceId = string.IsNullOrEmpty(devId) ? "SHARE" : devId;

                string fld = GetDeviceFolder(OutputFolder, deviceId);
                string type = "Environment";
                fld = Path.Combine(fld, type);
                using (GetFolderLock(fld))
                {
                    if (!Directory.Exists(fld))
                        Directory.CreateDirectory(fld);

                    string environmentVersion = Warehouse.Environment.Version.ToString();
                    if (environmentVersion == Settings.EnvironmentVersion &&
                        Warehouse.Authorization.Version.ToString() == Settings.AuthorizationVersion)
                    {
                        return;
                    }

                    var envData = BaseRuntimeContext.Current.EnvironmentManager.CreateEnvironmentThingsAsZip("1", null);

                    using (MemoryStream stream = new MemoryStream())
                    {
                        stream.Write(envData, 0, envData.Length);
                        // SharpZipLib updates the zip inside the MemoryStream; IsStreamOwner false
                        // keeps the stream open after Close so ToArray can read the updated
                        // archive.
                        ZipFile zip = new ZipFile(stream);
                        zip.BeginUpdate();
                        string appDescription = Path.GetTempFileName();

                        AppsManager.SaveObjectToFile(Main.AppInstance.GetAppDescription(), appDescription);

                        zip.Add(appDescription, "AppDescription.xml");
                        zip.CommitUpdate();
                        zip.IsStreamOwner = false;
                        zip.Close();
                        envData = stream.ToArray();
                    }

                    fld = Path.Combine(fld, "env.zip");
                    File.WriteAllBytes(fld, envData);
                    SendFilesToClient(fld, deviceId, ContentType.Environment);
                    Settings.EnvironmentVersion = environmentVersion;
                    Settings.AuthorizationVersion = Warehouse.Authorization.Version.ToString();
                    SaveSettings();
                }
                
                Log.Write(LR.GetLog("Конфигурация выгружена в сервис обмена через Интернет."), Log.LogType.Info);
            }
            catch (Exception ex)
            {
                Log.Write(LR.GetLog("Ошибка отправки конфигурации в сервис обмена через Интернет.") + ex.Message, ex, Log.LogType.Fatal);
            }
        }

        public override void SendEnvironment()
        {
            SendEnvironment(true);
        }

        /// <summary>
        /// Shared-target environment send with the usual device check and queue throttle.
        /// </summary>
        public void SendEnvironment(bool checkAllowedDevices)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            lock (_lockSettings)
            {
                ResendEnvironment = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                if (ResendEnvironment)
                    return;
            }

            SendEnvironment("SHARE");
        }

        /// <summary>
        /// Queues a license file for one device with no existence check; SendFile returns without
        /// error if the file is missing.
        /// </summary>
        public override void SendLicense(string fileName, string deviceId)
        {
            if (string.IsNullOrEmpty(fileName) || string.IsNullOrEmpty(deviceId))
                return;

            string fldLicense = Path.Combine(Main.AppInstance.Folders.LicenseFolder, fileName);
            SendFilesToClient(fldLicense, deviceId, ContentType.License);
        }

        public override void SendProducts(ActionSession session, string deviceId)
        {
            SendProductsInternal(session, deviceId);
        }

        public override void SendProducts(ActionSession session)
        {
            SendProductsInternal(session, null);
        }

        /// <summary>
        /// Copies the full products zip and the update zip into the target's Products folder when
        /// their versions in the session differ from the recorded ones, and queues each copied
        /// file. A null or empty id targets "SHARE".
        /// </summary>
        public void SendProductsInternal(ActionSession session, string deviceId)
        {
            lock (_lockSettings)
            {
                ResendProducts = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                if (ResendProducts)
                    return;
            }

            List<string> sndList = new List<string>();

            if (!string.IsNullOrEmpty(deviceId))
                sndList.Add(deviceId);
            else
                sndList.Add("SHARE");

            foreach (string toSend in sndList)
            {
                try
                {
                    string fld = GetDeviceFolder(OutputFolder, toSend);
                    const string type = "Products";
                    string productJsonFldZip = string.Empty;
                    string productUpdateJsonFldZip = string.Empty;
                    string productJsonFld = Path.Combine(fld, type);

                    using (GetFolderLock(productJsonFld))
                    {
                        if (!Directory.Exists(productJsonFld))
                            Directory.CreateDirectory(productJsonFld);

                        // The session must carry both version keys; a missing one throws and is
                        // logged by the catch below.
                        string productsVersion = session["ProductsVersion"].ToString();
                        string productUpdateVersion = session["ProductsUpdateVersion"].ToString();

                        if (productsVersion != Settings.ProductsVersion)
                        {
                            string _fileName = ProductsBook.GetProductZipFilePath();
                            if (File.Exists(_fileName))
                            {
                                productJsonFldZip = Path.Combine(productJsonFld, "product.zip");
                                File.Copy(_fileName, productJsonFldZip, true);
                            }
                        }

                        if (productUpdateVersion != Settings.ProductsUpdateVersion)
                        {
                            string _fileName = ProductsBook.GetProductUpdateZipFilePath();
                            if (File.Exists(_fileName))
                            {
                                productUpdateJsonFldZip = Path.Combine(productJsonFld, "product.update.zip");
                                File.Copy(_fileName, productUpdateJsonFldZip, true);
                            }
                        }

                        if (!string.IsNullOrEmpty(productJsonFldZip) && File.Exists(productJsonFldZip))
                        {
                            SendFilesToClient(productJsonFldZip, toSend, ContentType.Products);
                            // The version is changed in memory after queuing and reaches disk with
                            // the next SaveSettings.
                            Settings.ProductsVersion = productsVersion;
                        }

                        if (!string.IsNullOrEmpty(productUpdateJsonFldZip) && File.Exists(productUpdateJsonFldZip))
                        {
                            SendFilesToClient(productUpdateJsonFldZip, toSend, ContentType.Products);
                            Settings.ProductsUpdateVersion = productUpdateVersion;
                        }
                    }
                    Log.Write(LR.GetLog("CloudLite:CloudExchangeService Выгружена номенклатура."), Log.LogType.Debug);
                }
                catch (Exception ex)
                {
                    Log.Write(LR.GetLog("CloudLite:CloudExchangeService Ошибка отправки номенклатуры. ") + ex.Message, ex, Log.LogType.Error);
                }
            }
        }

        /// <summary>
        /// Imports the decrypted XML files from a device folder. Files whose names start with
        /// "license" are written to the application license folder and to the platform license
        /// folder. Every other file is deserialised as a Document, and its states without a UserId
        /// are dropped. All documents are stored in one call tagged with the device and the last
        /// document's user. An empty device id returns false.
        /// </summary>
        protected override bool ProcessNewDocuments(string folder, string deviceId)
        {
            if (!String.IsNullOrEmpty(deviceId))
            {
                List<Document> devDocs = new List<Document>();
                string[] fileList = Directory.GetFiles(folder, "*.xml");
                string lastUserId = string.Empty;

                foreach(string file in fileList)
                {
                    string fileName = Path.GetFileName(file);
                    if (fileName.StartsWith("license"))
                    {
                        string licDir = Main.AppInstance.Folders.LicenseFolder;
                        if (!String.IsNullOrEmpty(licDir))
                        {
                            WriteLicense(licDir, fileName, File.ReadAllBytes(file));
                        }
                        try
                        {
                            licDir = FolderInfo.GetPlatformLicenseDir();
                            if (!String.IsNullOrEmpty(licDir))
                            {
                                WriteLicense(licDir, fileName, File.ReadAllBytes(file));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write("CloudLite:CloudExchangeService AddLicense to platform folder error!", ex, Log.LogType.Error);
                        }
                    }
                    else
                    {
                        Document doc = BaseRuntimeContext.Current.Serializer.Deserialize(File.ReadAllText(file)) as Document;
                        if(doc != null)
                        {
                            var states = doc.States
                                .Where(x => !string.IsNullOrEmpty(x.UserId))
                                .ToArray();
                            doc.States.Clear();
                            doc.States.AddRange(states);
                            devDocs.Add(doc);
                            lastUserId = doc.UserId;
                        }
                    }
                }

                // The new-documents event fires after the store even when the folder held no
                // documents.
                DocumentStorage.SetDocumentsInternal(devDocs, true, false,
                                                                new Warehouse.DeviceInfo() { DeviceId = deviceId, UserId = lastUserId, LastInfoTime = DateTime.Now }, "", (Document doc) => { }, false);

                FireNewDocuments(new OnNewDocumentEventArgs());

                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the folder if needed and overwrites any existing file of the same name.
        /// </summary>
        void WriteLicense(string licDir, string licenseFileName, byte[] fileBytes)
        {
            if (!Directory.Exists(licDir))
                Directory.CreateDirectory(licDir);

            using (FileStream fileFile = new FileStream(Path.Combine(licDir, licenseFileName), FileMode.Create))
            {
                fileFile.Write(fileBytes, 0, fileBytes.Length);
            }
        }

        /// <summary>
        /// Passes the filter, sort order, date range and paging to the service as one request.
        /// </summary>
        public override List<BackupEntryInfo> GetDeletedDocuments(IEnumerable<FilterRow> filter, IEnumerable<OrderRow> orderBy,
            DateTime? from, DateTime? to, int? offset, int? count)
        {
            return _service.GetDeletedDocumentList(new GetDeletedDocumentsRequest(filter, orderBy, from, to, offset, count));
        }

        /// <summary>
        /// Returns false after logging instead of throwing when the service call fails.
        /// </summary>
        public override bool RestoreDocuments(IEnumerable<Guid> fileNameList)
        {
            try
            {
                _service.RestoreDocuments(fileNameList);
                return true;
            }
            catch (Exception ex)
            {
                Log.Write("CloudLite:CloudExchangeService Не удалось восстановить документы. Токен - " + _service.Token, ex, Log.LogType.Error);
                return false;
            }
        }

        #endregion

        #region Tables exchange

        public override void SendTables()
        {
            SendTables(true);
        }

        /// <summary>
        /// Sends the shared tables to "SHARE" and then the split tables to each registered device.
        /// When no size record exists for "SHARE", remote tables are deleted first and a base is
        /// sent. _lockTables is taken before _lockSettings here and in SendTablesUnsafe, so the two
        /// locks are always taken in the same order.
        /// </summary>
        public void SendTables(bool checkAllowedDevices)
        {
            if (checkAllowedDevices && !CheckDevicesExists())
                return;

            lock (_lockTables)
            {
                lock (_lockSettings)
                {
                    ResendTables = Settings.ToSend.Count > MAX_FILES_TO_SEND;
                    if (ResendTables)
                        return;
                }

                string[] toSend = null;
                bool sendBase = false;
                HashSet<string> splitTableNames = new HashSet<string>(BaseRuntimeContext.Current.TablesManager.GetSplitTableNames());

                lock (_lockSettings)
                {
                    if (!Settings.DeviceTableSizes.ContainsKey("SHARE"))
                        sendBase = true;
                }

                // If the remote delete fails, ResendTables is raised and nothing is sent, so the
                // next pass retries from the delete.
                if (sendBase)
                    try
                    {
                        _service.DeleteTables();
                    }
                    catch (Exception ex)
                    {
                        Log.Write("CloudLite:SendTables Can't DeleteTables on LiteCloud", ex, Log.LogType.Error);
                        ResendTables = true;
                        return;
                    }

                lock (_lockSettings)
                {
                    toSend = (from v in Settings.DevicePublicKeys select v.Key).ToArray();
                    if (!Settings.DeviceTableSizes.ContainsKey("SHARE"))
                        Settings.DeviceTableSizes["SHARE"] = new DeviceTablesSizes();
                }

                SendTables(Settings, "SHARE", splitTableNames, sendBase);

                if (splitTableNames.Count > 0)
                {
                    for (int i = 0; i < toSend.Length; i++)
                    {
                        SendTables(Settings, toSend[i], splitTableNames, true);
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the device's Tables folder under its lock and sends; Monitor locks are
        /// re-entrant, so calling this while SendTables already holds _lockTables is allowed.
        /// </summary>
        void SendTables(CloudLiteSettings settings, string deviceId, HashSet<string> splitTableNames, bool sendBase)
        {
            lock (_lockTables)
            {
                try
                {
                    string fld = GetDeviceFolder(OutputFolder, deviceId);
                    const string type = "Tables";
                    fld = Path.Combine(fld, type);
                    using (GetFolderLock(fld))
                    {
                        if (!Directory.Exists(fld))
                            Directory.CreateDirectory(fld);

                        SendTablesUnsafe(settings, deviceId, fld, splitTableNames, sendBase);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(LR.GetLog("CloudLite:CloudExchangeService Ошибка отправки номенклатуры. ") + ex.Message, ex, Log.LogType.Error);
                }
            }
        }

        /// <summary>
        /// Collects the tables that changed for one target and zips them under a numbered name. The
        /// zip is queued, the versions are saved and the update sizes are tracked. When the updates
        /// have grown too large, a base is sent at once.
        /// </summary>
        void SendTablesUnsafe(CloudLiteSettings settings, string deviceId, string folder, HashSet<string> splitTableNames, bool sendBase)
        {
            bool isShared = deviceId == "SHARE";
            if (!isShared && splitTableNames.Count == 0)
                return;

            List<string> forExchange = new List<string>();
            List<string> forExchangeSQL = new List<string>();

            Warehouse.DeviceInfo deviceInfo = new Warehouse.DeviceInfo();
            deviceInfo.DeviceId = deviceId;
            InvokeArgs verInfo = new InvokeArgs();

            // Stored versions are filled in except for a shared base send, so that case exports
            // every shared table in full.
            FillVersionsForCheckNeedTables(settings, deviceId, verInfo, sendBase && isShared ? false : true);
            bool notHistoryVersion = false;
            BaseRuntimeContext.Current.TablesManager.IntNeedExchangeTables(deviceInfo, verInfo, ref forExchange, ref forExchangeSQL,
                                            false, ref notHistoryVersion, false);

            // XOR keeps the split tables for a device and the non-split tables for "SHARE": with
            // split set {"Stock"} and list ["Stock*3","Goods*7"], a device gets ["Stock*3"] and
            // SHARE gets ["Goods*7"].
            forExchange = forExchange.Where(v => (splitTableNames.Contains(v.Split('*')[0])) ^ isShared).ToList();
            forExchangeSQL = forExchangeSQL.Where(v => (splitTableNames.Contains(SQLiteTableFile.RemoveEnvironmentTablePrefix(Path.GetFileNameWithoutExtension(v.Split('*')[0])))) ^ isShared).ToList();

            if (!isShared && CheckTheSameVersion(settings, deviceId, forExchange, forExchangeSQL))
                return;

            if (forExchange.Count + forExchangeSQL.Count == 0)
                return;

            List<string> backupInfo = BaseRuntimeContext.Current.TablesManager.AddSQLiteCounter(forExchangeSQL);

            int counter;
            lock (_lockSettings)
            {
                // Post-increment under the settings lock gives every zip for this target its own
                // number, such as "tables.0000000042.update.zip".
                counter = settings.DeviceTableSizes[deviceId].TableZipCounter++;
            }
            string zipFileName = Path.Combine(folder, string.Format("tables.{0:0000000000}.{1}.zip", counter, sendBase ? "base" : "update"));
            if (File.Exists(zipFileName))
                File.Delete(zipFileName);

            BaseRuntimeContext.Current.TablesManager.ZipTablesToFile(zipFileName, ref forExchange, ref forExchangeSQL, verInfo, true);

            if (!File.Exists(zipFileName))
                return;

            long length = new FileInfo(zipFileName).Length;

            // Queuing and saving versions share one settings lock so the saved versions match what
            // was queued.
            lock (_lockSettings)
            {
                SendFilesToClient(zipFileName, deviceId, ContentType.Tables, null);
                SaveVersions(settings, deviceInfo, forExchange, backupInfo);
            }

            bool needSendBase = false;
            SaveUpdateSizes(settings, deviceInfo.DeviceId, sendBase, length, ref needSendBase);
            if(needSendBase)
            {
                // Saved versions are copied before the base send and restored afterwards, so the
                // map is the same as after the update that was just queued.
                var versionCopy = CopyDeviceTableVersions(settings);
                SendTablesUnsafe(settings, deviceId, folder, splitTableNames, true);
                lock (_lockSettings)
                {
                    settings.DeviceTableVersions = versionCopy;
                }
            }
        }

        bool CheckTheSameVersion(CloudLiteSettings settings, string deviceId, List<string> forExchange, List<string> forExchangeSQL)
        {
            Dictionary<string, string> oldVersions = TablesManager.GetTableVersions(forExchange, forExchangeSQL);
            lock (_lockSettings)
            {
                if (settings.DeviceTableVersions.ContainsKey(deviceId))
                {
                    Dictionary<string, string> versions = settings.DeviceTableVersions[deviceId];
                    foreach (var tableInfo in oldVersions)
                    {
                        if (!versions.ContainsKey(tableInfo.Key))
                            return false;
                        if (versions[tableInfo.Key] != tableInfo.Value)
                            return false;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Deep copy: each device's version map is a new dictionary, so later changes to Settings
        /// do not affect the copy.
        /// </summary>
        Dictionary<string, Dictionary<string, string>> CopyDeviceTableVersions(CloudLiteSettings cloudLiteSettings)
        {
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            lock (_lockSettings)
            {
                foreach (var dev in cloudLiteSettings.DeviceTableVersions)
                {
                    result.Add(dev.Key, new Dictionary<string, string>(dev.Value));
                }
            }
            return result;
        }

        /// <summary>
        /// Tracks sizes per target. A base resets the counters; an update adds to them and flags a
        /// base at MAX_UPDATE_COUNT updates or at MAX_UPDATE_COEFF of the base size. Example: base
        /// 500 bytes, updates 200 and 210 bytes give 410, which is at least 400, so the second
        /// update triggers a base.
        /// </summary>
        void SaveUpdateSizes(CloudLiteSettings settings, string deviceId, bool sendBase, long length, ref bool needSendBase)
        {
            lock (_lockSettings)
            {
                DeviceTablesSizes sizes = settings.DeviceTableSizes[deviceId];
                if (sendBase)
                {
                    sizes.TableBaseZipLength = length;
                    sizes.TableUpdatesCount = 0;
                    sizes.TableUpdatesSumLength = 0;
                }
                else
                {
                    sizes.TableUpdatesCount++;
                    sizes.TableUpdatesSumLength += length;
                    if ((sizes.TableUpdatesCount >= MAX_UPDATE_COUNT) ||
                        (sizes.TableUpdatesSumLength >= MAX_UPDATE_COEFF * sizes.TableBaseZipLength))
                    {
                        needSendBase = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Puts an empty version entry "#Table:&lt;name&gt;" into verInfo for each exchangeable
        /// table. A table qualifies when it is not local-only and is either neither a server nor an
        /// ERP-side table, or is a device-side table. With fillLast, the device's stored
        /// "version*counter" values fill these keys: "15*3" gives "#Table:X"="15" and
        /// "#TableCounter:X"="3", while a counter of "-1" is left out.
        /// </summary>
        void FillVersionsForCheckNeedTables(CloudLiteSettings settings, string deviceId, InvokeArgs verInfo, bool fillLast)
        {
            foreach (DocumentTableInfo tableInfo in Warehouse.Environment.Instance.Tables)
            {
                if (!tableInfo.OnlyLocal && (!tableInfo.ServerTable && !tableInfo.ErpSide || tableInfo.DeviceSide))
                {
                    string tableNmName = "#Table:" + tableInfo.Name;
                    verInfo[tableNmName] = string.Empty;
                }
            }

            if (fillLast)
            {
                lock (_lockSettings)
                {
                    if (settings.DeviceTableVersions.ContainsKey(deviceId))
                    {
                        foreach (KeyValuePair<string, string> tableVersion in settings.DeviceTableVersions[deviceId])
                        {
                            string[] fragments = tableVersion.Value.Split('*');
                            string tableMdKeyName = "#Table:" + tableVersion.Key;
                            verInfo[tableMdKeyName] = fragments[0];
                            if (fragments.Length > 1 && fragments[1] != "-1")
                            {
                                verInfo["#TableCounter:" + tableVersion.Key] = fragments[1];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the versions of the tables just sent into the device's stored map, creating the
        /// map if needed. Tables not in this send keep their earlier versions.
        /// </summary>
        void SaveVersions(CloudLiteSettings settings, Warehouse.DeviceInfo deviceInfo, List<string> forExchange, List<string> forExchangeSQL)
        {
            string deviceId = deviceInfo.DeviceId;
            Dictionary<string, string> newVersions = TablesManager.GetTableVersions(forExchange, forExchangeSQL);
            lock (_lockSettings)
            {
                if (!settings.DeviceTableVersions.ContainsKey(deviceId))
                {
                    settings.DeviceTableVersions[deviceId] = new Dictionary<string, string>();
                }
                Dictionary<string, string> versions = settings.DeviceTableVersions[deviceId];

                foreach (var tableInfo in newVersions)
                {
                    versions[tableInfo.Key] = tableInfo.Value;
                }
            }
        }

        #endregion
    }
}
