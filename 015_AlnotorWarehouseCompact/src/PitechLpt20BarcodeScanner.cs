/*
 * Implements the application's BarcodeScanner on top of PitechLPT20ScannerEngine and translates
 * between Barcoding.BarcodeType values and the reader's decoder types. The constructor creates one
 * engine and subscribes to its OnScan. Each successful read arrives as label text plus a hex
 * decoder type, which the nested table turns into a BarcodeType before the inherited OnScan is
 * called. The control and symbology members forward to the engine. EnableBarcodeType and
 * DisableBarcodeType first convert the type, and log instead of throwing when it has no mapping.
 * Dispose releases the engine and clears the field.
 */
using System;

namespace Alnotor.Warehouse.Compact
{
    public class PitechLPT20BarcodeScanner : BarcodeScanner
    {
        /// <summary>
        /// Owned by this instance: created in the constructor and disposed in Dispose.
        /// </summary>
        private PitechLPT20ScannerEngine _scanner;

        public PitechLPT20BarcodeScanner()
        {
            _scanner = new PitechLPT20ScannerEngine();
            // Scan results reach this class only through this subscription.
            _scanner.OnScan += new PitechLPT20ScannerEngine.OnScanEventHandler(_scanner_OnScan);
        }

        public override void Dispose()
        {
            // The null check and the clearing make a second Dispose skip the engine.
            if (_scanner != null)
            {
                _scanner.Dispose();
                _scanner = null;
            }

            base.Dispose();
        }

        #region event handlers

        private void _scanner_OnScan(PT.Barcode.ReaderData readerData)
        {
            // Text is passed on unchanged. Even if the type is unknown, the barcode is still
            // delivered, with BarcodeType.None.
            string barcodeData = readerData.Text;
            // TypeHex holds the decoder type as a hex string. For example, "3F" parses to 63 and
            // maps to GS1_128.
            Barcoding.BarcodeType type = BarcodeTypeTransNode.GetUniType(readerData.TypeHex);
            OnScan(barcodeData, type);
        }
        #endregion 

        #region BarcodeScanner implementation
        /// <summary>
        /// Reflects the engine's flag, which turns false by itself after each successful scan.
        /// </summary>
        public override bool IsTurnedOn { get { return _scanner.IsTurnedOn; } }

        /// <summary>
        /// Starts one read. After a successful scan the engine is off again, so another scan needs
        /// another TurnOn.
        /// </summary>
        public override void TurnOn()
        {
            _scanner.TurnOn();
        }

        public override void TurnOff()
        {
            _scanner.TurnOff();
        }

        /// <summary>
        /// Only re-enables the reader; TurnOn is still needed before anything is read.
        /// </summary>
        public override void StartScannerModule()
        {
            _scanner.StartScannerModule();
        }

        /// <summary>
        /// The engine turns scanning off before disabling the reader.
        /// </summary>
        public override void StopScannerModule()
        {
            _scanner.StopScannerModule();
        }

        /// <summary>
        /// Saves the decoder settings that RestoreSymbologySettings later brings back.
        /// </summary>
        public override void BackupSymbologySettings()
        {
            _scanner.BackupSymbologySettings();
        }

        public override void EnableDefaultBarcodeTypes()
        {
            _scanner.EnableDefaultBarcodeTypes();
        }

        public override void EnableBarcodeType(Barcoding.BarcodeType type, bool enableOnlyThis)
        {
            try
            {
                // GetInternalType runs before the engine call. A type with no mapping therefore
                // throws before DisableAll is reached and leaves the current settings untouched.
                // The exception is only logged, so the caller gets no sign that the type was not
                // enabled.
                _scanner.EnableBarcodeType(BarcodeTypeTransNode.GetInternalType(type), enableOnlyThis);
            }
            catch (Exception ex)
            {
                Log.Write("EnableBarcodeType", ex);
            }
        }
        public override void DisableBarcodeType(Barcoding.BarcodeType type)
        {
            try
            {
                // As with enabling, an unmapped type throws during conversion, is logged, and
                // leaves every decoder as it was.
                _scanner.DisableBarcodeType(BarcodeTypeTransNode.GetInternalType(type));
            }
            catch (Exception ex)
            {
                Log.Write("DisableBarcodeType", ex);
            }
        }

        public override void RestoreSymbologySettings()
        {
            // Brackets the restore with the same temporary read used by the other settings
            // changes.
            _scanner.RestoreSymbologySettings();
        }

        #endregion

