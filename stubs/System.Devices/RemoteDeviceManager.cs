// Stand-in for the desktop RAPI wrapper's RemoteDeviceManager (System.Devices), which finds the Windows CE /
// Windows Mobile device docked through ActiveSync or WMDC. Here a docked device is a folder on this machine,
// named by the environment variable RAPI_DEVICE (layout in RemoteDevice.cs); with the variable unset, or its
// folder missing, no device is connected.
using System.IO;

namespace System.Devices
{
    /// <summary>Finds the connected device and calls functions of a DLL on it.</summary>
    public class RemoteDeviceManager : IDisposable
    {
        /// <summary>Environment variable that names the folder of the docked device.</summary>
        internal const string DeviceFolderVariable = "RAPI_DEVICE";

        private readonly RemoteDeviceList devices = new RemoteDeviceList();

        private static RemoteDeviceManager dflt;

        /// <summary>The manager shared by the whole program (made by Initialize, or on first use).</summary>
        public static RemoteDeviceManager Dflt
        {
            get { return dflt ?? (dflt = new RemoteDeviceManager()); }
        }

        /// <summary>Starts the shared manager.</summary>
        public static void Initialize()
        {
            dflt = new RemoteDeviceManager();
        }

        /// <summary>The devices known to ActiveSync/WMDC.</summary>
        public RemoteDeviceList Devices
        {
            get { return devices; }
        }

        /// <summary>
        /// Calls <paramref name="functionName"/> of <paramref name="dllPath"/> on the first connected device
        /// (CeRapiInvoke): the device must hold the DLL; the call is written to the device's Processes.log.
        /// </summary>
        public void Invoke(string dllPath, string functionName, byte[] input, out IntPtr output)
        {
            RemoteDevice device = devices.FirstConnectedDevice;
            if (device == null)
                throw new RapiException(RapiException.ERROR_DEVICE_NOT_CONNECTED, "No device is connected.");
            using (device)
                device.Invoke(dllPath, functionName, input);
            output = IntPtr.Zero;
        }

        public void Dispose()
        {
        }

        /// <summary>The devices known to ActiveSync/WMDC: at most the one folder named by RAPI_DEVICE.</summary>
        public class RemoteDeviceList
        {
            /// <summary>The first connected device, or null when none is docked.</summary>
            public RemoteDevice FirstConnectedDevice
            {
                get
                {
                    string folder = Environment.GetEnvironmentVariable(DeviceFolderVariable);
                    if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                        return null;
                    return new RemoteDevice(Path.GetFullPath(folder));
                }
            }
        }
    }
}
