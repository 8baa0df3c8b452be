/*
 * Adapts cell uploads, keyed by the string itself, to ObjectSaveScheduler. Opening, updating,
 * ending and resetting an edit map to the cell manager's upload calls, with a 30000 ms default
 * timeout.
 */
using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Saver.Providers
{
    class CellSchedullerSaverProvider : IObjectSaverSchedulerProvider<string, CellCollection>
    {
        public void BeginUpdate(string obj, bool overwrite, int timeout)
        {
            ((IStorageUploadManager<CellCollection>)BaseRuntimeContext.Current.CellManager).BeginUpload(obj, overwrite, true, true, true);
        }

        /// <summary>
        /// No separate save step; the scheduler only clears its Changed flag afterwards.
        /// </summary>
        public void Commit(string obj)
        {
        }

        public void EndUpdate(string obj, bool overwrite)
        {
            ((IStorageUploadManager<CellCollection>)BaseRuntimeContext.Current.CellManager).EndUpload(obj, overwrite, true);
        }

        public void Update(string obj, CellCollection collection)
        {
            ((IStorageUploadManager<CellCollection>)BaseRuntimeContext.Current.CellManager).Upload(obj, collection);
        }

        public string GetId(string obj)
        {
            return obj;
        }

        public int GetTimeOut()
        {
            return 30000;
        }

        /// <summary>
        /// Deletes cells by id; a null or empty collection, or one whose cells all lack ids, makes
        /// no call.
        /// </summary>
        public void Remove(string obj, CellCollection collection)
        {
            if (collection == null || collection.Count == 0)
                return;
            var arrayOfCellIds = new List<string>();
            foreach (Cell cmd in collection)
            {
                if (!string.IsNullOrEmpty(cmd.Id))
                {
                    arrayOfCellIds.Add(cmd.Id);
                }
            }
            if (arrayOfCellIds.Count > 0)
            {
                BaseRuntimeContext.Current.CellManager.RemoveCellsByIds(new StringCollection(arrayOfCellIds.ToArray()));
            }
        }

        public void Reset(string obj)
        {
            ((IStorageUploadManager<CellCollection>)BaseRuntimeContext.Current.CellManager).ResetUpload(obj);
        }
    }
}
