/*
 * Keeps the enable state of every supported symbology on an Intermec BarcodeReader in snapshots
 * keyed by BarcodeType, and writes such snapshots back to the reader. The constructor takes a
 * first snapshot as the defaults, which RestoreDefaults and Dispose later write back. Backup takes
 * a second snapshot that Restore writes back. SetEnable changes a single type, optionally after
 * switching everything off. ReadSymbologyValue and WriteSymbologyValue are the only places that
 * touch reader.Symbology: each maps a BarcodeType to one reader property and converts between a
 * bool and that property's enable enum.
 */
#region

using System;
using System.Collections.Generic;
using Alnotor.Barcoding;
using Alnotor.Warehouse.Compact;
using Intermec.DataCollection2;

#endregion

namespace Alnotor.Compact.Core.Intermec.SK3
{
    /// <summary>
    /// Holds the reader only by reference: Dispose here writes settings back to it but never
    /// disposes it. The owning scanner must dispose this object before disposing the reader, which
    /// is the order IntermecBarcodeScanner.Dispose uses.
    /// </summary>
    public class IntermecBarcodeScannerSymbologies : IDisposable
    {
        /// <summary>
        /// The SupportedSymbologies property is set to this same array, so its contents decide
        /// which keys every snapshot holds and so which symbologies Backup, Restore and
        /// RestoreDefaults cover. Every type listed here has a case in both switch statements
        /// below, so none of them reaches the logging branches.
        /// </summary>
        public static BarcodeType[] SupportedSymbologies2D =
        {
            BarcodeType.AUSTRALIAN_POST,
            BarcodeType.AZTEC,
            BarcodeType.BPO,
            BarcodeType.CANADIAN_POST,
            BarcodeType.CODABAR,
            BarcodeType.CODABLOCK,
            BarcodeType.CODE_11,
            BarcodeType.CODE_128,
            BarcodeType.CODE_39,
            BarcodeType.CODE_93,
            BarcodeType.COMPOSITE_AB,
            BarcodeType.COMPOSITE_C,
            BarcodeType.DATAMATRIX,
            BarcodeType.DUTCH_POST,
            BarcodeType.EAN_13,
            BarcodeType.EAN_8,
            BarcodeType.EAN_128,
            BarcodeType.GS1_DATABAR_EXPANDED,
            BarcodeType.GS1_DATABAR_LIMITED,
            BarcodeType.GS1_DATABAR_OMNIDIRECTIONAL,
            BarcodeType.HAN_XIN,
            BarcodeType.I2OF5,
            BarcodeType.ISBT,
            BarcodeType.JAPAN_POST,
            BarcodeType.MATRIX_2OF5,
            BarcodeType.MAXICODE,
            BarcodeType.MICRO_PDF417,
            BarcodeType.MSI,
            BarcodeType.PDF_417,
            BarcodeType.PLANET,
            BarcodeType.PLESSEY,
            BarcodeType.POSTNET,
            BarcodeType.QR_CODE,
            BarcodeType.STANDARD_2OF5,
            BarcodeType.TELEPEN,
            BarcodeType.TLC_39,
            BarcodeType.UPC_A,
            BarcodeType.UPC_E,
            BarcodeType.UPC_E1
        };

        private string deviceType;
        /// <summary>
        /// Snapshot taken once in the constructor. It is set to null by Dispose, so after that
        /// RestoreDefaults and any further Dispose write nothing.
        /// </summary>
        private Dictionary<BarcodeType, bool> defaultSym;
        /// <summary>
        /// Shared with the scanner that created it; every read and write in this class goes through
        /// reader.Symbology.
        /// </summary>
        private BarcodeReader reader;
        /// <summary>
        /// Stays null until the first Backup, so a Restore before any Backup writes nothing. Each
        /// Backup replaces it with a completely new snapshot, so only one level of backup exists.
        /// </summary>
        private Dictionary<BarcodeType, bool> settingsSym;

