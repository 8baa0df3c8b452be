using System.Runtime.InteropServices;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Win32 methods
    /// </summary>
    public class Win32NativeMethods
    {
        /// <summary>
        /// loads a dll. returns its handle
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "LoadLibrary")]
        public static extern System.IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPWStr)] string lpFileName);

        /// <summary>
        /// loads dll, allows user to specify flags
        /// </summary>        
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "LoadLibraryEx")]
        internal static extern System.IntPtr LoadLibraryEx(string libFilename, System.IntPtr reserved, int flags);

        /// <summary>
        /// gets adress of some function by its handle
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "GetProcAddress")]
        public static extern System.IntPtr GetProcAddress(System.IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        /// <summary>
        /// loads type library especially for a gived dll library
        /// </summary>
        [DllImport("oleaut32.dll", CharSet=CharSet.Unicode)]
        public static extern void LoadTypeLib(string dllFilePath, out System.Runtime.InteropServices.UCOMITypeLib typeLibrary);

        /// <summary>
        /// delegate to avoid problems with old fashioned c++ fuctions
        /// can't call by name, since it will mangle function name.
        /// </summary>
        public delegate uint DllGetClassObjectDelegate([MarshalAs(UnmanagedType.LPStruct)] System.Guid rclsid, [MarshalAs(UnmanagedType.LPStruct)]  System.Guid riid, [MarshalAs(UnmanagedType.IUnknown, IidParameterIndex = 1)] out object pUnknown);
    }
}
