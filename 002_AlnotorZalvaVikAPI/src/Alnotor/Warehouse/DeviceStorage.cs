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

        public static void Persist()
        {
            StorageManager.WriteFile(FileName, Devices);
        }
    }
}
