using System;
using System.Globalization;
using System.IO;

namespace Alnotor.Warehouse.Compact {
    /// <summary>
    /// Bluetooth-устройство (например мобильный принтер).
    /// </summary>
    public abstract class BluetoothDevice {
        protected string _strPrinterModel;

        public BluetoothDevice(string name, byte[] address) {
            Name = name;
            Address = address;
        }

        /// <summary>
        /// Устройство по адресу вида "[схема://]AA:BB:CC:DD:EE:FF". Address хранит байты
        /// в обратном порядке: Address[0] - последний байт записи.
        /// </summary>
        public BluetoothDevice(string url) {
            Name = url;
            string hex = url;
            int scheme = hex.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0) hex = hex.Substring(scheme + 3);
            hex = hex.Replace(":", "").Replace("-", "");
            if (hex.Length != 12) throw new ArgumentException("Bluetooth address: " + url);
            Address = new byte[6];
            for (int i = 0; i < 6; i++) {
                Address[5 - i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber);
            }
        }

        public string Name { get; private set; }

        public byte[] Address { get; private set; }

        public abstract Stream Connect();

        public abstract bool HardwareCheckConnection();
    }
}
