/*
 * Drives the M3 Black 1D scan engine through one of two driver libraries, chosen at runtime by
 * IsNewVersion from registry data. The constructor opens and configures the chosen driver and
 * hooks global key events. Pressing F22 starts a read and releasing it cancels the read. Decoded
 * data arrives on the driver's event, the beam is cancelled and the text goes to OnScan. isTurnOn
 * gates both key handling and data delivery, and _fScanning allows one read per key press.
 */
using Alnotor.Barcoding;
using Alnotor.CompactForms;
using System;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Forms;
using SELTAREL;

namespace Alnotor.Warehouse.Compact {
    public class M3Black1DScanner : BarcodeScanner {

        const Keys SCAN_KEY1 = Keys.F22;

        SELTAREL.ScannerControl _scannerOld;
        ScannerNet.Scanner _scannerNew;

        int _hScanner = 0;
        bool _fScanning = false;
        bool? _fNewVersion;

        /// <summary>
        /// The result is cached after the version check. A missing registry key or a model of
        /// "m3black" returns before caching, so those cases read the registry again on every call.
        /// </summary>
        bool IsNewVersion {
            get {
                if (_fNewVersion != null) return _fNewVersion.Value;
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"System\MobileCompia\OSVersion");
                if (key == null) { return false;}
                string os = (string) key.GetValue("OS", null);
                string model = (string)key.GetValue("Model", "");
                key.Close();

                if (model.ToLower() == "m3black")
                {
                    return true;
                }
                
                // Keeps only the digits of the OS string. For example, "v5.060" gives 5060, which
                // is at least 5050 and selects the new driver; a digit string that fails to parse
                // leaves ver at 0.
                string num = "";
                foreach (char ch in os)
                {
                    if (Char.IsDigit(ch)) num += ch;
                }
                int ver = 0;
                try { ver = Int32.Parse(num); } catch { }
                _fNewVersion = false;
                if (ver >= 5050) _fNewVersion = true;
                return _fNewVersion.Value;
            }
        }

        public M3Black1DScanner() {
            int rc;
            // Later calls to IsNewVersion must give the same answer, because only the field for
            // the chosen driver is created here.
            if (IsNewVersion) {
                _scannerNew = new ScannerNet.Scanner();
                _scannerNew.ScannerDataEvent += new ScannerNet.ScannerDataDelegate(_scannerNew_ScannerDataEvent);
                if (!_scannerNew.Open()) Log.Write("SELTARELScanner::Open failed");
                _scannerNew.SetSymbologyAll();

                // Read-modify-write: the current EAN-13 settings are fetched, Bookland is turned
                // off and bXCD on, then the settings are written back.
                var param = new ScannerNet.EAN13_PARAMS();
                _scannerNew.GetEAN13(out param);
                param.bBOOKLAND = false;
                param.bXCD = true;
                _scannerNew.SetEAN13(ref param);

                // Same pattern for Code 2 of 5, enabling ITF-14 and bXCD.
                var param2 = new ScannerNet.CODE25_PARAMS();
                _scannerNew.GetCODE25(out param2);
                param2.bITF14 = true;
                param2.bXCD = true;
                _scannerNew.SetCODE25(ref param2);
            } else {
                _scannerOld = new SELTAREL.ScannerControl();
                // A nonzero result is only logged, and setup continues.
                rc = _scannerOld.ScanInit();
                if (rc != 0) Log.Write("ScanInit failed: " + rc);

                _scannerOld.ScannerDataEvent += new SELTAREL.ScannerDataDelegate(_scannerOld_ScannerDataEvent);

                _scannerOld.SetDefaultOption();
                _scannerOld.UseDefaultSound(true, "");

                MCBarCodeType bTemp = new MCBarCodeType();
                _scannerOld.GetBarCodeType(out bTemp);
                bTemp.bMC_BOOKLAND = false;
                _scannerOld.SetBarCodeType(ref bTemp);
            }

            // These handlers stay attached until Dispose removes them.
            FormControl.GlobalKeyDown += FormControl_GlobalKeyDown;
            FormControl.GlobalKeyUp += FormControl_GlobalKeyUp;
        }

        void FormControl_GlobalKeyDown(object sender, KeyEventArgs e) {
            if (!isTurnOn) return;
            // _fScanning blocks further reads from repeated key-down events until key-up clears
            // it.
            if (_fScanning) { return; }
            switch (e.KeyCode) {
                case SCAN_KEY1:
                    e.Handled = true;

                    if (IsNewVersion) {
                        bool rc = _scannerNew.Read();
                        Log.Write("scannerNew::Read: " + rc);
                    } else {
                        int rc = _scannerOld.ScanRead();
                        Log.Write("scannerOld::SCAN_Read: " + rc);
                    }

                    _fScanning = true;
                    Thread.Sleep(50);
                    break;
            }
        }

        void FormControl_GlobalKeyUp(object sender, KeyEventArgs e) {
            if (!isTurnOn) return;
            // Only a key-up that follows a started read cancels that read.
            if (!_fScanning) { return; }
            switch (e.KeyCode) {
                case SCAN_KEY1:
                    e.Handled = true;
                    TurnOffBeam();
                    _fScanning = false;
                    break;
            }
        }

        private void TurnOffBeam() {
            if (IsNewVersion) {
                _scannerNew.ReadCancel();
            } else {
                _scannerOld.ScanReadCancel();
            }
            Thread.Sleep(50);
        }

        /// <summary>
        /// The beam is cancelled on each decode; _fScanning stays set until the key is released.
        /// </summary>
        void _scannerNew_ScannerDataEvent(object sender, ScannerNet.ScannerDataArgs e) {
            if (!isTurnOn) return;
            TurnOffBeam();

            string strScan = e.ScanData;
            BarcodeType type = BarcodeType.Undefined;
            // Code-128 data with no parenthesis is tagged GS1_128. For example, "0101234567890128"
            // is tagged GS1_128, while text containing "(01)" stays Undefined.
            if (e.ScanType == "UCC/EAN-128" && strScan.IndexOf("(") == -1)
                type = BarcodeType.GS1_128;
            OnScan(strScan, type);
        }


        /// <summary>
        /// Same handling as the new-driver event, for the older library.
        /// </summary>
        void _scannerOld_ScannerDataEvent(object sender, ScannerDataArgs e) {
            if (!isTurnOn) return;
            TurnOffBeam();

            string strScan = e.ScanData;
            BarcodeType type = BarcodeType.Undefined;
            if (e.ScanType == "UCC/EAN-128" && strScan.IndexOf("(") == -1)
                type = BarcodeType.GS1_128;
            OnScan(strScan, type);
        }

        private bool isTurnOn = false;

        public override void TurnOn() {
            isTurnOn = true;
        }

        /// <summary>
        /// Also cancels any read in progress.
        /// </summary>
        public override void TurnOff() {
            isTurnOn = false;
            TurnOffBeam();
        }

        public override bool IsTurnedOn { get { return isTurnOn; } }

        public override void Dispose() {
            FormControl.GlobalKeyDown -= FormControl_GlobalKeyDown;
            FormControl.GlobalKeyUp -= FormControl_GlobalKeyUp;
            base.Dispose();
            // Closes whichever driver the constructor opened, again chosen by IsNewVersion.
            if (IsNewVersion) {
                if (_scannerNew != null)
                    _scannerNew.Close();
            } else {
                if (_scannerOld != null)
                    _scannerOld.ScanClose();
            }
        }
        delegate void DecodeCallback(IntPtr pBuffer, int nLength);
    }
}
