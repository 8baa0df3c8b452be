namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Режим работы базы.
    /// </summary>
    public enum AppInstanceMode
    {
        Local,
        Server,
        RemoteServer,
        RemoteClient,
        StandAlone,
        Direct,
        Proxy,
        ProgressFile
    }
}
