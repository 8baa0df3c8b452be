using System;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Устройства (терминалы) базы (файл devices.json)
    /// </summary>
    public static class DeviceStorage
    {
        private const string FileName = "devices.json";
        private static DeviceInfoCollection _devices;
        private static StorageManager _loadedFor;

        public static DeviceInfoCollection Devices
        {
            get
            {
                if (_devices == null || _loadedFor != StorageManager.Instance)
                {
                    _devices = StorageManager.ReadFile<DeviceInfoCollection>(FileName) ?? new DeviceInfoCollection();
                    _loadedFor = StorageManager.Instance;
                }
                return _devices;
            }
        }

        /// <summary>
        /// Добавляет устройство или обновляет известное
        /// </summary>
        public static void Register(DeviceInfo device)
        {
            var old = Devices.FindByDeviceId(device.DeviceId);
            if (old != null)
                Devices[Devices.IndexOf(old)] = device;
            else
                Devices.Add(device);
        }

        public static void Unregister(string deviceId)
        {
            Devices.RemoveAll(d => string.Equals(d.DeviceId, deviceId, StringComparison.OrdinalIgnoreCase));
        }

        public static void Persist()
        {
            StorageManager.WriteFile(FileName, Devices);
        }
    }
}