        /// <summary>
        /// Pairs each Barcoding.BarcodeType with the reader's decoder type. The entries are built
        /// once in a static array and searched linearly in both directions.
        /// </summary>
        private class BarcodeTypeTransNode
        {
            /// <summary>
            /// Lookups return the first match in table order, so position matters only if a value
            /// is listed twice. GS1_128 has no entry; both lookups handle it through EAN128Const
            /// before searching.
            /// </summary>
            private static BarcodeTypeTransNode[] _transTable = new BarcodeTypeTransNode[] {
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Aztec, PT.Barcode.DecoderTypes.AZTEC),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.BarcodeTroyvay8, PT.Barcode.DecoderTypes.TLC39),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.BookLand, PT.Barcode.DecoderTypes.BOOKLANDEAN),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code25, PT.Barcode.DecoderTypes.CODE25),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.CodeBar, PT.Barcode.DecoderTypes.CODABAR),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.CodeBar16, PT.Barcode.DecoderTypes.CODABLOCKF),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code11, PT.Barcode.DecoderTypes.CODE11),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code128, PT.Barcode.DecoderTypes.CODE128),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code16K, PT.Barcode.DecoderTypes.CODE16K),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code32, PT.Barcode.DecoderTypes.CODE32),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code39, PT.Barcode.DecoderTypes.CODE39),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code49, PT.Barcode.DecoderTypes.CODE49),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code93, PT.Barcode.DecoderTypes.CODE93),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Code6, PT.Barcode.DecoderTypes.CODE6),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Copriplan, PT.Barcode.DecoderTypes.COPRIPLAN),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.DataMatrix, PT.Barcode.DecoderTypes.MATRIX),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.EAN13add2, PT.Barcode.DecoderTypes.EAN13_2),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.EAN13, PT.Barcode.DecoderTypes.EAN13),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.EAN8, PT.Barcode.DecoderTypes.EAN8),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.IATA25, PT.Barcode.DecoderTypes.IATA25),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Interleaved25, PT.Barcode.DecoderTypes.INT25),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.ISSN, PT.Barcode.DecoderTypes.ISSN),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Italy25, PT.Barcode.DecoderTypes.ITALY25),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Korea3of5, PT.Barcode.DecoderTypes.KOREA35),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.MatrixCode, PT.Barcode.DecoderTypes.MATRIX25),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.MaxiCode, PT.Barcode.DecoderTypes.MAXICODE),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.EAN13add5, PT.Barcode.DecoderTypes.EAN13_5),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Msi, PT.Barcode.DecoderTypes.MSIPLESSEY),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.EAN8add2, PT.Barcode.DecoderTypes.EAN8_2),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.PDF417, PT.Barcode.DecoderTypes.PDF417),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.RosstandartCode, PT.Barcode.DecoderTypes.ROZSS),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Signal, PT.Barcode.DecoderTypes.SIGNAL),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.QrCode, PT.Barcode.DecoderTypes.QR),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.DataBar, PT.Barcode.DecoderTypes.RSS14),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.DataBarExpanded, PT.Barcode.DecoderTypes.RSSEXP),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.DataBarLimited, PT.Barcode.DecoderTypes.RSSLIM),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Standard25, PT.Barcode.DecoderTypes.STD25),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.Telepen, PT.Barcode.DecoderTypes.TELEPEN),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.EAN8add5, PT.Barcode.DecoderTypes.EAN8_5),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.TriOptic39, PT.Barcode.DecoderTypes.TRIOPTIC39),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.UpcA, PT.Barcode.DecoderTypes.UPCA),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.UpcE, PT.Barcode.DecoderTypes.UPCE),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.UpcE1, PT.Barcode.DecoderTypes.UPCE1),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.UpcAadd2, PT.Barcode.DecoderTypes.UPCA_2),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.UpcAadd5, PT.Barcode.DecoderTypes.UPCA_5),
                new BarcodeTypeTransNode(Barcoding.BarcodeType.UpcEadd2, PT.Barcode.DecoderTypes.UPCE_2),
            };

            protected BarcodeTypeTransNode(Barcoding.BarcodeType uniType, PT.Barcode.DecoderTypes internalType)
            {
                UniType = uniType;
                InternalType = internalType;
            }

            /// <summary>
            /// Set only by the constructor and read by the static lookups.
            /// </summary>
            private Barcoding.BarcodeType UniType { get; set; }
            private PT.Barcode.DecoderTypes InternalType { get; set; }

            public static Barcoding.BarcodeType GetUniType(string typeHex)
            {
                try
                {
                    // Parses the string as base 16, so "3F" becomes 63. A malformed string throws
                    // here, and the catch logs it and returns None.
                    PT.Barcode.DecoderTypes decoderType 
                        = (PT.Barcode.DecoderTypes)Convert.ToInt32(typeHex, 16);

                    return GetUniType(decoderType);
                }
                catch (Exception ex)
                {
                    Log.Write("GetUniType", ex);
                }
                return Barcoding.BarcodeType.None;
            }

            public static Barcoding.BarcodeType GetUniType(PT.Barcode.DecoderTypes internalType)
            {
                // Checked before the table because the EAN-128 value has no table entry.
                if (internalType == (PT.Barcode.DecoderTypes)PitechLPT20ScannerEngine.EAN128Const)
                {
                    return Barcoding.BarcodeType.GS1_128;
                }

                foreach (BarcodeTypeTransNode transNode in _transTable)
                {
                    if (transNode.InternalType == internalType)
                    {
                        return transNode.UniType;
                    }
                }
                // Unknown decoder values give None rather than an exception, unlike
                // GetInternalType.
                return Barcoding.BarcodeType.None;
            }

            public static PT.Barcode.DecoderTypes GetInternalType(Barcoding.BarcodeType uniType)
            {
                if (uniType == Barcoding.BarcodeType.GS1_128)
                {
                    return (PT.Barcode.DecoderTypes)PitechLPT20ScannerEngine.EAN128Const;
                }

                foreach (BarcodeTypeTransNode transNode in _transTable)
                {
                    if (transNode.UniType == uniType)
                    {
                        return transNode.InternalType;
                    }
                }
                // Thrown for any type without a mapping, None included. EnableBarcodeType and
                // DisableBarcodeType catch and log it.
                throw new Exception("Unsupported symbology type");
            }
        }

        
    }
}
