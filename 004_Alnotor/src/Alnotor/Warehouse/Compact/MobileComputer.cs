using System;
using System.Text;

namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Мобильный компьютер (ТСД): сканер, Bluetooth и код устройства. Каждый адаптер устройства
    /// наследует этот класс; CommonDevice выбирает адаптер.
    /// </summary>
    public abstract class MobileComputer : IDisposable {

        public abstract BarcodeScanner Scanner { get; }

        /// <summary>
        /// Bluetooth устройства, null если его нет
        /// </summary>
        public virtual BluetoothInterface Bluetooth {
            get { return null; }
        }

        /// <summary>
        /// Код устройства (для лицензии)
        /// </summary>
        public abstract string GetDeviceId();

        protected virtual string GetDefaultDeviceName() {
            return string.Empty;
        }

        /// <summary>
        /// Оставляет в коде устройства только латинские буквы, цифры и '-', в верхнем регистре
        /// </summary>
        protected static string CleanupDeviceId(string deviceId) {
            if (deviceId == null) return null;
            StringBuilder sb = new StringBuilder(deviceId.Length);
            foreach (char ch in deviceId.ToUpperInvariant()) {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || ch == '-') {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        public virtual void Dispose() { }
    }
}
