namespace Alnotor.Warehouse
{
    /// <summary>
    /// A handheld terminal the desktop exchanges files with.
    /// </summary>
    public interface ITerminal
    {
        bool Connected { get; }

        void Connect();

        void Disconnect();

        bool DeviceFileExists(string path);

        void CreateDeviceDirectory(string path);

        void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite);
    }
}
