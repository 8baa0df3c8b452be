using System.Collections.Generic;
using System.IO;
using System.Threading;
using Alnotor.Warehouse.Compact;

namespace Microsoft.WindowsMobile.SharedSource.Bluetooth
{
    /// <summary>
    /// Bluetooth стека Microsoft (общий для устройств без своего SDK Bluetooth).
    /// Радиомодуль включён, если в системе есть Bluetooth-адаптер (/sys/class/bluetooth на этой машине).
    /// </summary>
    public class BluetoothInterface : Alnotor.Warehouse.Compact.BluetoothInterface
    {
        private const string AdaptersPath = "/sys/class/bluetooth";

        private bool _enabled;

        public override bool Enabled
        {
            get { return _enabled; }
        }

        public override bool Enable()
        {
            _enabled = Directory.Exists(AdaptersPath) && Directory.GetFileSystemEntries(AdaptersPath).Length > 0;
            return _enabled;
        }

        public override bool Disable()
        {
            _enabled = false;
            return _enabled;
        }

        /// <summary>
        /// Поиск устройств: без радиомодуля устройств нет
        /// </summary>
        protected override List<BluetoothDevice> DiscoverDevices(int maxDevices, BluetoothDiscoveryCallback onDeviceFound, WaitHandle stopEvent)
        {
            Enable();
            return new List<BluetoothDevice>();
        }
    }
}
