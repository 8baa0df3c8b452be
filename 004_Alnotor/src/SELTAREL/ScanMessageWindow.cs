/*
 * Hidden window that turns hotkey messages into scan start and cancel calls on its ScannerControl,
 * and forwards scan-data messages to it. The bKeyFlag toggle pairs each start with at most one
 * cancel. ScannerControl creates it and gives its handle to RegisterHotKey and the native library.
 */
using Microsoft.WindowsCE.Forms;

namespace SELTAREL
{
    public class ScanMessageWindow : MessageWindow
    {
        public const int WM_HOTKEY = 0x0312;
        public const int WM_SCAN_DATA = 1124;
        public const int WM_SCANINIT_END = 1126;
        public const int WM_SCANINIT_START = 1125;
        public const int WM_USER = 1024;
        /// <summary>
        /// True means idle: the next low-word-0 hotkey may start a read. Repeated low-word-0
        /// messages while false are ignored.
        /// </summary>
        private bool bKeyFlag;
        private ScannerControl container;
        private int n;

        public ScanMessageWindow()
        {
            this.bKeyFlag = true;
        }

        public ScanMessageWindow(ScannerControl container)
        {
            this.bKeyFlag = true;
            this.container = container;
        }

        private static int LoWord(int number)
        {
            return (number & 0xffff);
        }

        protected override void WndProc(ref Message msg)
        {
            switch (msg.Msg)
            {
                case 0x0312:
                    n = LoWord(msg.LParam.ToInt32());
                    if ((n == 0) && bKeyFlag)
                    {
                        container.ScanRead();
                        bKeyFlag = false;
                    }
                    // A low word of 0x1000 is the flag value RegHotKey registers. It ends the
                    // read, but in sync mode the cancel is skipped and only the flag is reset.
                    if ((n == 0x1000) && !bKeyFlag)
                    {
                        if (!container.bSyncMode)
                        {
                            container.ScanReadCancel();
                        }
                        bKeyFlag = true;
                    }
                    break;

                case 0x45C:
                    container.OnScanDataMsg(msg.WParam.ToInt32(), msg.LParam.ToInt32());
                    break;
            }
            // Every message, handled or not, still reaches the base handler.
            base.WndProc(ref msg);
        }
    }
}
