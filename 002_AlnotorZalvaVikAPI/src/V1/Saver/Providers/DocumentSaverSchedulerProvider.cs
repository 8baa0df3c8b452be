/*
 * Saves documents for ObjectSaveScheduler. BeginUpdate and Update put the document in its updating
 * state, and Update merges incoming items into DeclaredItems by Uid. Commit validates the document
 * and writes it to storage, and EndUpdate clears the updating state. Removing items is not
 * supported and Reset does nothing.
 */
using System;
using System.Linq;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Saver.Providers
{
    class DocumentSaverSchedulerProvider : IObjectSaverSchedulerProvider<Document, DocumentItemCollection>
    {
        public void BeginUpdate(Document document, bool overwrite, int timeout)
        {
            document.SetUpdatingState(true);
        }

        private static void CheckExpandable(Document document)
        {
            // Runs the expandable check on each current item before saving; any exception stops
            // the save.
            foreach (DocumentItem item in document.CurrentItems)
            {
                ExpandableChecker<DocumentItem>.Check(item);
            }
        }

        public void Commit(Document document)
        {
            try
            {
                CheckExpandable(document);
                StorageManager.Instance.DocumentStorage.SetDocumentsInternal(new Document[] { document }, false, null);
            }
            catch (Exception ex)
            {
                // The error is logged with the document id and rethrown, so the failure reaches
                // the scheduler's caller or its timer loop.
                Log.Write("DocumentSaveScheduler fail to save Doc -" + document?.Id, ex);
                throw;
            }
        }

        public void EndUpdate(Document document, bool overwrite)
        {
            document.SetUpdatingState(false);
        }

        public string GetId(Document document)
        {
            return document == null ? "" : document.Id;
        }

        public int GetTimeOut()
        {
            return 30000;
        }

        public void Remove(Document document, DocumentItemCollection collection)
        {
            throw new NotSupportedException();
        }

        public void Reset(Document document)
        {
        }

        public void Update(Document document, DocumentItemCollection collection)
        {
            document.SetUpdatingState(true);
            // Items are matched by Uid. A new Uid is appended; a known one is replaced by the
            // incoming item. If the incoming item is also among CurrentItems, the old one is first
            // deleted from the document. Example: incoming A and B with only A known leave the
            // list ending in the new A, then B.
            foreach (DocumentItem item in collection)
            {
                DocumentItem documentItem = document.DeclaredItems.FirstOrDefault(x => x.Uid == item.Uid);
                if (documentItem == null)
                {
                    document.DeclaredItems.Add(item);
                    continue;
                }
                if (document.CurrentItems.Contains(item))
                {
                    document.DeleteItem(documentItem);
                    document.DeclaredItems.Remove(documentItem);
                }
                else
                {
                    document.DeclaredItems.Remove(documentItem);
                }
                document.DeclaredItems.Add(item);
            }
            // Checks and recomputes the document fields once, after all items are merged.
            DocumentStorage.SimpleCheckDocuments(new Document[] { document });
            DocumentStorage.ProcessDocumentFields(new Document[] { document });
            document.SetUpdatingState(true);
        }
    }
}
