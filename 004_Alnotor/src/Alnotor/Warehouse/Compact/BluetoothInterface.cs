using System.Collections.Generic;
using System.Threading;

namespace Alnotor.Warehouse.Compact {
    public delegate void BluetoothDiscoveryCallback(BluetoothDevice device);

    /// <summary>
    /// Bluetooth устройства: поиск устройств и подключение к ним.
    /// </summary>
    public abstract class BluetoothInterface {
        /// <summary>
        /// Есть открытое подключение к Bluetooth-устройству
        /// </summary>
        public static bool haveActiveConnection;

        public virtual bool Enabled {
            get { return false; }
        }

        /// <summary>
        /// Включает Bluetooth; возвращает, включён ли он
        /// </summary>
        public virtual bool Enable() {
            return Enabled;
        }

        /// <summary>
        /// Выключает Bluetooth; возвращает, включён ли он
        /// </summary>
        public virtual bool Disable() {
            return Enabled;
        }

        /// <summary>
        /// Устройство по адресу; null, если базовый класс его не знает
        /// </summary>
        public virtual BluetoothDevice GetDevice(string url) {
            return null;
        }

        protected abstract List<BluetoothDevice> DiscoverDevices(int maxDevices, BluetoothDiscoveryCallback onDeviceFound, WaitHandle stopEvent);
    }
}
