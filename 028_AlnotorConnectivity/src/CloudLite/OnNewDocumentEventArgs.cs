/*
 * Carries a result flag and action session for handlers of OnNewDocument, raised via
 * FireNewDocuments.
 */
using System;
using Alnotor.Warehouse;

namespace Alnotor.Connectivity.CloudLite
{
    public class OnNewDocumentEventArgs : EventArgs
    {
        public bool Result { get; set; }
        public ActionSession Session { get; set; }
        public OnNewDocumentEventArgs()
        {
        }
    }  
}
