namespace Alnotor.ZalvaVik.ServerAdmin {
    /// <summary>
    /// Состояние службы главного сервера.
    /// </summary>
    public enum LocalServerStatus {
        NotInstalled,
        Started,
        Stoped,
        WebServiceError
    }
}
