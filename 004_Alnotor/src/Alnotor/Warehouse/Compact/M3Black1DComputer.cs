/*
 * Describes the M3 Black 1D handheld to the MobileComputer base. It creates the barcode scanner at
 * construction, creates the Bluetooth adapter on first access, and builds a device ID from the
 * platform GUID. The IOCTL codes and the GetRawDeviceID and GetString helpers read raw HAL data
 * through KernelIoControl and turn zero-terminated buffers into text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alnotor.Warehouse.Compact;
using Microsoft.Win32;
using M3Core = Alnotor.Compact.Core.M3Black;

namespace Alnotor.Warehouse.Compact {
    public class M3Black1DComputer : MobileComputer {

        internal const int METHOD_BUFFERED = 0;
        internal const int FILE_ANY_ACCESS = 0;
        internal const int FILE_DEVICE_HAL = 0x00000101;

        /// <summary>
        /// Each code uses the Windows CE CTL_CODE layout. For example, 0x101 &lt;&lt; 16 is
        /// 0x01010000 and 4007 &lt;&lt; 2 is 0x3E9C, giving 0x01013E9C.
        /// </summary>
        internal static int IOCTL_GET_SERIAL_NUMBER = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((4007) << 2) | (METHOD_BUFFERED);
        internal static int IOCTL_GET_GUID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((4004) << 2) | (METHOD_BUFFERED);
        internal static int IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL) << 16) | ((FILE_ANY_ACCESS) << 14) | ((21) << 2) | (METHOD_BUFFERED);

        BluetoothInterface _bluetooth;

        M3Black1DScanner scanner;

        public override BluetoothInterface Bluetooth {
            // Created once, on the first read of this property.
            get { return _bluetooth ?? (_bluetooth = new M3Core.M3Bluetooth()); }
        }

        public M3Black1DComputer() {
            scanner = new M3Black1DScanner();
        }

        public override BarcodeScanner Scanner {
            get { return scanner; }
        }

        public override string GetDeviceId() {
            // Hyphens are removed from the GUID text before the prefix is added. Any exception is
            // logged and a localized placeholder is returned instead of throwing.
            try {
                SystemNet.SystemNet sys = new SystemNet.SystemNet();
                sys.GetDeviceInfo();
                string serialNumber = sys.GetGuid().Replace("-", "");
                string id = "M3-BLACK-" + serialNumber;
                return CleanupDeviceId(id);
            } catch (Exception exn) {
                Log.Write(LR.Get("Couldn't generate DeviceID"), exn);
                return LR.Get("DeviceID not generated");
            }
        }

        private static string GetString(byte[] bBuffer) {
            if (bBuffer.Length <= 1) {
                return "";
            }
            System.Text.Encoding encoding;
            int i = 0;
            // A zero second byte means UTF-16LE text, scanned in 2-byte units up to the first zero
            // unit; otherwise the buffer is read as ASCII up to the first zero byte. For {0x41, 0,
            // 0x42, 0, 0, 0}, i stops at 4 and the result is "AB".
            if (bBuffer[1] == 0) {
                for (i = 0; i < bBuffer.Length; i += 2) {
                    ushort c = BitConverter.ToUInt16(bBuffer, i);
                    if (c == 0)
                        break;
                }
                encoding = System.Text.Encoding.Unicode;
            } else {
                for (i = 0; i < bBuffer.Length; i++) {
                    if (bBuffer[i] == 0)
                        break;
                }
                encoding = System.Text.Encoding.ASCII;
            }
            return encoding.GetString(bBuffer, 0, i).Trim('\0').Trim();
        }

        private static byte[] GetRawDeviceID(int data) { return GetRawDeviceID(data, 0); }
        private static byte[] GetRawDeviceID(int data, uint resLength) {
            int dwOutCount = 0;
            const int inSize = 256;
            byte[] inArray = new byte[inSize];
            // Before the call, the first four bytes of the output buffer hold its size, 256.
            BitConverter.GetBytes(inSize).CopyTo(inArray, 0);

            if (NativeMethods.KernelIoControl((uint) data, null, 0, inArray, inSize, ref dwOutCount)) {
                // A resLength of 0 means copying the byte count the call reported; a nonzero value
                // fixes the length instead. Returns null when the call fails.
                int outLength = (int)(resLength == 0 ? dwOutCount : (int)resLength);
                byte[] outArray = new byte[outLength];
                Buffer.BlockCopy(inArray, 0, outArray, 0, outLength);
                return outArray;
            } else {
                return null;
            }
        }

        public override void Dispose() {
            base.Dispose();
            if (scanner != null) { scanner.Dispose(); }
        }
    }
}
