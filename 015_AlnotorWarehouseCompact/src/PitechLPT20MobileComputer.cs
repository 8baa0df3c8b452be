/*
 * Adapts the application's mobile-computer abstraction to two handheld models, which it recognizes
 * from the OEM info string. It exposes a barcode scanner and a Bluetooth interface, each created
 * on first use, and a cached device ID. The constructor identifies the model and refuses unknown
 * hardware. On the LPT80 it also saves the current keyboard repeat rate from the current-user
 * registry and sets it to 0, and Dispose writes the saved value back. The device ID joins a fixed
 * prefix, the model name and the hex of the hardware UUID bytes from offset 8 onward, read through
 * a kernel I/O control call.
 */
using System;
using System.Text;

namespace Alnotor.Warehouse.Compact
{
    public class PitechLPT20MobileComputer : MobileComputer
    {
        /// <summary>
        /// Model names returned by _getDeviceModel. The LPT80 name also turns on the key-repeat
        /// handling in the constructor, and either name becomes part of the device ID.
        /// </summary>
        private const string LPT20_DEVICE_NAME = "LPT20";
        private const string LPT80_DEVICE_NAME = "LPT80";

        /// <summary>
        /// Size of the buffer passed to the UUID control call; only the bytes from offset 8 onward
        /// reach the device ID.
        /// </summary>
        private const int UUID_BUF_SIZE = 16;

        // Key press repeat rate
        private const string KEY_REPEATING_PATH = @"ControlPanel\Keybd";
        private const string KEY_REPEATING_REPEAT_RATE = "RepeatRate";

        /// <summary>
        /// Set once in the constructor and never empty afterwards, because an empty result throws
        /// there.
        /// </summary>
        private string _deviceModelName;

        // hide parent member
        private new PitechLPT20BarcodeScanner _scanner;

        private BluetoothInterface _bluetooth;
        /// <summary>
        /// Stays null until GetDeviceId succeeds, so a failed attempt is retried on the next call.
        /// </summary>
        private string _strDeviceId;

        // key repeat rate is reduced on LPT80
        private int _savedKeyRepeatingRate = -1;

        /// <summary>
        /// Throws when the OEM string matches neither model, so no instance exists on unsupported
        /// hardware.
        /// </summary>
        public PitechLPT20MobileComputer()
        {
            _deviceModelName = _getDeviceModel();
            if (string.IsNullOrEmpty(_deviceModelName))
            {
                throw new Exception(LR.Get("the device is not supported"));
            }

            // Only the LPT80 has its repeat rate changed. If reading the old rate fails, -1 is
            // stored, and Dispose then skips the restore.
            if (_deviceModelName == LPT80_DEVICE_NAME)
            {
                // store original value
                _savedKeyRepeatingRate = GetKeyrepeaptingRate();
                // reduce key repeat rate
                SetKeyrepeaptingRate(0);
            }
        }

        public override void Dispose()
        {
            // A value of -1 means there is nothing to restore: the device is an LPT20, the read
            // failed, or Dispose already ran. Resetting the field to -1 makes a second Dispose
            // skip the registry write.
            if (_savedKeyRepeatingRate >= 0)
            {
                // restore initial value
                SetKeyrepeaptingRate(_savedKeyRepeatingRate);
                _savedKeyRepeatingRate = -1;
            }

            base.Dispose();
        }

        #region MobileComputer impetions
        public override BarcodeScanner Scanner
        {
            get
            {
                // Created on the first access and reused afterwards. The field has the concrete
                // scanner type and hides the base member.
                if (_scanner == null)
                {
                    _scanner = new PitechLPT20BarcodeScanner();
                }
                return _scanner;
            }
        }

        public override BluetoothInterface Bluetooth
        {
            get
            {
                // Created on the first access and reused by later calls.
                if (_bluetooth == null)
                {
                    _bluetooth = new Microsoft.WindowsMobile.SharedSource.Bluetooth.BluetoothInterface();
                }
                return _bluetooth;
            }
        }
        #endregion

