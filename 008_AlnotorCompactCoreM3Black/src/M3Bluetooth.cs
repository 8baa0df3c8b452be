/*
 * Adapts the BlueToothNet stack to the warehouse Bluetooth interface by opening and closing the
 * stack, building InternalBluetoothDevice objects from a URL or from a device inquiry, and
 * supplying the byte helpers those devices use. Every device made here is handed the single
 * BlueToothNet instance this object owns. DiscoverDevices calls Enable itself, so callers need not
 * open the stack first. The static connectedDevice is read by a device's Connect, which disposes
 * it before opening a new link.
 */
using System;
using System.Collections.Generic;
using Alnotor.Warehouse.Compact;

using System.Runtime.InteropServices;

namespace Alnotor.Compact.Core.M3Black {
    public class M3Bluetooth : Alnotor.Warehouse.Compact.BluetoothInterface, System.IDisposable {
        private const int BT_SPP_SERVICE = 0x00000003;

        private BluetoothNet.BlueToothNet Bluetooth;

        /// <summary>
        /// Tracks whether Open succeeded, so Enable and Disable never call Open or Close twice in a
        /// row.
        /// </summary>
        private bool enabled = false;
        internal static InternalBluetoothDevice connectedDevice = null;

        public M3Bluetooth() {
            Bluetooth = new BluetoothNet.BlueToothNet();
        }

        public override bool Enabled {
            get {
                return enabled;
            }
        }

        public override bool Enable() {
            if (!enabled) {
                // enabled takes Open's result, so a failed open leaves it false and a later Enable
                // tries again.
                enabled = Bluetooth.Open();
            }
            return enabled;
        }

        public override bool Disable() {
            if (enabled) {
                Bluetooth.Close();
                enabled = false;
            }
            // Always returns false here, since enabled ends false on both paths.
            return enabled;
        }

        public override BluetoothDevice GetDevice(string url) {
            // Falls back to a new device that reads its address from the url when the base lookup
            // returns null.
            BluetoothDevice connection = base.GetDevice(url);
            if (connection == null) {
                connection = new InternalBluetoothDevice(url, Bluetooth);
            }
            return connection;
        }

