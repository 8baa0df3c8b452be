/*
 * Holds GS1 Application Identifier lookup tables for packed-object encoding. Each table carries
 * header values and an ordered list of rows, and each row maps one or more AI strings to an
 * integer ID value. The static constructor runs once and builds one primary table (F9B0) and three
 * secondary tables (F9S00, F9S01, F9S05). It registers all four in _allTables, which
 * FindIdTableById searches. FindRowByAiString walks rows in insertion order; when a row's Oids
 * names a secondary table, it searches that table and returns the primary row. GetSizeInfo and
 * IDBitSize turn KIDSize into bit widths, and each row splits its AI text into a list and builds
 * its Constraint lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alnotor.RFID.ISO
{
    //=======================================
    public class PackedObjectIDTable
    {
        //------------------------------
        // ISO/IEC 15961-3:2012(E) ,직렬화 설정값 Table 참조
        #region 기본 code 변수 정의

        private string _kText1;  // 예) GE_IDT - 설명
        /// <summary>
        /// The header fields are plain storage: no method in this class reads them except KTableID,
        /// KIDSize and the accessors that expose them.
        /// </summary>
        private string _kVersion;
        private string _kISO; 
        private string _kText2;  // 예) Primary Base Table ,Sec. IDT - Net weight, kilograms or pounds or troy oz (Variable Measure Trade Item)
        private string _kTableID; // 예 F9B0
        private string _kRootOid; // urn:oid:1.0.15961.9
        /// <summary>
        /// Declared entry count of the table, set independently of the rows actually added. For
        /// example, the base table declares 90 while 83 rows are added. GetSizeInfo and IDBitSize
        /// read only this value, never the row count.
        /// </summary>
        private int _kIDSize; // 예F9B0 = 90 : #AI, F9S00 = 4 : #AI, F9S05 = 8:#AI, F9S01 = 4
        #endregion

        public string KText1
        {
            get { return _kText1; }
            set { _kText1 = value; }
        }

        // 버젼    1.00
        public string KVersion
        {
            get { return _kVersion; }
            set { _kVersion = value; }
        }

        // ISO/IEC 15961
        public string KISO
        {
            get { return _kISO; }
            set { _kISO = value; }
        }

        public string KText2
        {
            get { return _kText2; }
            set { _kText2 = value; }
        }

        //     F9B0
        public string KTableID
        {
            // Compared by exact, case-sensitive string equality in FindIdTableById, so secondary
            // IDs built by GetSecondaryTableID must match this text character for character, e.g.
            // "F9S00".
            get { return _kTableID; }
            set { _kTableID = value; }
        }

        public string KRootOid
        {
            get { return _kRootOid; }
            set { _kRootOid = value; }
        }

        // id Table size: 설명 -  '#AIs' 는 10으로 나누면  DB. Primary Base Table = 원형 Table, 서브 Table 참고 함.
        public int KIDSize
        {
            // Only the value assigned here drives size selection; adding or removing rows does not
            // change it.
            get { return _kIDSize; }
            set { _kIDSize = value; }
        }

        /// <summary>
        /// Counts the rows added through AddRow.
        /// </summary>
        private int RowCount
        {
            get { return _rows.Count; }
        }

        #region - 전부다 ISO OBJECT 용

        /// <summary>
        /// Insertion order is search order: every finder below returns the first row that matches,
        /// so a later row with the same AI or ID value is never returned.
        /// </summary>
        private List<PackedObjectIDTableRow> _rows = new List<PackedObjectIDTableRow>();

        /// <summary>
        /// Appends without checking for a duplicate IdValue or AI and without checking for null; a
        /// null row would throw later when a finder reads its members.
        /// </summary>
        public void AddRow(PackedObjectIDTableRow row)
        {
            _rows.Add(row);
        }

        /// <summary>
        /// Returns the primary-table row whose AI list covers aiString, either directly or through
        /// a secondary table. For aiString "310", row 20 ("310n 320n") carries "K-Secondary = S00",
        /// so F9S00 is searched. Its row "310(***)" starts with "310", and row 20 itself is
        /// returned, not the secondary row. Matching is by prefix of the stored entry, so "3103"
        /// finds nothing in F9S00. An empty aiString matches the first plain row, "00", because
        /// every string starts with the empty string.
        /// </summary>
        public PackedObjectIDTableRow FindRowByAiString(string aiString)
        {
            foreach (PackedObjectIDTableRow row in _rows)
            {
                // An empty result means the row's Oids contains no '=', so the row is matched
                // against its own AI list.
                string subTableId = row.GetSecondaryTableID();
                if (string.IsNullOrEmpty(subTableId))
                {
                    // for single PrimaryTable
                    if (row.IsForAI(aiString))
                        return row;
                }
                else
                {
                    // else, combination with other table is needed
                    PackedObjectIDTable subTable = FindIdTableById(subTableId);
                    // If FindIdTableById returns null, the row is passed over silently and the
                    // loop continues. This happens when the secondary ID names a table outside
                    // _allTables, such as F9S02 or F9S08.
                    if (subTable != null)
                        if (subTable.FindRowByAiString(aiString) != null)
                            return row;
                }
                    
            }

            // Null when no row matches either directly or through a registered secondary table;
            // callers must check for it.
            return null;
        }

        /// <summary>
        /// Linear search on IdValue that returns the first match or null. The primary table numbers
        /// its rows from 1 while secondary tables number from 0, so the same integer means
        /// different rows depending on which table is searched.
        /// </summary>
        public PackedObjectIDTableRow FindRowByIDVal(int aiVal)
        {
            foreach (PackedObjectIDTableRow row in _rows)
            {
                if (row.IdValue == aiVal)
                    return row;
            }

            return null;
        }

        // id Table size: 설명 -  '#AIs' 는 10으로 나누면  DB. Primary Base Table = 원형 Table, 서브 Table 참고 함.
        public int IDBitSize
        {
            get
            {
                // Counts how many binary digits are needed to write KIDSize minus one, i.e. the
                // width for IDs 0..KIDSize-1.
                int pow = KIDSize - 1;

                int bit = 0;
                // Each shift drops one bit. For KIDSize 90, pow 89 goes 44, 22, 11, 5, 2, 1, 0,
                // which is seven shifts and gives 7. For KIDSize 4, pow 3 gives 2, and for KIDSize
                // 8, pow 7 gives 3. KIDSize 1 or less returns 0 because the loop never runs.
                while (pow > 0)
                {
                    pow = pow >> 1;

                    bit++;
                }

                return bit;
            }
        }

        /// <summary>
        /// Collects rows whose single AI entry joins exactly two AIs with '+'. In the base table
        /// these are "02+37", "414+254" and "415+8020". Rows listing two AIs separated by a space,
        /// such as "420 421", have AICount 2 and are not included.
        /// </summary>
        public List<PackedObjectIDTableRow> GetCombinedRows()
        {
            List<PackedObjectIDTableRow> result = new List<PackedObjectIDTableRow>();
            foreach (PackedObjectIDTableRow row in _rows)
            {
                List<string> combineAiList = row.GetCombinedAiList();
                // GetCombinedAiList returns either null or a list of exactly two items, so in
                // practice only the null test filters rows here.
                if (combineAiList == null || combineAiList.Count <= 1)
                    continue;
                result.Add(row);
            }

            return result;
        }

        /// <summary>
        /// Picks the first entry in _idSizeInfoList whose MaxEntriesCount is at least KIDSize; the
        /// list is ordered by ascending MaxEntriesCount, so this is the smallest size class that
        /// fits. For example, KIDSize 90 selects pattern "101" with 7 single and 13 double ID bits,
        /// and KIDSize 4 selects "000" with 4 and 8.
        /// </summary>
        public IDValueSizeInfo GetSizeInfo()
        {
            foreach (IDValueSizeInfo s in _idSizeInfoList)
            {
                if (KIDSize <= s.MaxEntriesCount)
                    return s;
            }

            // Reached only when KIDSize exceeds 4096, the largest MaxEntriesCount in the list.
            throw new Exception("Invalid ID Table KSize");
        }

        /// <summary>
        /// One row of the ID size table: a bit pattern string, the largest entry count it covers,
        /// and the ID widths for a single and a paired ID. Instances are created only in the static
        /// constructor and returned by reference from GetSizeInfo.
        /// </summary>
        public class IDValueSizeInfo
        {
            private string _bitPattern;
            private int _maxEntriesCount;
            private int _singleIDBitSize;
            private int _doubleIDBitSize;
            public string BitPattern
            {
                get { return _bitPattern; }
                set { _bitPattern = value; }
            }
            public int MaxEntriesCount
            {
                get { return _maxEntriesCount; }
                set { _maxEntriesCount = value; }
            }
            public int SingleIDBitSize
            {
                get { return _singleIDBitSize; }
                set { _singleIDBitSize = value; }
            }
            public int DoubleIDBitSize
            {
                get { return _doubleIDBitSize; }
                set { _doubleIDBitSize = value; }
            }
        }
        #endregion

        #region //- 정적 멤버

        /// <summary>
        /// All static tables are assigned in the static constructor, which the runtime runs once
        /// before any static member is read or the first instance is created.
        /// </summary>
        private static PackedObjectIDTable _baseTable;
        private static PackedObjectIDTable _tableNetWeightF9S00;
        private static PackedObjectIDTable _tableLengthOrFirstDimentionF9S01;
        private static PackedObjectIDTable _tableNetVolumeF9S05;
        /// <summary>
        /// The only set FindIdTableById searches, so a secondary table is reachable by ID only if
        /// it is listed here.
        /// </summary>
        private static PackedObjectIDTable[] _allTables;
        /// <summary>
        /// Shared by every table instance; GetSizeInfo depends on its ascending order of
        /// MaxEntriesCount.
        /// </summary>
        private static List<IDValueSizeInfo> _idSizeInfoList;

        /// <summary>
        /// 하드 코딩 위치
        /// </summary>
        static PackedObjectIDTable()
        {
            // primary table
            _baseTable = new PackedObjectIDTable
            {
                KText1 = "GS1 AI ID Table for ISO/IEC 15961 Format 9",
                KVersion = "1.00",
                KISO = "05",
                KText2 = "Primary Base Table",
                KTableID = "F9B0",
                KRootOid = "urn:oid:1.0.15961.9",
                KIDSize = 90
            };

            // add entry list of gs1 Object identifiers
            _baseTable.AddRow(new PackedObjectIDTableRow("00", 1, "0", "0", "SSCC (Serial Shipping Container Code)",
                                                         "SSCC", "18n"));
            // Constructor arguments are, in order: AI text split on spaces, integer ID value, OID
            // text, ID string, name, data title and format string. Base-table ID values run from 1
            // to 83 in insertion order.
            _baseTable.AddRow(new PackedObjectIDTableRow("01", 2, "1", "1", "Global Trade Item Number", "GTIN","14n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("02+37", 3, "(2)(37)", "(02)(37)", "GTIN + Count of trade items contained in a logistic unit", "CONTENT + COUNT", "(14n)(1*8n)"));
            _baseTable.AddRow(new PackedObjectIDTableRow("10", 4, "10", "10", "Batch or lot number", "BATCH/LOT", "1*20an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("11", 5, "11", "11", "Production date (YYMMDD)", "PROD DATE", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("12", 6, "12", "12", "Due date (YYMMDD)", "DUE DATE", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("13", 7, "13", "13", "Packaging date (YYMMDD)", "PACK DATE", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("15", 8, "15", "15", "Best before date (YYMMDD)", "BEST BEFORE OR SELL BY", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("17", 9, "17", "17", "Expiration date (YYMMDD)", "USE BY OR EXPIRY", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("20", 10, "20", "20", "Product variant", "VARIANT", "2n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("21", 11, "21", "21", "Serial number", "SERIAL", "1*20an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("22", 12, "22", "22", "Secondary data for specific health industry products **DEPRICATED as of GS1GS13.0 **", "QTY/DATE/BATCH", "1*29an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("240", 13, "240", "240", "Additional product identification assigned by the manufacturer", "ADDITIONAL ID", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("241", 14, "241", "241", "Customer part number", "CUST. PART NO.", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("242", 15, "242", "242", "Made-to-Order Variation Number", "VARIATION NUMBER", "1*6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("250", 16, "250", "250", "Secondary serial number", "SECONDARY SERIAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("251", 17, "251", "251", "Reference to source entity", "REF. TO SOURCE ", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("253", 18, "253", "253", "Global Document Type Identifier", "DOC. ID", "13n 0*17an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("30", 19, "30", "30", "Variable count", "VAR. COUNT", "1*8n"));
            // Rows whose OID text has the form "K-Secondary = Sxx" defer to a secondary table.
            // GetSecondaryTableID turns that text into "F9Sxx", and FindRowByAiString matches
            // through that table instead of this row's own AI list.
            _baseTable.AddRow(new PackedObjectIDTableRow("310n 320n", 20, "K-Secondary = S00", "", "Net weight, kilograms or pounds or troy oz (Variable Measure Trade Item)", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("311n 321n", 21, "K-Secondary = S01", "", "Length of first dimension (Variable Measure Trade Item)", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("312n 324n", 22, "K-Secondary = S02", "", "Width, diameter, or second dimension (Variable Measure Trade Item)", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("313n 327n", 23, "K-Secondary = S03", "", "Depth, thickness, height, or third dimension (Variable Measure Trade Item)", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("314n 350n", 24, "K-Secondary = S04", "", "Area (Variable Measure Trade Item)", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("315n 316n", 25, "K-Secondary = S05", "", "Net volume (Variable Measure Trade Item)", "", ""));
            // This OID text contains no '=', so the row is matched directly against its two AI
            // entries "330n" and "340n" rather than through a secondary table.
            _baseTable.AddRow(new PackedObjectIDTableRow("330n 340n", 26, "330%x30-36 / 340%x30-36", "330%x30-36 / 340%x30-36", "Logistic weight, kilograms or pounds", "GROSS WEIGHT (kg) or (lb)", "6n / 6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("331n 341n", 27, "K-Secondary = S09", "", "Length or first dimension", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("332n 344n", 28, "K-Secondary = S10", "", "Width, diameter, or second dimension", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("333n 347n", 29, "K-Secondary = S11", "", "Depth, thickness, height, or third dimension", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("334n 353n", 30, "K-Secondary = S07", "", "Logistic Area", "", ""));
            // The OID text here is a secondary reference ("K-Secondary = S06") even though the ID
            // string holds a plain pattern; only the OID text decides how FindRowByAiString treats
            // the row.
            _baseTable.AddRow(new PackedObjectIDTableRow("335n 336n", 31, "K-Secondary = S06", "335%x30-36", "Logistic volume", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("337(***)", 32, "337%x30-36", "337%x30-36", "Kilograms per square metre", "KG PER m²", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("390n 391n", 33, "390%x30-39 / 391%x30-39", "390%x30-39 / 391%x30-39", "Amount payable – single monetary area or with ISO currency code", "AMOUNT", "1*15n / 4*18n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("392n 393n", 34, "392%x30-39 / 393%x30-39", "392%x30-39 / 393%x30-39", "Amount payable for Variable Measure Trade Item – single monetary unit or ISO cc", " PRICE", "1*15n / 4*18n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("400", 35, "400", "400", "Customer's purchase order number", "ORDER NUMBER", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("401", 36, "401", "401", "Global Identification Number for Consignment", "GINC", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("402", 37, "402", "402", "Global Shipment Identification Number", "GSIN", "17n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("403", 38, "403", "403", "Routing code", "ROUTE", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("410", 39, "410", "410", "Ship to - deliver to Global Location Number ", "SHIP TO LOC", "13n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("411", 40, "411", "411", "Bill to - invoice to Global Location Number", "BILL TO ", "13n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("412", 41, "412", "412", "Purchased from Global Location Number", "PURCHASE FROM", "13n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("413", 42, "413", "413", "Ship for - deliver for - forward to Global Location Number", "SHIP FOR LOC", "13n"));
            // The AI text contains no space, so it stays a single entry "414+254".
            // GetCombinedAiList then splits it into "414" and "254".
            _baseTable.AddRow(new PackedObjectIDTableRow("414+254", 43, "(414) [254]", "(414) [254]", "Identification of a physical location GLN, and optional Extension", "LOC No + GLN EXTENSION", "(13n)[1*20an]"));
            _baseTable.AddRow(new PackedObjectIDTableRow("415+8020", 44, "(415) (8020)", "(415) (8020)", "Global Location Number of the Invoicing Party and Payment Slip Reference Number", "PAY + REF No", "(13n)(1*25an)"));
            // Two AI entries separated by a space give AICount 2, so this row is not treated as a
            // combined row and IsVariableLength is false.
            _baseTable.AddRow(new PackedObjectIDTableRow("420 421", 45, "(420/421)", "(420/421)", "Ship to - deliver to postal code", "SHIP TO POST", "(1*20an / 3n 1*9an)"));
            _baseTable.AddRow(new PackedObjectIDTableRow("422", 46, "422", "422", "Country of origin of a trade item", "ORIGIN", "3n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("423", 47, "423", "423", "Country of initial processing", "COUNTRY - INITIAL PROCESS.", "3*15n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("424", 48, "424", "424", "Country of processing", "COUNTRY - PROCESS.", "3n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("425", 49, "425", "425", "Country of disassembly", "COUNTRY - DISASSEMBLY", "3n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("426", 50, "426", "426", "Country covering full process chain", "COUNTRY – FULL PROCESS", "3n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7001", 51, "7001", "7001", "NATO stock number", "NSN", "13n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7002", 52, "7002", "7002", "UN/ECE meat carcasses and cuts classification", "MEAT CUT", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7003", 53, "7003", "7003", "Expiration Date and Time", "EXPIRY DATE/TIME", "10n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7004", 54, "7004", "7004", "Active Potency", "ACTIVE POTENCY", "1*4n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7030", 55, "7030", "7030", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7031", 56, "7031", "7031", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7032", 57, "7032", "7032", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7033", 58, "7033", "7033", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7034", 59, "7034", "7034", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7035", 60, "7035", "7035", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7036", 61, "7036", "7036", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7037", 62, "7037", "7037", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7038", 63, "7038", "7038", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("7039", 64, "7039", "7039", "Approval number of processor with ISO country code", "PROCESSOR # s", "3n 1*27an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8001", 65, "8001", "8001", "Roll products - width, length, core diameter, direction, and splices", "DIMENSIONS", "14n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8002", 66, "8002", "8002", "Electronic serial identifier for cellular mobile telephones", "CMT No", "1*20an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8003", 67, "8003", "8003", "Global Returnable Asset Identifier", "GRAI", "14n 0*16an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8004", 68, "8004", "8004", "Global Individual Asset Identifier", "GIAI", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8005", 69, "8005", "8005", "Price per unit of measure", "PRICE PER UNIT", "6n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8006", 70, "8006", "8006", "Identification of the component of a trade item", "GCTIN", "18n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8007", 71, "8007", "8007", "International Bank Account Number ", "IBAN", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8008", 72, "8008", "8008", "Date and time of production", "PROD TIME", "8*12n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8018", 73, "8018", "8018", "Global Service Relation Number – Recipient", "GSRN - RECIPIENT", "18n"));
            _baseTable.AddRow(new PackedObjectIDTableRow("8100 8101", 74, "K-Secondary = S08", "", "Coupon Codes", "", ""));
            _baseTable.AddRow(new PackedObjectIDTableRow("90", 75, "90", "90", "Information mutually agreed between trading partners (including FACT DIs)", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("91", 76, "91", "91", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("92", 77, "92", "92", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("93", 78, "93", "93", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("94", 79, "94", "94", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("95", 80, "95", "95", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("96", 81, "96", "96", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("97", 82, "97", "97", "Company internal information", "INTERNAL", "1*30an"));
            _baseTable.AddRow(new PackedObjectIDTableRow("98", 83, "98", "98", "Company internal information", "INTERNAL", "1*30an"));

            // A secondary table sets no KVersion, KISO or KText2, so those properties stay null
            // for it.
            _tableNetWeightF9S00 = new PackedObjectIDTable
            {
                KText1 = "Sec. IDT - Net weight, kilograms or pounds or troy oz (Variable Measure Trade Item)",
                KTableID = "F9S00",
                KRootOid = "urn:oid:1.0.15961.9",
                KIDSize = 4
            };
            // Secondary-table IDs start at 0, and each AI entry ends in "(***)", which makes
            // IsVariableLength true for these rows.
            _tableNetWeightF9S00.AddRow(new PackedObjectIDTableRow("310(***)", 0, "310%x30-36", "310%x30-36", "Net weight, kilograms (Variable Measure Trade Item)", "NET WEIGHT (kg)", "6n"));
            _tableNetWeightF9S00.AddRow(new PackedObjectIDTableRow("320(***)", 1, "320%x30-36", "320%x30-36", "Net weight, pounds (Variable Measure Trade Item)", "NET WEIGHT (lb)", "6n"));
            _tableNetWeightF9S00.AddRow(new PackedObjectIDTableRow("356(***)", 2, "356%x30-36", "356%x30-36", "Net weight, troy ounces (Variable Measure Trade Item)", "NET WEIGHT (t)", "6n"));

            _tableLengthOrFirstDimentionF9S01 = new PackedObjectIDTable
            {
                KText1 = "Sec. IDT - Length of first dimension (Variable Measure Trade Item)",
                KTableID = "F9S01",
                KRootOid = "urn:oid:1.0.15961.9",
                KIDSize = 4
            };
            _tableLengthOrFirstDimentionF9S01.AddRow(new PackedObjectIDTableRow("311(***)", 0, "311%x30-36", "311%x30-36", "Length of first dimension, metres (Variable Measure Trade Item)", "LENGTH (m)", "6n"));
            _tableLengthOrFirstDimentionF9S01.AddRow(new PackedObjectIDTableRow("321(***)", 1, "321%x30-36", "321%x30-36", "Length or first dimension, inches (Variable Measure Trade Item)", "LENGTH (i)", "6n"));
            _tableLengthOrFirstDimentionF9S01.AddRow(new PackedObjectIDTableRow("322(***)", 2, "322%x30-36", "322%x30-36", "Length or first dimension, feet (Variable Measure Trade Item)", "LENGTH (f)", "6n"));
            _tableLengthOrFirstDimentionF9S01.AddRow(new PackedObjectIDTableRow("323(***)", 3, "323%x30-36", "323%x30-36", "Length or first dimension, yards (Variable Measure Trade Item)", "LENGTH (y)", "6n"));

            // KIDSize 8 with seven rows; GetSizeInfo still selects the "000" size class because 8
            // is at most 16.
            _tableNetVolumeF9S05 = new PackedObjectIDTable
            {
                KText1 = "Sec. IDT - Net volume (Variable Measure Trade Item)",
                KTableID = "F9S05",
                KRootOid = "urn:oid:1.0.15961.9",
                KIDSize = 8
            };
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("315(***)", 0, "315%x30-36", "315%x30-36", "Net volume, litres(Variable Measure Trade Item)", "NET VOLUME (l)", "6n"));
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("316(***)", 1, "316%x30-36", "316%x30-36", "Net volume, cubic metres(Variable Measure Trade Item)", "NET VOLUME(m3)", "6n"));
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("357(***)", 2, "357%x30-36", "357%x30-36", "Net weight(or volume), ounces(Variable Measure Trade Item)", "NET VOLUME(oz)", "6n"));
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("360(***)", 3, "360%x30-36", "360%x30-36", "Net volume, quarts(Variable Measure Trade Item)", "NET VOLUME(q)", "6n"));
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("361(***)", 4, "361%x30-36", "361%x30-36", "Net volume, gallons U.S. (Variable Measure Trade Item)", "NET VOLUME(g)", "6n"));
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("364(***)", 5, "364%x30-36", "364%x30-36", "Net volume, cubic inches", "VOLUME(i3), log", "6n"));
            _tableNetVolumeF9S05.AddRow(new PackedObjectIDTableRow("365(***)", 6, "365%x30-36", "365%x30-36", "Net volume, cubic feet(Variable Measure Trade Item)", "VOLUME(f3), log", "6n"));

            // load all gs1 primary ai/id tables into list
            _allTables = new[] { _baseTable, _tableNetWeightF9S00, _tableLengthOrFirstDimentionF9S01, _tableNetVolumeF9S05};

            // Ordered by ascending MaxEntriesCount; GetSizeInfo returns the first entry that fits,
            // so inserting an entry out of order would change which size class is chosen.
            _idSizeInfoList = new List<IDValueSizeInfo>
            {
                new IDValueSizeInfo {BitPattern = "000", MaxEntriesCount = 16, SingleIDBitSize = 4, DoubleIDBitSize = 8},
                new IDValueSizeInfo {BitPattern = "001", MaxEntriesCount = 22, SingleIDBitSize = 5, DoubleIDBitSize = 9},
                new IDValueSizeInfo {BitPattern = "010", MaxEntriesCount = 32, SingleIDBitSize = 5, DoubleIDBitSize = 10},
                new IDValueSizeInfo {BitPattern = "011", MaxEntriesCount = 45, SingleIDBitSize = 6, DoubleIDBitSize = 11},
                new IDValueSizeInfo {BitPattern = "100", MaxEntriesCount = 64, SingleIDBitSize = 6, DoubleIDBitSize = 12},
                new IDValueSizeInfo {BitPattern = "101", MaxEntriesCount = 90, SingleIDBitSize = 7, DoubleIDBitSize = 13},
                new IDValueSizeInfo {BitPattern = "110", MaxEntriesCount = 128, SingleIDBitSize = 7, DoubleIDBitSize = 14},
                new IDValueSizeInfo {BitPattern = "1110", MaxEntriesCount = 256, SingleIDBitSize = 8, DoubleIDBitSize = 16},
                new IDValueSizeInfo {BitPattern = "111100", MaxEntriesCount = 512, SingleIDBitSize = 9, DoubleIDBitSize = 18},
                new IDValueSizeInfo {BitPattern = "111101", MaxEntriesCount = 1024, SingleIDBitSize = 10, DoubleIDBitSize = 20},
                new IDValueSizeInfo {BitPattern = "111110", MaxEntriesCount = 2048, SingleIDBitSize = 11, DoubleIDBitSize = 22},
                new IDValueSizeInfo {BitPattern = "111111", MaxEntriesCount = 4096, SingleIDBitSize = 12, DoubleIDBitSize = 24}
            };
        }

        #region ---------------


        /// <summary>
        /// Exact, case-sensitive comparison against KTableID across the four registered tables in
        /// array order; returns null for any ID not registered, including null input.
        /// </summary>
        public static PackedObjectIDTable FindIdTableById(string tableId)
        {
            foreach (PackedObjectIDTable t in _allTables)
            {
                if (t.KTableID == tableId)
                    return t;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Exposes the F9B0 primary table, the usual starting point for FindRowByAiString.
        /// </summary>
        public static PackedObjectIDTable BaseTable
        {
            get { return _baseTable; }
        }

        /// <summary>
        /// Returns the same shared instance on every call; rows added to it through AddRow are seen
        /// by every caller.
        /// </summary>
        public static PackedObjectIDTable NetWeightF9S00
        {
            get { return _tableNetWeightF9S00; }
        }

        // predefined tables in GS1 document
        public static PackedObjectIDTable LengthOrFirstDimentionF9S01
        {
            // F9S05 has no accessor of its own, but FindIdTableById("F9S05") returns it.
            get { return _tableLengthOrFirstDimentionF9S01; }
        }

        #endregion
    }

    /// <summary>
    /// One entry of an ID table: the AI strings it covers, its integer ID, OID text, display texts
    /// and a format string, plus a lazily built constraint.
    /// </summary>
    public class PackedObjectIDTableRow
    {
        //------------------------------
        // ISO/IEC 15961-3:2012(E) , Direct Compressed Representation, Table 25 ~ . 데이터 구조 형식 정의
        #region -코드 변수 정의 


        private int _idValue;
        /// <summary>
        /// Either literal OID or pattern text, or a "K-Secondary = Sxx" reference read by
        /// GetSecondaryTableID.
        /// </summary>
        private string _oids;
        private string _idString;
        private string _name;
        private string _dataTitle;
        private string _formatString;

        /// <summary>
        /// Cache for Constraint; reset to null whenever FormatString is assigned.
        /// </summary>
        private PackedObjectIDTableRowConstarint _constr;

        /// <summary>
        /// List the Application Identifier 예) 00, 01....
        /// </summary>

        private List<string> _aiList = new List<string>();

        #endregion

        // 생성자
        public PackedObjectIDTableRow(string applicationIdentifiers, int idValue, string oids, string idString, string name,
                                      string dataTitle, string formatString)
        {
            // Runs before the property assignments. A null applicationIdentifiers throws here
            // because _setAiList calls Split on it.
            _setAiList(applicationIdentifiers);

            this.IdValue = idValue;
            this.Oids = oids;
            this.IdString = idString;
            this.Name = name;
            this.DataTitle = dataTitle;
            // Assigned through the setter, so _constr starts as null and Constraint parses on
            // first access.
            this.FormatString = formatString;
        }

        /// <summary>
        /// Number of space-separated AI entries, e.g. 2 for "310n 320n" and 1 for "02+37".
        /// </summary>
        public int AICount
        {
            get { return _aiList.Count; }
        }

        /// <summary>
        /// Uses the list indexer, so an index outside 0..AICount-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public String GetAI(int aiIndex)
        {
            return _aiList[aiIndex];
        }

        /// <summary>
        /// Replaces the current list. Splitting on a single space leaves empty items for doubled
        /// spaces, and those are dropped, so "310n  320n" still gives two entries.
        /// </summary>
        private void _setAiList(string aiString)
        {
            string[] atoms = aiString.Split(' ');

            _aiList.Clear();
            foreach (string item in atoms)
            {
                // 빈 항목 제외
                if (!string.IsNullOrEmpty(item))
                {
                    _aiList.Add(item);
                }
            }
   
        }

        // 예) 10,20~31 
        public bool IsForAI(string aiCombinedStr)
        {
            // True when the trimmed input is a prefix of any stored entry. For example, "310"
            // matches "310(***)" and "31" matches "310n", so short inputs can match rows that were
            // not meant.
            string aiNormStr = NormalizeAISStr(aiCombinedStr);
            foreach (var item in _aiList)
            {
                if (item.StartsWith(aiNormStr))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Same prefix rule as IsForAI, but returns the position of the first matching entry. For
        /// example, "320" on row "310n 320n" returns 1, and no match returns -1.
        /// </summary>
        public int GetAIIndex(string aiCombinedStr)
        {
            string aiNormStr = NormalizeAISStr(aiCombinedStr);
            for (int i = 0; i < _aiList.Count; i++)
            {
                if (_aiList[i].StartsWith(aiNormStr))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Both branches return the input trimmed at its ends, because splitting on '+' and joining
        /// with '+' rebuilds the same text; " 02+37 " becomes "02+37". Split always yields at least
        /// one element, so tokens[0] exists, and a null aiStr throws.
        /// </summary>
        public static string NormalizeAISStr(string aiStr)
        {
            string[] tokens = aiStr.Split('+');
            if (tokens.Length <= 1)
                return tokens[0].Trim();
            return string.Join("+", tokens).Trim();
        }

        // ID 값, Table에서 읽음, 00,01, 02...
        public int IdValue
        {
            // Not unique across tables: primary rows use 1..83 and secondary rows restart at 0.
            get { return _idValue; }
            set { _idValue = value; }
        }

        // OID 값.
        public string Oids
        {
            // GetSecondaryTableID calls Trim on this value, so it must not be null for rows
            // searched by FindRowByAiString.
            get { return _oids; }
            set { _oids = value; }
        }

        public string IdString
        {
            get { return _idString; }
            set { _idString = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string DataTitle
        {
            get { return _dataTitle; }
            set { _dataTitle = value; }
        }

        /// <summary>
        /// Clearing the cached constraint on every assignment keeps Constraint consistent with the
        /// current format text.
        /// </summary>
        public string FormatString
        {
            get { return _formatString; }
            set
            {
                _formatString = value;

                _constr = null;
            }
        }

        /// <summary>
        /// Splits the OID text on '=' and builds "F9" plus the trimmed second part. For example,
        /// "K-Secondary = S00" gives "F9S00", and text without '=' gives an empty string. Any parts
        /// after a second '=' are ignored.
        /// </summary>
        public string GetSecondaryTableID()
        {
            // "K-Secondary = S01" 형식 처리
            string[] atoms = this.Oids.Trim().Split('=');
            if (atoms.Length <= 1)
                return "";
            else
                return string.Format("F9{0}", atoms[1].Trim());
    
        }

        // 예) 10~11 ? 14~15
        public List<string> GetCombinedAiList()
        {
            //조합 리스트가 아니라면.
            if (AICount != 1)
                return null;

            // Only a row with exactly one AI entry can be combined. That entry must contain
            // exactly one '+': "02+37" gives ["02", "37"], while "01" or an entry with two '+'
            // gives null.
            string[] tokens = _aiList[0].Split('+');
            if (tokens.Length != 2)
                return null;

            // +으로 파싱되면, 2 자리 앞뒤가 리스트로 추가시킴.
            return new List<string> {tokens[0].Trim(), tokens[1].Trim()};
        }

        /// <summary>
        /// Parsed on first access from the AI list and FormatString, then reused until FormatString
        /// is assigned again. The AI list is passed as the live list, not a copy.
        /// </summary>
        public PackedObjectIDTableRowConstarint Constraint
        {
            get
            {
                if (_constr == null)
                    _constr = PackedObjectIDTableRowConstarint.Parse(this._aiList, this.FormatString);

                return _constr;
            }
        }

        /// <summary>
        /// True only for a single-AI row whose entry contains "***". For example, "337(***)" and
        /// every secondary-table row are variable length, while "310n 320n" and "01" are not.
        /// </summary>
        public bool IsVariableLength
        {
            get { return AICount == 1 && IsVariableLengthAi(_aiList[0]); }
        }

        // 예) 337(***)=>True
        public static bool IsVariableLengthAi(string aiPrefix)
        {
            // Plain substring test for three asterisks; a null argument throws.
            return aiPrefix.IndexOf("***") >= 0;
        }
    }
}
