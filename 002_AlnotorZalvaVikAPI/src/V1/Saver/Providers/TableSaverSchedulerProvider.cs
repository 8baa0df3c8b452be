/*
 * Adapts document tables to the object save scheduler, keyed by a table's unique id or name. Each
 * call resolves the key to a DocumentTableInfo through the environment, so an unknown key throws,
 * and then forwards begin, upload, end, reset and remove to the runtime tables manager by table
 * name. Update copies the incoming rows into a RowCollection tagged with the table's info before
 * uploading, and the internal read helpers give query and lookup access to the same table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Saver.Providers
{
    internal class TableSaverSchedulerProvider : IObjectSaverSchedulerProvider<string, IEnumerable<Row>>
    {
        public void BeginUpdate(string obj, bool overwrite, int timeout)
        {
            BaseRuntimeContext.Current.TablesManager.BeginUpload(GetTableName(obj), overwrite, true, true, true);
        }

        public void Commit(string obj)
        {
        }

        public void EndUpdate(string obj, bool overwrite)
        {
            BaseRuntimeContext.Current.TablesManager.EndUpload(GetTableName(obj), overwrite, true);
        }

        public void Reset(string obj)
        {
            BaseRuntimeContext.Current.TablesManager.ResetUpload(GetTableName(obj));
        }

        public void Update(string obj, IEnumerable<Row> collection)
        {
            RowCollection rowCollection = new RowCollection();
            var tableInfo = GetTableInfo(obj);
            foreach (Row row in collection)
            {
                rowCollection.Add(row);
            }
            rowCollection.SetDocumentTableInfo(tableInfo);
            BaseRuntimeContext.Current.TablesManager.Upload(tableInfo.Name, rowCollection);
        }

        /// <summary>
        /// The scheduler id is the key exactly as given, so a table addressed once by name and once
        /// by unique id gets two different ids.
        /// </summary>
        public string GetId(string obj)
        {
            return obj;
        }

        public int GetTimeOut()
        {
            return 30000;
        }

        public void Remove(string obj, IEnumerable<Row> collection)
        {
            // Rows are removed by their Uid values.
            BaseRuntimeContext.Current.TablesManager.RemoveByKey(GetTableName(obj), collection.Select(x=>x.Uid).ToArray());
        }

        internal IQueryable<Row> GetRowsQueryable(string key)
        {
            DocumentTableInfo tableInfo = GetTableInfo(key);

            var queryable =  BaseRuntimeContext.Current.TablesManager.GetRowsQueryable(GetTableName(tableInfo.Name));
            return queryable.AsQueryable();
        }
        internal Row GetRowByUid(string key,string uid)
        {
            DocumentTableInfo tableInfo = GetTableInfo(key);
            var row =  BaseRuntimeContext.Current.TablesManager.GetRowByUid(tableInfo.Name,uid);
            if (row == null)
            {
                return null;
            }
            return row;
        }

        public void Remove(string obj, string[] uids)
        {
            BaseRuntimeContext.Current.TablesManager.RemoveByKey(GetTableName(obj), uids);
        }

        #region Private methods

        private String GetTableName(string uni)
        {
            return GetTableInfo(uni).Name;
        }

        /// <summary>
        /// Unique id is tried before name; if neither matches, an exception naming the key is
        /// thrown.
        /// </summary>
        internal static DocumentTableInfo GetTableInfo(string uni)
        {
            DocumentTableInfo table = Alnotor.Warehouse.Environment.Instance.Tables.FindByUni(uni);
            if (table == null)
            {
                table = Alnotor.Warehouse.Environment.Instance.Tables.FindByName(uni);
            }
            if (table == null)
            {
                throw new Exception(string.Format("Таблица'{0}' не существует!", uni));
            }
            return table;
        }

        /// <summary>
        /// Returns the name of the first field flagged as an SQL key index, or null when the table
        /// has none.
        /// </summary>
        private string GetKeyName(DocumentTableInfo table)
        {
            var firstOrDefault = table.Fields.FirstOrDefault(t => t.IsSQLKeyIndex);
            if (firstOrDefault == null)
            {
                return null;
            }
            return firstOrDefault.FieldName;
        }

        #endregion
    }
}
