using System;
using Alnotor.Warehouse.Compact;

namespace Alnotor.Compact.Core.Intermec.SK3
{
    /// <summary>
    ///     The Intermec handheld as CommonDevice chooses it (setting "mobileComputer" = IntermecSK3Computer): the scanner
    ///     of this folder; the device id is the Windows CE HAL UUID (as PitechLPT20MobileComputer reads it).
    /// </summary>
    public class IntermecSK3Computer : MobileComputer
    {
        private IntermecBarcodeScanner scanner;

        public override BarcodeScanner Scanner
        {
            get { return scanner ?? (scanner = new IntermecBarcodeScanner()); }
        }

        public override string GetDeviceId()
        {
            byte[] uuid = new byte[16];
            int returned = uuid.Length;
            if (!NativeMethods.KernelIoControl(NativeMethods.IOCTL_HAL_GET_UUID, null, 0, uuid, uuid.Length, ref returned))
                return LR.Get("DeviceID not generated");
            return CleanupDeviceId("INTERMEC-" + BitConverter.ToString(uuid, 0, returned).Replace("-", ""));
        }

        public override void Dispose()
        {
            base.Dispose();
            if (scanner != null)
                scanner.Dispose();
        }
    }
}
