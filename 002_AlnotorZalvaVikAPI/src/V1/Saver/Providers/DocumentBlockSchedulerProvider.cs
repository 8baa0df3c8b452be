/*
 * Holds a document write lock while another ObjectSaveScheduler keeps the document open. The lock
 * is taken when this scheduler first schedules the document and is released after the holder ends
 * its update. Save, update, remove and reset do nothing.
 */
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Saver.Providers
{
    class DocumentBlockSchedulerProvider : IObjectSaverSchedulerProvider<Document, DocumentItemCollection>
    {
        private const int BEGIN_UPDATE_TIMEOUT = 60000;
        private ObjectSaveScheduler<Document, DocumentItemCollection> _holder;

        public DocumentBlockSchedulerProvider(ObjectSaveScheduler<Document, DocumentItemCollection> holder)
        {
            _holder = holder;
        }

        public void BeginUpdate(Document obj, bool overwrite, int timeout)
        {
            // The lock's own timeout is fixed at 60000 ms, whatever timeout the scheduler passes.
            BaseRuntimeContext.Current.DocumentWriteLocker.WriteLock(obj.Id, BEGIN_UPDATE_TIMEOUT);
        }

        public void EndUpdate(Document obj, bool overwrite)
        {
            // The write lock is always released, even if the holder throws.
            try
            {
                // Ends the edit in the holder with overwrite false; the holder first commits any
                // change it still has pending.
                _holder.EndUpdate(obj, false);
            }
            finally
            {
                BaseRuntimeContext.Current.DocumentWriteLocker.WriteUnLock(obj.Id);
            }
        }

        public string GetId(Document obj)
        {
            return obj == null ? "" : obj.Id;
        }

        public int GetTimeOut()
        {
            return 500;
        }

        public void Commit(Document obj)
        {
        }

        public void Remove(Document obj, DocumentItemCollection collection)
        {
        }

        public void Update(Document obj, DocumentItemCollection collection)
        {
        }

        public void Reset(Document obj)
        {
        }
    }
}