        /// <param name="reader"> Barcode reader whose symbology settings are read and written </param>
        /// <param name="deviceType"> Device type of the internal scanner port </param>
        public IntermecBarcodeScannerSymbologies(BarcodeReader reader, string deviceType)
        {
            this.deviceType = deviceType;
            this.reader = reader;
            // Must come before ReadSettings, which iterates this property. If the two lines were
            // swapped, the property would still be null, the defaults would be an empty
            // dictionary, and RestoreDefaults and Dispose would silently write nothing.
            SupportedSymbologies = SupportedSymbologies2D;
            defaultSym = ReadSettings();
        }


        /// <summary>
        /// Dispose does not suppress finalization, so this also runs after an explicit Dispose. The
        /// reader may already be finalized here, so defaultSym is cleared first and nothing is written.
        /// </summary>
        ~IntermecBarcodeScannerSymbologies()
        {
            defaultSym = null;
            Dispose();
        }

        /// <summary>
        ///     All symbologies could be supported by a device
        /// </summary>
        public BarcodeType[] SupportedSymbologies { get; private set; }

        /// <summary>
        /// Builds a new dictionary with one entry per supported type, each value read live from the
        /// reader. For example, if only Code 128 and QR are on, the result maps CODE_128 and
        /// QR_CODE to true and the other 37 types to false. A null or empty list gives an empty
        /// dictionary. Dictionary.Add throws on a repeated key, so a type listed twice in the array
        /// would make construction fail.
        /// </summary>
        private Dictionary<BarcodeType, bool> ReadSettings()
        {
            var res = new Dictionary<BarcodeType, bool>();
            if (SupportedSymbologies != null && SupportedSymbologies.Length > 0)
                foreach (BarcodeType countrySym in SupportedSymbologies)
                    res.Add(countrySym, ReadSymbologyValue(countrySym));
            return res;
        }

        /// <summary>
        /// Writes each entry to the reader one at a time. Types that are not keys in the dictionary
        /// keep whatever state the reader already has. A null or empty dictionary writes nothing.
        /// </summary>
        private void WriteSettings(Dictionary<BarcodeType, bool> syms)
        {
            if (syms != null && syms.Count > 0)
                foreach (var sym in syms)
                    WriteSymbologyValue(sym.Key, sym.Value);
        }

        /// <summary>
        /// With only set, the reader first disables every symbology through DisableAll, and then
        /// the requested type is written. That order is what leaves exactly one type on. For
        /// example, SetEnable(QR_CODE, true, true) ends with only QR enabled. Writing first and
        /// then calling DisableAll would switch the requested type off again. If the type has no
        /// case, or is UNKNOWN, the write step only logs, so with only set the reader is left with
        /// everything disabled.
        /// </summary>
        public void SetEnable(BarcodeType barcodeType, bool value, bool only)
        {
            if (only)
                reader.Symbology.DisableAll();
            WriteSymbologyValue(barcodeType, value);
        }

        /// <summary>
        /// Writes the construction-time snapshot back to the reader. This does nothing once Dispose
        /// has cleared it.
        /// </summary>
        public void RestoreDefaults()
        {
            WriteSettings(defaultSym);
        }

        public void Backup()
        {
            // Overwrites any earlier backup; it never merges with it.
            settingsSym = ReadSettings();
        }

        public void Restore()
        {
            // Does not clear settingsSym, so the same backup can be restored again as often as
            // needed.
            WriteSettings(settingsSym);
        }

