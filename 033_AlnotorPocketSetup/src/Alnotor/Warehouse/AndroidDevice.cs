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

        public string GetZalvaVikPath()
        {
            return Manager.GetZalvaVikPath();
        }

        public bool DeviceDirectoryExists(string path)
        {
            return Manager.DeviceDirectoryExists(path);
        }

        public bool DeviceFileExists(string path)
        {
            return Manager.DeviceFileExists(path);
        }

        public void CreateDeviceDirectory(string path)
        {
            Manager.CreateDeviceDirectory(path);
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite)
        {
            Manager.CopyFileToDevice(localFileName, remoteFileName, overwrite);
        }
    }
}