        /// <summary>
        /// Returns the index of the first zero byte, which is the length of a zero-terminated name.
        /// For example, {0x41, 0x42, 0, 0x43} gives 2, an array with no zero gives its full length,
        /// and an empty array gives 0.
        /// </summary>
        internal static int GetByteLength(byte[] btByteArray) {
            int index = btByteArray.Length;
            for (int i = 0; i < btByteArray.Length; i++) {
                if (btByteArray[i] == 0) {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Copies the six address bytes in the same order and pads bytes 6 and 7 with zero, giving
        /// the 8-byte form the base device expects.
        /// </summary>
        internal static byte[] BD_ADDR_t_ToArray(ref BluetoothNet.BlueToothNet.BD_ADDR_t value) {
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

        /// <summary>
        /// True only when all six address bytes match.
        /// </summary>
        internal static bool CompareBD_ADDR(ref BluetoothNet.BlueToothNet.BD_ADDR_t value, ref BluetoothNet.BlueToothNet.BD_ADDR_t value2) {
            bool result = value.BD_ADDR0 == value2.BD_ADDR0 &&
                value.BD_ADDR1 == value2.BD_ADDR1 &&
                value.BD_ADDR2 == value2.BD_ADDR2 &&
                value.BD_ADDR3 == value2.BD_ADDR3 &&
                value.BD_ADDR4 == value2.BD_ADDR4 &&
                value.BD_ADDR5 == value2.BD_ADDR5;

            return result;
        }

        protected override List<BluetoothDevice> DiscoverDevices(int maxDevices, BluetoothDiscoveryCallback onDeviceFound, System.Threading.WaitHandle stopEvent) {
                Enable();
                List<BluetoothDevice> list = new List<BluetoothDevice>();

                // If the stack cannot be opened, the result is an empty list and no exception is
                // thrown.
                if (!enabled) {
                    return list;
                }

                try {
                    IntPtr iDiscoveryHandle;

                    iDiscoveryHandle = new IntPtr();

                    //* Create the structure for storing the device information.
                    BluetoothNet.BlueToothNet.BT_Device_Info_t btDeviceInformation;

                    btDeviceInformation = new BluetoothNet.BlueToothNet.BT_Device_Info_t();

                    //* Create the structure for storing the device query information.
                    BluetoothNet.BlueToothNet.BT_Device_Query_Ex_t btDeviceQuery;

                    btDeviceQuery = new BluetoothNet.BlueToothNet.BT_Device_Query_Ex_t();

                    string strName;

                    //* Create the structure for storing the connection information.
                    BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t m_ConnectionInfo;
                    m_ConnectionInfo = new BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t();
                    m_ConnectionInfo.Size = (ushort)Marshal.SizeOf(typeof(BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t));
                    m_ConnectionInfo.ProfileType = BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SPP_PROFILE_TYPE;

                    //* Initialize the device query structure.
                    btDeviceQuery.Size = (ushort)Marshal.SizeOf(typeof(BluetoothNet.BlueToothNet.BT_Device_Query_Ex_t));
                    btDeviceQuery.DeviceAttributes = 32768;
                    // ProfileType was just set to SPP, so this always selects classic devices.
                    btDeviceQuery.DeviceType = m_ConnectionInfo.ProfileType == BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SPP_PROFILE_TYPE ? BluetoothNet.BlueToothNet.BT_DeviceType_t.BT_CLASSIC_DEVICE_TYPE : BluetoothNet.BlueToothNet.BT_DeviceType_t.BT_LOW_ENERGY_DEVICE_TYPE;
                    btDeviceQuery.InquiryTimeout = 10;

                    //* Initiate a device discovery.
                    int iResult = Bluetooth.FindFirstDeviceEx(ref iDiscoveryHandle, ref btDeviceInformation, ref btDeviceQuery);
                    // A result of 1 means a device was returned, and the loop keeps going while
                    // FindNextDevice also returns 1.
                    if (1 == iResult) {
                        //* Loop through all the found devices.
                        do {
                            //* Return the friendly name of the device.
                            strName = string.Format("{0:G}", System.Text.Encoding.Default.GetString(btDeviceInformation.Name, 0, GetByteLength(btDeviceInformation.Name)));

                            // Formats the address as colon-separated hex with BD_ADDR5 first, the
                            // reverse of the struct's field order.
                            string strTemp = string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", btDeviceInformation.BD_ADDR.BD_ADDR5, btDeviceInformation.BD_ADDR.BD_ADDR4, btDeviceInformation.BD_ADDR.BD_ADDR3, btDeviceInformation.BD_ADDR.BD_ADDR2, btDeviceInformation.BD_ADDR.BD_ADDR1, btDeviceInformation.BD_ADDR.BD_ADDR0);

                            InternalBluetoothDevice device = new InternalBluetoothDevice(strName, btDeviceInformation.BD_ADDR, Bluetooth);

                            if (onDeviceFound != null) {
                                onDeviceFound.Invoke(device);
                            }

                            list.Add(device);

                            // Stops once maxDevices is reached when it is positive (3 stops after
                            // the third device, 0 means no limit) or when stopEvent is signalled.
                            // WaitOne(0, false) only polls the event and does not block.
                            if ((maxDevices > 0 && list.Count >= maxDevices) || (stopEvent != null && stopEvent.WaitOne(0, false))) {
                                break;
                            }

                            iResult = Bluetooth.FindNextDevice(iDiscoveryHandle, ref btDeviceInformation);
                        }
                        while (1 == iResult);
                    }
                    //* Close the device discovery process.
                    Bluetooth.FindDeviceClose(iDiscoveryHandle);
                } catch (System.Exception err) {
                    // Any exception is logged, and the devices collected before it are still
                    // returned.
                    Log.Write("M3Black.InternalBluetooth.DiscoverDevices", err);
                }
                return list;
            }

        /// <summary>
        /// Releases nothing, because the stack is closed only through Disable.
        /// </summary>
        public new void Dispose() {
        }
    }
}
