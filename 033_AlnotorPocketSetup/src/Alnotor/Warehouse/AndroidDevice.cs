using System;
using System.IO;
using Alnotor.Infrastructure;
using Alnotor.PocketSetup;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// An Android terminal on adb: a terminal over AndroidDeviceAdbManager, with adb.exe and
    /// aapt.exe taken from the program's folder.
    /// </summary>
    public class AndroidDevice : ITerminal
    {
        private readonly AppInstance appInstance;
        private AndroidDeviceAdbManager manager;

        public AndroidDevice()
        {
        }

        public AndroidDevice(AppInstance appInstance)
        {
            this.appInstance = appInstance;
        }

        private static string ToolPath(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        private AndroidDeviceAdbManager Manager
        {
            get
            {
                Connect();
                return manager;
            }
        }

        public bool Connected
        {
            get { return manager != null && manager.Connected; }
        }

        public void Connect()
        {
            if (manager == null)
                manager = new AndroidDeviceAdbManager(ToolPath("adb.exe"), ToolPath("aapt.exe"));
        }

        public void Disconnect()
        {
            if (manager != null)
            {
                manager.Dispose();
                manager = null;
            }
        }

        /// <summary>
        /// True when adb sees a device. Errors (no adb program) count as no device.
        /// </summary>
        public bool IsAndroidDeviceConnected()
        {
            try
            {
                Connect();
                return Connected;
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        /// <summary>
        /// True when a device is connected and the client's folder exists on it.
        /// </summary>
        public bool DeviceWithZalvaVikConnected()
        {
            return IsAndroidDeviceConnected() && !string.IsNullOrEmpty(Manager.GetZalvaVikPath());
        }

        /// <summary>
        /// Device paths are given and taken in a docked terminal's form (\sdcard\ZalvaVikv3), which the installer
        /// builds on with Path.Combine and checks for a leading backslash; adb gets them with '/'.
        /// </summary>
        private static string AdbPath(string path)
        {
            return path == null ? null : path.Replace('\\', '/');
        }

        public string GetZalvaVikPath()
        {
            string path = Manager.GetZalvaVikPath();
            return path == null ? null : path.Replace('/', '\\');
        }

        public bool DeviceDirectoryExists(string path)
        {
            return Manager.DeviceDirectoryExists(AdbPath(path));
        }

        public bool DeviceFileExists(string path)
        {
            return Manager.DeviceFileExists(AdbPath(path));
        }

        public void CreateDeviceDirectory(string path)
        {
            Manager.CreateDeviceDirectory(AdbPath(path));
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite)
        {
            Manager.CopyFileToDevice(localFileName, AdbPath(remoteFileName), overwrite);
        }
    }
}
