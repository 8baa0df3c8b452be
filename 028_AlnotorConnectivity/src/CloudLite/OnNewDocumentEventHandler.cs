namespace Alnotor.Connectivity.CloudLite
{
    public delegate void OnNewDocumentEventHandler(object sender, OnNewDocumentEventArgs ea);
}
