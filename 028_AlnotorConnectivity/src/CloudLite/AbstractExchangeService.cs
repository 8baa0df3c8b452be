/*
 * Sets out the base for a device exchange service: subclasses supply connection checks, device and
 * register-data handling, sending of documents and data, deleted-document restore and Start/Stop,
 * while this class keeps the state they share. The constructor gives Timeout its default. The
 * exchange folders are rebuilt from the current app instance folder on each read. A file lock
 * holder and two unsignaled reset events are created for subclasses, which report incoming
 * documents and product requests through FireNewDocuments and FireNeedProducts.
 */
using System;
using System.Collections.Generic;
using Alnotor.Connectivity.CloudLite.Models.Request;
using Alnotor.Connectivity.CloudLite.Models.Response;
using Alnotor.Warehouse;
using System.Threading;
using System.IO;

namespace Alnotor.Connectivity.CloudLite
{
    public abstract class AbstractExchangeService
    {
        #region Constants
        /// <summary>
        /// Default given to Timeout by the constructor; callers may replace it later through the
        /// setter.
        /// </summary>
        const int CHECK_SERVICE_TIMEOUT = (int)(120000);
        const string EXCHANGE_FOLDER_NAME = "clgt";
        #endregion

        #region Constructor
        public AbstractExchangeService()
        {
            Timeout = CHECK_SERVICE_TIMEOUT;
        }
        #endregion

        #region Events
        public event OnNewDocumentEventHandler OnNewDocument;
        public event OnNeedProductsEventHandler OnNeedProducts;
        #endregion

        #region Properties
        public int Timeout { get; set; }

        public virtual string ConnectionUrl { get; set; }

        public virtual string Hash { get; }
        protected bool IsStarted { get; set; }
        protected string InputFolderName
        {
            get
            {
                // Recomputed on every read from BaseRuntimeContext.Current, giving the app folder
                // plus clgt/FromDevice; the folder is not created here.
                return Path.Combine(BaseRuntimeContext.Current.AppInstance.Folder, Path.Combine(EXCHANGE_FOLDER_NAME, "FromDevice"));
            }
        }
        protected string OutputFolder
        {
            get
            {
                return Path.Combine(BaseRuntimeContext.Current.AppInstance.Folder, Path.Combine(EXCHANGE_FOLDER_NAME, "ToDevice"));
            }
        }
        #endregion
        public abstract string CheckConnection();

        public abstract string DeviceList(string ses1);

        public abstract string GetRegisterData(string dataId);

        public abstract bool SetRegisterData(string dataId, string regData);

        public abstract bool ClearRegisterData(string dataId);

        public abstract bool RegDevice(string dev1);

        public abstract void Start();
        public abstract void Stop();

        public abstract bool UnRegDevice(string dev2);

        public abstract void SendDocument(Document document, string deviceId);

        public abstract void SendTables();

        public abstract List<BackupEntryInfo> GetDeletedDocuments(IEnumerable<FilterRow> filter, IEnumerable<OrderRow> orderBy,
            DateTime? from, DateTime? to, int? offset, int? count);

        public abstract bool RestoreDocuments(IEnumerable<Guid> fileNameList);

        public abstract void SendProducts(ActionSession session);
        public abstract void SendProducts(ActionSession session, string deviceId);

        public abstract void SendEnvironment();
        public abstract void SendLicense(string fileName, string deviceId);
        protected readonly IFileLockHolder _locker = new FileLockHolder();
        /// <summary>
        /// Both events start unsignaled and nothing in this class sets them, so their meaning comes
        /// from subclasses.
        /// </summary>
        protected readonly ManualResetEvent _processMonitor = new ManualResetEvent(false);
        protected readonly ManualResetEvent _stoppedEvent = new ManualResetEvent(false);
        #region protected Methods
        /// <summary>
        /// Deletes only files directly in folder, not subfolders; each failed delete is logged and
        /// the loop goes on, but a missing folder makes Directory.GetFiles throw.
        /// </summary>
        protected virtual void ClearInputFiles(string folder)
        {
            foreach (var f in Directory.GetFiles(folder))
            {
                try { File.Delete(f); }
                catch (Exception x) { Log.Write(LR.GetLog("Ошибка удаления файлов каталога"), x); }
            }
        }

        /// <summary>
        /// With no subscribers this does nothing; handlers can report back through Result and
        /// Session on ea.
        /// </summary>
        protected void FireNewDocuments(OnNewDocumentEventArgs ea)
        {
            OnNewDocument?.Invoke(this, ea);
        }

        protected void FireNeedProducts(string deviceId)
        {
            if (OnNeedProducts != null)
                OnNeedProducts(this, deviceId);
        }

        /// <summary>
        /// The base version reads nothing and reports success.
        /// </summary>
        protected virtual bool ProcessNewDocuments(string folder, string deviceId)
        {
            return true;
        }

        #endregion

        public virtual void Dispose()
        {
        }

    }
}
