using System;
using System.Runtime.InteropServices;

namespace Alnotor
{
    /// <summary>
    /// Функции Windows CE камеры: COM (ole32.dll), поиск устройства, файлы и управление устройством (coredll.dll)
    /// </summary>
    internal static partial class NativeMethods
    {
        private const string Ole32 = "ole32.dll";

        public enum CoInit
        {
            MultiThreaded = 0x0,
            ApartmentThreaded = 0x2
        }

        public enum DeviceSearchType
        {
            ByLegacyName,
            ByDeviceName,
            ByBusName,
            ByGuid,
            ByParent
        }

        public enum CreationDisposition : uint
        {
            CreateNew = 1,
            CreateAlways = 2,
            OpenExisting = 3,
            OpenAlways = 4,
            TruncateExisting = 5
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct DEVMGR_DEVICE_INFORMATION
        {
            public uint dwSize;
            public IntPtr hDevice;
            public IntPtr hParentDevice;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 7)]
            public string szLegacyName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDeviceKey;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szBusName;
        }

        [DllImport(Ole32)]
        public static extern int CoInitializeEx(IntPtr pvReserved, CoInit dwCoInit);

        [DllImport(Ole32)]
        public static extern void CoUninitialize();

        [DllImport(Ole32)]
        public static extern int CoCreateInstance(ref Guid rclsid, IntPtr pUnkOuter, int dwClsContext, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppv);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern IntPtr FindFirstDevice(DeviceSearchType searchType, IntPtr searchParam, ref DEVMGR_DEVICE_INFORMATION pdi);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool FindClose(IntPtr hFindFile);

        [DllImport(CoreDll, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, uint nInBufferSize, IntPtr lpOutBuffer, uint nOutBufferSize, ref uint lpBytesReturned, IntPtr lpOverlapped);

        [DllImport(CoreDll, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport(CoreDll, CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Описатель не открыт (NULL или INVALID_HANDLE_VALUE)
        /// </summary>
        public static bool IsInvalidHandle(IntPtr handle)
        {
            return handle == IntPtr.Zero || handle == new IntPtr(-1);
        }
    }
}
