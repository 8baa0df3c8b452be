/*
 * Adapts the native Bluetooth stack to the BluetoothInterface base. It opens and closes the stack,
 * runs device inquiry, and builds InternalBluetoothDevice objects that share this instance's
 * native stack object. Its static helpers measure, convert and compare the raw name and address
 * buffers that InternalBluetoothDevice also uses. connectedDevice is static, so a single value is
 * shared across instances and read by InternalBluetoothDevice.Connect.
 */
using System;
using System.Collections.Generic;
using Alnotor.Warehouse.Compact;
using Alnotor.Barcoding;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using SystemNet;

namespace Alnotor.Compact.Core.M3Black {
    public class M3Bluetooth : BluetoothInterface, IDisposable {

        const int BT_SPP_SERVICE = 3;

        BluetoothNet.BlueToothNet Bluetooth;
        bool enabled;
        /// <summary>
        /// Disposed by InternalBluetoothDevice.Connect before that method opens a new connection.
        /// </summary>
        internal static InternalBluetoothDevice connectedDevice = null;

        public M3Bluetooth() {
            Bluetooth = new BluetoothNet.BlueToothNet();
        }

        public override bool Enabled {
            get { return enabled; }
        }

        public override bool Enable() {
            // Opens the stack only while not enabled; a failed Open leaves enabled false, so the
            // next call tries again.
            if (!enabled) enabled = Bluetooth.Open();
            return enabled;
        }

        public override bool Disable() {
            // Returns false in every case, because enabled is cleared whenever the stack was open.
            if (enabled) { Bluetooth.Close(); enabled = false; }
            return enabled;
        }

        public override BluetoothDevice GetDevice(string url) {
            // A device the base already knows for this url takes precedence. Otherwise a new
            // device is built from the url, and this method does not record it anywhere.
            BluetoothDevice device = base.GetDevice(url);
            if (device == null) {
                device = new InternalBluetoothDevice(url, Bluetooth);
            }
            return device;
        }

        /// <summary>
        /// Length of a zero-terminated byte buffer: the index of the first zero byte, or the full
        /// length if there is none. For {0x41, 0x42, 0, 0} it returns 2; an empty array returns 0.
        /// </summary>
        internal static int GetByteLength(Byte[] btByteArray) {
            int nLen = btByteArray.Length;
            for (int i = 0; i < btByteArray.Length; i++) {
                if (btByteArray[i] == 0) {
                    nLen = i;
                    break;
                }
            }
            return nLen;
        }

        internal static byte[] BD_ADDR_t_ToArray(ref BluetoothNet.BlueToothNet.BD_ADDR_t value) {
            // Eight bytes with BD_ADDR0 first; the last two are always zero.
            byte[] result = new byte[8];
            result[0] = value.BD_ADDR0;
            result[1] = value.BD_ADDR1;
            result[2] = value.BD_ADDR2;
            result[3] = value.BD_ADDR3;
            result[4] = value.BD_ADDR4;
            result[5] = value.BD_ADDR5;
            result[6] = 0;
            result[7] = 0;
            return result;
        }

        internal static bool CompareBD_ADDR(ref BluetoothNet.BlueToothNet.BD_ADDR_t value, ref BluetoothNet.BlueToothNet.BD_ADDR_t value2) {
            bool result;
            // True only when all six address bytes are equal.
            result = (value.BD_ADDR0 == value2.BD_ADDR0) &&
                (value.BD_ADDR1 == value2.BD_ADDR1) &&
                (value.BD_ADDR2 == value2.BD_ADDR2) &&
                (value.BD_ADDR3 == value2.BD_ADDR3) &&
                (value.BD_ADDR4 == value2.BD_ADDR4) &&
                (value.BD_ADDR5 == value2.BD_ADDR5);
            return result;
        }

        /// <summary>
        /// Runs one inquiry and returns the devices found. Any exception is logged and the list
        /// built so far is returned.
        /// </summary>
        protected override List<BluetoothDevice> DiscoverDevices(int maxDevices, BluetoothDiscoveryCallback onDeviceFound, WaitHandle stopEvent) {
            // enable Bluetooth manager
            Enable();
            List<BluetoothDevice> result = new List<BluetoothDevice>();
            // Returns an empty list when the stack cannot be opened.
            if (!enabled) return result;

            try {
                IntPtr hFind = new IntPtr();
                BluetoothNet.BlueToothNet.BT_Device_Info_t pDeviceInfoBuffer = new BluetoothNet.BlueToothNet.BT_Device_Info_t();

                BluetoothNet.BlueToothNet.BT_Device_Query_Ex_t Query = new BluetoothNet.BlueToothNet.BT_Device_Query_Ex_t();
                BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t ConnectionInfo = new BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t();

                ConnectionInfo.Size = (ushort) Marshal.SizeOf(typeof(BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t));
                ConnectionInfo.ProfileType = BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SERIAL_PORT_TYPE;
                Query.Size = (ushort)Marshal.SizeOf(typeof(BluetoothNet.BlueToothNet.BT_Device_Query_Ex_t));
                Query.DeviceAttributes = 32768;
                // ProfileType was set to serial port just above, so this always selects
                // BT_LEGACY_DEVICE.
                Query.DeviceType = ConnectionInfo.ProfileType == BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SERIAL_PORT_TYPE ? BluetoothNet.BlueToothNet.BT_DeviceType_t.BT_LEGACY_DEVICE : BluetoothNet.BlueToothNet.BT_DeviceType_t.BT_ALL_DEVICES;
                Query.InquiryTimeout = unchecked((ushort) 10);
                int rc = Bluetooth.FindFirstDeviceEx(ref hFind, ref pDeviceInfoBuffer, ref Query);
                if (rc == 1) {
                    do {
                        String strName = String.Format("{0:G}", ASCIIEncoding.Default.GetString(pDeviceInfoBuffer.Name, 0, GetByteLength(pDeviceInfoBuffer.Name)));
                        String strRemoteBTA = String.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", pDeviceInfoBuffer.BD_ADDR.BD_ADDR5,
                            pDeviceInfoBuffer.BD_ADDR.BD_ADDR4, pDeviceInfoBuffer.BD_ADDR.BD_ADDR3, pDeviceInfoBuffer.BD_ADDR.BD_ADDR2,
                            pDeviceInfoBuffer.BD_ADDR.BD_ADDR1, pDeviceInfoBuffer.BD_ADDR.BD_ADDR0);

                        InternalBluetoothDevice deviceInfo = new InternalBluetoothDevice(strName, pDeviceInfoBuffer.BD_ADDR, Bluetooth);
                        if (onDeviceFound != null) { onDeviceFound(deviceInfo); }
                        result.Add(deviceInfo);
                        // The current device has already been reported and added at this point.
                        // Stops once maxDevices entries exist when maxDevices is positive (0 or
                        // less means no limit), or when stopEvent is signaled; WaitOne(0) only
                        // polls and does not block.
                        if ((maxDevices > 0 && result.Count >= maxDevices) || (stopEvent != null && stopEvent.WaitOne(0, false))) {
                            break;
                        }
                        rc = Bluetooth.FindNextDevice(hFind, ref pDeviceInfoBuffer);
                    } while (rc == 1);

                }
                // Runs whether or not the first lookup succeeded.
                Bluetooth.FindDeviceClose(hFind);
            } catch (Exception exn) {
                Log.Write("M3Black.InternalBluetooth.DiscoverDevices", exn);
            }
            return result;
        }


        public void Dispose() {
            
        }


    }
}
