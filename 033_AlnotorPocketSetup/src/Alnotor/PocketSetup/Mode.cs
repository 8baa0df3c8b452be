namespace Alnotor.PocketSetup
{
    /// <summary>
    /// How the installer was started: with an instance id, a configuration folder, a local
    /// server address, or with no argument (Common: the configurations beside the program). Unknown is
    /// taken as Folder.
    /// </summary>
    public enum Mode
    {
        AppId,
        Folder,
        LocalServer,
        Common,
        Standart,
        Unknown
    }
}
