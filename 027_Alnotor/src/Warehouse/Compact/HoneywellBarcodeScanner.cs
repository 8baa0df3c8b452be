/*
 * Adapts a Honeywell HSM.Embedded.Decoding decoder to the BarcodeScanner base class. Construction
 * starts the scanner module: it creates and connects a DecodeAssembly, configures it from the
 * first EXM file it finds or else enables every symbology, and hooks FormControl's global key
 * events. Pressing the Print key while the turned-on flag is set starts a soft-triggered scan, and
 * releasing it cancels the scan. The decoder reports through DecodeEvent, whose success path plays
 * a sound, clears the flag and passes the text and a mapped BarcodeType to OnScan. Barcode types
 * chosen by callers are turned into decoder settings through switch maps and the SymbologyEnumMap
 * index table. StopScannerModule saves the flag and disposes the decoder, and StartScannerModule
 * rebuilds the decoder and restores the flag, so the two are meant to be used in pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Alnotor;
using Alnotor.Barcoding;
using Alnotor.Common;
using Alnotor.CompactForms;

using HSM.Embedded.Decoding;
using HSM.Embedded.Hardware;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Classes and methods for Honeywell barcode scanner
    /// </summary>
    public class HoneywellBarcodeScanner : BarcodeScanner
    {
        #region constants and variables ************************************************
        /// <summary>
        /// Prefix on every log message this class writes, so each entry can be traced to this
        /// scanner.
        /// </summary>
        private const string TAG = "Alnotor.Compact.Core.Honeywell.Dolphin.60s::HoneywellBarcodeScanner";

        private const string SYMID_GS1_128 = "I";

        /// <summary>
        /// Root-level folder searched after the application's main path when StartScannerModule
        /// looks for an EXM file.
        /// </summary>
        private const string PATH_HONEYWELL = @"\Honeywell";

        /// <summary>
        /// Both EXM file names are tried in each folder, ScanDemo first and then DecodeSettings;
        /// the search order is in StartScannerModule.
        /// </summary>
        private const string EXM_SCANDEMO = "ScanDemo.exe.config.exm";
        private const string EXM_DECODESETTINGS = "DecodeSettings.exm";

        /// <summary>
        /// Decoder handle. It is null until StartScannerModule creates it and null again after
        /// StopScannerModule, which is why the key handlers and SetSymbologiesAll test it before
        /// use.
        /// </summary>
        private DecodeAssembly _decode;
        /// <summary>
        /// Hardware sound taken from a short-lived DecodeComponent. It stays null if that lookup
        /// throws, so every Play call checks it and swallows errors.
        /// </summary>
        private Sound _sound;
        /// <summary>
        /// Turned-on state saved by StopScannerModule and put back by StartScannerModule. It starts
        /// as false, so a newly constructed scanner stays off until TurnOn is called.
        /// </summary>
        private bool _fLastState;
        /// <summary>
        /// Gate for the trigger key: key-down starts a scan only while this is true. A successful
        /// decode clears it, so each scan needs a new TurnOn.
        /// </summary>
        private bool _fTurnedOn;

        /// <summary>
        /// Snapshot filled by BackupSymbologySettings and written back by RestoreSymbologySettings.
        /// Only the next backup replaces it, so a restore can be repeated.
        /// </summary>
        private List<SymbologyConfigurator> _listBackup = new List<SymbologyConfigurator>();

        /// <summary>
        /// Fills the SymbologyEnumMap positions whose symbology has no DecodeAssembly property,
        /// keeping later entries at the right index. Every member has the value 0, so
        /// Convert.ToInt32 on any of them gives 0.
        /// </summary>
        internal enum UnsupportedCodes
        {
            Code16K = 0,
            GridMatrix = 0,
            LabelCode = 0,
            Posicode = 0,

            Code49 = 0,
            Plessey = 0,
        }

        /// <summary>
        /// Maps HSM.Embedded.Decoding.SymbologyConfigurator.Symbologies --> decoder property
        /// </summary>
        internal static Enum[] SymbologyEnumMap =
		{
			DecodeAssembly.MatrixCodes.AztecCode,  /* 0 */
			DecodeAssembly.LinearCodes.Codabar,
			DecodeAssembly.LinearCodes.Code11,
			DecodeAssembly.LinearCodes.Code128,
			DecodeAssembly.LinearCodes.Code39,
			UnsupportedCodes.Code49,
			DecodeAssembly.LinearCodes.Code93,
			DecodeAssembly.MatrixCodes.Composite,
			DecodeAssembly.MatrixCodes.DataMatrix,
			DecodeAssembly.RetailCodes.EAN8,
			DecodeAssembly.RetailCodes.EAN13, /* 10 */
			DecodeAssembly.LinearCodes.Interleaved2_of_5,
			DecodeAssembly.MatrixCodes.MaxiCode,
			DecodeAssembly.MatrixCodes.MicroPDF,
			DecodeAssembly.OCRSetting.OCRA,
			DecodeAssembly.MatrixCodes.PDF417,
			DecodeAssembly.PostalCodes.PostNETCode,
			DecodeAssembly.MatrixCodes.QRCode,
			DecodeAssembly.LinearCodes.RSS,
			DecodeAssembly.RetailCodes.UPCA,
			DecodeAssembly.RetailCodes.UPCE0, /* 20 */
			DecodeAssembly.RetailCodes.UPCE1,
			DecodeAssembly.LinearCodes.ISBT,
			DecodeAssembly.PostalCodes.BritishPost,
			DecodeAssembly.PostalCodes.CanadianPost,
			DecodeAssembly.PostalCodes.AustralianPost,
			DecodeAssembly.LinearCodes.IATA2_of_5,
			DecodeAssembly.MatrixCodes.Codablock,
			DecodeAssembly.PostalCodes.JapanesePostal,
			DecodeAssembly.PostalCodes.PlanetCode,
			DecodeAssembly.PostalCodes.KIXCode, /* 30 */
			DecodeAssembly.LinearCodes.MSI,
			DecodeAssembly.LinearCodes.TLC39,
			DecodeAssembly.LinearCodes.Trioptic,
			DecodeAssembly.LinearCodes.Code32,
			DecodeAssembly.LinearCodes.Standard2_of_5,
			DecodeAssembly.LinearCodes.Matrix2_of_5,
			UnsupportedCodes.Plessey,
			DecodeAssembly.LinearCodes.ChinaPost,
			DecodeAssembly.LinearCodes.KoreaPost,
			DecodeAssembly.LinearCodes.Telepen, /* 40 */
			UnsupportedCodes.Code16K,
			UnsupportedCodes.Posicode,
			DecodeAssembly.RetailCodes.CouponCode,
			DecodeAssembly.PostalCodes.USPS4CB,
			DecodeAssembly.PostalCodes.IDTag,
			UnsupportedCodes.LabelCode,
			DecodeAssembly.LinearCodes.EAN128, /* GS1-128 */
			DecodeAssembly.MatrixCodes.HanXin,
			UnsupportedCodes.GridMatrix,
			DecodeAssembly.PostalCodes.None, /* 50 */
			DecodeAssembly.PostalCodes.USPostals,
	   };

        #endregion

        #region private events *********************************************************

        /// <summary>
        /// Handles FormControl's global key-down, subscribed in StartScannerModule. Only the Print
        /// key is acted on. While the scanner is off the key is left unhandled so other handlers
        /// still receive it; otherwise the key is consumed and a soft-triggered scan begins, and
        /// its result arrives later through _decode_DecodeEvent.
        /// </summary>
        private void FormControl_GlobalKeyDown(object sender, KeyEventArgs e)
        {
            // Process a press of Hardware Barcode button it only if Scanner is turned ON
            // to prevent interference of Back and Forward navigation in MobileIE

            if (e.KeyCode != Keys.Print)
            {
                return;
            }

            if ( ! _fTurnedOn)
                return;

            // Marked handled only after the turned-on check passes; moving this earlier would
            // swallow the key even while scanning is off.
            e.Handled = true;

            // The decoder is null between StopScannerModule and a successful restart, so the key
            // can arrive with no decoder to call.
            if (_decode != null)
            {
                _decode.ScanBarcode();
            }
        }

        /// <summary>
        /// Releasing the Print key cancels the scan started on key-down. Unlike key-down, the
        /// release is consumed whether or not the scanner is turned on, and the cancel call is made
        /// whenever a decoder exists.
        /// </summary>
        private void FormControl_GlobalKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Print)
            {
                return;
            }

            e.Handled = true;

            if (_decode != null)
            {
                _decode.CancelScanBarcode();
            }
        }

        /// <summary>
        /// Decode event is fired as a result of Soft Trigger Event.
        /// This method returns result back to Application.
        /// </summary>
        /// <param name="sender">Object that initiated the event.</param>
        /// <param name="e">An object that contains the event data. </param>
        private void _decode_DecodeEvent(object sender, HSM.Embedded.Decoding.DecodeAssembly.DecodeEventArgs e)
        {
            // Checksum errors, system message errors and any result code not listed share the
            // negative-sound path. Cancel and no-data end quietly, and only DECODE_SUCCESS reaches
            // OnScan.
            switch (e.ResultCode)
            {
                case DecodeAssembly.ResultCodes.DECODE_E_CHECKSUM:
                case DecodeAssembly.ResultCodes.DECODE_E_SYSMSGERR:
                default:

                    Exception ex = e.Exception;

                    // Sound errors are swallowed so a failed beep cannot stop the result from
                    // being logged or delivered.
                    try
                    {
                        if (_sound != null)
                        {
                            _sound.Play(Sound.SoundTypes.NegativeSound);
                        }
                    }
                    catch
                    {
                    }

                    // When both are set, DecodeException takes precedence over the general
                    // Exception, so the log carries the decoder-specific error.
                    if (e.DecodeException != null)
                    {
                        ex = e.DecodeException;
                    }

                    // The log entry holds the result code and the chosen exception, which may
                    // itself be null.
                    Log.Write(
                        string.Format("{0}#_decode_DecodeEvent failed: ResultCode = '{1}'",
                            TAG, e.ResultCode.ToString()), ex);

                    break;

                case DecodeAssembly.ResultCodes.DECODE_SUCCESS:

                    try
                    {
                        if (_sound != null)
                        {
                            _sound.Play(Sound.SoundTypes.PositiveSound);
                        }
                    }
                    catch
                    {
                    }

                    // Clearing the flag here means the next Print key-down is ignored until the
                    // application calls TurnOn again; key-up still cancels.
                    TurnOff();
                    // Blocks the thread that raised the event for 30 ms before the data is passed
                    // on.
                    Thread.Sleep(30);

                    String strData = e.Message;

                    // Only the first element of CodeId is used. It is cast to the CodeID enum and
                    // translated by the CodeID overload of ToBarcodeType, which logs and returns
                    // (BarcodeType)0 for an ID it has no case for.
                    SymbologyConfigurator.CodeID codeID = (SymbologyConfigurator.CodeID)e.CodeId[0];

                    BarcodeType barcodeType = ToBarcodeType(codeID);

                    // OnScan belongs to the base class and passes the decoded text and type on to
                    // the application.
                    OnScan(strData, barcodeType);
                    break;

                // Cancelled or empty scans play no sound and write no log.
                case DecodeAssembly.ResultCodes.DECODE_E_CANCEL:
                case DecodeAssembly.ResultCodes.DECODE_E_NODATA:
                    break;
            }
        }

        #endregion

        #region public methods *********************************************************

        /// <summary>
        /// Returns true if scanning by the hardware trigger key is enabled
        /// </summary>
        public override bool IsTurnedOn
        {
            get
            {
                // Reports only the flag; it says nothing about whether a decoder currently exists.
                return _fTurnedOn;
            }
        }

        /// <summary>
        /// Enables scanning by the hardware trigger key.
        /// </summary>
        public override void TurnOn()
        {
            // Only sets the flag read by the key-down handler. It starts no scan and does not
            // touch the decoder, and StopScannerModule saves the flag while StartScannerModule
            // restores it.
            _fTurnedOn = true;
        }

        /// <summary>
        /// Disables scanning by the hardware trigger key.
        /// </summary>
        public override void TurnOff()
        {
            // Also called on the success path of _decode_DecodeEvent, so a scan turns the scanner
            // off by itself.
            _fTurnedOn = false;
        }

        /// <summary>
        /// IDisposable method for this control
        /// </summary>
        public override void Dispose()
        {
            // Releases all resources used by this control
            base.Dispose();

            // Stops scanner module
            StopScannerModule();
        }

        /// <summary>
        /// Backup all current seetings of language codes--for Honeywell tc55. (bug #18797)
        /// </summary>
        public override void BackupSymbologySettings()
        {
            // The previous snapshot is dropped first, so a later restore writes back only what
            // this pass read.
            _listBackup.Clear();
            // Every value of the Symbologies enum is visited.
            List<HSM.Embedded.Decoding.SymbologyConfigurator.Symbologies> listSymbologies =
                Common.Helper.GetEnumValues<SymbologyConfigurator.Symbologies>();

            SymbologyConfigurator config = null;
            foreach (SymbologyConfigurator.Symbologies symbology in listSymbologies)
            {
                try
                {
                    // Each symbology gets its own configurator, so each list entry holds only its
                    // own captured settings.
                    config = new SymbologyConfigurator(symbology);
                    config.ReadConfig(SymbologyConfigurator.SetupTypes.CAPTURE_SETTINGS);
                    _listBackup.Add(config);
                }
                catch (Exception ex)
                {
                    // A symbology whose read fails is logged and left out, and the loop goes on,
                    // so the backup can be partial.
                    Log.Write(
                        string.Format("{0}::BackupSymbologySettings failed: Symbology = '{1}'", 
                            TAG, symbology), ex);
                }
            }
        }

        /// <summary>
        /// Restore all previous settings of language codes--for Honeywell tc55. (bug #18797)
        /// </summary>
        public override void RestoreSymbologySettings()
        {
            // Writes back each saved configurator in list order. An empty list does nothing, which
            // happens before any backup or when every read failed.
            foreach (SymbologyConfigurator config in _listBackup)
            {
                try
                {
                    config.WriteConfig();
                }
                catch (Exception ex)
                {
                    // A failed write is logged with its symbology and the loop continues, so one
                    // bad entry does not block the rest.
                    Log.Write(
                        string.Format("{0}::RestoreSymbologySettings failed: Symbology = '{1}'", 
                            TAG, config.Symbology), ex);
                }
            }
        }

        #endregion

        #region internal methods and functions *****************************************

        /// <summary>
        /// Stops scanner module
        /// </summary>
        public override void StopScannerModule()
        {
            // Scanner
            _fLastState = _fTurnedOn;
            // The flag is cleared only after its value is saved, so the next StartScannerModule
            // restores the state from before the stop. A second stop in a row saves false.
            _fTurnedOn = false;

            // Removing a newly created delegate works because delegates compare equal by target
            // and method; these removals pair with the subscriptions in StartScannerModule.
            FormControl.GlobalKeyDown -= new KeyEventHandler(FormControl_GlobalKeyDown);
            FormControl.GlobalKeyUp -= new KeyEventHandler(FormControl_GlobalKeyUp);

            if (_decode != null)
            {
                // Disposed and set to null so the key handlers and SetSymbologiesAll see no
                // decoder until the next start.
                _decode.Dispose();
                _decode = null;
            }

            return;
        }

        /// <summary>
        /// Starts scanner module
        /// </summary>
        public override void StartScannerModule()
        {
            // Any exception is logged and swallowed, so callers, including the constructor, get no
            // sign of failure. A failure before the key events are hooked leaves the Print key
            // with no effect and the flag not restored.
            try
            {
                _decode = new DecodeAssembly();

                //Get Hardware Sound
                try
                {
                    // Only the Sound object is kept and the component used to get it is disposed
                    // at once. A failure here leaves _sound null without stopping the start.
                    DecodeComponent decodeComponent = new DecodeComponent();
                    _sound = decodeComponent.Sound;
                    decodeComponent.Dispose();
                }
                catch
                {
                }

                // Sends every decode result, good or bad, to _decode_DecodeEvent.
                _decode.DecodeEvent +=
                 new HSM.Embedded.Decoding.DecodeAssembly.DecodeEventHandler(_decode_DecodeEvent);

                // Settings are applied only after Connect, either from the EXM file or through
                // ENABLE_SYMBOLOGY_ALL.
                _decode.Connect();

                // First, check for config file based on Application base path
                String strExmFile = Path.Combine(PathConfiguration.MainPath, EXM_SCANDEMO);
                if ( ! File.Exists(strExmFile))
                {
                    strExmFile = Path.Combine(PathConfiguration.MainPath, EXM_DECODESETTINGS);
                }
                // Each later candidate is tried only if the one before it is missing.
                if ( ! File.Exists(strExmFile))
                {
                    strExmFile = Path.Combine(PATH_HONEYWELL, EXM_SCANDEMO);
                }
                if ( ! File.Exists(strExmFile))
                {
                    // If this last candidate is also missing, the path is still passed on, and
                    // ConfigureFromExm returns false for it.
                    strExmFile = Path.Combine(PATH_HONEYWELL, EXM_DECODESETTINGS);
                }
                
                // If no file is found or applying it fails, every symbology is switched on through
                // ENABLE_SYMBOLOGY_ALL.
                if ( ! ConfigureFromExm(strExmFile))
                {
                    // on failure
                    SetSymbologiesAll(true);
                }

                // Hooked only once the decoder is set up; the matching removals are in
                // StopScannerModule.
                FormControl.GlobalKeyDown += new KeyEventHandler(FormControl_GlobalKeyDown);
                FormControl.GlobalKeyUp += new KeyEventHandler(FormControl_GlobalKeyUp);

                // Restores the state saved by the last StopScannerModule; on the first start this
                // is false.
                _fTurnedOn = _fLastState;

                return;
            }
            catch (Exception ex)
            {
                Log.Write(string.Format("{0}#StartScannerModule failed", TAG), ex);
            }
        }

        /// <summary>
        /// Enables the default barcode types
        /// </summary>
        public override void EnableDefaultBarcodeTypes()
        {
            // Each call passes false, so these six types are added to whatever is already enabled
            // rather than replacing it.
            EnableBarcodeType(BarcodeType.EAN8, false);
            EnableBarcodeType(BarcodeType.EAN13, false);
            EnableBarcodeType(BarcodeType.GS1_128, false);
            EnableBarcodeType(BarcodeType.PDF417, false);

            // Datamatrix due to Motorola portofolio need to have it enable by default
            EnableBarcodeType(BarcodeType.DataMatrix, false);
            EnableBarcodeType(BarcodeType.QR, false);
        }

        /// <summary>
        /// Enables specified barcode type
        /// </summary>
        /// <param name="type">Barcode type</param>
        /// <param name="enableOnlyThis">Disable all other barcodes</param>
        public override void EnableBarcodeType(BarcodeType type, bool enableOnlyThis)
        {
            // Firstly, turn off all code types
            if ( enableOnlyThis)
            {
                // With enableOnlyThis set, every symbology is switched off first, so the type
                // enabled next is the only one left on.
                SetSymbologiesAll(false);
            }

            // A type with no case in ToSymbologies is logged and becomes Symbologies value 0, so
            // EnableSymbology acts on whichever case value 0 falls into.
            SymbologyConfigurator.Symbologies symbology = ToSymbologies(type);
            EnableSymbology(symbology, true);
        }

        /// <summary>
        /// Disables specified barcode type
        /// </summary>
        /// <param name="type">Barcode type</param>
        public override void DisableBarcodeType(BarcodeType type)
        {
            // Uses the same translation as EnableBarcodeType. For a postal type this writes 0 to
            // the shared postal property, whichever postal type was named.
            SymbologyConfigurator.Symbologies symbology = ToSymbologies(type);
            EnableSymbology(symbology, false);
        }

        #endregion

        #region private methods and functions *****************************************

        /// <summary>
        /// Constructing the object starts the scanner module at once. StartScannerModule swallows
        /// its own errors, so construction succeeds even if the decoder could not be opened.
        /// </summary>
        public HoneywellBarcodeScanner()
        {
            StartScannerModule();
            return;
        }
        /// <summary>
        /// Enables or Disables all symbologies
        /// </summary>
        /// <param name="fEnable"></param>
        private void SetSymbologiesAll(Boolean fEnable)
        {
            // Does nothing while the decoder is null, unlike EnableSymbology, which needs a live
            // decoder.
            if (_decode != null)
            {
                // The flag becomes 1 for on and 0 for off on the single ENABLE_SYMBOLOGY_ALL
                // property.
                _decode.SetDecoderProperty(DecodeAssembly.Misc.ENABLE_SYMBOLOGY_ALL, (fEnable) ? 1 : 0);
            }
        }

        /// <summary>
        /// Enables or Disables the given symbology
        /// </summary>
        /// <param name="Symbology"></param>
        /// <param name="State"></param>
        private void EnableSymbology(SymbologyConfigurator.Symbologies Symbology, Boolean State)
        {
            // Value written when State is false; the cases below raise it when State is true,
            // except the postal case, which uses its own value.
            Int32 iTemp = 0;

            try
            {
                // Needs a live decoder: _decode is used without a null check, so a call after
                // StopScannerModule throws. Any exception, including one from indexing the map, is
                // rethrown to the caller.
                switch (Symbology)
                {
                    // All these postal symbologies write to the one MatrixCodes.Postal property.
                    // Enabling one writes the integer value of its SymbologyEnumMap entry, which
                    // replaces whatever postal value was written before.
                    case SymbologyConfigurator.Symbologies.USCodePostNET:
                    case SymbologyConfigurator.Symbologies.RoyalMail:
                    case SymbologyConfigurator.Symbologies.CanadaPost:
                    case SymbologyConfigurator.Symbologies.AustralianPost:
                    case SymbologyConfigurator.Symbologies.JapanesePost:
                    case SymbologyConfigurator.Symbologies.USCodePlanet:
                    case SymbologyConfigurator.Symbologies.DutchPost:
                    case SymbologyConfigurator.Symbologies.USPS4CB:
                    case SymbologyConfigurator.Symbologies.IDTag:
                    case SymbologyConfigurator.Symbologies.USPostals:
                        {
                            Enum decoderProperty;
                            Int32 pmValue;

                            decoderProperty = DecodeAssembly.MatrixCodes.Postal;

                            // Disabling writes 0 whichever postal symbology is named. For example,
                            // disabling DutchPost also clears a value that an earlier USCodePlanet
                            // enable had written.
                            pmValue = Convert.ToInt32(SymbologyEnumMap[Convert.ToInt32(Symbology)]);
                            if (State == false)
                            {
                                pmValue = 0;
                            }
                            _decode.SetDecoderProperty(decoderProperty, pmValue);
                        }
                        break;

                    case SymbologyConfigurator.Symbologies.DataMatrix:
                        {
                            Enum decoderProperty;

                            // In this case the map entry is used as the property itself. Enabling
                            // writes 3 rather than 1.
                            decoderProperty = SymbologyEnumMap[Convert.ToInt32(Symbology)];
                            iTemp = 0;
                            if (State == true)
                            {
                                iTemp = 3;
                            }
                            _decode.SetDecoderProperty(decoderProperty, iTemp);
                        }   
                        break;

                    case SymbologyConfigurator.Symbologies.MaxiCode:
                        {
                            Enum decoderProperty;

                            decoderProperty = SymbologyEnumMap[Convert.ToInt32(Symbology)];
                            iTemp = 0;
                            if (State == true)
                            {
                                // MaxiCode is written as 127 when enabled and 0 when disabled.
                                iTemp = 127;
                            }
                            _decode.SetDecoderProperty(decoderProperty, iTemp);
                        }
                        break;

                    // Handled directly, without indexing SymbologyEnumMap.
                    case SymbologyConfigurator.Symbologies.ENABLE_SYMBOLOGY_ALL:
                        if (State == true) 
                        {
                            iTemp = 1;
                        }
                        _decode.SetDecoderProperty(DecodeAssembly.Misc.ENABLE_SYMBOLOGY_ALL, iTemp);
                        break;

                    default:
                        {
                            // The map has 52 entries, indexes 0 to 51, looked up by the
                            // symbology's integer value; for example, entry 8 is DataMatrix. A
                            // value above 51 throws IndexOutOfRangeException, which is rethrown.
                            // Entries from UnsupportedCodes are passed to SetDecoderProperty as
                            // they stand.
                            Enum decoderProperty = SymbologyEnumMap[Convert.ToInt32(Symbology)];
                            if (State == true)
                            {
                                iTemp = 1;
                            }
                            _decode.SetDecoderProperty(decoderProperty, iTemp);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// use HSM.Embedded.Decoding.DecodeConfigurator to apply 
        /// the settings from Honeywell EXM file to HSM.Embedded.Decoding.DecodeAssembly
        /// </summary>
        /// <param name="strExmFile">full path to Honeywell EXM file</param>
        /// <returns></returns>
        private Boolean ConfigureFromExm(String strExmFile)
        {
            // A missing file returns false before any reflection is done, which is how the last
            // search candidate in StartScannerModule leads to enabling all symbologies.
            if ( ! File.Exists(strExmFile))
            {
                return false;
            }

            object theInstance = null;

            try
            {
                // create instance of DecodeConfigurator

                Assembly theAssembly = typeof(DecodeAssembly).Assembly;

                // DecodeConfigurator is looked up by name in the assembly that defines
                // DecodeAssembly, through a non-public instance constructor that takes the file
                // path. If the type or constructor is not found, the null dereference that follows
                // is caught below and the method returns false.
                Type TheConfigurator = theAssembly.GetType("HSM.Embedded.Decoding.DecodeConfigurator");

                ConstructorInfo theConstructorInfo =
                    TheConfigurator.GetConstructor(
                         BindingFlags.Instance | BindingFlags.NonPublic,
                         null,
                         new Type[] { typeof(String) },
                         null);
                theInstance = theConstructorInfo.Invoke( new Object[] { strExmFile });

                // invoke DecodeConfigurator.ApplySettings
                MethodInfo theMethodInfo = TheConfigurator.GetMethod("ApplySettings");
                // ApplySettings is called with the live decoder and the BARCODE section of the EXM
                // file. GetMethod with only a name finds public methods only.
                Object[] parametersArray = new Object[] { _decode, ExmDecodeSection.BARCODE };

                // An exception thrown inside ApplySettings arrives wrapped in
                // TargetInvocationException and is logged like any other failure.
                theMethodInfo.Invoke(theInstance, parametersArray);

                // The finally block still runs after this return, so the configurator is disposed
                // whether applying succeeded or not.
                return true;
            }

            catch (Exception ex)
            {
                Log.Write(
                    string.Format("{0}#ConfigureFromExm failed: Exm file = '{1}'", 
                        TAG, strExmFile), ex);
                return false;
            }
            finally
            {
                // Runs only if construction succeeded. The instance is disposed through a cast to
                // IDisposable.
                if (theInstance != null)
                {
                    ((IDisposable)theInstance).Dispose();
                }
            }
        }

        #region map: SymbologyConfigurator.Symbologies <--> Alnotor.Barcoding.BarcodeType ****
        /// <summary>
        /// Map: SymbologyConfigurator.Symbologies --> Alnotor.Barcoding.BarcodeType
        /// </summary>
        /// <param name="symbology">HSM.Embedded.Decoding.SymbologyConfigurator.Symbologies</param>
        /// <returns>Alnotor.Barcoding.BarcodeType</returns>
        private BarcodeType ToBarcodeType(SymbologyConfigurator.Symbologies symbology)
        {
            // Most names match, but Code49 maps to CodeF, KoreanPost to KorrespondenzPostal,
            // Standard2Of5 to CodeD2of5ind, RoyalMail to RoyalSecure and UpcE to UPCE0.
            // Symbologies without a case, such as IDTag and USPostals, go to the default.
            switch (symbology)
            {
                case SymbologyConfigurator.Symbologies.AustralianPost:
                    return BarcodeType.AustraliaPostal;

                case SymbologyConfigurator.Symbologies.AztecCode:
                    return BarcodeType.AztecCode;

                case SymbologyConfigurator.Symbologies.RoyalMail:
                    return BarcodeType.RoyalSecure;

                case SymbologyConfigurator.Symbologies.CanadaPost:
                    return BarcodeType.CanadianPostal;

                case SymbologyConfigurator.Symbologies.ChinaPost:
                    return BarcodeType.ChinaPostal;

                case SymbologyConfigurator.Symbologies.Codabar:
                    return BarcodeType.Codabar;

                case SymbologyConfigurator.Symbologies.Codablock:
                    return BarcodeType.Codablock;

                case SymbologyConfigurator.Symbologies.Code11:
                    return BarcodeType.Code11;

                case SymbologyConfigurator.Symbologies.Code128:
                    return BarcodeType.Code128;

                case SymbologyConfigurator.Symbologies.Code16K:
                    return BarcodeType.Code16K;

                case SymbologyConfigurator.Symbologies.Code32:
                    return BarcodeType.Code32;

                case SymbologyConfigurator.Symbologies.Code39:
                    return BarcodeType.Code39;

                case SymbologyConfigurator.Symbologies.Code49:
                    return BarcodeType.CodeF;

                case SymbologyConfigurator.Symbologies.Code93:
                    return BarcodeType.Code93;

                case SymbologyConfigurator.Symbologies.Composite:
                    return BarcodeType.Composite;

                case SymbologyConfigurator.Symbologies.CouponCode:
                    return BarcodeType.CouponCode;

                case SymbologyConfigurator.Symbologies.DataMatrix:
                    return BarcodeType.DataMatrix;

                case SymbologyConfigurator.Symbologies.DutchPost:
                    return BarcodeType.DutchPostal;

                case SymbologyConfigurator.Symbologies.EAN13:
                    return BarcodeType.EAN13;

                case SymbologyConfigurator.Symbologies.EAN8:
                    return BarcodeType.EAN8;

                case SymbologyConfigurator.Symbologies.EAN128:
                    return BarcodeType.GS1_128;

                case SymbologyConfigurator.Symbologies.HanXin:
                    return BarcodeType.HanXin;

                case SymbologyConfigurator.Symbologies.IATA2Of5:
                    return BarcodeType.IATA2of5;

                case SymbologyConfigurator.Symbologies.Interleaved2of5:
                    return BarcodeType.CodeI2of5;

                case SymbologyConfigurator.Symbologies.ISBT:
                    return BarcodeType.ISBT128;

                case SymbologyConfigurator.Symbologies.JapanesePost:
                    return BarcodeType.JapanesePostal;

                case SymbologyConfigurator.Symbologies.KoreanPost:
                    return BarcodeType.KorrespondenzPostal;

                case SymbologyConfigurator.Symbologies.Matrix2Of5:
                    return BarcodeType.Matrix2of5;

                case SymbologyConfigurator.Symbologies.MaxiCode:
                    return BarcodeType.MaxiCode;

                case SymbologyConfigurator.Symbologies.MicroPDF:
                    return BarcodeType.MicroPDF417;

                case SymbologyConfigurator.Symbologies.MSI:
                    return BarcodeType.MSI;

                case SymbologyConfigurator.Symbologies.OCR:
                    return BarcodeType.OCR;

                case SymbologyConfigurator.Symbologies.PDF417:
                    return BarcodeType.PDF417;

                case SymbologyConfigurator.Symbologies.USCodePlanet:
                    return BarcodeType.PlanetCode;

                case SymbologyConfigurator.Symbologies.Plessey:
                    return BarcodeType.Plessey;

                case SymbologyConfigurator.Symbologies.Posicode:
                    return BarcodeType.Posicode;

                case SymbologyConfigurator.Symbologies.USCodePostNET:
                    return BarcodeType.PostNETCode;

                case SymbologyConfigurator.Symbologies.QrCode:
                    return BarcodeType.QR;

                case SymbologyConfigurator.Symbologies.RSS:
                    return BarcodeType.RSS;

                case SymbologyConfigurator.Symbologies.Standard2Of5:
                    return BarcodeType.CodeD2of5ind;

                case SymbologyConfigurator.Symbologies.Telepen:
                    return BarcodeType.CodeTelepen;

                case SymbologyConfigurator.Symbologies.TLC39:
                    return BarcodeType.TLC39;

                case SymbologyConfigurator.Symbologies.Trioptic:
                    return BarcodeType.Trioptic;

                case SymbologyConfigurator.Symbologies.UpcA:
                    return BarcodeType.UPCA;

                case SymbologyConfigurator.Symbologies.UpcE:
                    return BarcodeType.UPCE0;

                case SymbologyConfigurator.Symbologies.UpcE1:
                    return BarcodeType.UPCE1;

                case SymbologyConfigurator.Symbologies.USPS4CB:
                    return BarcodeType.USPS4CB;

                default:
                    Log.Write(
                    string.Format("{0}#ToBarcodeType(SymbologyConfigurator.Symbologies) failed: Unknown Symbology = '{1}'",
                        TAG, symbology));
                    // (BarcodeType)0 is whichever member has the value 0, so a caller cannot tell
                    // an unknown symbology from that real member.
                    return (BarcodeType)0;
            }
        }

        /// <summary>
        /// Map: Alnotor.Barcoding.BarcodeType --> SymbologyConfigurator.Symbologies 
        /// </summary>
        /// <param name="barcodeType">Alnotor.Barcoding.BarcodeType</param>
        /// <returns>HSM.Embedded.Decoding.SymbologyConfigurator.Symbologies</returns>
        private SymbologyConfigurator.Symbologies ToSymbologies(BarcodeType barcodeType)
        {
            // Covers the same pairs as the Symbologies overload of ToBarcodeType, in the opposite
            // direction, so each listed type survives a round trip, for example UPCE0 to UpcE and
            // back to UPCE0.
            switch (barcodeType)
            {
                case BarcodeType.AustraliaPostal:
                    return SymbologyConfigurator.Symbologies.AustralianPost;

                case BarcodeType.AztecCode:
                    return SymbologyConfigurator.Symbologies.AztecCode;

                case BarcodeType.RoyalSecure:
                    return SymbologyConfigurator.Symbologies.RoyalMail;

                case BarcodeType.CanadianPostal:
                    return SymbologyConfigurator.Symbologies.CanadaPost;

                case BarcodeType.ChinaPostal:
                    return SymbologyConfigurator.Symbologies.ChinaPost;

                case BarcodeType.Codabar:
                    return SymbologyConfigurator.Symbologies.Codabar;

                case BarcodeType.Codablock:
                    return SymbologyConfigurator.Symbologies.Codablock;

                case BarcodeType.Code11:
                    return SymbologyConfigurator.Symbologies.Code11;

                case BarcodeType.Code128:
                    return SymbologyConfigurator.Symbologies.Code128;

                case BarcodeType.Code16K:
                    return SymbologyConfigurator.Symbologies.Code16K;

                case BarcodeType.Code32:
                    return SymbologyConfigurator.Symbologies.Code32;

                case BarcodeType.Code39:
                    return SymbologyConfigurator.Symbologies.Code39;

                case BarcodeType.CodeF:
                    return SymbologyConfigurator.Symbologies.Code49;

                case BarcodeType.Code93:
                    return SymbologyConfigurator.Symbologies.Code93;

                case BarcodeType.Composite:
                    return SymbologyConfigurator.Symbologies.Composite;

                case BarcodeType.CouponCode:
                    return SymbologyConfigurator.Symbologies.CouponCode;

                case BarcodeType.DataMatrix:
                    return SymbologyConfigurator.Symbologies.DataMatrix;

                case BarcodeType.DutchPostal:
                    return SymbologyConfigurator.Symbologies.DutchPost;

                case BarcodeType.EAN13:
                    return SymbologyConfigurator.Symbologies.EAN13;

                case BarcodeType.EAN8:
                    return SymbologyConfigurator.Symbologies.EAN8;

                case BarcodeType.GS1_128:
                    return SymbologyConfigurator.Symbologies.EAN128;

                case BarcodeType.HanXin:
                    return SymbologyConfigurator.Symbologies.HanXin;

                case BarcodeType.IATA2of5:
                    return SymbologyConfigurator.Symbologies.IATA2Of5;

                case BarcodeType.CodeI2of5:
                    return SymbologyConfigurator.Symbologies.Interleaved2of5;

                case BarcodeType.ISBT128:
                    return SymbologyConfigurator.Symbologies.ISBT;

                case BarcodeType.JapanesePostal:
                    return SymbologyConfigurator.Symbologies.JapanesePost;

                case BarcodeType.KorrespondenzPostal:
                    return SymbologyConfigurator.Symbologies.KoreanPost;

                case BarcodeType.Matrix2of5:
                    return SymbologyConfigurator.Symbologies.Matrix2Of5;

                case BarcodeType.MaxiCode:
                    return SymbologyConfigurator.Symbologies.MaxiCode;

                case BarcodeType.MicroPDF417:
                    return SymbologyConfigurator.Symbologies.MicroPDF;

                case BarcodeType.MSI:
                    return SymbologyConfigurator.Symbologies.MSI;

                case BarcodeType.OCR:
                    return SymbologyConfigurator.Symbologies.OCR;

                case BarcodeType.PDF417:
                    return SymbologyConfigurator.Symbologies.PDF417;

                case BarcodeType.PlanetCode:
                    return SymbologyConfigurator.Symbologies.USCodePlanet;

                case BarcodeType.Plessey:
                    return SymbologyConfigurator.Symbologies.Plessey;

                case BarcodeType.Posicode:
                    return SymbologyConfigurator.Symbologies.Posicode;

                case BarcodeType.PostNETCode:
                    return SymbologyConfigurator.Symbologies.USCodePostNET;

                case BarcodeType.QR:
                    return SymbologyConfigurator.Symbologies.QrCode;

                case BarcodeType.RSS:
                    return SymbologyConfigurator.Symbologies.RSS;

                case BarcodeType.CodeD2of5ind:
                    return SymbologyConfigurator.Symbologies.Standard2Of5;

                case BarcodeType.CodeTelepen:
                    return SymbologyConfigurator.Symbologies.Telepen;

                case BarcodeType.TLC39:
                    return SymbologyConfigurator.Symbologies.TLC39;

                case BarcodeType.Trioptic:
                    return SymbologyConfigurator.Symbologies.Trioptic;

                case BarcodeType.UPCA:
                    return SymbologyConfigurator.Symbologies.UpcA;

                case BarcodeType.UPCE0:
                    return SymbologyConfigurator.Symbologies.UpcE;

                case BarcodeType.UPCE1:
                    return SymbologyConfigurator.Symbologies.UpcE1;

                case BarcodeType.USPS4CB:
                    return SymbologyConfigurator.Symbologies.USPS4CB;

                default:
                    Log.Write(
                        string.Format("{0}#ToSymbologies failed: Unknown BarcodeType = '{1}'",
                            TAG, barcodeType));
                    // Value 0 is then handled by EnableSymbology like any real symbology value.
                    return (SymbologyConfigurator.Symbologies)0;
            }
        }
        #endregion
 
        #region map: SymbologyConfigurator.CodeID <--> Alnotor.Barcoding.BarcodeType ******

        /// <summary>
        /// Map: SymbologyConfigurator.CodeID --> Alnotor.Barcoding.BarcodeType
        /// </summary>
        /// <param name="codeID">HSM.Embedded.Decoding.SymbologyConfigurator.CodeID</param>
        /// <returns>Alnotor.Barcoding.BarcodeType</returns>
        private BarcodeType ToBarcodeType(SymbologyConfigurator.CodeID codeID)
        {
            // Translates the code ID reported with a successful decode. No case returns IATA2of5,
            // ISBT128, RSS, CouponCode or UPCE1, so this path never produces those types; an
            // unlisted ID is logged and returns (BarcodeType)0.
            switch (codeID)
            {
                case SymbologyConfigurator.CodeID.AUSTRALIA_POST:
                    return BarcodeType.AustraliaPostal;

                case SymbologyConfigurator.CodeID.AZTEC:
                    return BarcodeType.AztecCode;

                case SymbologyConfigurator.CodeID.ROYAL_POST:
                    return BarcodeType.RoyalSecure;

                case SymbologyConfigurator.CodeID.CANADIAN_POST:
                    return BarcodeType.CanadianPostal;

                case SymbologyConfigurator.CodeID.CHINA_POST:
                    return BarcodeType.ChinaPostal;

                case SymbologyConfigurator.CodeID.CODABAR:
                    return BarcodeType.Codabar;

                case SymbologyConfigurator.CodeID.CODABLOCK:
                    return BarcodeType.Codablock;

                case SymbologyConfigurator.CodeID.CODE11:
                    return BarcodeType.Code11;

                case SymbologyConfigurator.CodeID.CODE128:
                    return BarcodeType.Code128;

                case SymbologyConfigurator.CodeID.CODE16K:
                    return BarcodeType.Code16K;

                case SymbologyConfigurator.CodeID.CODE32:
                    return BarcodeType.Code32;

                case SymbologyConfigurator.CodeID.CODE39:
                    return BarcodeType.Code39;

                case SymbologyConfigurator.CodeID.CODE49:
                    return BarcodeType.CodeF;

                case SymbologyConfigurator.CodeID.CODE93:
                    return BarcodeType.Code93;

                case SymbologyConfigurator.CodeID.COMPOSITE:
                    return BarcodeType.Composite;

                case SymbologyConfigurator.CodeID.DATAMATRIX:
                    return BarcodeType.DataMatrix;

                case SymbologyConfigurator.CodeID.DUTCH_POST:
                    return BarcodeType.DutchPostal;

                case SymbologyConfigurator.CodeID.EAN13:
                    return BarcodeType.EAN13;

                case SymbologyConfigurator.CodeID.EAN8:
                    return BarcodeType.EAN8;

                case SymbologyConfigurator.CodeID.EAN128:
                    return BarcodeType.GS1_128;

                case SymbologyConfigurator.CodeID.HANXIN:
                    return BarcodeType.HanXin;

                case SymbologyConfigurator.CodeID.I2OF5:
                    return BarcodeType.CodeI2of5;

                case SymbologyConfigurator.CodeID.JAPAN_POST:
                    return BarcodeType.JapanesePostal;

                case SymbologyConfigurator.CodeID.KOREA_POST:
                    return BarcodeType.KorrespondenzPostal;

                case SymbologyConfigurator.CodeID.MATRIX_M2OF5:
                    return BarcodeType.Matrix2of5;

                case SymbologyConfigurator.CodeID.MAXICODE:
                    return BarcodeType.MaxiCode;

                case SymbologyConfigurator.CodeID.MICROPDF:
                    return BarcodeType.MicroPDF417;

                case SymbologyConfigurator.CodeID.MSI:
                    return BarcodeType.MSI;

                case SymbologyConfigurator.CodeID.OCR:
                    return BarcodeType.OCR;

                case SymbologyConfigurator.CodeID.PDF417:
                    return BarcodeType.PDF417;

                case SymbologyConfigurator.CodeID.US_PLANET:
                    return BarcodeType.PlanetCode;

                case SymbologyConfigurator.CodeID.PLESSEY:
                    return BarcodeType.Plessey;

                case SymbologyConfigurator.CodeID.POSICODE:
                    return BarcodeType.Posicode;

                case SymbologyConfigurator.CodeID.US_POSTNET:
                    return BarcodeType.PostNETCode;

                case SymbologyConfigurator.CodeID.QRCODE:
                    return BarcodeType.QR;

                // D2OF5 maps back only to CodeD2of5ind, although ToCodeID sends both IATA2of5 and
                // CodeD2of5ind to it.
                case SymbologyConfigurator.CodeID.D2OF5:
                    return BarcodeType.CodeD2of5ind;

                case SymbologyConfigurator.CodeID.TELEPEN:
                    return BarcodeType.CodeTelepen;

                case SymbologyConfigurator.CodeID.TLC39:
                    return BarcodeType.TLC39;

                case SymbologyConfigurator.CodeID.TRIOPTIC:
                    return BarcodeType.Trioptic;

                case SymbologyConfigurator.CodeID.UPCA:
                    return BarcodeType.UPCA;

                case SymbologyConfigurator.CodeID.UPCE:
                    return BarcodeType.UPCE0;

                case SymbologyConfigurator.CodeID.USPS4CB:
                    return BarcodeType.USPS4CB;

                default:
                    Log.Write(
                        string.Format("{0}#ToBarcodeType(SymbologyConfigurator.CodeID) failed: Unknown CodeId = '{1}'",
                            TAG, codeID));
                    return (BarcodeType)0;
            }
        }

        /// <summary>
        /// Map: Alnotor.Barcoding.BarcodeType --> HSM.Embedded.Decoding.SymbologyConfigurator.CodeID
        /// </summary>
        /// <param name="barcodeType">Alnotor.Barcoding.BarcodeType</param>
        /// <returns>HSM.Embedded.Decoding.SymbologyConfigurator.CodeID</returns>
        private SymbologyConfigurator.CodeID ToCodeID(BarcodeType barcodeType)
        {
            // Not a strict inverse of the CodeID overload of ToBarcodeType, because several types
            // share an ID. CouponCode shares UPCA, IATA2of5 and CodeD2of5ind share D2OF5, ISBT128
            // shares CODE128, and RSS shares COMPOSITE. For example, ISBT128 becomes CODE128,
            // which maps back to Code128. UPCE1 has no case and goes to the default.
            switch (barcodeType)
            {
                case BarcodeType.AustraliaPostal:
                    return SymbologyConfigurator.CodeID.AUSTRALIA_POST;

                case BarcodeType.AztecCode:
                    return SymbologyConfigurator.CodeID.AZTEC;

                case BarcodeType.RoyalSecure:
                    return SymbologyConfigurator.CodeID.ROYAL_POST;

                case BarcodeType.CanadianPostal:
                    return SymbologyConfigurator.CodeID.CANADIAN_POST;

                case BarcodeType.ChinaPostal:
                    return SymbologyConfigurator.CodeID.CHINA_POST;

                case BarcodeType.Codabar:
                    return SymbologyConfigurator.CodeID.CODABAR;

                case BarcodeType.Codablock:
                    return SymbologyConfigurator.CodeID.CODABLOCK;

                case BarcodeType.Code11:
                    return SymbologyConfigurator.CodeID.CODE11;

                case BarcodeType.Code128:
                    return SymbologyConfigurator.CodeID.CODE128;

                case BarcodeType.Code16K:
                    return SymbologyConfigurator.CodeID.CODE16K;

                case BarcodeType.Code32:
                    return SymbologyConfigurator.CodeID.CODE32;

                case BarcodeType.Code39:
                    return SymbologyConfigurator.CodeID.CODE39;

                case BarcodeType.CodeF:
                    return SymbologyConfigurator.CodeID.CODE49;

                case BarcodeType.Code93:
                    return SymbologyConfigurator.CodeID.CODE93;

                case BarcodeType.Composite:
                    return SymbologyConfigurator.CodeID.COMPOSITE;

                case BarcodeType.CouponCode:
                    // CouponCode shares UPCA's ID, so mapping it back gives UPCA.
                    return SymbologyConfigurator.CodeID.UPCA;

                case BarcodeType.DataMatrix:
                    return SymbologyConfigurator.CodeID.DATAMATRIX;

                case BarcodeType.DutchPostal:
                    return SymbologyConfigurator.CodeID.DUTCH_POST;

                case BarcodeType.EAN13:
                    return SymbologyConfigurator.CodeID.EAN13;

                case BarcodeType.EAN8:
                    return SymbologyConfigurator.CodeID.EAN8;

                case BarcodeType.GS1_128:
                    return SymbologyConfigurator.CodeID.EAN128;

                case BarcodeType.HanXin:
                    return SymbologyConfigurator.CodeID.HANXIN;

                case BarcodeType.IATA2of5:
                    // IATA2of5 shares the D2OF5 ID, so mapping it back gives CodeD2of5ind.
                    return SymbologyConfigurator.CodeID.D2OF5;

                case BarcodeType.CodeI2of5:
                    return SymbologyConfigurator.CodeID.I2OF5;

                case BarcodeType.ISBT128:
                    // ISBT128 shares the CODE128 ID.
                    return SymbologyConfigurator.CodeID.CODE128;

                case BarcodeType.JapanesePostal:
                    return SymbologyConfigurator.CodeID.JAPAN_POST;

                case BarcodeType.KorrespondenzPostal:
                    return SymbologyConfigurator.CodeID.KOREA_POST;

                case BarcodeType.Matrix2of5:
                    return SymbologyConfigurator.CodeID.MATRIX_M2OF5;

                case BarcodeType.MaxiCode:
                    return SymbologyConfigurator.CodeID.MAXICODE;

                case BarcodeType.MicroPDF417:
                    return SymbologyConfigurator.CodeID.MICROPDF;

                case BarcodeType.MSI:
                    return SymbologyConfigurator.CodeID.MSI;

                case BarcodeType.OCR:
                    return SymbologyConfigurator.CodeID.OCR;

                case BarcodeType.PDF417:
                    return SymbologyConfigurator.CodeID.PDF417;

                case BarcodeType.PlanetCode:
                    return SymbologyConfigurator.CodeID.US_PLANET;

                case BarcodeType.Plessey:
                    return SymbologyConfigurator.CodeID.PLESSEY;

                case BarcodeType.Posicode:
                    return SymbologyConfigurator.CodeID.POSICODE;

                case BarcodeType.PostNETCode:
                    return SymbologyConfigurator.CodeID.US_POSTNET;

                case BarcodeType.QR:
                    return SymbologyConfigurator.CodeID.QRCODE;

                case BarcodeType.RSS:
                    // RSS shares the COMPOSITE ID, so the reverse map gives Composite.
                    return SymbologyConfigurator.CodeID.COMPOSITE;

                case BarcodeType.CodeD2of5ind:
                    return SymbologyConfigurator.CodeID.D2OF5;

                case BarcodeType.CodeTelepen:
                    return SymbologyConfigurator.CodeID.TELEPEN;

                case BarcodeType.TLC39:
                    return SymbologyConfigurator.CodeID.TLC39;

                case BarcodeType.Trioptic:
                    return SymbologyConfigurator.CodeID.TRIOPTIC;

                case BarcodeType.UPCA:
                    return SymbologyConfigurator.CodeID.UPCA;

                case BarcodeType.UPCE0:
                    return SymbologyConfigurator.CodeID.UPCE;

                case BarcodeType.USPS4CB:
                    return SymbologyConfigurator.CodeID.USPS4CB;

                default:
                    Log.Write(
                        string.Format("{0}#ToCodeID failed: Unknown BarcodeType = '{1}'",
                            TAG, barcodeType));
                    // An unknown type is logged and becomes CodeID value 0, whichever member that
                    // is.
                    return (SymbologyConfigurator.CodeID)0;
            }
        }
        #endregion
 
        #endregion private methods and functions ***************************************

    }
}