        private bool ReadSymbologyValue(BarcodeType barcodeType)
        {
            // Starting at false means that UNKNOWN, and any type without a case, reports disabled
            // after being logged. In that situation the reader is not queried at all.
            bool res = false;
            switch (barcodeType)
            {
                case BarcodeType.AUSTRALIAN_POST:
                    // Each case compares one reader property with its "enabled" enum member. Any
                    // other value of that enum counts as disabled.
                    res = reader.Symbology.AustralianPost.Enable == CSymbology.CAustralianPost.EEnable.EnableEnable;
                    break;
                case BarcodeType.AZTEC:
                    res = reader.Symbology.Aztec.Enable == CSymbology.CAztec.EEnable.EnableEnable;
                    break;
                case BarcodeType.BPO:
                    res = reader.Symbology.Bpo.Enable == CSymbology.CBpo.EEnable.EnableEnable;
                    break;
                case BarcodeType.CANADIAN_POST:
                    res = reader.Symbology.CanadaPost.Enable == CSymbology.CCanadaPost.EEnable.EnableEnable;
                    break;
                case BarcodeType.CODABAR:
                    res = reader.Symbology.Codabar.Enable == CSymbology.CCodabar.EEnable.EnableEnable;
                    break;
                case BarcodeType.CODABLOCK:
                    // CODABLOCK is read from the CodablockA settings alone.
                    res = reader.Symbology.CodablockA.Enable == CSymbology.CCodablockA.EEnable.EnableEnable;
                    break;
                case BarcodeType.CODE_11:
                    res = reader.Symbology.Code11.Enable == CSymbology.CCode11.EEnable.EnableEnable;
                    break;
                case BarcodeType.CODE_128:
                    // CODE_128, EAN_128 and ISBT are separate flags on the same Code128 settings
                    // object, so each one is read, and later written, independently of the other
                    // two.
                    res = reader.Symbology.Code128.EnableCode128 == CSymbology.CCode128.EEnableCode128.EnableCode128Enable;
                    break;
                case BarcodeType.CODE_39:
                    res = reader.Symbology.Code39.Enable == CSymbology.CCode39.EEnable.EnableEnable;
                    break;
                case BarcodeType.CODE_93:
                    res = reader.Symbology.Code93.Enable == CSymbology.CCode93.EEnable.EnableEnable;
                    break;
                case BarcodeType.COMPOSITE_AB:
                    // The two composite types are separate flags on one Gs1Composite object.
                    res = reader.Symbology.Gs1Composite.EnableGs1CompositeAb == CSymbology.CGs1Composite.EEnableGs1CompositeAb.EnableGs1CompositeAbEnable;
                    break;
                case BarcodeType.COMPOSITE_C:
                    res = reader.Symbology.Gs1Composite.EnableGs1CompositeC == CSymbology.CGs1Composite.EEnableGs1CompositeC.EnableGs1CompositeCEnable;
                    break;
                case BarcodeType.DATAMATRIX:
                    res = reader.Symbology.Datamatrix.Enable == CSymbology.CDatamatrix.EEnable.EnableEnable;
                    break;
                case BarcodeType.DUTCH_POST:
                    res = reader.Symbology.DutchPost.Enable == CSymbology.CDutchPost.EEnable.EnableEnable;
                    break;
                case BarcodeType.EAN_13:
                    // EAN_13, EAN_8, UPC_A, UPC_E and UPC_E1 are five separate flags on the shared
                    // EanUpc object.
                    res = reader.Symbology.EanUpc.EnableEan13 == CSymbology.CEanUpc.EEnableEan13.EnableEan13Enable;
                    break;
                case BarcodeType.EAN_8:
                    res = reader.Symbology.EanUpc.EnableEan8 == CSymbology.CEanUpc.EEnableEan8.EnableEan8Enable;
                    break;
                case BarcodeType.EAN_128:
                    res = reader.Symbology.Code128.EnableGs1With128 == CSymbology.CCode128.EEnableGs1With128.EnableGs1With128Enable;
                    break;
                case BarcodeType.GS1_DATABAR_EXPANDED:
                    res = reader.Symbology.Gs1DataBarExpanded.Enable == CSymbology.CGs1DataBarExpanded.EEnable.EnableEnable;
                    break;
                case BarcodeType.GS1_DATABAR_LIMITED:
                    res = reader.Symbology.Gs1DataBarLimited.Enable == CSymbology.CGs1DataBarLimited.EEnable.EnableEnable;
                    break;
                case BarcodeType.GS1_DATABAR_OMNIDIRECTIONAL:
                    res = reader.Symbology.Gs1DataBarOmniDirectional.Enable == CSymbology.CGs1DataBarOmniDirectional.EEnable.EnableEnable;
                    break;
                case BarcodeType.HAN_XIN:
                    res = reader.Symbology.HanXin.Enable == CSymbology.CHanXin.EEnable.EnableEnable;
                    break;
                case BarcodeType.I2OF5:
                    res = reader.Symbology.Interleaved2Of5.Enable == CSymbology.CInterleaved2Of5.EEnable.EnableEnable;
                    break;
                case BarcodeType.ISBT:
                    // This enum's members are named plainly Enable and Disable, unlike the
                    // prefixed names used by the other symbologies.
                    res = reader.Symbology.Code128.EnableIsbt128 == CSymbology.CCode128.EEnableIsbt128.Enable;
                    break;
                case BarcodeType.JAPAN_POST:
                    res = reader.Symbology.JapanPost.Enable == CSymbology.CJapanPost.EEnable.EnableEnable;
                    break;
                case BarcodeType.MATRIX_2OF5:
                    res = reader.Symbology.Matrix2Of5.Enable == CSymbology.CMatrix2Of5.EEnable.EnableEnable;
                    break;
                case BarcodeType.MAXICODE:
                    res = reader.Symbology.Maxicode.Enable == CSymbology.CMaxicode.EEnable.EnableEnable;
                    break;
                case BarcodeType.MICRO_PDF417:
                    res = reader.Symbology.MicroPdf417.EnableMicroPdf417 == CSymbology.CMicroPdf417.EEnableMicroPdf417.EnableMicroPdf417Enable;
                    break;
                case BarcodeType.MSI:
                    res = reader.Symbology.Msi.Enable == CSymbology.CMsi.EEnable.EnableEnable;
                    break;
                case BarcodeType.PDF_417:
                    res = reader.Symbology.Pdf417.EnablePdf417 == CSymbology.CPdf417.EEnablePdf417.EnablePdf417Enable;
                    break;
                case BarcodeType.PLANET:
                    res = reader.Symbology.Planet.Enable == CSymbology.CPlanet.EEnable.EnableEnable;
                    break;
                case BarcodeType.PLESSEY:
                    res = reader.Symbology.Plessey.Enable == CSymbology.CPlessey.EEnable.EnableEnable;
                    break;
                case BarcodeType.POSTNET:
                    res = reader.Symbology.Postnet.Enable == CSymbology.CPostnet.EEnable.EnableEnable;
                    break;
                case BarcodeType.QR_CODE:
                    res = reader.Symbology.QrCode.Enable == CSymbology.CQrCode.EEnable.EnableEnable;
                    break;
                case BarcodeType.STANDARD_2OF5:
                    res = reader.Symbology.Standard2Of5.Enable == CSymbology.CStandard2Of5.EEnable.EnableEnable;
                    break;
                case BarcodeType.TELEPEN:
                    res = reader.Symbology.Telepen.Enable == CSymbology.CTelepen.EEnable.EnableEnable;
                    break;
                case BarcodeType.TLC_39:
                    res = reader.Symbology.Tlc39.Enable == CSymbology.CTlc39.EEnable.EnableEnable;
                    break;
                // UNKNOWN is not in the supported list, so it can arrive here only through a
                // direct call. It gets its own log text and reads as false.
                case BarcodeType.UNKNOWN:
                    Log.Write("ReadSymbologyValue unknown barcode type");
                    break;
                case BarcodeType.UPC_A:
                    res = reader.Symbology.EanUpc.EnableUpca == CSymbology.CEanUpc.EEnableUpca.EnableUpcaEnable;
                    break;
                case BarcodeType.UPC_E:
                    res = reader.Symbology.EanUpc.EnableUpce == CSymbology.CEanUpc.EEnableUpce.EnableUpceEnable;
                    break;
                case BarcodeType.UPC_E1:
                    res = reader.Symbology.EanUpc.EnableUpce1 == CSymbology.CEanUpc.EEnableUpce1.EnableUpce1Enable;
                    break;
                default:
                    // Types outside both the switch and the supported list are logged with their
                    // name and read as false.
                    Log.Write("ReadSymbologyValue unsupported barcode type: " + barcodeType);
                    break;
            }

            return res;
        }

