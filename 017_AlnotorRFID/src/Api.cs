/*
 * Exposes RFID encoding helpers as instance methods of one object: EPC construction from GS1
 * identifiers, EPC filter and AFI values, ANSI UII creation, tag and collection creation,
 * library-item extraction, and hex decoders for the reserved, TID and user banks. Every method
 * forwards straight to a static factory or constructor, so the object holds no reader or tag state
 * and calls can be made in any order. Overloads that leave out arguments pass a filter value of 0
 * and a null serial.
 */
using System;
using System.Dynamic;
using Alnotor.RFID.ANSI;
using Alnotor.RFID.GS1;
using Alnotor.RFID.ISO;

namespace Alnotor.RFID
{
    public class Api : IDisposable
    {

        /// <summary>
        /// Returns a fixed version string that is the same for every instance.
        /// </summary>
        public static String Static_Version { get { return "1.2.0.24"; } }
        /// <summary>
        /// The finalizer only calls Dispose, which has nothing to release, so disposing early or
        /// not at all changes no behavior.
        /// </summary>
        ~Api()
        {
            Dispose();
        }



        #region EPC
        /// <summary>
        /// Older parameter order with filterValue first; the next overload takes the same values
        /// with company and item first and forwards them identically.
        /// </summary>
        [Obsolete]
        public Epc EPCfromSGTIN(byte filterValue, ulong company, uint item, string serial)
        { return Epc.FromSGTIN(filterValue, company, item, serial); }

        public Epc EPCfromSGTIN(ulong company, uint item, byte filterValue, string serial)
        { return Epc.FromSGTIN(filterValue, company, item, serial); }

        /// <summary>
        /// Leaving out the serial passes null to FromSGTIN, and FromSGTIN decides how a missing
        /// serial is encoded.
        /// </summary>
        public Epc EPCfromSGTIN(ulong company, uint item, byte filterValue)
        { return Epc.FromSGTIN(filterValue, company, item, null); }

        public Epc EPCfromSGTIN(ulong company, uint item)
        { return Epc.FromSGTIN(0, company, item, null); }

        /// <summary>
        /// Takes the GTIN as an EAN-13 string and calls the string overload of FromSGTIN, whereas
        /// the EPCfromBarcode overloads below call Epc.FromBarcode instead.
        /// </summary>
        [Obsolete]
        public Epc EPCfromEAN13(byte filterValue, string ean13, string serial)
        { return Epc.FromSGTIN(filterValue, ean13, serial); }


        public Epc EPCfromBarcode(string barcode, byte filterValue, string serial)
        { return Epc.FromBarcode(filterValue, barcode, serial); }

        public Epc EPCfromBarcode(string barcode, byte filterValue)
        { return Epc.FromBarcode(filterValue, barcode, null); }

        /// <summary>
        /// Equivalent to EPCfromBarcode(barcode, 0, null).
        /// </summary>
        public Epc EPCfromBarcode(string barcode)
        { return Epc.FromBarcode(0, barcode, null); }

        public Epc EPCfromGDTI(ulong company, uint documentType, string documentSerial, byte filterValue)
        { return Epc.FromGDTI(filterValue, company, documentType, documentSerial); }

        public Epc EPCfromGDTI(ulong company, uint documentType, string documentSerial)
        { return Epc.FromGDTI(0, company, documentType, documentSerial); }

        public Epc EPCfromSSCC(ulong company, ulong extension, byte filterValue)
        { return Epc.FromSSCC(filterValue, company, extension); }

        public Epc EPCfromSSCC(ulong company, ulong extension)
        { return Epc.FromSSCC(0, company, extension); }

        /// <summary>
        /// GRAI and GIAI have no filter-value overload here, so both always pass filter 0.
        /// </summary>
        public Epc EPCfromGRAI(ulong company, ulong assetType, string serial)
        { return Epc.FromGRAI(0, company, assetType, serial); }

        public Epc EPCfromGIAI(ulong company, ulong assetReference)
        { return Epc.FromGIAI(0, company, assetReference); }
        #endregion EPC

        #region EPC FILTER
        /// <summary>
        /// One accessor instance per Api; it holds no data, and each of its properties reads a
        /// static EpcFilterValue member.
        /// </summary>
        private EpcFilterValues_Accessor epcFilterValues = new EpcFilterValues_Accessor();
        public EpcFilterValues_Accessor EpcFilterValues { get { return epcFilterValues; } }

