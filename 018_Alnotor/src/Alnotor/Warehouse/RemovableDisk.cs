using System;
using System.IO;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// A handheld mounted as a removable disk whose root holds the client's ZalvaVik folder.
    /// </summary>
    public class RemovableDisk : ITerminal
    {
        private const string ClientFolder = "ZalvaVik";

        private string root;

        static string FindDisk()
        {
            return DriveInfo.GetDrives()
                .Where(d => d.DriveType == DriveType.Removable && d.IsReady)
                .Select(d => d.RootDirectory.FullName)
                .FirstOrDefault(r => Directory.Exists(Path.Combine(r, ClientFolder)));
        }

        /// <param name="withClient">only a disk with the client's folder counts (a disk has no other mark)</param>
        public static bool DiskWithZalvaVikConnected(bool withClient)
        {
            return FindDisk() != null;
        }

        public bool Connected
        {
            get { return root != null; }
        }

        public void Connect()
        {
            root = FindDisk();
            if (root == null)
                throw new IOException("No removable disk with the ZalvaVik folder is connected.");
        }

        public void Disconnect()
        {
            root = null;
        }

        string Local(string path)
        {
            Connect();
            return Path.Combine(root, path.TrimStart('\\', '/').Replace('\\', Path.DirectorySeparatorChar));
        }

        public bool DeviceFileExists(string path)
        {
            return File.Exists(Local(path));
        }

        public void CreateDeviceDirectory(string path)
        {
            Directory.CreateDirectory(Local(path));
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite)
        {
            File.Copy(localFileName, Local(remoteFileName), overwrite);
        }
    }
}
