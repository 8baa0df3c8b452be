using System;
using System.Runtime.InteropServices;

namespace Alnotor.Warehouse.Design
{
    /// <summary>
    /// Диалоги Windows, которые показывает настройка принтеров.
    /// </summary>
    public static class MessageBoxEx
    {
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        static extern int DocumentPropertiesW(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        /// <summary>
        /// Диалог настроек драйвера принтера (winspool DocumentProperties).
        /// </summary>
        public static long DocumentProperties(IntPtr hwnd, IntPtr hPrinter, string deviceName, IntPtr devModeOutput, IntPtr devModeInput, int mode)
        {
            return DocumentPropertiesW(hwnd, hPrinter, deviceName, devModeOutput, devModeInput, mode);
        }
    }

    /// <summary>
    /// Объект в сетке свойств, у которого есть редактируемый принтер.
    /// </summary>
    public interface IGenericPrinterPathEditorObjectInstance
    {
        Printer GetEditPrinter();
    }
}