        #region device model info helpers

        private string _getDeviceModel()
        {
            string modelName = "";
            // Asks the system for the OEM info string with a 256-character limit. If the call
            // fails, returning "" makes the constructor reject the device.
            if(!NativeMethods.SystemParametersInfoString(
                NativeMethods.SPI.GETOEMINFO, 
                256, 
                out modelName))
            {
                return "";
            }
            // Only these exact strings are accepted; any other string, even a close variant,
            // yields "" and the constructor throws.
            switch(modelName)
            {
                case "HHT": return LPT20_DEVICE_NAME;
                case "Freescale i.MX25 3DS": return LPT80_DEVICE_NAME;
            }
            return "";
        }
        #endregion

        #region device ID methods
        public override string GetDeviceId()
        {
            // A cached ID is returned without another kernel call.
            if (!string.IsNullOrEmpty(_strDeviceId))
            {
                return _strDeviceId;
            }

            try
            {
                // Example: model LPT20 with UUID bytes 8 to 15 equal to 0A,0B,0C,0D,0E,0F,10,11
                // gives "PITECH-LPT20-0A0B0C0D0E0F1011".
                _strDeviceId = "PITECH-" + _deviceModelName + "-" 
                    + GetHALUUID();
                return _strDeviceId;
            }
            catch (System.Exception ex)
            {
                Alnotor.Log.Write("GetDeviceId failed", ex);
                // The returned string here is an error message rather than an ID, and it is not
                // cached.
                return Alnotor.LR.Get("Error when receiving the code:") + ex.Message;
            }
        }


        private string GetHALUUID()
        {
            byte[] recvBuf = new byte[UUID_BUF_SIZE];
            // Passed in as the buffer size; the call sets it to the number of bytes it filled.
            int bytesReturned = recvBuf.Length;

            if(!NativeMethods.KernelIoControl( 
                NativeMethods.IOCTL_HAL_GET_UUID, 
                null, 
                0, 
                recvBuf, 
                recvBuf.Length, 
                ref bytesReturned))
            {
                throw new Exception(NativeMethods.GetLastError().ToString()
                    + " error ");
            }

            // Only the bytes from index 8 to bytesReturned-1 are used. Eight or fewer returned
            // bytes leave nothing, which is treated as an error.
            if (bytesReturned - 8 <= 0)
            {
                throw new System.Exception("uuid is empty");
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each byte becomes two uppercase hex digits. With 16 bytes returned, the loop covers
            // indexes 8 to 15 and yields 16 characters.
            for (int i = 8; i < bytesReturned; i++)
            {
                sb.Append(recvBuf[i].ToString("X2"));
            }

            return sb.ToString();
        }

        #endregion

        #region key repeating rate
        private int GetKeyrepeaptingRate()
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkMachine
                    = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    KEY_REPEATING_PATH, true))
                {
                    // A missing value reads as 0. Any exception, such as a missing key or a
                    // non-integer value, is logged once and returns -1.
                    return (int)rkMachine.GetValue(KEY_REPEATING_REPEAT_RATE, 0);
                }
            }
            catch (Exception ex)
            {
                Log.Write("Can't save keyboard repeat rate", ex, Log.LogType.LogOnce);
                return -1;
            }
        }

        private void SetKeyrepeaptingRate(int repeatRate)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkMachine
                    = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    KEY_REPEATING_PATH, true))
                {
                    rkMachine.SetValue(KEY_REPEATING_REPEAT_RATE, repeatRate);
                }
                // Runs only after the registry write succeeds. Any failure is logged once and not
                // reported, so the caller cannot tell whether the rate changed.
                NativeMethods.NotifyWinUserSystem(2);
            }
            catch (Exception ex)
            {
                Log.Write("Can't set keyboard repeat rate", ex, Log.LogType.LogOnce);
            }
        }
        #endregion
    }
}
