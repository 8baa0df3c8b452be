/*
 * Wraps an ImagerNet Imager device as a BarcodeScanner whose reads are driven by a hardware
 * trigger key. The constructor opens the device, chooses the trigger key from the reported device
 * type, enables every symbology and subscribes to the static FormControl key events. While the
 * scanner is turned on, a key press starts a read and sets _fScanning, and the key release cancels
 * it. The device's data event passes the decoded text and its mapped type to OnScan only while
 * isTurnOn and _fScanning are both true. The symbology methods rewrite the device's decoder setup,
 * either as one whole DECODER struct or per type through its own params struct. Dispose must run
 * to detach the static key handlers and close the device.
 */
using System;
using Alnotor.Warehouse.Compact;
using System.Windows.Forms;
using ImagerNet;
using Alnotor.CompactForms;
using Alnotor.Barcoding;

namespace Alnotor.Compact.Core.M3Black
{
    /// <summary>
    /// The instance holds two flags: isTurnOn is the user-level switch and _fScanning marks a read
    /// in progress between trigger press and release. All hardware access goes through _scannerNew,
    /// which is null after Dispose.
    /// </summary>
    public class SELTARELScanner : BarcodeScanner
    {
        /// <summary>
        /// Default windows mobile scan button
        /// </summary>
        private const Keys SCAN_KEYWin = Keys.F14;

        /// <summary>
        /// Default Compact framework scan button
        /// 正常的扫描按键CE版
        /// </summary>
        private const Keys SCAN_KEYCE = Keys.F22;

        /// <summary>
        /// 按键CE版
        /// </summary>
        private Keys SCAN_KEY1 = SELTARELScanner.SCAN_KEYWin;

        /// <summary>
        /// HotKey
        /// CE版Hotkey
        /// </summary>
        public const int m_nHotKeyCE = 0x85;

        /// <summary>
        /// HotKey Value
        /// 窗口Hotkey
        /// </summary>
        public const int m_nHotKeyWM = 0x7D;

        /// <summary>
        /// imager对象
        /// </summary>
        private Imager _scannerNew;

        /// <summary>
        /// 扫描句柄
        /// </summary>
        private int _hScanner;

        /// <summary>
        /// 是否处于扫描状态
        /// </summary>
        private bool _fScanning;

        public DECODER_PARAMS m_DecoderParams;

        /// <summary>
        /// 运行结果
        /// </summary>
        public bool m_bResult;

        public bool m_bSyncMode;

        /// <summary>
        /// WinCE?
        /// </summary>
        public bool m_bWinCE;

        /// <summary>
        /// Version Information
        /// </summary>
        public string m_strVerInfo;

        /// <summary>
        /// Read once from the device in the constructor and not refreshed afterwards. It decides
        /// which trigger key the instance listens for.
        /// </summary>
        public SCAN_DEVICE_TYPE m_DeviceType;

        private delegate void DecodeCallback(IntPtr pBuffer, int nLength);

        /// <summary>
        /// 构造函数
        /// </summary>
        public SELTARELScanner()
        {
            // Creating and subscribing come before Open, so the data handler is already attached
            // before any read can start.
            _scannerNew = new Imager();
            _scannerNew.ImagerDataEvent += _scannerNew_ScannerDataEvent;
            // Asked of the device before Open is called, so the device type is known whether or
            // not opening succeeds.
            m_DeviceType = _scannerNew.GetDeviceType();

            // Only these eight device types switch to the CE key. Any other reported type keeps
            // SCAN_KEY1 at its initial value, Keys.F14.
            if (m_DeviceType == SCAN_DEVICE_TYPE.SCAPI100a
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_Photographic
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_Bingocode
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_Ccd
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_Laser2cm
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_OCR
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_CCDLong
                || m_DeviceType == SCAN_DEVICE_TYPE.Internal_Laser4cm)
            {
                m_bWinCE = true;
                // The constant is 0x85, which as a Keys value is 133, the same number as Keys.F22.
                // From here on, both key handlers compare e.KeyCode against this value.
                SCAN_KEY1 = (Keys)SELTARELScanner.m_nHotKeyCE;
            }
            // The result is only logged when false. Construction carries on, and every later
            // configuration and read call still goes to this Imager.
            bool flag = _scannerNew.Open();
            //使用扫描头

            if (!flag)
            {
                Log.Write("SELTARELScanner::Open failed");
            }

            // The instance starts turned off, so trigger presses are ignored until TurnOn is
            // called. TurnOffBeam on the next line does nothing at this point, because _fScanning
            // is still false.
            isTurnOn = false;
            TurnOffBeam();
            _scannerNew.UnRegHotKey(1);

            // Enabling every symbology first and then adjusting EAN-13 and EAN-8 means the two
            // edits below land on top of the all-enabled state rather than being overwritten by
            // it.
            _scannerNew.SetSymbologyAll();//避免遗漏的设置
            // Each edit is a read-modify-write. The params are fetched from the device, only bXCD
            // is changed, and the struct is written back, so every other EAN-13 field keeps the
            // value the device reported.
            EAN13_PARAMS ean13_params;
            _scannerNew.GetEAN13(out ean13_params);
            ean13_params.bXCD = true;//EAN13使能扩展编码
            _scannerNew.SetEAN13(ref ean13_params);

            // Same read-modify-write as for EAN-13, here applied to the EAN-8 parameters.
            EAN8_PARAMS ean8_params;
            _scannerNew.GetEAN8(out ean8_params);
            ean8_params.bXCD = true;//EAN8使能扩展编码
            _scannerNew.SetEAN8(ref ean8_params);

            FormControl_GlobalKeyDown(this, new KeyEventArgs(SCAN_KEY1));

            // FormControl.GlobalKeyDown and GlobalKeyUp are static events, so they keep a
            // reference to this instance until Dispose removes both handlers.
            FormControl.GlobalKeyDown += FormControl_GlobalKeyDown;
            FormControl.GlobalKeyUp += FormControl_GlobalKeyUp;
        }