        /// <summary>
        /// Mirrors EpcFilterValue members as instance properties reachable through
        /// Api.EpcFilterValues, grouped by prefix into SGTIN, GDTI and SSCC values.
        /// </summary>
        public class EpcFilterValues_Accessor
        {
            public EpcFilterValue SGTIN_AllOthers { get { return EpcFilterValue.SGTIN_AllOthers; } }
            public EpcFilterValue SGTIN_PointOfSaleTradeItem { get { return EpcFilterValue.SGTIN_PointOfSaleTradeItem; } }
            public EpcFilterValue SGTIN_FullCaseForTransport { get { return EpcFilterValue.SGTIN_FullCaseForTransport; } }
            public EpcFilterValue SGTIN_Reserved1 { get { return EpcFilterValue.SGTIN_Reserved1; } }
            public EpcFilterValue SGTIN_PackTradeItemGrouping { get { return EpcFilterValue.SGTIN_PackTradeItemGrouping; } }
            public EpcFilterValue SGTIN_Reserved2 { get { return EpcFilterValue.SGTIN_Reserved2; } }
            public EpcFilterValue SGTIN_UnitLoad { get { return EpcFilterValue.SGTIN_UnitLoad; } }
            public EpcFilterValue SGTIN_UnitInsideTradeItem { get { return EpcFilterValue.SGTIN_UnitInsideTradeItem; } }
            public EpcFilterValue GDTI_AllOthers { get { return EpcFilterValue.GDTI_AllOthers; } }
            public EpcFilterValue GDTI_Reserved { get { return EpcFilterValue.GDTI_Reserved; } }
            public EpcFilterValue SSCC_AllOthers { get { return EpcFilterValue.SSCC_AllOthers; } }
            public EpcFilterValue SSCC_Reserved { get { return EpcFilterValue.SSCC_Reserved; } }
            public EpcFilterValue SSCC_FullCaseForTransport { get { return EpcFilterValue.SSCC_FullCaseForTransport; } }
            public EpcFilterValue SSCC_UnitLoad { get { return EpcFilterValue.SSCC_UnitLoad; } }
        }
        #endregion EPC FILTER

        #region AFI
        private AfiValues_Accessor afiValues = new AfiValues_Accessor();
        public AfiValues_Accessor AFI { get { return afiValues; } }

        /// <summary>
        /// Same pattern as the filter accessor but limited to three Afi values; other Afi members
        /// are not exposed through Api.
        /// </summary>
        public class AfiValues_Accessor
        {
            public Afi InStock { get { return Afi.InStock; } }
            public Afi Baggage { get { return Afi.Baggage; } }
            public Afi LibraryItem { get { return Afi.LibraryItem; } }
        }
        #endregion

        #region UII
        /// <summary>
        /// Builds an ANSI UII that holds a single data identifier: the indexer stores value under
        /// di, and the result is returned as the base Uii type.
        /// </summary>
        public Uii UIIfromDI(string di, string value)
        {
            var ansiUii = new AnsiUii();
            ansiUii[di] = value;
            return ansiUii;
        }
        #endregion

        #region TAGS
        public RfidTag CreateTag(string tagId)
        { return new RfidTag(tagId); }
        /// <summary>
        /// Builds the tag from an already encoded identity by passing its BinaryString and the
        /// identity object, with null and zeros for the remaining constructor arguments. oi must
        /// not be null, because BinaryString is read before the constructor runs.
        /// </summary>
        public RfidTag CreateTag(ObjectIdentity oi)
        { return new RfidTag(null, 0, 0, oi.BinaryString, oi); }
        public RfidTagCollection CreateTagCollection()
        { return new RfidTagCollection(); }
        #endregion

        #region BANKS
        /// <summary>
        /// Interprets an already decoded user bank as a library item; use DecodeUSER first to go
        /// from a hex string to a LibraryItem.
        /// </summary>
        public LibraryItem CreateLibraryItem(RfidTag.USER_BANK bank)
        {
            return LibraryItem.FromUSER_BANK(bank);
        }
        #endregion

        #region MEMORY BANKS DECODERS
        /// <summary>
        /// Each decoder parses a hex dump of one memory bank into its typed view, and the format
        /// rules live in that bank type's Decode method.
        /// </summary>
        public RfidTag.RESERVED_BANK DecodeReserved(string hex)
        { return RfidTag.RESERVED_BANK.Decode(hex); }

        public RfidTag.TID_BANK DecodeTID(string hex)
        { return RfidTag.TID_BANK.Decode(hex); }

        public RfidTag.USER_BANK DecodeUSER(string hex)
        { return RfidTag.USER_BANK.Decode(hex); }
        #endregion MEMORY BANKS DECODERS

        #region IDisposable
        public void Dispose()
        {
        }
        #endregion IDisposable
    }
}
