/*
 * Wraps a native scanner library through P/Invoke and turns its messages into a .NET event. The
 * constructor creates a ScanMessageWindow whose handle receives both hotkeys and library messages.
 * ScanInit registers that window with the library, but only when initialisation succeeds.
 * RegHotKey binds a key so that pressing and releasing it starts and cancels reads. Data messages
 * reach OnScanDataMsg, which copies the bytes out, decodes them and raises ScannerDataEvent.
 * bSyncMode is shared with the window and decides whether releasing the key cancels the read.
 */
using Alnotor;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SELTAREL
{
    public delegate void ScannerDataDelegate(object sender, ScannerDataArgs e);

    /// <summary>
    /// Marshalled to the native library field by field in declared order, which is the default
    /// sequential layout, so reordering fields changes what native code reads.
    /// </summary>
    public struct MCPDF417Option
    {
        public int nMC_Quality;
        public int nMC_Tilt;
        public int nMC_SnSSymbol;
    }

    public class ScannerControl
    {
        public const int ERROR_NONE = 0;
        public const int PORT_OPEN_ERROR = -3;
        public const int POWER_ON_ERROR = -1;
        /// <summary>
        /// Set by RegHotKey and cleared by UnRegHotKey, only when those calls succeed. When true,
        /// the window skips the cancel on key release.
        /// </summary>
        public bool bSyncMode;
        private ScanMessageWindow msgWinCall;
        /// <summary>
        /// Multicast delegate behind ScannerDataEvent; null when there are no subscribers.
        /// </summary>
        private ScannerDataDelegate c;

        [DllImport("MCSSLib6500.dll")]
        private static extern void MCGetBarCodeType(out MCBarCodeType pBCT);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCGetModuleOption(out MCModuleOption pMDO);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCGetPDF417Option(out MCPDF417Option pPDF);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCGetReadOption(out MCReadOption pRDO);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCGetScanDataByte(byte[] sBarData, byte[] sBarType);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCGetVersionInfo(StringBuilder outstr, out int Size);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCRegisterWindow(IntPtr hWnd);
        [DllImport("MCSSLib6500.dll")]
        internal static extern int MCScanClose();
        [DllImport("MCSSLib6500.dll")]
        internal static extern int MCScanInit();
        [DllImport("MCSSLib6500.dll")]
        private static extern int MCScanRead();
        [DllImport("MCSSLib6500.dll")]
        private static extern int MCScanReadCancel();
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCSetBarCodeType(ref MCBarCodeType pBCT);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCSetDefaultOption();
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCSetModuleOption(ref MCModuleOption pMDO);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCSetPDF417Option(ref MCPDF417Option pPDF);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCSetReadOption(ref MCReadOption pRDO);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCUseDefaultSound(bool bSound, string sndPath);
        [DllImport("MCSSLib6500.dll")]
        private static extern void MCUseResumeWindow(bool bResumeWindow);

        /// <summary>
        /// Delegate.Combine and Remove return new instances, so the lock makes each
        /// read-modify-write of c atomic against concurrent subscribers.
        /// </summary>
        public event ScannerDataDelegate ScannerDataEvent
        {
            add
            {
                lock (this)
                {
                    c = (ScannerDataDelegate)Delegate.Combine(c, value);
                }
            }
            remove
            {
                lock (this)
                {
                    c = (ScannerDataDelegate)Delegate.Remove(c, value);
                }
            }
        }

        /// <summary>
        /// The window must exist before ScanInit, RegHotKey or RegisterRecieveForm, because they
        /// all use its Hwnd.
        /// </summary>
        public ScannerControl()
        {
            msgWinCall = new ScanMessageWindow(this);
        }

        public void GetBarCodeType(out MCBarCodeType pBCT)
        {
            MCGetBarCodeType(out pBCT);
        }

        public void GetModuleOption(out MCModuleOption pMDO)
        {
            MCGetModuleOption(out pMDO);
        }

        public void GetPDF417Option(out MCPDF417Option pPDF)
        {
            MCGetPDF417Option(out pPDF);
        }

        public void GetReadOption(out MCReadOption pRDO)
        {
            MCGetReadOption(out pRDO);
        }

        /// <summary>
        /// The native call fills a buffer with capacity 250. The returned Size is ignored, and the
        /// string is the builder's current text.
        /// </summary>
        public string GetVersionInfo()
        {
            int Size;
            var outstr = new StringBuilder(250);
            MCGetVersionInfo(outstr, out Size);
            return Convert.ToString(outstr);
        }

        /// <summary>
        /// Both arguments are byte counts, taken from the message's WParam and LParam. For WParam
        /// 13 and LParam 6, the first 13 data bytes and first 6 type bytes are decoded with the
        /// system default code page. The buffers hold 2711 and 32 bytes, so a larger count makes
        /// GetString throw. Handlers run synchronously on the window's message thread.
        /// </summary>
        public void OnScanDataMsg(int nBardata, int nBarType)
        {
            byte[] sBarData = new byte[2711];
            byte[] sBarType = new byte[0x20];
            MCGetScanDataByte(sBarData, sBarType);
            string scanData = Encoding.Default.GetString(sBarData, 0, nBardata);
            string scanType = Encoding.Default.GetString(sBarType, 0, nBarType);
            var e = new ScannerDataArgs(scanData, scanType);
            if (this.c != null)
            {
                c(this, e);
            }
        }

        /// <summary>
        /// Registers vk on the message window with modifier flags 0x1000. The window starts a read
        /// when a hotkey's low word is 0 and stops it when the low word is 0x1000.
        /// </summary>
        public bool RegHotKey(int id, uint vk, bool SyncMode)
        {
            if (NativeMethods.RegisterHotKey(msgWinCall.Hwnd, id, 0x1000, vk))
            {
                bSyncMode = SyncMode;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Points the library at the message window again without reinitialising the scanner.
        /// </summary>
        public void RegisterRecieveForm()
        {
            MCRegisterWindow(msgWinCall.Hwnd);
        }

        public int ScanClose()
        {
            return MCScanClose();
        }

        /// <summary>
        /// Returns the native status unchanged. Only 0 (ERROR_NONE) leads to registering the
        /// window, so after a failure no data messages arrive.
        /// </summary>
        public int ScanInit()
        {
            int num = MCScanInit();
            if (num == 0)
            {
                MCRegisterWindow(msgWinCall.Hwnd);
            }
            return num;
        }

        /// <summary>
        /// Invoked by the message window on key press as well as by callers.
        /// </summary>
        public int ScanRead()
        {
            return MCScanRead();
        }

        public int ScanReadCancel()
        {
            return MCScanReadCancel();
        }

        public void SetBarCodeType(ref MCBarCodeType pBCT)
        {
            MCSetBarCodeType(ref pBCT);
        }

        public void SetDefaultOption()
        {
            MCSetDefaultOption();
        }

        public void SetModuleOption(ref MCModuleOption pMDO)
        {
            MCSetModuleOption(ref pMDO);
        }

        public void SetPDF417Option(ref MCPDF417Option pPDF)
        {
            MCSetPDF417Option(ref pPDF);
        }

        public void SetReadOption(ref MCReadOption pRDO)
        {
            MCSetReadOption(ref pRDO);
        }

        /// <summary>
        /// Clears sync mode only if the key was actually unregistered.
        /// </summary>
        public bool UnRegHotKey(int id)
        {
            if (NativeMethods.UnregisterHotKey(msgWinCall.Hwnd, id))
            {
                bSyncMode = false;
                return true;
            }
            return false;
        }

        public void UseDefaultSound(bool bSound, string sndPath)
        {
            MCUseDefaultSound(bSound, sndPath);
        }

        public void UseResumeMsg(bool bResume)
        {
            MCUseResumeWindow(bResume);
        }
    }
}
