/*
 * Splits one SQLite table into per-value slice files and decides which slice each device receives.
 * TableSlicerConnector listens for upload/apply-finished events on the configured table and queues
 * a background run. That run reads the main table file sorted by TableColumn, groups consecutive
 * rows with equal column values, and writes each group through TableExchangeFileCoreSQLite into a
 * subfolder named after the value. TableSliceExchangeFileCore resolves the main, slice and
 * temporary file paths. A version.txt beside the slices records the main-table version they were
 * built from, so CheckActualTable can re-slice on start-up when it is stale. At exchange time
 * NeedExchangeTables evaluates SliceExpression for the device and compares the chosen slice's
 * version with the client's.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Alnotor.Common;
using Alnotor.Connectivity;
using Alnotor.DataCollection;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.Warehouse;
using Alnotor.Warehouse.Design;
using Alnotor.Warehouse.Plugins;
using Alnotor.Warehouse.SQLite;
using MultiLang;
using Environment = Alnotor.Warehouse.Environment;

namespace Alnotor.Connectivity.TableSlicerConnector
{
    /// <summary>
    /// Cache entry for one table file: the version read from it and the file's UTC last-write time
    /// at the moment that version was read.
    /// </summary>
    class TableSliceInfo
    {
        public string Version { get; set; }
        public DateTime LastUpdate { get; set; }
    }
    /// <summary>
    /// Resolves file paths for one slice; _columnId is the slice name (a value of the slicing
    /// column) used as a subfolder, and it is empty when the instance points at the main table
    /// file.
    /// </summary>
    class TableSliceExchangeFileCore : ITableExchangeFileCoreSupport
    {
        string _columnId;
        DocumentTableInfo _tableInfo;

        /// <summary>
        /// TablePath is derived from GetResultTableFileName, so for an SQL table it ends up under
        /// MainTablesFolder/&lt;table&gt;/&lt;columnId&gt;/.
        /// </summary>
        public TableSliceExchangeFileCore(string columnId, DocumentTableInfo tableInfo)
        {
            _tableInfo = tableInfo;
            _columnId = columnId;
            TablePath = GetResultTableFileName(tableInfo);
        }

        /// <summary>
        /// Takes an explicit path; the connector uses this form for the main table file, which does
        /// not live in a slice subfolder.
        /// </summary>
        public TableSliceExchangeFileCore(string columnId, string tablePath, DocumentTableInfo tableInfo)
        {
            _tableInfo = tableInfo;
            _columnId = columnId;
            TablePath = tablePath;
        }

        string GetTableFolderPath(string name)
        {
            return Path.Combine(DataStorage.AppInstance.Folders.MainTablesFolder, name);
        }

        public string TablePath { get; internal set; }
        /// <summary>
        /// Any exception raised while checking the file is logged and reported as "not existing"
        /// rather than propagated.
        /// </summary>
        public bool TableExist
        {
            get
            {
                try
                {
                    return File.Exists(TablePath);
                }
                catch (Exception exc)
                {
                    Log.Write("Ошибка доступа к файлу!", exc);
                    return false;
                }
            }
        }

        /// <summary>
        /// Opens the SQLite file fully and returns its environment table version as text; the
        /// connector calls this through its write-time cache rather than directly.
        /// </summary>
        internal string GetTableFileVersion()
        {
            using (SQLiteTableFile genTableData = new SQLiteTableFile(TablePath, SQLiteFile.OpenType.Full, _tableInfo))
            {
                return genTableData.EnvironmentTable.Version.ToString();
            }
        }

        /// <summary>
        /// Returns the temporary name, so writers fill the "_temp" file and EndUpdateFile later
        /// promotes it to the result name.
        /// </summary>
        public string GetTableFileName(DocumentTableInfo tableInfo)
        {
            return GetTempTableFileName(tableInfo);
        }

        /// <summary>
        /// Promotes the temp file only if it exists; otherwise nothing changes. For non-SQL tables
        /// the in-memory TableStorage entry is replaced first, then the result's "-pdiff" companion
        /// is removed, the temp is copied over the result and the temp files are deleted.
        /// </summary>
        public void EndUpdateFile(DocumentTable table, DocumentTableInfo tableInfo)
        {
            string tempFilename = GetTempTableFileName(tableInfo);
            string resultFilename = GetResultTableFileName(tableInfo);

            if (File.Exists(tempFilename))
            {
                if (!tableInfo.IsSQLTable)
                {
                    TableStorage.RemoveTable(tableInfo.Name);
                    TableStorage.Tables.Add(table);
                }

                // Удаляем pdiff
                File.Delete(resultFilename + "-pdiff");

                // Copy overwrites an existing result file; the result's stale "-pdiff" was removed
                // just before so it cannot be paired with the new content.
                File.Copy(tempFilename, resultFilename, true);
                if (File.Exists(tempFilename + "-pdiff"))
                {
                    File.Delete(tempFilename + "-pdiff");
                }
                File.Delete(tempFilename);
            }
        }

        /// <summary>
        /// Reads the temp file, not the result; returns null when the temp file is missing or the
        /// deserialized object is not a DocumentTable.
        /// </summary>
        public DocumentTable GetObject(DocumentTableInfo tableInfo)
        {
            string filename = GetTempTableFileName(tableInfo);
            if (File.Exists(filename))
            {
                return DataStorage.Serializer.DeserializeFile(filename) as DocumentTable;
            }
            return null;
        }

        /// <summary>
        /// Writes to the temp name so the result file stays untouched until EndUpdateFile.
        /// </summary>
        public void SaveObject(DocumentTable table, DocumentTableInfo tableInfo)
        {
            DataStorage.Serializer.Serialize(table, GetTempTableFileName(tableInfo));
        }


        public string GetTempTableFileName(DocumentTableInfo tableInfo)
        {
            return GetResultTableFileName(tableInfo) + "_temp";
        }

        /// <summary>
        /// Example for table "Goods" and columnId "Shop1": an SQL table gives
        /// MainTablesFolder/Goods/Shop1/&lt;environment file name for Goods&gt;; a non-SQL table
        /// gives MainTablesFolder/Goods/Goods.xml whatever the columnId.
        /// </summary>
        public string GetResultTableFileName(DocumentTableInfo tableInfo)
        {
            string fileName = "";
            if (tableInfo.IsSQLTable)
            {
                fileName = Path.Combine(GetTableFolderPath(tableInfo.Name), _columnId);
                fileName = Path.Combine(fileName, SQLiteTableFile.GetEnvironmentTableFileName(tableInfo.Name));
            }
            else
            {
                fileName = Path.Combine(GetTableFolderPath(tableInfo.Name), tableInfo.Name + ".xml");
            }

            return fileName;
        }
    }

    /// <summary>
    /// Chooses the answer NeedExchangeTables gives when no slice can be selected:
    /// OnErrorBehaviourProcess maps None to true and FullTable to false.
    /// </summary>
    public enum TableErrorEnumBehavior
    {
        /// <summary>
        /// Полное скачивание таблицы.
        /// </summary>
        FullTable,
        /// <summary>
        /// Ничего не делать.
        /// </summary>
        None
    }

    /// <summary>
    /// Plugin that keeps slice files in step with the source table and answers exchange queries;
    /// state is shared between event threads and thread-pool workers.
    /// </summary>
    [ComVisible(false)]
    [TR.ml_DisplayTypeName("BNKeXw-1", "Plugin for splitting additional tables")]
    public class TableSlicerConnector : IPlugin, IConnectivityBase, IConnectorExchanger, IConnectivityDesign
    {
        /// <summary>
        /// Backing field for Enabled; only acted on once the plugin is Initialized.
        /// </summary>
        bool _enabled = false;

        #region Реализация специального интерфейса IConnectivityBase
        /// ------------------------------------------------------------------------
        /// <summary>
        /// Получает отображаемый текст в инспекторе в редакторе
        /// </summary>
        /// ------------------------------------------------------------------------
        public string GetDisplayTextForAction(Alnotor.Warehouse.InvokeMethodAction action)
        {
            return "";
        }
        /// ------------------------------------------------------------------------
        /// <summary>
        /// Получает тип, используемый во время выполнения 
        /// </summary>
        /// <param name="action">Текущее действие</param>
        /// <returns>Тип для результата действия</returns>
        /// ------------------------------------------------------------------------
        public System.Type GetResultType(Alnotor.Warehouse.InvokeMethodAction action)
        {
            return null;
        }
        #endregion

        [TR.ml_Description("BNKeYw-6", "ID.")]
        public string Id { get; set; }


        /// <summary>
        /// RETRY_COUNT retries follow the first attempt, so up to four slicing attempts, each
        /// failed one followed by a 30 second wait; SELECTED_LINES_COUNT is both the query argument
        /// and the batch size at which rows are flushed.
        /// </summary>
        private const int RETRY_COUNT = 3;
        private const int FAIL_SLICE_WAIT_TIME = 30000;
        private const int SELECTED_LINES_COUNT = 100000;

        /// <summary>
        /// Keyed by table file path; guarded by locking the dictionary itself, which is separate
        /// from _lockObject.
        /// </summary>
        private Dictionary<string, TableSliceInfo> _tableSliceVersionCache = new Dictionary<string, TableSliceInfo>();

        /// <summary>
        /// _creating is true while SliceTable runs, _cancelCreating asks a running slice to stop at
        /// its next row, and _waiting counts StartTableSlice calls currently waiting; all three are
        /// read across threads.
        /// </summary>
        volatile bool _cancelCreating = false;
        volatile bool _creating = false;
        volatile int _waiting = 0;

        private readonly object _lockObject = new object();

        /// <summary>
        /// Признак того, нужно ли включать коннектор при расчете модели данных.
        /// </summary>
        [Browsable(false)]
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            // Before initialization the value is only stored; after it, toggling hooks or unhooks
            // the table events immediately.
            set
            {
                _enabled = value;
                if (Initialized)
                {
                    if (_enabled)
                    {
                        InitInternal();
                    }
                    else
                    {
                        DeinitInternal();
                    }
                }
            }
        }

        /// <summary>
        /// Runtime state only, so it is excluded from XML serialization.
        /// </summary>
        [XmlSerializable(XmlSerializationType.Forbidden)]
        public bool Initialized { get; protected set; }

        /// <summary>
        /// Функция проверки введеной пользователем лицензии.
        /// </summary>
        /// <param name="supportedSystems">Список ИС, для которых производится проверка.</param>
        public void CheckLicenseLimitations(List<LicenseExternalSystem> supportedSystems)
        {
        }

        public void NeedExchangeBooks(InvokeArgs invokeArgs, InvokeResult invokeResult, DeviceInfo deviceInfo)
        {
        }
        /// <summary>
        /// Defaults to None, which makes exchange queries answer true when no slice is found.
        /// </summary>
        TableErrorEnumBehavior _onErrorBehaviour = TableErrorEnumBehavior.None;

        [TR.ml_Description("BNKeYQ-2", "Name of the table")]
        public string TableName { get; set; }

        [TR.ml_Description("BNKeYg-3", "The name of the column by which the division takes place")]
        public string TableColumn { get; set; }

        [TR.ml_Description("BNKeYw-4", "The expression according to which the table for the return to the device is determined")]
        public string SliceExpression { get; set; }

        [Editor("Alnotor.Connectivity.TableSlicerConnector.TableErrorEnumBehaviorEditor, Alnotor.Connectivity.TableSlicerConnector.Panel", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter("Alnotor.Connectivity.TableSlicerConnector.TableErrorEnumBehaviorConverter, Alnotor.Connectivity.TableSlicerConnector.Panel")]
        [TR.ml_Description("BNKeYw-5", "Behavior in case of some errors in the correlation of tables")]
        public string OnErrorBehaviour
        {
            get { return this._onErrorBehaviour.ToString(); }
            set
            {
                // Parsing ignores case, e.g. "fulltable" becomes FullTable; a name that is not in
                // the enum makes Enum.Parse throw.
                this._onErrorBehaviour = (TableErrorEnumBehavior)Enum.Parse(typeof(TableErrorEnumBehavior), value, true);
            }
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated calls leave exactly one
        /// subscription per event; both events route to the same handler.
        /// </summary>
        void InitInternal()
        {
            DataStorage.UploadTableEnded -= new EventHandler(DataStorage_UploadTableEnded);
            DataStorage.UploadTableEnded += (new EventHandler(DataStorage_UploadTableEnded));

            DataStorage.ApplyTableEnded -= new EventHandler(DataStorage_UploadTableEnded);
            DataStorage.ApplyTableEnded += (new EventHandler(DataStorage_UploadTableEnded));

            //Проверка на то, что по какой-то причине произошло изменение версии сорсовой таблицы, а таблица слайсера не сменила версию  
            CheckActualTable();
        }

        /// <summary>
        /// Unsubscribes both events; running or queued slice work is not stopped here.
        /// </summary>
        void DeinitInternal()
        {
            DataStorage.UploadTableEnded -= new EventHandler(DataStorage_UploadTableEnded);
            DataStorage.ApplyTableEnded -= new EventHandler(DataStorage_UploadTableEnded);
        }

        /// <summary>
        /// Idempotent: a second call while Initialized does nothing.
        /// </summary>
        public void Initialize()
        {
            if (Initialized)
                return;

            InitInternal();
            Initialized = true;
        }

        public void Deinitialize()
        {
            if (!Initialized)
                return;

            DeinitInternal();
            Initialized = false;
        }

        /// <summary>
        /// Re-slices when the main table's version differs from the one recorded in version.txt, or
        /// when version.txt is absent. It exits quietly if no table is configured, the table is
        /// unknown, the main file is missing or its version is empty; any exception is logged.
        /// </summary>
        private void CheckActualTable()
        {
            try
            {
                bool isCreateTable = true;
                if (string.IsNullOrEmpty(this.TableName))
                {
                    return;
                }
                DocumentTableInfo tableInfo = Environment.Instance.Tables.FindByName(this.TableName);

                if (tableInfo == null)
                {
                    return;
                }

                string mainTableFileName = GetMainTableFileName(tableInfo);

                if (!File.Exists(mainTableFileName))
                {
                    return;
                }
                TableSliceExchangeFileCore tableSliceExchanger = new TableSliceExchangeFileCore(string.Empty, mainTableFileName, tableInfo);

                string tableVersion = GetTableFileVersion(tableSliceExchanger);

                if (string.IsNullOrEmpty(tableVersion))
                {
                    return;
                }

                string tableSliceVersionPath = Path.Combine(
                    Path.Combine(
                        DataStorage.AppInstance.Folders.MainTablesFolder,
                        tableInfo.Name),
                    "version.txt"
                );

                if (File.Exists(tableSliceVersionPath))
                {
                    string tableSliceVersion = File.ReadAllText(tableSliceVersionPath);
                    // Example: main version "17" against a recorded "16" sets isCreateTable and
                    // triggers slicing; equal strings leave the slices alone.
                    isCreateTable = !tableVersion.Equals(tableSliceVersion, StringComparison.InvariantCulture);
                }
                else
                {
                    isCreateTable = true;
                }

                if (isCreateTable)
                {
                    // нужно обновить таблица слайсера
                    DataStorage_UploadTableEnded(tableInfo, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Acts only when the sender is the DocumentTableInfo of the configured table. The work is
        /// queued on the thread pool so the event raiser is not blocked by slicing, and exceptions
        /// are logged because nothing else observes them.
        /// </summary>
        void DataStorage_UploadTableEnded(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.TableName))
            {
                DocumentTableInfo documentTableInfo = sender as DocumentTableInfo;
                if (documentTableInfo == null || documentTableInfo.Name != this.TableName)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem((object stateInfo)=>
                    {
                        try
                        {
                            StartTableSlice(RETRY_COUNT);    
                        }
                        catch(Exception exc)
                        {
                            Log.Write(exc);
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Функция проверки наличия обмена таблиц.
        /// </summary>
        /// <param name="tableInfo">Информация о таблице.</param>
        /// <param name="deviceInfo">Информация об устройстве.</param>
        /// <param name="strClientVersion">Версия таблицы.</param>
        /// <returns>флаг</returns>
        public bool NeedExchangeTables(DocumentTableInfo tableInfo, DeviceInfo deviceInfo, string strClientVersion, 
            ref List<string> forExchange, ref List<string> forExchangeSQL, bool fIsCheck)
        {
            // Checks run in order: no configured table or another table gives false, the "SHARE"
            // device gives true, and a missing expression falls back to the error behaviour.
            // Otherwise the device's slice is looked up and versioned; every failure ends in
            // OnErrorBehaviourProcess.
            try
            {
                if (string.IsNullOrEmpty(this.TableName))
                {
                    return false;
                }

                if (tableInfo.Name != this.TableName)
                {
                    return false;
                }

                // The "SHARE" device gets true without any slice being chosen.
                if (deviceInfo != null && deviceInfo.DeviceId == "SHARE")
                {
                    return true;
                }

                if (string.IsNullOrEmpty(this.SliceExpression))
                {
                    return OnErrorBehaviourProcess(this._onErrorBehaviour);
                }

                try
                {
                    // The device is bound as "Item" for the expression, whose result must be a
                    // non-empty string naming the slice folder; any other result falls through to
                    // the error behaviour.
                    ActionSession session = new ActionSession();
                    session["Item"] = deviceInfo;

                    string nameOfTableSlice = session.EvaluateExpression(this.SliceExpression) as string;
                    if (!string.IsNullOrEmpty(nameOfTableSlice))
                    {
                        TableSliceExchangeFileCore tableSliceExchangerCore = new TableSliceExchangeFileCore(nameOfTableSlice, tableInfo);
                        if (tableSliceExchangerCore.TableExist)
                        {
                            string tableFileVersion = GetTableFileVersion(tableSliceExchangerCore);
                            if (strClientVersion != tableFileVersion)
                            {
                                // поставить в sql на обновление  c версии 
                                forExchangeSQL.Add(tableSliceExchangerCore.TablePath + "*" + tableFileVersion);

                                return true;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }

                }
                catch (Exception exc)
                {
                    Log.Write("TableSlicerConnector NeedExchangeTables", exc);
                }

                // Reached when the slice name is empty, the slice file is missing or evaluation
                // threw.
                return OnErrorBehaviourProcess(this._onErrorBehaviour);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return OnErrorBehaviourProcess(this._onErrorBehaviour);
            }
        }

        /// <summary>
        /// Returns the cached version for the file unless its UTC write time changed since it was
        /// read. Example: the first call for a path creates an entry with LastUpdate = MinValue,
        /// reads the version and stores the write time; a later call with the same write time
        /// returns the stored version without opening the file.
        /// </summary>
        string GetTableFileVersion(TableSliceExchangeFileCore tableSliceExchanger)
        {
            // проверить версию таблицы
            // isUpdated - кеширует обновления

            bool isUpdated = false;

            TableSliceInfo tableSliceInfo = null;
            string mainTableFileName = tableSliceExchanger.TablePath;

            DateTime ftime = File.GetLastWriteTimeUtc(mainTableFileName);

            // глобальный кеш
            lock (this._tableSliceVersionCache)
            {
                if (!this._tableSliceVersionCache.TryGetValue(mainTableFileName, out tableSliceInfo))
                {
                    // обновлен
                    isUpdated = true;

                    tableSliceInfo = new TableSliceInfo();
                    tableSliceInfo.LastUpdate = DateTime.MinValue;

                    this._tableSliceVersionCache[mainTableFileName] = tableSliceInfo;
                }
                else if (ftime != tableSliceInfo.LastUpdate)
                {
                    isUpdated = true;
                }
            }

            // обновить версию
            if (isUpdated)
            {
                // The file is read outside the lock, so concurrent callers may both refresh the
                // same entry; the lock only protects the dictionary lookup and insert.
                tableSliceInfo.Version = tableSliceExchanger.GetTableFileVersion();
                tableSliceInfo.LastUpdate = ftime;
            }

            return tableSliceInfo.Version;
        }

        /// <summary>
        /// None maps to true and FullTable to false.
        /// </summary>
        private bool OnErrorBehaviourProcess(TableErrorEnumBehavior behavior)
        {
            if (behavior == TableErrorEnumBehavior.None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Coalesces slicing requests. The first caller raises _waiting to 1 and proceeds, while a
        /// concurrent second caller sees 2 and returns; the finally still decrements, so at most
        /// one thread waits. The waiter keeps setting _cancelCreating while a slice runs, so the
        /// old run stops and this one restarts with fresh data.
        /// </summary>
        void StartTableSlice(int tryCount)
        {
            try
            {
                try
                {
                    lock (this._lockObject)
                    {
                        Interlocked.Increment(ref this._waiting);

                        // пропустить если уже есть ждущий поток
                        if (this._waiting > 1)
                        {
                            return;
                        }
                    }

                    // Polls every 100 ms until the running slice notices the cancel flag and
                    // clears _creating in its finally block.
                    while (this._creating)
                    {
                        lock (this._lockObject)
                        {
                            this._cancelCreating = true;
                        }

                        Thread.Sleep(100);
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref this._waiting);
                }

                // нарезать таблицу
                SliceTable(this.TableName, this.TableColumn);
            }
            catch (Exception ex)
            {
                // Retries recursively with a smaller count, e.g. 3, 2, 1, 0; the exception is
                // logged only when the count reaches zero.
                if (tryCount > 0)
                {
                    // подождать перед новой попыткой
                    Thread.Sleep(FAIL_SLICE_WAIT_TIME);

                    StartTableSlice(tryCount - 1);
                }
                else
                {
                    Log.Write(ex);
                }
            }
        }

        /// <summary>
        /// Marks itself as creating under the lock; if another run already holds the flag it
        /// returns at once without slicing.
        /// </summary>
        void SliceTable(string tableName, string column)
        {
            lock (this._lockObject)
            {
                // уже происходит чтото; — нужно подождать пока закончится
                if (this._creating)
                {
                    return;
                }

                this._cancelCreating = false;
                this._creating = true;
            }

            TableExchangeFileCoreSQLite tfc = null;

            try
            {
                // Приоритет
                SQLiteTableCommon.BeginSliceUpdates(tableName);

                // A non-SQLite table raises an exception, which StartTableSlice treats as a failed
                // attempt and retries.
                DocumentTableInfo tableInfo = Environment.Instance.Tables.FindByName(tableName);
                if (!tableInfo.IsSQLTable)
                {
                    throw new Exception("Таблица должны быть Sqlite!");
                }

                TableSliceExchangeFileCore resultTableSliceExchange = null;

                string tcoreEnvironmentTableFileName = string.Empty;

                // Полный файл
                string mainTableFileName = GetMainTableFileName(tableInfo);

                TableSliceExchangeFileCore tableSliceExchanger = new TableSliceExchangeFileCore(string.Empty, mainTableFileName, tableInfo);
                
                // The version is captured before slicing, so version.txt records the source
                // version the slices were built from even if the main file changes meanwhile.
                string tableFileVersion = GetTableFileVersion(tableSliceExchanger);

                if (!tableSliceExchanger.TableExist)
                {
                    return;
                }
                using (SQLiteTableFile sqltb = SQLiteFile.GetEnvironmentTableFileByFileName(mainTableFileName, tableInfo, SQLiteFile.OpenType.Full))
                {
                    if (!sqltb.FileExists)
                    {
                        return;
                    }

                    SQLiteTableQueryDataBuilder qbuild = new SQLiteTableQueryDataBuilder(tableInfo.Name, sqltb);

                    ActionSession filterSession = null;

                    // Sorting by the slicing column makes equal values consecutive, which the
                    // grouping loop below depends on.
                    DocumentQuery q = new DocumentQuery();
                    q.From = tableName;
                    q.SortBy.Add(column);

                    // When the query's Where is not compiled, its field values are copied into a
                    // session that is passed to the query builder as the filter.
                    if (!q.WhereCompiled)
                    {
                        filterSession = new ActionSession();

                        foreach (FieldValue fv in q.Where)
                        {
                            filterSession[fv.FieldName] = fv.Value;
                        }
                    }

                    string lastTableSlicenName = string.Empty;

                    int index = 0;

                    // Brackets the read with change tracking on the table; if changes to the table
                    // have started, before or during the loop, slicing stops and
                    // EndCheckChangesStarted still runs in the finally.
                    BaseRuntimeContext.Current.TablesManager.BeginCheckChangesStarted(tableInfo.Name);

                    try
                    {
                        if (BaseRuntimeContext.Current.TablesManager.IsChangesStarted(tableInfo.Name))
                        {
                            return;
                        }

                        using (SQLiteQueryData qd = qbuild.MakeQuery(null, filterSession, q, SELECTED_LINES_COUNT))
                        {
                            RowCollection selectedRows = new RowCollection();

                            for (int i = 0; i < qd.RowCount; i++)
                            {
                                // Checked on every row, so a waiting StartTableSlice can stop this
                                // run within one row.
                                if (this._cancelCreating)
                                {
                                    return;
                                }

                                if (BaseRuntimeContext.Current.TablesManager.IsChangesStarted(tableInfo.Name))
                                {
                                    return;
                                }

                                List<SQLiteFieldValue> d = qd.GetRow(i);


                                Row row = SQLiteTableCommon.GetRowFromValues(sqltb.TableInfo.Name, d);

                                // string.Format turns a null field into an empty string, so rows
                                // with no column value are skipped and belong to no slice.
                                string sliceName = string.Format("{0}", ((Expandable)row).GetField(column));

                                if (!string.IsNullOrEmpty(sliceName))
                                {

                                    // A new value closes the previous slice and opens a writer for
                                    // the new one. Example: sorted values A, A, B send rows with
                                    // index 0 and 1 to A, commit and end A, then B's first row
                                    // gets index 0.
                                    if (sliceName != lastTableSlicenName)
                                    {
                                        // сделать убновление
                                        if (tfc != null)
                                        {
                                            CommitRows(selectedRows, tfc, mainTableFileName, tcoreEnvironmentTableFileName, true);
                                        }

                                        resultTableSliceExchange = new TableSliceExchangeFileCore(sliceName, tableInfo);

                                        tfc = new TableExchangeFileCoreSQLite(tableInfo, resultTableSliceExchange, false);

                                        tcoreEnvironmentTableFileName = resultTableSliceExchange.GetResultTableFileName(tableInfo);

                                        index = 0;

                                        lastTableSlicenName = sliceName;

                                        // Each slice file is rebuilt from scratch through the
                                        // writer's update session, which CommitRows ends.
                                        tfc.BeginUpdate(true);
                                    }

                                    row.Index = index++;
                                    selectedRows.Add(row);

                                    // Large slices are flushed in batches of 100000 rows without
                                    // ending the update session.
                                    if (selectedRows.Count >= SELECTED_LINES_COUNT)
                                    {
                                        CommitRows(selectedRows, tfc, mainTableFileName, tcoreEnvironmentTableFileName, false);
                                    }
                                }
                            }

                            // сделать убновление
                            if (tfc != null)
                            {
                                // The last slice is ended after the loop; an early return skips
                                // this and leaves cleanup to ResetUpdate in the outer finally.
                                CommitRows(selectedRows, tfc, mainTableFileName, tcoreEnvironmentTableFileName, true);
                            }
                        }
                    }
                    finally
                    {
                        BaseRuntimeContext.Current.TablesManager.EndCheckChangesStarted(tableInfo.Name);
                    }
                }
                // обновить версию таблицы
                if (resultTableSliceExchange != null)
                {
                    // version.txt is written only after a run that started at least one slice. A
                    // cancelled or interrupted run returns earlier, so CheckActualTable will still
                    // see the old version.
                    try
                    {
                        File.WriteAllText(
                            Path.Combine(
                                Path.Combine(
                                    DataStorage.AppInstance.Folders.MainTablesFolder,
                                    tableInfo.Name),
                                "version.txt"),
                            tableFileVersion);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
            }
            finally
            {
                // Always releases the slice-update priority, resets the last writer and clears
                // both flags under the lock, so a waiting StartTableSlice can begin a new run.
                SQLiteTableCommon.EndSliceUpdates(tableName);

                if (tfc != null)
                {
                    tfc.ResetUpdate();
                }

                lock (this._lockObject)
                {
                    this._creating = false;
                    this._cancelCreating = false;
                }
            }
        }


        /// <summary>
        /// Uploads and clears the pending batch, then on isEnd ends the writer's update and copies
        /// the main file's write time to the slice file.
        /// </summary>
        private void CommitRows(RowCollection rows, TableExchangeFileCoreSQLite tfcore, string mainTableFileName, string resultFilePath, bool isEnd)
        {
            if (rows.Count > 0)
            {
                tfcore.UploadRows(rows);

                rows.Clear();
            }

            // finish exchange
            if (isEnd)
            {
                tfcore.EndUpdate();

                // исправление даты
                // файл был обновлен в процессе создания, дату обновления не менять
                this.SetLastWriteTime(mainTableFileName, resultFilePath);
            }
        }

        /// <summary>
        /// Tries up to five times, 100 ms apart, to set the slice file's write time. It then drops
        /// the slice path from the version cache so the next lookup re-reads the file.
        /// </summary>
        private void SetLastWriteTime(string mainTableFileName, string resultFilePath)
        {
            try
            {
                if (File.Exists(mainTableFileName) && File.Exists(resultFilePath))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        try
                        {
                            File.SetLastWriteTimeUtc(resultFilePath, File.GetLastWriteTimeUtc(mainTableFileName));

                            break;
                        }
                        catch
                        {
                        }

                        Thread.Sleep(100);
                    }

                    lock (this._tableSliceVersionCache)
                    {
                        this._tableSliceVersionCache.Remove(resultFilePath);
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Write(exc);
            }
        }

        /// <summary>
        /// The main table file sits directly in MainTablesFolder, unlike slices, which go under
        /// &lt;table&gt;/&lt;slice&gt;/.
        /// </summary>
        private string GetMainTableFileName(DocumentTableInfo tableInfo)
        {
            return Path.Combine(DataStorage.AppInstance.Folders.MainTablesFolder, SQLiteTableFile.GetEnvironmentTableFileName(tableInfo.Name));
        }
    }
}