        /// <summary>
        /// Starts a hardware read when the trigger key goes down. The two guards make auto-repeat
        /// key-down events during one press harmless: once _fScanning is true, a second Read is not
        /// issued until key up clears it.
        /// </summary>
        private void FormControl_GlobalKeyDown(object sender, KeyEventArgs e)
        {
            // While the scanner is turned off, the key is left unhandled and passes on to other
            // listeners.
            if (!isTurnOn) return;
            if (_fScanning) return;

            if (e.KeyCode == SCAN_KEY1)
            {
                e.Handled = true;
                // _fScanning is set to true whether Read returns true or false, so a failed start
                // still blocks further reads until the key is released.
                bool flag = _scannerNew.Read();
                Log.Write("scannerNew::Read: " + flag);
                _fScanning = true;
            }
        }

        /// <summary>
        /// Ends the read on trigger release. This does not check isTurnOn, so a release after
        /// TurnOff still clears _fScanning.
        /// </summary>
        private void FormControl_GlobalKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == SCAN_KEY1)
            {
                e.Handled = true;
                // The order matters. TurnOffBeam only calls ReadCancel while _fScanning is true,
                // so clearing the flag first would skip the cancel and leave the device reading.
                TurnOffBeam();
                _fScanning = false;
            }
        }

        /// <summary>
        /// 关闭扫描
        /// </summary>
        private void TurnOffBeam()
        {
            // ReadCancel is sent only for a read this class started. Calling TurnOffBeam when no
            // read is active has no effect on the device.
            if (_fScanning)
            {
                _scannerNew.ReadCancel();
            }
        }

        /// <summary>
        /// 将symbol中所定义的扫描类型转化为内部枚举类型
        /// </summary>
        /// <param name="scanType"></param>
        /// <returns></returns>
        private BarcodeType GetBacodeType(string scanType)
        {
            // Maps the device's symbology name to BarcodeType by exact, case-sensitive string
            // match. Null, empty and any unlisted name give (BarcodeType)(-1), which is not a
            // named member. For example, "QR Code" gives QRCODE, while "QR code" or "Code 128"
            // give -1.
            if (string.IsNullOrEmpty(scanType)) return (BarcodeType)(-1);

            switch (scanType)
            {
                case "PDF-417":
                    return BarcodeType.PDF417;

                case "DataMatrix":
                    return BarcodeType.DATAMATRIX;

                case "QR Code":
                    return BarcodeType.QRCODE;

                case "EAN-13":
                    return BarcodeType.EAN13;

                case "EAN-8":
                    return BarcodeType.EAN8;

                case "GS1-128":
                    return BarcodeType.GS1_128;

                // The two supplemental labels differ in case: "supplemental" is lowercase here and
                // "Supplemental" is capitalised below, and each must match the device string
                // exactly.
                case "EAN-13 + 5 supplemental":
                    return BarcodeType.EAN13PLUS5;

                case "EAN-13 + 2 Supplemental":
                    return BarcodeType.EAN13PLUS2;
            }

            return (BarcodeType)(-1);
        }

        /// <summary>
        /// 接受扫描信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _scannerNew_ScannerDataEvent(object sender, ImagerDataArgs e)
        {
            // Runs for each decoded result. The active read is cancelled first, while _fScanning
            // is still true, so the device stops reading even when the guards below then discard
            // the data.
            TurnOffBeam();

            // Data that arrives after TurnOff, or after the trigger was released and _fScanning
            // was cleared, is dropped without reaching OnScan.
            if (!isTurnOn) return;
            if (!_fScanning) return;//不在阅读中

            // An empty ScanData raises no OnScan. Any other value is passed on as it is.
            if (e.ScanData != "")
            {
                // e.ScanData 扫描到的信息
                string barcodeStr = e.ScanData;

                // Convert to BarcodeType code type string
                string res = e.ScanType;
                // A type name the map does not know still produces a scan, reported with the type
                // (BarcodeType)(-1).
                BarcodeType barcodeType = GetBacodeType(res);

                // _fScanning is not cleared here. It stays true until the key-up handler runs, so
                // further key-down events during the same press still start no new read.
                OnScan(barcodeStr, barcodeType);
            }
        }

        /// <summary>
        /// Only sets the switch and sends no command to the device. A read begins on the next
        /// trigger key-down. Calling it twice has the same effect as calling it once.
        /// </summary>
        public override void TurnOn()
        {
            if (isTurnOn) return;
            isTurnOn = true;
        }

        /// <summary>
        /// Clears the switch and cancels a read that is in progress. _fScanning is left as it is,
        /// so the following key-up still clears it.
        /// </summary>
        public override void TurnOff()
        {
            if (!isTurnOn) return;
            isTurnOn = false;
            TurnOffBeam();
        }

        /// <summary>
        /// Checked by both key handlers and by the data handler, and changed only by TurnOn,
        /// TurnOff and the constructor.
        /// </summary>
        private bool isTurnOn;

        public override bool IsTurnedOn
        {
            get { return isTurnOn; }
        }


        #region Barcode Types

        /// <summary>
        /// 释放扫描对象
        /// </summary>
        public override void Dispose()
        {
            // After the base cleanup, the static key events are detached so they no longer hold
            // this instance or react to the trigger key.
            base.Dispose();
            FormControl.GlobalKeyDown -= FormControl_GlobalKeyDown;
            FormControl.GlobalKeyUp -= FormControl_GlobalKeyUp;
            // The null check, together with clearing the field below, makes a second Dispose skip
            // the device calls.
            if (_scannerNew != null)
            {
                // TurnOff runs before Close, so a read in progress is cancelled while the device
                // is still open.
                this.TurnOff();
                _scannerNew.Close();//关闭扫描头
                _scannerNew = null;
            }
        }

        /// <summary>
        /// 设置指定条码是否启用
        /// </summary>
        /// <param name="type">条码类型</param>
        /// <param name="enable">true=启用 false=不启用</param>
        private void SetEnableDecoder(BarcodeType type, bool enable)
        {
            // Read-modify-write of the whole DECODER struct. Only the flag for the given type
            // changes, and every other enabled or disabled symbology keeps its current state.
            DECODER decoder;
            _scannerNew.GetSymbology(out decoder);
            // A type with no case here, such as BarcodeType.EAN13 rather than EAN13__Any, changes
            // no flag. The unchanged struct is still written back to the device.
            switch (type)
            {
                case BarcodeType.AZTEC__Any: decoder.bAZTEC = enable; break;
                case BarcodeType.CHINAPOST: decoder.bCHINAPOST = enable; break;
                case BarcodeType.CODABAR__Any: decoder.bCODABAR = enable; break;
                case BarcodeType.CODABLOCK__Any: decoder.bCODABLOCK = enable; break;
                case BarcodeType.CODE11__Any: decoder.bCODE11 = enable; break;
                case BarcodeType.CODE128__Any: decoder.bCODE128 = enable; break;
                case BarcodeType.CODE16K: decoder.bCODE16K = enable; break;
                case BarcodeType.CODE39__Any: decoder.bCODE39 = enable; break;
                case BarcodeType.CODE49__Any: decoder.bCODE49 = enable; break;
                case BarcodeType.CODE93__Any: decoder.bCODE93 = enable; break;
                case BarcodeType.COMPOSITE__Any: decoder.bCOMPOSITE = enable; break;
                case BarcodeType.DATAMATRIX__Any: decoder.bDATAMATRIX = enable; break;
                case BarcodeType.EAN13__Any: decoder.bEAN13 = enable; break;
                case BarcodeType.EAN8__Any: decoder.bEAN8 = enable; break;
                case BarcodeType.KOREAPOST: decoder.bKOREAPOST = enable; break;
                case BarcodeType.MATRIX2OF5_INTERLEAVED: decoder.bMATRIX25 = enable; break;
                case BarcodeType.MAXICODE: decoder.bMAXICODE = enable; break;
                case BarcodeType.MICROPDF417: decoder.bMICROPDF = enable; break;
                case BarcodeType.MSI_PLESSEY: decoder.bMSI = enable; break;
                case BarcodeType.OCR: decoder.bOCR = enable; break;
                case BarcodeType.PDF417__Any: decoder.bPDF417 = enable; break;
                case BarcodeType.PLANET: decoder.bPLANET = enable; break;
                case BarcodeType.PLESSEY: decoder.bPLESSEY = enable; break;
                case BarcodeType.POSICODE__Any: decoder.bPOSICODE = enable; break;
                case BarcodeType.POSTNET: decoder.bPOSTNET = enable; break;
                case BarcodeType.QRCODE__Any: decoder.bQR = enable; break;
                case BarcodeType.RSS__Any: decoder.bRSS = enable; break;
                case BarcodeType.TELEPEN: decoder.bTELEPEN = enable; break;
                case BarcodeType.UPCA__Any: decoder.bUPCA = enable; break;
            }
            _scannerNew.SetSymbology(ref decoder);
        }

        /// <summary>
        /// Sets only one barcode types allowed and disables all others.
        /// </summary>
        /// <param name="type"></param>
        private void SetOnlySymbology(BarcodeType type)
        {
            // Builds a DECODER from scratch instead of reading the current one. Every flag starts
            // false and at most one is set true, so all other symbologies end up disabled.
            bool bAZTEC = false;
            bool bCODABAR = false;
            bool bCODE11 = false;
            bool bCODE128 = false;
            bool bCODE39 = false;
            bool bCODE49 = false;
            bool bCODE93 = false;
            bool bCOMPOSITE = false;
            bool bDATAMATRIX = false;
            bool bEAN8 = false;
            bool bEAN13 = false;
            bool bOther12 = false;
            bool bMAXICODE = false;
            bool bMICROPDF = false;
            bool bOCR = false;
            bool bPDF417 = false;
            bool bPOSTNET = false;
            bool bQR = false;
            bool bRSS = false;
            bool bUPCA = false;

            bool bOther21 = false;
            bool bOther22 = false;
            bool bOther23 = false;
            bool bOther24 = false;
            bool bOther25 = false;
            bool bOther26 = false;
            bool bCODABLOCK = false;
            bool bOther28 = false;
            bool bPLANET = false;
            bool bOther30 = false;
            bool bMSI = false;
            bool bOther32 = false;
            bool bOther33 = false;
            bool bMATRIX25 = false;
            bool bPLESSEY = false;
            bool bCHINAPOST = false;
            bool bKOREAPOST = false;
            bool bTELEPEN = false;
            bool bCODE16K = false;
            bool bPOSICODE = false;

            bool bOther41 = false;
            bool bOther42 = false;
            bool bOther43 = false;
            bool bOther44 = false;
            bool bOther45 = false;
            bool bOther46 = false;
            bool bOther47 = false;

            // Uses the same type-to-flag mapping as SetEnableDecoder. A type with no case leaves
            // every flag false, so the write below disables all symbologies.
            switch (type)
            {
                case BarcodeType.AZTEC__Any: bAZTEC = true; break;
                case BarcodeType.CHINAPOST: bCHINAPOST = true; break;
                case BarcodeType.CODABAR__Any: bCODABAR = true; break;
                case BarcodeType.CODABLOCK__Any: bCODABLOCK = true; break;
                case BarcodeType.CODE11__Any: bCODE11 = true; break;
                case BarcodeType.CODE128__Any: bCODE128 = true; break;
                case BarcodeType.CODE16K: bCODE16K = true; break;
                case BarcodeType.CODE39__Any: bCODE39 = true; break;
                case BarcodeType.CODE49__Any: bCODE49 = true; break;
                case BarcodeType.CODE93__Any: bCODE93 = true; break;
                case BarcodeType.COMPOSITE__Any: bCOMPOSITE = true; break;
                case BarcodeType.DATAMATRIX__Any: bDATAMATRIX = true; break;
                case BarcodeType.EAN13__Any: bEAN13 = true; break;
                case BarcodeType.EAN8__Any: bEAN8 = true; break;
                case BarcodeType.KOREAPOST: bKOREAPOST = true; break;
                case BarcodeType.MATRIX2OF5_INTERLEAVED: bMATRIX25 = true; break;
                case BarcodeType.MAXICODE: bMAXICODE = true; break;
                case BarcodeType.MICROPDF417: bMICROPDF = true; break;
                case BarcodeType.MSI_PLESSEY: bMSI = true; break;
                case BarcodeType.OCR: bOCR = true; break;
                case BarcodeType.PDF417__Any: bPDF417 = true; break;
                case BarcodeType.PLANET: bPLANET = true; break;
                case BarcodeType.PLESSEY: bPLESSEY = true; break;
                case BarcodeType.POSICODE__Any: bPOSICODE = true; break;
                case BarcodeType.POSTNET: bPOSTNET = true; break;
                case BarcodeType.QRCODE__Any: bQR = true; break;
                case BarcodeType.RSS__Any: bRSS = true; break;
                case BarcodeType.TELEPEN: bTELEPEN = true; break;
                case BarcodeType.UPCA__Any: bUPCA = true; break;
            }

            // The constructor takes its arguments by position. The bOther placeholders fill the
            // slots between the named symbologies, so adding or moving an argument shifts every
            // later flag onto the wrong symbology. All bOther slots are always passed false.
            DECODER decoder1 =
              new DECODER(
                    bAZTEC,
                    bCODABAR,
                    bCODE11,
                    bCODE128,
                    bCODE39,
                    bCODE49,
                    bCODE93,
                    bCOMPOSITE,
                    bDATAMATRIX,
                    bEAN8,
                    bEAN13,
                    bOther12,
                    bMAXICODE,
                    bMICROPDF,
                    bOCR,
                    bPDF417,
                    bPOSTNET,
                    bQR, bRSS,
                    bUPCA,
                    bOther21,
                    bOther22,
                    bOther23,
                    bOther24,
                    bOther25,
                    bOther26,
                    bCODABLOCK,
                    bOther28,
                    bPLANET,
                    bOther30,
                    bMSI,
                    bOther32,
                    bOther33,
                    bMATRIX25,
                    bPLESSEY,
                    bCHINAPOST,
                    bKOREAPOST,
                    bTELEPEN,
                    bCODE16K,
                    bPOSICODE,
                    bOther41,
                    bOther42,
                    bOther43,
                    bOther44,
                    bOther45,
                    bOther46,
                    bOther47);

            _scannerNew.SetSymbology(ref decoder1);
        }

        /// <summary>
        /// 关闭所有的码制
        /// false=不使能该码制 true=使能该码制
        /// </summary>
        private void DisableAllSymbology()
        {
            // Works through each symbology's own params struct and sets bEnable, which is a
            // separate setting from the flags in the DECODER struct. Each block reads the params
            // from the device first, so only bEnable changes.
            bool bEnable = false; //false=不使能该码制 true=使能该码制

            AZTEC_PARAMS aztecParams;
            _scannerNew.GetAZTEC(out aztecParams);
            aztecParams.bEnable = bEnable;
            _scannerNew.SetAZTEC(ref aztecParams);

            CHINAPOST_PARAMS chinaPostParams;
            _scannerNew.GetCHINAPOST(out chinaPostParams);
            chinaPostParams.bEnable = bEnable;
            _scannerNew.SetCHINAPOST(ref chinaPostParams);

            CODABAR_PARAMS codaBarParams;
            _scannerNew.GetCODABAR(out codaBarParams);
            codaBarParams.bEnable = bEnable;
            _scannerNew.SetCODABAR(ref codaBarParams);

            CODABLOCK_PARAMS codaBlockParams;
            _scannerNew.GetCODABLOCK(out codaBlockParams);
            codaBlockParams.bEnable = bEnable;
            _scannerNew.SetCODABLOCK(ref codaBlockParams);

            CODE11_PARAMS code11Params;
            _scannerNew.GetCODE11(out code11Params);
            code11Params.bEnable = bEnable;
            _scannerNew.SetCODE11(ref code11Params);

            CODE128_PARAMS code128Params;
            _scannerNew.GetCODE128(out code128Params);
            code128Params.bEnable = bEnable;
            _scannerNew.SetCODE128(ref code128Params);

            CODE16K_PARAMS code16kParams;
            _scannerNew.GetCODE16K(out code16kParams);
            code16kParams.bEnable = bEnable;
            _scannerNew.SetCODE16K(ref code16kParams);

            CODE39_PARAMS code39Params;
            _scannerNew.GetCODE39(out code39Params);
            code39Params.bEnable = bEnable;
            _scannerNew.SetCODE39(ref code39Params);

            CODE49_PARAMS code49Params;
            _scannerNew.GetCODE49(out code49Params);
            code49Params.bEnable = bEnable;
            _scannerNew.SetCODE49(ref code49Params);

            CODE93_PARAMS code93Params;
            _scannerNew.GetCODE93(out code93Params);
            code93Params.bEnable = bEnable;
            _scannerNew.SetCODE93(ref code93Params);

            COMPOSITE_PARAMS compositeParams;
            _scannerNew.GetCOMPOSITE(out compositeParams);
            compositeParams.bEnable = bEnable;
            _scannerNew.SetCOMPOSITE(ref compositeParams);

            DATAMATRIX_PARAMS dataMatrixParams;
            _scannerNew.GetDATAMATRIX(out dataMatrixParams);
            dataMatrixParams.bEnable = bEnable;
            _scannerNew.SetDATAMATRIX(ref dataMatrixParams);

            EAN13_PARAMS ean13Params;
            _scannerNew.GetEAN13(out ean13Params);
            ean13Params.bEnable = bEnable;
            _scannerNew.SetEAN13(ref ean13Params);

            EAN8_PARAMS ean8Params;
            _scannerNew.GetEAN8(out ean8Params);
            ean8Params.bEnable = bEnable;
            _scannerNew.SetEAN8(ref ean8Params);

            KOREAPOST_PARAMS koreaPostParams;
            _scannerNew.GetKOREAPOST(out koreaPostParams);
            koreaPostParams.bEnable = bEnable;
            _scannerNew.SetKOREAPOST(ref koreaPostParams);

            MATRIX25_PARAMS matrix25Params;
            _scannerNew.GetMATRIX25(out matrix25Params);
            matrix25Params.bEnable = bEnable;
            _scannerNew.SetMATRIX25(ref matrix25Params);

            MAXICODE_PARAMS maxicodeParams;
            _scannerNew.GetMAXICODE(out maxicodeParams);
            maxicodeParams.bEnable = bEnable;
            _scannerNew.SetMAXICODE(ref maxicodeParams);

            MICROPDF_PARAMS micropdfParams;
            _scannerNew.GetMICROPDF(out micropdfParams);
            micropdfParams.bEnable = bEnable;
            _scannerNew.SetMICROPDF(ref micropdfParams);

            MSI_PARAMS msiParams;
            _scannerNew.GetMSI(out msiParams);
            msiParams.bEnable = bEnable;
            _scannerNew.SetMSI(ref msiParams);

            OCR_PARAMS ocrParams;
            _scannerNew.GetOCR(out ocrParams);
            ocrParams.bEnable = bEnable;
            _scannerNew.SetOCR(ref ocrParams);

            PDF417_PARAMS pdf417Params;
            _scannerNew.GetPDF417(out pdf417Params);
            pdf417Params.bEnable = bEnable;
            _scannerNew.SetPDF417(ref pdf417Params);

            PLANET_PARAMS planetParams;
            _scannerNew.GetPLANET(out planetParams);
            planetParams.bEnable = bEnable;
            _scannerNew.SetPLANET(ref planetParams);

            PLESSEY_PARAMS plesseyParams;
            _scannerNew.GetPLESSEY(out plesseyParams);
            plesseyParams.bEnable = bEnable;
            _scannerNew.SetPLESSEY(ref plesseyParams);

            POSICODE_PARAMS posicodeParams;
            _scannerNew.GetPOSICODE(out posicodeParams);
            posicodeParams.bEnable = bEnable;
            _scannerNew.SetPOSICODE(ref posicodeParams);

            POSTNET_PARAMS postnetParams;
            _scannerNew.GetPOSTNET(out postnetParams);
            postnetParams.bEnable = bEnable;
            _scannerNew.SetPOSTNET(ref postnetParams);

            QR_PARAMS qrParams;
            _scannerNew.GetQR(out qrParams);
            qrParams.bEnable = bEnable;
            _scannerNew.SetQR(ref qrParams);

            RSS_PARAMS rssParams;
            _scannerNew.GetRSS(out rssParams);
            rssParams.bEnable = bEnable;
            _scannerNew.SetRSS(ref rssParams);

            TELEPEN_PARAMS telepenParams;
            _scannerNew.GetTELEPEN(out telepenParams);
            telepenParams.bEnable = bEnable;
            _scannerNew.SetTELEPEN(ref telepenParams);

            UPCA_PARAMS upcaParams;
            _scannerNew.GetUPCA(out upcaParams);
            upcaParams.bEnable = bEnable;
            _scannerNew.SetUPCA(ref upcaParams);
        }

        /// <summary>
        /// 设置指定条码是否启用
        /// </summary>
        /// <param name="type">条码类型</param>
        /// <param name="enable">true=启用 false=不启用</param>
        private void SetEnableBarcode(BarcodeType type, bool enable)
        {
            // Like SetEnableDecoder, but it toggles bEnable in the per-symbology params instead of
            // the DECODER flag. A type with no case makes no device call at all.
            switch (type)
            {
                case BarcodeType.AZTEC__Any:
                    AZTEC_PARAMS aztecParams;
                    _scannerNew.GetAZTEC(out aztecParams);
                    aztecParams.bEnable = enable;
                    _scannerNew.SetAZTEC(ref aztecParams);
                    break;

                case BarcodeType.CHINAPOST:
                    CHINAPOST_PARAMS chinaPostParams;
                    _scannerNew.GetCHINAPOST(out chinaPostParams);
                    chinaPostParams.bEnable = enable;
                    _scannerNew.SetCHINAPOST(ref chinaPostParams);
                    break;

                case BarcodeType.CODABAR__Any:
                    CODABAR_PARAMS codaBarParams;
                    _scannerNew.GetCODABAR(out codaBarParams);
                    codaBarParams.bEnable = enable;
                    _scannerNew.SetCODABAR(ref codaBarParams);
                    break;

                case BarcodeType.CODABLOCK__Any:
                    CODABLOCK_PARAMS codaBlockParams;
                    _scannerNew.GetCODABLOCK(out codaBlockParams);
                    codaBlockParams.bEnable = enable;
                    _scannerNew.SetCODABLOCK(ref codaBlockParams);
                    break;

                case BarcodeType.CODE11__Any:
                    CODE11_PARAMS code11Params;
                    _scannerNew.GetCODE11(out code11Params);
                    code11Params.bEnable = enable;
                    _scannerNew.SetCODE11(ref code11Params);
                    break;

                case BarcodeType.CODE128__Any:
                    CODE128_PARAMS code128Params;
                    _scannerNew.GetCODE128(out code128Params);
                    code128Params.bEnable = enable;
                    _scannerNew.SetCODE128(ref code128Params);
                    break;

                case BarcodeType.CODE16K:
                    CODE16K_PARAMS code16kParams;
                    _scannerNew.GetCODE16K(out code16kParams);
                    code16kParams.bEnable = enable;
                    _scannerNew.SetCODE16K(ref code16kParams);
                    break;

                case BarcodeType.CODE39__Any:
                    CODE39_PARAMS code39Params;
                    _scannerNew.GetCODE39(out code39Params);
                    code39Params.bEnable = enable;
                    _scannerNew.SetCODE39(ref code39Params);
                    break;

                case BarcodeType.CODE49__Any:
                    CODE49_PARAMS code49Params;
                    _scannerNew.GetCODE49(out code49Params);
                    code49Params.bEnable = enable;
                    _scannerNew.SetCODE49(ref code49Params);
                    break;

                case BarcodeType.CODE93__Any:
                    CODE93_PARAMS code93Params;
                    _scannerNew.GetCODE93(out code93Params);
                    code93Params.bEnable = enable;
                    _scannerNew.SetCODE93(ref code93Params);
                    break;

                case BarcodeType.COMPOSITE__Any:
                    COMPOSITE_PARAMS compositeParams;
                    _scannerNew.GetCOMPOSITE(out compositeParams);
                    compositeParams.bEnable = enable;
                    _scannerNew.SetCOMPOSITE(ref compositeParams);
                    break;

                case BarcodeType.DATAMATRIX__Any:
                    DATAMATRIX_PARAMS dataMatrixParams;
                    _scannerNew.GetDATAMATRIX(out dataMatrixParams);
                    dataMatrixParams.bEnable = enable;
                    _scannerNew.SetDATAMATRIX(ref dataMatrixParams);
                    break;

                case BarcodeType.EAN13__Any:
                    EAN13_PARAMS ean13Params;
                    _scannerNew.GetEAN13(out ean13Params);
                    ean13Params.bEnable = enable;
                    _scannerNew.SetEAN13(ref ean13Params);
                    break;

                case BarcodeType.EAN8__Any:
                    EAN8_PARAMS ean8Params;
                    _scannerNew.GetEAN8(out ean8Params);
                    ean8Params.bEnable = enable;
                    _scannerNew.SetEAN8(ref ean8Params);
                    break;

                case BarcodeType.KOREAPOST:
                    KOREAPOST_PARAMS koreaPostParams;
                    _scannerNew.GetKOREAPOST(out koreaPostParams);
                    koreaPostParams.bEnable = enable;
                    _scannerNew.SetKOREAPOST(ref koreaPostParams);
                    break;

                case BarcodeType.MATRIX2OF5_INTERLEAVED:
                    MATRIX25_PARAMS matrix25Params;
                    _scannerNew.GetMATRIX25(out matrix25Params);
                    matrix25Params.bEnable = enable;
                    _scannerNew.SetMATRIX25(ref matrix25Params);
                    break;

                case BarcodeType.MAXICODE:
                    MAXICODE_PARAMS maxicodeParams;
                    _scannerNew.GetMAXICODE(out maxicodeParams);
                    maxicodeParams.bEnable = enable;
                    _scannerNew.SetMAXICODE(ref maxicodeParams);
                    break;

                case BarcodeType.MICROPDF417:
                    MICROPDF_PARAMS micropdfParams;
                    _scannerNew.GetMICROPDF(out micropdfParams);
                    micropdfParams.bEnable = enable;
                    _scannerNew.SetMICROPDF(ref micropdfParams);
                    break;

                case BarcodeType.MSI_PLESSEY:
                    MSI_PARAMS msiParams;
                    _scannerNew.GetMSI(out msiParams);
                    msiParams.bEnable = enable;
                    _scannerNew.SetMSI(ref msiParams);
                    break;

                case BarcodeType.OCR:
                    OCR_PARAMS ocrParams;
                    _scannerNew.GetOCR(out ocrParams);
                    ocrParams.bEnable = enable;
                    _scannerNew.SetOCR(ref ocrParams);
                    break;

                case BarcodeType.PDF417__Any:
                    PDF417_PARAMS pdf417Params;
                    _scannerNew.GetPDF417(out pdf417Params);
                    pdf417Params.bEnable = enable;
                    _scannerNew.SetPDF417(ref pdf417Params);
                    break;

                case BarcodeType.PLANET:
                    PLANET_PARAMS planetParams;
                    _scannerNew.GetPLANET(out planetParams);
                    planetParams.bEnable = enable;
                    _scannerNew.SetPLANET(ref planetParams);
                    break;

                case BarcodeType.PLESSEY:
                    PLESSEY_PARAMS plesseyParams;
                    _scannerNew.GetPLESSEY(out plesseyParams);
                    plesseyParams.bEnable = enable;
                    _scannerNew.SetPLESSEY(ref plesseyParams);
                    break;

                case BarcodeType.POSICODE__Any:
                    POSICODE_PARAMS posicodeParams;
                    _scannerNew.GetPOSICODE(out posicodeParams);
                    posicodeParams.bEnable = enable;
                    _scannerNew.SetPOSICODE(ref posicodeParams);
                    break;

                case BarcodeType.POSTNET:
                    POSTNET_PARAMS postnetParams;
                    _scannerNew.GetPOSTNET(out postnetParams);
                    postnetParams.bEnable = enable;
                    _scannerNew.SetPOSTNET(ref postnetParams);
                    break;

                case BarcodeType.QRCODE__Any:
                    QR_PARAMS qrParams;
                    _scannerNew.GetQR(out qrParams);
                    qrParams.bEnable = enable;
                    _scannerNew.SetQR(ref qrParams);
                    break;

                case BarcodeType.RSS__Any:
                    RSS_PARAMS rssParams;
                    _scannerNew.GetRSS(out rssParams);
                    rssParams.bEnable = enable;
                    _scannerNew.SetRSS(ref rssParams);
                    break;

                case BarcodeType.TELEPEN:
                    TELEPEN_PARAMS telepenParams;
                    _scannerNew.GetTELEPEN(out telepenParams);
                    telepenParams.bEnable = enable;
                    _scannerNew.SetTELEPEN(ref telepenParams);
                    break;

                case BarcodeType.UPCA__Any:
                    UPCA_PARAMS upcaParams;
                    _scannerNew.GetUPCA(out upcaParams);
                    upcaParams.bEnable = enable;
                    _scannerNew.SetUPCA(ref upcaParams);
                    break;
            }
        }

        /// <summary>
        /// Enables a given barcode type for reading, optionally disabling all others.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="enableOnlyThis"></param>
        public override void EnableBarcodeType(Alnotor.Barcoding.BarcodeType type, bool enableOnlyThis)
        {
            // With enableOnlyThis set, the decoder struct is replaced so only this type stays on.
            // Otherwise the type is added to whatever is already enabled. For example,
            // EnableBarcodeType(QRCODE__Any, false) keeps EAN-13 on if it was on, while passing
            // true turns it off.
            if (enableOnlyThis)
            {
                SetOnlySymbology(type);
            }
            else
            {
                this.SetEnableDecoder(type, true);
            }
        }

        /// <summary>
        /// Disables reading of a given type barcode.
        /// </summary>
        /// <param name="type"></param>
        public override void DisableBarcodeType(Alnotor.Barcoding.BarcodeType type)
        {
            // Clears only this type's DECODER flag. A type with no case in SetEnableDecoder leaves
            // the decoder as it was.
            SetEnableDecoder(type, false);
        }

        /// <summary>
        /// Enables all available barcode types for reading.
        /// </summary>
        public override void EnableDefaultBarcodeTypes()
        {
            // Uses the same device call as the constructor, which turns every symbology back on,
            // including any turned off by SetOnlySymbology or DisableBarcodeType.
            _scannerNew.SetSymbologyAll();
        }

        #endregion
    }
}
