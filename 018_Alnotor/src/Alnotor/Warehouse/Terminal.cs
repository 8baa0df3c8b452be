using System;
using System.Devices;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// A Windows CE/Mobile handheld docked through ActiveSync/WMDC (RAPI).
    /// </summary>
    public class Terminal : ITerminal
    {
        private RemoteDevice device;

        /// <summary>
        /// ActiveSync/WMDC has a docked device to connect to.
        /// </summary>
        public static bool CanConnect()
        {
            using (RemoteDevice d = RemoteDeviceManager.Dflt.Devices.FirstConnectedDevice)
                return d != null;
        }

        public bool Connected
        {
            get { return device != null; }
        }

        public void Connect()
        {
            if (device == null)
                device = RemoteDeviceManager.Dflt.Devices.FirstConnectedDevice;
            if (device == null)
                throw new InvalidOperationException("No device is connected.");
        }

        public void Disconnect()
        {
            if (device != null)
            {
                device.Dispose();
                device = null;
            }
        }

        public bool DeviceFileExists(string path)
        {
            Connect();
            return device.DeviceFileExists(path);
        }

        public void CreateDeviceDirectory(string path)
        {
            Connect();
            device.CreateDirectory(path);
        }

        public void CopyFileToDevice(string localFileName, string remoteFileName, bool overwrite)
        {
            Connect();
            device.CopyFileToDevice(localFileName, remoteFileName, overwrite);
        }
    }
}
