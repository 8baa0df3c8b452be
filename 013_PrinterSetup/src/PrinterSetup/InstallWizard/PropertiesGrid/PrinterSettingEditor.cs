/*
 * Grid editor for a printer's DEVMODE bytes. EditValue takes the current printer and owner window
 * from Helper, loads any stored DEVMODE into a PrinterSettings object, and passes it to
 * EditPrinterSettings. EditPrinterSettings sizes a native buffer and calls a DocumentProperties
 * routine with prompt and in/out buffer flags. It copies the result back into the settings only on
 * a return of 1, and it releases all native memory in a finally block.
 */
using System;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;
using Alnotor.Warehouse;
using System.ComponentModel;
using Alnotor.Warehouse.Design;
using MultiLang;
using System.Runtime.InteropServices;
using Alnotor.ZalvaVik.Printing;

namespace PrinterSetup.InstallWizard.PropertiesGrid
{
    public class PrinterSettingEditor : UITypeEditor
    {
        /// <summary>
        /// These are DocumentProperties mode flags: prompt the user, write the output buffer, and
        /// merge the input buffer. A mode of 0 instead only asks for the required buffer size.
        /// </summary>
        const int DM_PROMPT = 4;
        const int DM_OUT_BUFFER = 2;
        const int DM_IN_BUFFER = 8;

        Printer printer;

        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, ref IntPtr phPrinter, int pDefault);

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool ClosePrinter(IntPtr hPrinter);

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal style makes the grid show an ellipsis button that calls EditValue.
            return UITypeEditorEditStyle.Modal;
        }


        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Printer currentPrinter = Helper.Printer;
            // The value passed in by the grid is replaced with the printer's stored bytes, so
            // Helper.Printer and Helper.Form must be set beforehand.
            value = currentPrinter.DevModeData;
            // Holds the window handle of Helper.Form, which is passed on as the dialog owner.
            IntPtr hDevMode = Helper.Form.Handle;

            // Without a context, an instance or a provider, the stored bytes are returned
            // unchanged.
            if (context != null && context.Instance != null && provider != null)
            {
                if (string.IsNullOrEmpty(currentPrinter.ConnectionString))
                {
                    MessageBox.Show(TR.Translate("AkUDYg-44", "No printer selected!"));
                    return value;
                }

                try
                {
                    byte[] devMode = null;
                    if (value != null)
                        devMode = (byte[])value;
                    PrinterSettings dialog = new PrinterSettings();
                    dialog.PrinterName = currentPrinter.ConnectionString;
                    // With no stored bytes, the PrinterSettings keeps the DEVMODE that the printer
                    // name gives it.
                    if (devMode != null)
                        dialog.SetDevModeData(devMode);
                    // On cancel or on an exception the original bytes are returned, so the
                    // property keeps its value.
                    if (EditPrinterSettings(dialog, hDevMode) == DialogResult.OK)
                    {
                        value = dialog.GetDevModeData();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            return value;
        }

        private static int GetSizeNeeded(PrinterSettings printerSettings, IntPtr Handle)
        {
            int result = 0;

            IntPtr hPrinter = IntPtr.Zero;
            bool bRet = OpenPrinter(printerSettings.PrinterName, ref hPrinter, 0);
            if (!bRet)
            {
                // A result of -1 means the printer could not be opened, and the caller then
                // repeats the size query without a printer handle.
                return -1;
            }
            else
            {
                // With null buffers and mode 0, the call returns the DEVMODE size in bytes that
                // the driver needs.
                result = DocumentProperties(Handle, hPrinter,
                    printerSettings.PrinterName, IntPtr.Zero, IntPtr.Zero, 0);
                ClosePrinter(hPrinter);
                return result;
            }

        }


        public static DialogResult EditPrinterSettings(PrinterSettings printerSettings, IntPtr Handle)
        {
            DialogResult result = DialogResult.Cancel;
            // GetHdevmode returns a new global memory handle holding a DEVMODE copy; the finally
            // block unlocks and frees it.
            IntPtr modeHandle = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);
            IntPtr pDevMode = NativeMethods.GlobalLock(modeHandle);
            IntPtr hBuffer = IntPtr.Zero;
            try
            {

            int sizeNeeded = GetSizeNeeded(printerSettings, Handle);

            // Fallback size query by printer name alone. If this result is also negative,
            // AllocHGlobal throws and EditValue shows the exception message.
            if (sizeNeeded < 0)
            {
                sizeNeeded = DocumentProperties(Handle, IntPtr.Zero,
                      printerSettings.PrinterName, pDevMode,
                      pDevMode, 0);
            }

            // The output buffer is sized to the driver's full DEVMODE, which can be larger than
            // the DEVMODE passed in.
            hBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(sizeNeeded);
            long ruleReturn = Alnotor.Warehouse.Design.MessageBoxEx.DocumentProperties(Handle, IntPtr.Zero,
                                    printerSettings.PrinterName, hBuffer,
                                    pDevMode, DM_IN_BUFFER | DM_PROMPT | DM_OUT_BUFFER);

            const int MagicResumeNumber = 1;
            // Only a return of 1 counts as acceptance; any other value leaves the settings
            // untouched and the result Cancel.
            if (ruleReturn == MagicResumeNumber)
            {
                result = DialogResult.OK;
                // Both the settings and their default page settings take the edited DEVMODE from
                // hBuffer before the buffer is freed below.
                printerSettings.SetHdevmode(hBuffer);
                printerSettings.DefaultPageSettings.SetHdevmode(hBuffer);
            }
            }
            finally
            {
            NativeMethods.GlobalUnlock(modeHandle);
            NativeMethods.GlobalFree(modeHandle);
            // If the allocation never happened, hBuffer is still zero, and FreeHGlobal on zero
            // does nothing.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(hBuffer);
            }
            return result;
        }
    }
}
