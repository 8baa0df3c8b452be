using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace Alnotor.ZalvaVik.Printing
{
    /// <summary>
    /// Moves a printer driver's DEVMODE block between PrinterSettings and a byte array, so that the
    /// chosen driver settings can be stored with a printer and applied when it prints.
    /// </summary>
    public static class DevModeHelper
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalFree(IntPtr hMem);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

        [DllImport("kernel32.dll")]
        static extern UIntPtr GlobalSize(IntPtr hMem);

        const uint GMEM_MOVEABLE = 0x0002;

        public static void SetDevModeData(this PrinterSettings settings, byte[] data)
        {
            IntPtr hDevMode = GlobalAlloc(GMEM_MOVEABLE, (UIntPtr)data.Length);
            IntPtr pDevMode = GlobalLock(hDevMode);
            try
            {
                Marshal.Copy(data, 0, pDevMode, data.Length);
            }
            finally
            {
                GlobalUnlock(hDevMode);
            }
            try
            {
                settings.SetHdevmode(hDevMode);
                settings.DefaultPageSettings.SetHdevmode(hDevMode);
            }
            finally
            {
                GlobalFree(hDevMode);
            }
        }

        public static byte[] GetDevModeData(this PrinterSettings settings)
        {
            IntPtr hDevMode = settings.GetHdevmode(settings.DefaultPageSettings);
            IntPtr pDevMode = GlobalLock(hDevMode);
            try
            {
                int size = (int)GlobalSize(hDevMode);
                var data = new byte[size];
                Marshal.Copy(pDevMode, data, 0, size);
                return data;
            }
            finally
            {
                GlobalUnlock(hDevMode);
                GlobalFree(hDevMode);
            }
        }
    }
}
