using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alnotor
{
    /// <summary>
    /// Функции Windows CE (coredll.dll), которые вызывают адаптеры устройств.
    /// </summary>
    internal static partial class NativeMethods
    {
        private const string CoreDll = "coredll.dll";

        private const int METHOD_BUFFERED = 0;
        private const int FILE_ANY_ACCESS = 0;
        private const int FILE_DEVICE_HAL = 0x00000101;

        /// <summary>
        /// Уникальный код устройства (16 байт)
        /// </summary>
        public const uint IOCTL_HAL_GET_UUID = (FILE_DEVICE_HAL << 16) | (FILE_ANY_ACCESS << 14) | (13 << 2) | METHOD_BUFFERED;

        public enum SPI : uint
        {
            GETPLATFORMTYPE = 257,
            GETOEMINFO = 258,
        }

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool KernelIoControl(uint dwIoControlCode, byte[] lpInBuf, int nInBufSize, byte[] lpOutBuf, int nOutBufSize, ref int lpBytesReturned);

        [DllImport(CoreDll, CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

        public static bool SystemParametersInfoString(SPI action, int size, out string value)
        {
            StringBuilder sb = new StringBuilder(size);
            bool result = SystemParametersInfo((uint)action, (uint)size, sb, 0);
            value = sb.ToString();
            return result;
        }

        [DllImport(CoreDll)]
        public static extern int GetLastError();

        [DllImport(CoreDll)]
        public static extern void NotifyWinUserSystem(int eventType);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