        /// <summary>
        /// Mirror of ReadSymbologyValue: true selects the property's enabled member and false
        /// selects its disabled member. Each case writes exactly one reader property, so other
        /// flags on a shared settings object are left as they were.
        /// </summary>
        private void WriteSymbologyValue(BarcodeType barcodeType, bool value)
        {
            switch (barcodeType)
            {
                case BarcodeType.AUSTRALIAN_POST:
                    // Same pattern for every case below: a single conditional assignment to the
                    // one property that ReadSymbologyValue reads for the same type.
                    reader.Symbology.AustralianPost.Enable = value ? CSymbology.CAustralianPost.EEnable.EnableEnable : CSymbology.CAustralianPost.EEnable.EnableDisable;
                    break;
                case BarcodeType.AZTEC:
                    reader.Symbology.Aztec.Enable = value ? CSymbology.CAztec.EEnable.EnableEnable : CSymbology.CAztec.EEnable.EnableDisable;
                    break;
                case BarcodeType.BPO:
                    reader.Symbology.Bpo.Enable = value ? CSymbology.CBpo.EEnable.EnableEnable : CSymbology.CBpo.EEnable.EnableDisable;
                    break;
                case BarcodeType.CANADIAN_POST:
                    reader.Symbology.CanadaPost.Enable = value ? CSymbology.CCanadaPost.EEnable.EnableEnable : CSymbology.CCanadaPost.EEnable.EnableDisable;
                    break;
                case BarcodeType.CODABAR:
                    reader.Symbology.Codabar.Enable = value ? CSymbology.CCodabar.EEnable.EnableEnable : CSymbology.CCodabar.EEnable.EnableDisable;
                    break;
                case BarcodeType.CODABLOCK:
                    reader.Symbology.CodablockA.Enable = value ? CSymbology.CCodablockA.EEnable.EnableEnable : CSymbology.CCodablockA.EEnable.EnableDisable;
                    break;
                case BarcodeType.CODE_11:
                    reader.Symbology.Code11.Enable = value ? CSymbology.CCode11.EEnable.EnableEnable : CSymbology.CCode11.EEnable.EnableDisable;
                    break;
                case BarcodeType.CODE_128:
                    reader.Symbology.Code128.EnableCode128 = value ? CSymbology.CCode128.EEnableCode128.EnableCode128Enable : CSymbology.CCode128.EEnableCode128.EnableCode128Disable;
                    break;
                case BarcodeType.CODE_39:
                    reader.Symbology.Code39.Enable = value ? CSymbology.CCode39.EEnable.EnableEnable : CSymbology.CCode39.EEnable.EnableDisable;
                    break;
                case BarcodeType.CODE_93:
                    reader.Symbology.Code93.Enable = value ? CSymbology.CCode93.EEnable.EnableEnable : CSymbology.CCode93.EEnable.EnableDisable;
                    break;
                case BarcodeType.COMPOSITE_AB:
                    // COMPOSITE_AB and COMPOSITE_C each write only their own flag on Gs1Composite.
                    reader.Symbology.Gs1Composite.EnableGs1CompositeAb = value
                        ? CSymbology.CGs1Composite.EEnableGs1CompositeAb.EnableGs1CompositeAbEnable
                        : CSymbology.CGs1Composite.EEnableGs1CompositeAb.EnableGs1CompositeAbDisable;
                    break;
                case BarcodeType.COMPOSITE_C:
                    reader.Symbology.Gs1Composite.EnableGs1CompositeC = value
                        ? CSymbology.CGs1Composite.EEnableGs1CompositeC.EnableGs1CompositeCEnable
                        : CSymbology.CGs1Composite.EEnableGs1CompositeC.EnableGs1CompositeCDisable;
                    break;
                case BarcodeType.DATAMATRIX:
                    reader.Symbology.Datamatrix.Enable = value ? CSymbology.CDatamatrix.EEnable.EnableEnable : CSymbology.CDatamatrix.EEnable.EnableDisable;
                    break;
                case BarcodeType.DUTCH_POST:
                    reader.Symbology.DutchPost.Enable = value ? CSymbology.CDutchPost.EEnable.EnableEnable : CSymbology.CDutchPost.EEnable.EnableDisable;
                    break;
                case BarcodeType.EAN_13:
                    reader.Symbology.EanUpc.EnableEan13 = value ? CSymbology.CEanUpc.EEnableEan13.EnableEan13Enable : CSymbology.CEanUpc.EEnableEan13.EnableEan13Disable;
                    break;
                case BarcodeType.EAN_8:
                    reader.Symbology.EanUpc.EnableEan8 = value ? CSymbology.CEanUpc.EEnableEan8.EnableEan8Enable : CSymbology.CEanUpc.EEnableEan8.EnableEan8Disable;
                    break;
                case BarcodeType.EAN_128:
                    // Writes the GS1 flag on Code128 and leaves EnableCode128 untouched, so
                    // enabling EAN_128 does not change the CODE_128 state that is read back.
                    reader.Symbology.Code128.EnableGs1With128 = value ? CSymbology.CCode128.EEnableGs1With128.EnableGs1With128Enable : CSymbology.CCode128.EEnableGs1With128.EnableGs1With128Disable;
                    break;
                case BarcodeType.GS1_DATABAR_EXPANDED:
                    reader.Symbology.Gs1DataBarExpanded.Enable = value ? CSymbology.CGs1DataBarExpanded.EEnable.EnableEnable : CSymbology.CGs1DataBarExpanded.EEnable.EnableDisable;
                    break;
                case BarcodeType.GS1_DATABAR_LIMITED:
                    reader.Symbology.Gs1DataBarLimited.Enable = value ? CSymbology.CGs1DataBarLimited.EEnable.EnableEnable : CSymbology.CGs1DataBarLimited.EEnable.EnableDisable;
                    break;
                case BarcodeType.GS1_DATABAR_OMNIDIRECTIONAL:
                    reader.Symbology.Gs1DataBarOmniDirectional.Enable = value ? CSymbology.CGs1DataBarOmniDirectional.EEnable.EnableEnable : CSymbology.CGs1DataBarOmniDirectional.EEnable.EnableDisable;
                    break;
                case BarcodeType.HAN_XIN:
                    reader.Symbology.HanXin.Enable = value ? CSymbology.CHanXin.EEnable.EnableEnable : CSymbology.CHanXin.EEnable.EnableDisable;
                    break;
                case BarcodeType.I2OF5:
                    reader.Symbology.Interleaved2Of5.Enable = value ? CSymbology.CInterleaved2Of5.EEnable.EnableEnable : CSymbology.CInterleaved2Of5.EEnable.EnableDisable;
                    break;
                case BarcodeType.ISBT:
                    // Writes only the ISBT flag on the shared Code128 object.
                    reader.Symbology.Code128.EnableIsbt128 = value ? CSymbology.CCode128.EEnableIsbt128.Enable : CSymbology.CCode128.EEnableIsbt128.Disable;
                    break;
                case BarcodeType.JAPAN_POST:
                    reader.Symbology.JapanPost.Enable = value ? CSymbology.CJapanPost.EEnable.EnableEnable : CSymbology.CJapanPost.EEnable.EnableDisable;
                    break;
                case BarcodeType.MATRIX_2OF5:
                    reader.Symbology.Matrix2Of5.Enable = value ? CSymbology.CMatrix2Of5.EEnable.EnableEnable : CSymbology.CMatrix2Of5.EEnable.EnableDisable;
                    break;
                case BarcodeType.MAXICODE:
                    reader.Symbology.Maxicode.Enable = value ? CSymbology.CMaxicode.EEnable.EnableEnable : CSymbology.CMaxicode.EEnable.EnableDisable;
                    break;
                case BarcodeType.MICRO_PDF417:
                    reader.Symbology.MicroPdf417.EnableMicroPdf417 = value ? CSymbology.CMicroPdf417.EEnableMicroPdf417.EnableMicroPdf417Enable : CSymbology.CMicroPdf417.EEnableMicroPdf417.EnableMicroPdf417Disable;
                    break;
                case BarcodeType.MSI:
                    reader.Symbology.Msi.Enable = value ? CSymbology.CMsi.EEnable.EnableEnable : CSymbology.CMsi.EEnable.EnableDisable;
                    break;
                case BarcodeType.PDF_417:
                    reader.Symbology.Pdf417.EnablePdf417 = value ? CSymbology.CPdf417.EEnablePdf417.EnablePdf417Enable : CSymbology.CPdf417.EEnablePdf417.EnablePdf417Disable;
                    break;
                case BarcodeType.PLANET:
                    reader.Symbology.Planet.Enable = value ? CSymbology.CPlanet.EEnable.EnableEnable : CSymbology.CPlanet.EEnable.EnableDisable;
                    break;
                case BarcodeType.PLESSEY:
                    reader.Symbology.Plessey.Enable = value ? CSymbology.CPlessey.EEnable.EnableEnable : CSymbology.CPlessey.EEnable.EnableDisable;
                    break;
                case BarcodeType.POSTNET:
                    reader.Symbology.Postnet.Enable = value ? CSymbology.CPostnet.EEnable.EnableEnable : CSymbology.CPostnet.EEnable.EnableDisable;
                    break;
                case BarcodeType.QR_CODE:
                    reader.Symbology.QrCode.Enable = value ? CSymbology.CQrCode.EEnable.EnableEnable : CSymbology.CQrCode.EEnable.EnableDisable;
                    break;
                case BarcodeType.STANDARD_2OF5:
                    reader.Symbology.Standard2Of5.Enable = value ? CSymbology.CStandard2Of5.EEnable.EnableEnable : CSymbology.CStandard2Of5.EEnable.EnableDisable;
                    break;
                case BarcodeType.TELEPEN:
                    reader.Symbology.Telepen.Enable = value ? CSymbology.CTelepen.EEnable.EnableEnable : CSymbology.CTelepen.EEnable.EnableDisable;
                    break;
                case BarcodeType.TLC_39:
                    reader.Symbology.Tlc39.Enable = value ? CSymbology.CTlc39.EEnable.EnableEnable : CSymbology.CTlc39.EEnable.EnableDisable;
                    break;
                case BarcodeType.UNKNOWN:
                    // Logs and leaves the reader unchanged, so SetEnable(UNKNOWN, ...) without
                    // only has no effect on the reader.
                    Log.Write("WriteSymbologyValue unknown barcode type");
                    break;
                case BarcodeType.UPC_A:
                    reader.Symbology.EanUpc.EnableUpca = value ? CSymbology.CEanUpc.EEnableUpca.EnableUpcaEnable : CSymbology.CEanUpc.EEnableUpca.EnableUpcaDisable;
                    break;
                case BarcodeType.UPC_E:
                    reader.Symbology.EanUpc.EnableUpce = value ? CSymbology.CEanUpc.EEnableUpce.EnableUpceEnable : CSymbology.CEanUpc.EEnableUpce.EnableUpceDisable;
                    break;
                case BarcodeType.UPC_E1:
                    reader.Symbology.EanUpc.EnableUpce1 = value ? CSymbology.CEanUpc.EEnableUpce1.EnableUpce1Enable : CSymbology.CEanUpc.EEnableUpce1.EnableUpce1Disable;
                    break;
                default:
                    // Unlisted types are logged and not written. The value passed in is dropped.
                    Log.Write("WriteSymbologyValue unsupported barcode type: " + barcodeType);
                    break;
            }
        }

        /// <summary>
        /// Puts the reader back to the state captured at construction, then drops that snapshot. A
        /// second call, or the finalizer, therefore writes nothing. The write needs a reader that
        /// is still usable, which is why the owning scanner disposes this object before the reader.
        /// </summary>
        public void Dispose()
        {
            WriteSettings(defaultSym);
            defaultSym = null;
        }
    }
}
