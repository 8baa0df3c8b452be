using System;
using System.Devices;

namespace Alnotor.Licensing.LM
{
    /// <summary>
    /// Терминал, подключённый к компьютеру (ActiveSync / WMDC). Код устройства программа ZalvaVik
    /// записывает в реестр устройства: HKLM\SOFTWARE\Apps\Alnotor ZalvaVik, значение DeviceId.
    /// </summary>
    public class TerminalsManager
    {
        const string DEVICE_KEY = @"SOFTWARE\Apps\Alnotor ZalvaVik";
        const string DEVICE_ID_VALUE = "DeviceId";

        static TerminalsManager _instance;
        static readonly object _sync = new object();

        public static TerminalsManager Instance
        {
            get
            {
                lock (_sync)
                {
                    if (_instance == null)
                        _instance = new TerminalsManager();
                    return _instance;
                }
            }
        }

        public static void DisposeInstance()
        {
            lock (_sync)
            {
                _instance = null;
            }
        }

        RemoteDevice GetDevice()
        {
            return RemoteDeviceManager.Dflt.Devices.FirstConnectedDevice;
        }

        public bool IsAvailable()
        {
            return GetDevice() != null;
        }

        /// <summary>
        /// Код подключённого устройства; пустая строка, если программа на устройстве ещё не запускалась.
        /// </summary>
        public string GetDeviceCode()
        {
            RemoteDevice device = GetDevice();
            if (device == null)
                throw new InvalidOperationException("No mobile device is connected.");
            using (device)
            {
                RemoteDevice.DeviceRegistryKey key = device.DeviceRegistryLocalMachine.OpenSubKey(DEVICE_KEY);
                if (key == null)
                    return "";
                using (key)
                {
                    return Convert.ToString(key.GetValue(DEVICE_ID_VALUE, ""));
                }
            }
        }
    }
}
