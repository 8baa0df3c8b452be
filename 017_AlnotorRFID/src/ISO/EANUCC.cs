/*
 * Holds a set of application identifier values for an RFID tag and converts them to and from a
 * packed bit layout. Values live in EncNode objects that are kept both in a map keyed by AI number
 * and in a list in insertion order. The typed properties, such as GTIN, Serial and the weight
 * fields, read and write them through GetAI, SetAI and RemoveAi. Encode groups the nodes into
 * PackedEncNode entries matched to packed-object ID table rows and writes ID values, secondary
 * IDs, AUX lengths, fixed numeric data and one combined alphanumeric string behind a header.
 * DecodeInt reads the same sections in the same order and copies the recovered values into a new
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alnotor.RFID.PackedObjects;
using Alnotor.Barcoding;
using Alnotor.DataCollection;

namespace Alnotor.RFID.ISO
{
    /// <inheritdoc />
    public class EANUCC : Uii
    {
        /// <inheritdoc />
        public EANUCC() : this((Afi) 0)
        {
        }

        /// <summary>
        /// Lookup of each stored node by AI number; every key here must also have its node in
        /// _idList, and SetAI and RemoveAi keep both collections in step.
        /// </summary>
        private Dictionary<int, EncNode> _idMap = new Dictionary<int, EncNode>();
        /// <summary>
        /// The same nodes in insertion order, which fixes the order used by ToString, by
        /// GetEncNodeByAiStr and by the single-AI pass of CreateEncodingList.
        /// </summary>
        private List<EncNode> _idList = new List<EncNode>();

        /// <inheritdoc />
        public EANUCC(Afi afi):
            base(afi)
        {
        }

        #region Common Data Fileds
        public string Upc
        {
            // Falls back through three sources: the UPC derived from GTIN, then the UPC derived
            // from the first 14 characters of GCTIN, then the raw Marking value, and finally an
            // empty string.
            get
            {
                string upcVal = Ean128.UPCfromGTIN(GTIN);
                if (!string.IsNullOrEmpty(upcVal))
                    return upcVal;
                if (!string.IsNullOrEmpty(GCTIN))
                {
                    // A GCTIN set through its property is 18 characters, so the first 14 hold the
                    // part handed to the same UPC conversion as GTIN.
                    upcVal = Ean128.UPCfromGTIN(GCTIN.Substring(0, 14));
                    if (!string.IsNullOrEmpty(upcVal))
                        return upcVal;
                }
                if (!string.IsNullOrEmpty(Marking))
                    return Marking;
                return "";
            }
        }

        [RfidField(RfidBankId.EPC)]
        public string GTIN
        {
            get { return GetAI(1); }
            // An empty or null value deletes AI 1 instead of storing an empty string, so GetAI
            // then returns "" because the key is absent.
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    RemoveAi(1);
                    return;
                }
                if (value.Length > 14)
                    throw new Exception(LR.Get("The GTIN field has an invalid length"));
                // Shorter values are left-padded to the full 14 characters, e.g. "12345" is stored
                // as "00000000012345"; anything longer than 14 throws before this point.
                string valToSet = value.PadLeft(14, '0');
                SetAI(1, valToSet);
            }
        }

        [RfidField(RfidBankId.EPC)]
        public string GCTIN
        {
            get { return GetAI(8006); }
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    RemoveAi(8006);
                    return;
                }
                if (value.Length > 18)
                    throw new Exception(LR.Get("The GCTIN field has an invalid length."));
                // Left-padding to 18 keeps the component digits at fixed offsets 14-15 and 16-17,
                // which NumberOfComponent and TotalNumberOfComponents depend on.
                string valToSet = value.PadLeft(18, '0');
                SetAI(8006, valToSet);
            }
        }

        public int NumberOfComponent
        {
            // Reads characters 14 and 15 of GCTIN, e.g. a value ending in "0203" gives 2. A
            // missing value, one shorter than 18 characters, or non-numeric digits all give 0
            // because the parse failure is caught.
            get
            {
                string val = GCTIN;
                if (string.IsNullOrEmpty(val) || val.Length < 18)
                    return 0;
                try
                {
                    return int.Parse(val.Substring(14, 2));
                }
                catch
                {
                }
                return 0;
            }
        }

        public int TotalNumberOfComponents
        {
            // Reads characters 16 and 17 of GCTIN, so a value ending in "0203" gives 3. As with
            // NumberOfComponent, a missing, short or non-numeric value yields 0.
            get
            {
                string val = GCTIN;
                if (string.IsNullOrEmpty(val) || val.Length < 18)
                    return 0;
                try
                {
                    return int.Parse(val.Substring(16, 2));
                }
                catch
                {
                }
                return 0;
            }
        }

        [RfidField(RfidBankId.EPC)]
        public string Serial
        {
            get { return GetAI(21); }
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    RemoveAi(21);
                    return;
                }
                SetAI(21, value);
            }
        }

        /// <summary>
        /// Maps a missing AI, which GetAI reports as "", to 0; any other text goes through
        /// Convertion.ToDecimal.
        /// </summary>
        private decimal _getDecimalField(string val)
        {
            if (string.IsNullOrEmpty(val))
                return 0;
            return Convertion.ToDecimal(val);
        }

        [RfidField(RfidBankId.EPC)]
        public decimal GrossWeightInKg
        {
            get { return _getDecimalField(GetAI(330)); }
            // Zero removes AI 330 rather than storing it, so a stored weight of zero cannot be
            // told apart from no weight; the getter returns 0 in both cases.
            set 
            {
                if (value == 0)
                    RemoveAi(330);
                else
                    SetAI(330, Convertion.ToString((object)value));
            }
        }

        [RfidField(RfidBankId.EPC)]
        public decimal WeightInKg
        {
            get { return _getDecimalField(GetAI(310)); }
            // Same zero-means-absent rule as GrossWeightInKg, applied to AI 310.
            set 
            {
                if (value == 0)
                    RemoveAi(310);
                else
                    SetAI(310, Convertion.ToString((object)value));
            }
        }

        [RfidField(RfidBankId.EPC)]
        public decimal LengthInMeters
        {
            get { return _getDecimalField(GetAI(311)); }
            // Same zero-means-absent rule, applied to AI 311.
            set 
            {
                if (value == 0)
                    RemoveAi(311);
                else
                    SetAI(311, Convertion.ToString((object)value));
            }
        }

        [RfidField(RfidBankId.EPC)]
        public decimal VolumeInLiters
        {
            get { return _getDecimalField(GetAI(315)); }
            // Same zero-means-absent rule, applied to AI 315.
            set
            {
                if (value == 0)
                    RemoveAi(315);
                else
                    SetAI(315, Convertion.ToString((object)value));
            }
        }

        [RfidField(RfidBankId.EPC)]
        public int Qty30
        {
            // Returns 0 when AI 30 is absent; int.Parse throws if the stored text is not a whole
            // number, e.g. a value placed directly through SetAI.
            get
            {
                string qty = GetAI(30);
                if (string.IsNullOrEmpty(qty))
                    return 0;
                return int.Parse(qty);
            }
            // Zero deletes AI 30, matching the getter's 0 for an absent value.
            set 
            {
                if (value == 0)
                    RemoveAi(30);
                else
                    SetAI(30, Convertion.ToString(value));
            }
        }

        [RfidField(RfidBankId.EPC)]
        public string Marking
        {
            get { return GetAI(240); }
            // An empty or null value removes AI 240; Upc uses this value as its last non-empty
            // fallback.
            set 
            {
                if (string.IsNullOrEmpty(value))
                {
                    RemoveAi(240);
                    return;
                }
                SetAI(240, value); 
            }
        }

        #endregion

        /// <inheritdoc />
        public override string GetTypeName()
        {
            return "EANUCC";
        }

        /// <inheritdoc />
        public override string Value
        {
            get
            {
                // This type exposes no single value string; callers get null and must use the AI
                // properties or ToString instead.
                return null;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // Builds "(ai)data" pairs in insertion order with the AI number unpadded, e.g. GTIN
            // then Serial gives "(1)00012345678905(21)ABC".
            StringBuilder sb = new StringBuilder();
            foreach (EncNode eNode in _idList)
            {
                string key = eNode.Ai.ToString();
                string val = eNode.Data;
                sb.Append(string.Format("({0}){1}", key, val));
            }
            return sb.ToString();
        }

        /// <summary>
        /// An existing AI is updated in place and keeps its original position in _idList; only a
        /// new AI is appended at the end and registered in the map.
        /// </summary>
        public void SetAI(int ai, string value)
        {
            EncNode eNode = null;
            if (_idMap.ContainsKey(ai))
            {
                eNode = _idMap[ai];
                eNode.Data = value;
            }
            else
            {
                eNode = new EncNode() { Ai = ai, Data = value };
                _idList.Add(eNode);
                _idMap[ai] = eNode;
            }
        }

        /// <summary>
        /// A missing AI yields "" rather than null, which the property getters treat as absent.
        /// </summary>
        public string GetAI(int ai)
        {
            EncNode eNode = null;
            if (_idMap.TryGetValue(ai, out eNode))
                return eNode.Data;
            return "";
        }

        /// <summary>
        /// Same behaviour as SetAI, with the AI first parsed from text: "01" and "1" address the
        /// same node, and non-numeric text makes int.Parse throw before anything changes.
        /// </summary>
        public void SetAIValue(string aiString, string value)
        {
            EncNode eNode = null;
            int ai = int.Parse(aiString);
            if (_idMap.ContainsKey(ai))
            {
                eNode = _idMap[ai];
                eNode.Data = value;
            }
            else
            {
                eNode = new EncNode() { Ai = ai, Data = value };
                _idList.Add(eNode);
                _idMap[ai] = eNode;
            }
        }

        /// <summary>
        /// Parses the AI like SetAIValue and returns "" for an AI that is not stored.
        /// </summary>
        public string GetAIValue(string aiString)
        {
            EncNode eNode = null;
            int ai = int.Parse(aiString);
            if (_idMap.TryGetValue(ai, out eNode))
                return eNode.Data;
            return "";
        }

        /// <summary>
        /// Removes the node from both the map and the ordered list; an AI that is not present is
        /// ignored.
        /// </summary>
        public void RemoveAi(int ai)
        {
            EncNode eNode = null;
            if (_idMap.ContainsKey(ai))
            {
                eNode = _idMap[ai];
                _idMap.Remove(ai);
                _idList.Remove(eNode);
            }
        }

        /// <summary>
        /// One stored AI value. During decoding it also carries the per-node decimal point,
        /// secondary ID and AUX length read from earlier sections, which later sections need to
        /// decode the data itself.
        /// </summary>
        private class EncNode
        {
            private int _ai;
            private string _data;
            private DecodingData _decData;

            public int Ai
            {
                get { return _ai; }
                set { _ai = value; }
            }

            public string Data
            {
                get { return _data; }
                set { _data = value; }
            }

            public DecodingData DecData
            {
                // Created lazily on first access, so nodes that are only set and encoded never
                // allocate decoding data.
                get { if (_decData == null) _decData = new DecodingData(); return _decData; }
            }

            public class DecodingData
            {
                private int _secondaryID;
                private int _decimalPoint;
                private int _auxLength;

                public int SecondaryID
                {
                    get { return _secondaryID; }
                    set { _secondaryID = value; }
                }

                public int DecimalPoint
                {
                    get { return _decimalPoint; }
                    set { _decimalPoint = value; }
                }

                public int AuxLength
                {
                    get { return _auxLength; }
                    set { _auxLength = value; }
                }
            }
        }

        /// <summary>
        /// Groups one or more EncNodes under the base-table row whose ID value stands for them in
        /// the packed ID list; combined rows hold several nodes, ordinary rows hold one.
        /// </summary>
        private class PackedEncNode
        {
            private PackedObjectIDTableRow _baseRow;
            private List<EncNode> _encNodes = new List<EncNode>();

            public PackedObjectIDTableRow BaseRow
            {
                get { return _baseRow; }
                set { _baseRow = value; }
            }

            public List<EncNode> Nodes
            {
                get { return _encNodes; }
                set { _encNodes = value; }
            }

            /// <summary>
            /// Picks the row that carries the length and charset constraints. When the base row
            /// names no secondary table, that row itself is used. Otherwise the secondary table row
            /// is matched to the first node's two-digit AI string. A missing table or row throws.
            /// </summary>
            public PackedObjectIDTableRow GetLowEncodingRow()
            {
                PackedObjectIDTableRow row = null;
                string secTableID = BaseRow.GetSecondaryTableID();
                if (string.IsNullOrEmpty(secTableID))
                    row = BaseRow;
                else
                {
                    PackedObjectIDTable secTable = PackedObjectIDTable.FindIdTableById(secTableID);
                    if (secTable == null)
                        throw new Exception(string.Format("Secondary ID Table = {0} not supported", secTableID));
                    string aiStr = EANUCC.GetAiStrToFind(Nodes[0].Ai);
                    row = secTable.FindRowByAiString(aiStr);
                }
                if (row == null)
                    throw new Exception("No row data");
                return row;
            }
        }

        /// <summary>
        /// Header fields read after the DSFID: the data length in bytes, whether padding bits were
        /// appended, and the number of ID entries.
        /// </summary>
        private class IDLPOHeader
        {
            private int _length;
            private bool _hasPadding;
            private int _listCount;

            public int Length
            {
                get { return _length; }
                set { _length = value; }
            }

            public bool HasPadding
            {
                get { return _hasPadding; }
                set { _hasPadding = value; }
            }

            public int ListCount
            {
                get { return _listCount; }
                set { _listCount = value; }
            }

            /// <summary>
            /// Counts the meaningful bits as Length*8+8. With padding it walks back from the last
            /// bit and drops trailing zeros plus the first set bit. For example, Length 2 gives 24,
            /// and if bit 21 is the last set bit the result is 21.
            /// </summary>
            public int GetTotalBits(BitStream bs)
            {
                int bitLen = this.Length * 8 + 8;
                int res = bitLen;
                if (this.HasPadding)
                {
                    for (int idx = bitLen - 1; idx >= 0; idx--)
                    {
                        res--;
                        if (bs[idx])
                            break;
                    }
                }
                return res;
            }

            public static IDLPOHeader Decode(BitStream bs)
            {
                // Object initializers run in source order, so this reads an EBV-6 length, then one
                // padding bit, then an EBV-3 count. The count is stored minus one, hence the +1
                // here, mirroring the elist.Count - 1 written by Encode.
                return new IDLPOHeader()
                {
                    Length = (int)EncodeHelper.Instance.DecodeEBVValue(bs, 6),
                    HasPadding = bs.Read(),
                    ListCount = (int)EncodeHelper.Instance.DecodeEBVValue(bs, 3) + 1,
                };
            }
        }

        private class PackNodeList : List<PackedEncNode>
        {
            /// <summary>
            /// Callback used by all enumerators: the running index, the packed entry, the AI node
            /// and the constraint node matched to it.
            /// </summary>
            public delegate void EnumNodes(int idx, 
                PackedEncNode node, 
                EncNode eNode, 
                PackedObjectIDTableRowConstarint.ConstraintNode cNode);

            /// <summary>
            /// Visits every constraint node of every AI in list order, numbering them
            /// consecutively. AIs whose low-encoding row has no constraint for their two-digit
            /// string are skipped and take no index.
            /// </summary>
            public void EnumerateAllConstrained(EnumNodes visitDelegate)
            {
                int loopIdx = 0;
                foreach (PackedEncNode pNode in this)
                {
                    PackedObjectIDTableRow row = pNode.GetLowEncodingRow();
                    foreach (EncNode node in pNode.Nodes)
                    {
                        string aiString = EANUCC.GetAiStrToFind(node.Ai);
                        PackedObjectIDTableRowConstarint.ConstraintNodeList cNodes = row.Constraint.GetConstraint(aiString);
                        if (cNodes == null || cNodes.Count == 0)
                            continue;
                        for (int idx = 0; idx < cNodes.Count; idx++)
                        {
                            PackedObjectIDTableRowConstarint.ConstraintNode cNode = cNodes[idx];
                            visitDelegate(loopIdx++, pNode, node, cNode);
                        }
                    }
                }
            }

            /// <summary>
            /// Keeps only variable-length alphanumeric constraints and renumbers them from 0.
            /// _decodeAlphaNumericVarLenData relies on that renumbering to spot the last one.
            /// </summary>
            public void EnumerateAlphaNumericNodes(EnumNodes visitDelegate)
            {
                int localIdx = 0;
                this.EnumerateAllConstrained((int idx,
                    PackedEncNode node,
                    EncNode eNode,
                    PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
                {
                    if (cNode.MaxLen != cNode.MinLen && cNode.Charset == PackedObjectIDTableRowConstarint.ConstraintCharset.AlphaNumeric)
                    {
                        visitDelegate(localIdx, node, eNode, cNode);
                        localIdx++;
                    }
                });
            }

            /// <summary>
            /// Keeps every constraint whose MaxLen exceeds MinLen, numeric or alphanumeric; equal
            /// bounds, or MaxLen below MinLen, make the span non-positive and the node is skipped.
            /// </summary>
            public void EnumerateAUXNodes(EnumNodes visitDelegate)
            {
                int localIdx = 0;
                this.EnumerateAllConstrained((int idx,
                    PackedEncNode node,
                    EncNode eNode,
                    PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
                {
                    if (cNode.MinLen == cNode.MaxLen)
                        return;
                    if (cNode.MaxLen - cNode.MinLen + 1 > 0)
                    {
                        visitDelegate(localIdx, node, eNode, cNode);
                        localIdx++;
                    }
                });
            }

            /// <summary>
            /// Keeps fixed-length constraints and every numeric constraint, so variable-length
            /// numeric nodes appear both here and in EnumerateAUXNodes. A fixed-length alphanumeric
            /// constraint throws.
            /// </summary>
            public void EnumerateFixedLenNodes(EnumNodes visitDelegate)
            {
                int localIdx = 0;
                this.EnumerateAllConstrained((int idx,
                    PackedEncNode node,
                    EncNode eNode,
                    PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
                {
                    if (cNode.MaxLen == cNode.MinLen || cNode.Charset == PackedObjectIDTableRowConstarint.ConstraintCharset.Numeric)
                    {
                        if (cNode.Charset != PackedObjectIDTableRowConstarint.ConstraintCharset.Numeric)
                            throw new InvalidOperationException(LR.Get("A/N encoding of fixed-length data is not implemented"));
                        visitDelegate(localIdx, node, eNode, cNode);
                        localIdx++;
                    }
                });
            }

            public int AlphaNumericNodeCount
            {
                // Counts by running the full alphanumeric enumeration each time it is read, so it
                // can throw for the same reasons GetLowEncodingRow does.
                get
                {
                    int result = 0;
                    this.EnumerateAlphaNumericNodes((int idx,
                        PackedEncNode pNode,
                        EncNode eNode,
                        PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
                    {
                        result++;
                    });
                    return result;
                }
            }
        }

        /// <summary>
        /// Trims only nodes whose constraint is numeric. The EncNode objects are the ones held in
        /// _idList, so this also changes the values GetAI returns after Encode.
        /// </summary>
        private static void ClearTrailingZeros(PackNodeList list)
        {
            list.EnumerateAllConstrained((int idx,
                PackedEncNode pNode,
                EncNode node,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
            {
                if (cNode.Charset == PackedObjectIDTableRowConstarint.ConstraintCharset.Numeric)
                    node.Data = ClearTrailingZeros(node.Data);
            });
        }

        /// <summary>
        /// Strips trailing zeros and then a bare separator, but only from text containing '.' or
        /// ','. For example, "12.500" becomes "12.5", "3.000" becomes "3", ".0" becomes "0", and
        /// "100" is returned unchanged.
        /// </summary>
        private static string ClearTrailingZeros(string s)
        {
            int decPointPos = s.IndexOf('.');
            if (decPointPos < 0)
                decPointPos = s.IndexOf(',');
            if (decPointPos < 0)
                return s;
            int len = s.Length - 1;
            for (; len >= 0; len--)
                if (s[len] != '0')
                    break;
            if (len < 0)
                return "0";
            if (s[len] == '.' || s[len] == ',')
                len--;
            if (len < 0)
                return "0";
            return s.Substring(0, len + 1);
        }

        /// <summary>
        /// Reads eight bits: two for the access method, one that is skipped, and five for the data
        /// format.
        /// </summary>
        private static MemoryBank.BinaryCoding.DSFID _decodeDSFID(BitStream bs)
        {
            MemoryBank.BinaryCoding.DSFID dsfid = new MemoryBank.BinaryCoding.DSFID()
            {
                AccessMethod = (Alnotor.RFID.ISO.DSFID.AccessMethod)(byte)bs.Read(2)
            };
            bs.Read();
            dsfid.DataFormat = (Alnotor.RFID.ISO.DSFID.DataFormat)(byte)bs.Read(5);
            return dsfid;
        }

        /// <summary>
        /// Maps one ID value to its base-table row and creates a single empty node carrying the
        /// row's first AI. Data and the other decoding fields are filled by the later sections; an
        /// unknown ID value throws.
        /// </summary>
        private static PackedEncNode _decodeNodeFromIdValue(int idValue)
        {
            PackedObjectIDTableRow row = PackedObjectIDTable.BaseTable.FindRowByIDVal(idValue);
            if (row == null)
                throw new Exception(string.Format("Unsupported ID value = {0}", idValue));
            int ai = GetAiFromFindStr(row.GetAI(0));
            List<EncNode> enodes = new List<EncNode>();
            enodes.Add(new EncNode() { Ai = ai, Data = "" });
            return new PackedEncNode { BaseRow = row, Nodes = enodes };
        }

        /// <summary>
        /// Restores the read position so the bits just read speculatively can be read again by the
        /// secondary-table path; always returns false for use in a return statement.
        /// </summary>
        private static bool _rewindNotDecoded(BitStream bs, int readOffs)
        {
            bs.ReadOffset = readOffs;
            return false;
        }

        /// <summary>
        /// Mirrors _encodeBaseTableSecIDs. It reads the alternative index first and only then
        /// validates it. Each failing check rewinds to the saved offset so _decodeSecondaryIDs can
        /// try the secondary table with the same bits.
        /// </summary>
        private static bool _decodeBaseTableSecIDs(PackedEncNode node, BitStream bs)
        {
            if (node.Nodes.Count != 1)
                return false;
            string[] aSeq = node.BaseRow.IdString.Split('/');
            if (aSeq.Length < 2)
                return false;
            int i2LenBits = EncodeHelper.Instance.GetMinBitLengthForRange(node.BaseRow.Constraint.ConstraintCount);
            int readOffs = bs.ReadOffset;
            int iCurRow = (int)bs.Read(i2LenBits);
            if (iCurRow < 0)
                return _rewindNotDecoded(bs, readOffs);
            if (iCurRow >= aSeq.Length)
                return _rewindNotDecoded(bs, readOffs);
            string baseConstraint = aSeq[iCurRow];
            if (baseConstraint.IndexOf("%x") < 0)
                return _rewindNotDecoded(bs, readOffs);
            PackedObjectIDTableRowConstarint.ConstraintNodeList constraint = node.BaseRow.Constraint.GetConstraint(iCurRow);
            if (constraint == null)
                return _rewindNotDecoded(bs, readOffs);
            if (constraint.Count != 1)
                return _rewindNotDecoded(bs, readOffs);
            PackedObjectIDTableRowConstarint.ConstraintNode constraintNode = constraint[0];
            if (constraintNode.MaxLen != constraintNode.MinLen)
                throw new Exception("Base table row constraint alternative does not support variable length fields");
            // The alternative index picks which AI the single node really holds, replacing the
            // first AI assigned by _decodeNodeFromIdValue.
            int ai = GetAiFromFindStr(node.BaseRow.GetAI(iCurRow));
            node.Nodes[0].Ai = ai;
            int iLenBits = EncodeHelper.Instance.GetMinBitLengthForRange(constraintNode.MaxLen);
            int ivLen = (int)bs.Read(iLenBits);
            // The decimal-point count is read with just enough bits to hold MaxLen, matching the
            // width Encode used.
            node.Nodes[0].DecData.DecimalPoint = ivLen;
            return true;
        }

        /// <summary>
        /// Reads ID values two at a time as one combined number, then one more if the count is odd.
        /// For example, with MaxEntriesCount 90, the pair value 462 splits into 462/90 = 5 and
        /// 462%90 = 12.
        /// </summary>
        private static PackNodeList _decodeEncNodeListByIDList(IDLPOHeader idlpoHeader, BitStream bs)
        {
            PackNodeList result = new PackNodeList();
            int idNumFull = idlpoHeader.ListCount / 2;
            PackedObjectIDTable.IDValueSizeInfo sizeInfo = PackedObjectIDTable.BaseTable.GetSizeInfo();
            for (int idNumFullIdx = 0; idNumFullIdx < idNumFull; idNumFullIdx++)
            {
                int idValueDouble = (int)bs.Read(sizeInfo.DoubleIDBitSize);
                int idValue1 = idValueDouble / sizeInfo.MaxEntriesCount;
                result.Add(_decodeNodeFromIdValue(idValue1));
                int idValue2 = idValueDouble % sizeInfo.MaxEntriesCount;
                result.Add(_decodeNodeFromIdValue(idValue2));
            }

            int idNumSingle = idlpoHeader.ListCount % 2;
            for (int idNumSingleIdx = 0; idNumSingleIdx < idNumSingle; idNumSingleIdx++)
            {
                int idValue = (int)bs.Read(sizeInfo.SingleIDBitSize);
                result.Add(_decodeNodeFromIdValue(idValue));
            }

            return result;
        }

        /// <summary>
        /// For each entry not resolved by a base-table alternative whose row names a secondary
        /// table, reads the secondary ID. For variable-length rows it then reads one decimal-point
        /// count per constraint node, paired by index with the entry's nodes.
        /// </summary>
        private static void _decodeSecondaryIDs(PackNodeList result, BitStream bs)
        {
            foreach (PackedEncNode pNode in result)
            {
                bool isDecodedBaseTable = _decodeBaseTableSecIDs(pNode, bs);
                if (!isDecodedBaseTable)
                {
                    string secTableID = pNode.BaseRow.GetSecondaryTableID();
                    if (!string.IsNullOrEmpty(secTableID))
                    {
                        PackedObjectIDTable sTable = PackedObjectIDTable.FindIdTableById(secTableID);
                        if (sTable == null)
                            throw new Exception(string.Format("Secondary ID Table = {0} not supported", secTableID));
                        string ai = GetAiStrToFind(pNode.Nodes[0].Ai);
                        PackedObjectIDTableRow sRow = sTable.FindRowByAiString(ai);
                        if (sRow == null)
                            throw new Exception(string.Format("Secondary Table {0} does not contain AI = {1}", secTableID, ai));
                        // The secondary ID is read before the constraint count check, matching the
                        // write order in _encodeSecondaryIds so the stream stays aligned.
                        int secID = (int)bs.Read(sTable.IDBitSize);
                        if (sRow.Constraint.ConstraintCount != 1)
                            throw new Exception("Invalid Secondary ID Table format string");
                        if (sRow.IsVariableLength)
                        {
                            PackedObjectIDTableRowConstarint.ConstraintNodeList sConstraintList = sRow.Constraint.GetConstraint(sRow.GetAI(0));
                            if (sConstraintList == null)
                                throw new Exception(string.Format("Invalid secondary ID Table '{0}'", sTable.KText1));
                            for (int sNodeIdx = 0; sNodeIdx < sConstraintList.Count; sNodeIdx++)
                            {
                                PackedObjectIDTableRowConstarint.ConstraintNode sCNode = sConstraintList[sNodeIdx];
                                // Constraint nodes beyond the entry's own node count read nothing;
                                // the encoder skips them the same way.
                                if (sNodeIdx < pNode.Nodes.Count)
                                {
                                    int iLenBits = EncodeHelper.Instance.GetMinBitLengthForRange(sCNode.MaxLen);
                                    int decimalPoint = (int)bs.Read(iLenBits);
                                    pNode.Nodes[sNodeIdx].DecData.SecondaryID = secID;
                                    pNode.Nodes[sNodeIdx].DecData.DecimalPoint = decimalPoint;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Consumes the single marker bit that _encodeAux writes first, then reads AUX lengths in
        /// the same filtered order the encoder used.
        /// </summary>
        private static void _decodeAux(PackNodeList elist, BitStream bs)
        {
            bs.Read();
            int anSectionCount = elist.AlphaNumericNodeCount;
            int encodedAuxSecionCount = 0;
            elist.EnumerateAUXNodes((int idx,
                PackedEncNode node,
                EncNode eNode,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) => 
            {
                if (cNode.Charset == PackedObjectIDTableRowConstarint.ConstraintCharset.AlphaNumeric)
                {
                    // The last variable-length alphanumeric node has no stored length: it takes
                    // whatever remains of the combined string, so only the first anSectionCount-1
                    // are read.
                    if (encodedAuxSecionCount >= (anSectionCount - 1))
                        return;
                    encodedAuxSecionCount++;
                }
                eNode.DecData.AuxLength = (int)EncodeHelper.Instance.AUXDecodeLength(bs, cNode.MinLen, cNode.MaxLen);
            });
        }

        /// <summary>
        /// Decodes each fixed-length or numeric node using the AUX length and decimal point
        /// gathered by the earlier sections, so this must run after _decodeSecondaryIDs and
        /// _decodeAux.
        /// </summary>
        private static void _decodeFixedData(PackNodeList elist, BitStream bs)
        {
            elist.EnumerateFixedLenNodes((int idx,
                PackedEncNode node,
                EncNode eNode,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
            {
                eNode.Data = EncodeHelper.Instance.DecodeK10NumericNode(eNode.DecData.AuxLength,
                    eNode.DecData.DecimalPoint, cNode.MaxLen, bs);
            });
        }

        /// <summary>
        /// All variable-length alphanumeric values were written as one string. Each node except the
        /// last takes AuxLength characters from the front. For example, lengths 4 and 6 over a
        /// 15-character string leave 5 for the last node.
        /// </summary>
        private static void _decodeAlphaNumericVarLenData(IDLPOHeader header, PackNodeList elist, BitStream bs)
        {
            int nodesCount = elist.AlphaNumericNodeCount;
            // With no alphanumeric nodes, the encoder writes nothing for this section, so nothing
            // is read.
            if (nodesCount == 0)
                return;
            string allANData = EncodeHelper.Instance.AlphaNumericVarLenDecode(bs);
            elist.EnumerateAlphaNumericNodes((int idx,
                PackedEncNode node,
                EncNode eNode,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
            {
                if (idx == (nodesCount - 1))
                {
                    eNode.Data = allANData;
                    return;
                }
                eNode.Data = allANData.Substring(0, eNode.DecData.AuxLength);
                allANData = allANData.Substring(eNode.DecData.AuxLength);
            });
        }

        /// <summary>
        /// Tries the stream as given first. If any exception occurs, it retries on a fresh stream
        /// holding every byte except the last, so the read position left by the failed attempt does
        /// not matter.
        /// </summary>
        public static EANUCC Decode(BitStream bs, Afi afi)
        {
            byte[] fullByteArr = bs.ToBytesArray();
            byte[] byteArr = new byte[fullByteArr.Length - 1];
            Array.Copy(fullByteArr, byteArr, byteArr.Length);
            BitStream altBs = new BitStream(byteArr);
            try
            {               
                return DecodeInt(bs, afi);
            }
            catch (Exception)
            {
                return DecodeInt(altBs, afi);
            }
        }

        /// <summary>
        /// The section order here must match Encode exactly: DSFID, header, ID list, secondary IDs,
        /// AUX lengths, fixed data, alphanumeric data. Each section depends on values gathered by
        /// the ones before it.
        /// </summary>
        public static EANUCC DecodeInt(BitStream bs, Afi afi)
        {
            MemoryBank.BinaryCoding.DSFID dsfid = _decodeDSFID(bs);
            // Anything other than the expected access method and data format is rejected before
            // any header is read.
            if (dsfid.AccessMethod != DSFID.AccessMethod.SelfMappingTag ||
                dsfid.DataFormat != DSFID.DataFormat.EanUcc)
                throw new Exception("Unsupported EANUCC DSFID field");
            IDLPOHeader h = IDLPOHeader.Decode(bs);
            PackNodeList listNodes = _decodeEncNodeListByIDList(h, bs);
            _decodeSecondaryIDs(listNodes, bs);
            _decodeAux(listNodes, bs);
            _decodeFixedData(listNodes, bs);
            _decodeAlphaNumericVarLenData(h, listNodes, bs);

            EANUCC result = new EANUCC(afi);
            
            // Values are copied through SetAI, so a repeated AI keeps its first position and the
            // last value read.
            foreach (PackedEncNode pNode in listNodes)
            foreach (EncNode node in pNode.Nodes)
                result.SetAI(node.Ai, node.Data);
            return result;
        }

        /// <summary>
        /// Peeks at the DSFID only. The finally block restores ReadOffset whether the check
        /// succeeds, fails or throws, so callers can decode from the same position afterwards.
        /// </summary>
        public static bool IsEANUCC_Header(BitStream bs)
        {
            int readOffsBckup = bs.ReadOffset;
            try
            {
                MemoryBank.BinaryCoding.DSFID dsfid = _decodeDSFID(bs);
                if (dsfid.AccessMethod != DSFID.AccessMethod.SelfMappingTag ||
                    dsfid.DataFormat != DSFID.DataFormat.EanUcc)
                    throw new Exception("Unsupported EANUCC DSFID field");
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                bs.ReadOffset = readOffsBckup;
            }
        }

        /// <summary>
        /// Linear search in insertion order that compares two-digit AI strings, so AI 1 matches
        /// "01" and the first matching node is returned.
        /// </summary>
        private EncNode GetEncNodeByAiStr(string aiStr)
        {
            foreach (EncNode eNode in _idList)
                if (GetAiStrToFind(eNode.Ai) == aiStr)
                    return eNode;
            return null;
        }

        /// <summary>
        /// Formats with at least two digits, e.g. 1 gives "01", 21 stays "21" and 8006 stays
        /// "8006", matching the AI strings used by the ID tables.
        /// </summary>
        private static string GetAiStrToFind(int ai)
        {
            return ai.ToString("00");
        }

        /// <summary>
        /// Drops the first two characters and one trailing 'y', so a name like "xx310y" yields
        /// "310".
        /// </summary>
        private static string GetAiStrToFindForAiName(string aiName)
        {
            string sAi = aiName.Substring(2);
            if (sAi.EndsWith("y"))
                return sAi.Substring(0, sAi.Length - 1);
            return sAi;
        }

        /// <summary>
        /// Removes every 'n' from the table's AI text, looks the rest up through Ean128.GetAiInfo
        /// and returns its numeric key; an unknown AI throws.
        /// </summary>
        private static int GetAiFromFindStr(string aiToFind)
        {
            aiToFind = aiToFind.Replace("n", "");
            AiTagInfo aiInfo = Ean128.GetAiInfo(aiToFind);
            if (aiInfo != null)
                return int.Parse(aiInfo.Key);
            throw new Exception("No Application identifier found for ID");
        }

        /// <summary>
        /// Counts the digits after the first '.', or after ',' when there is no '.'. For example,
        /// "12.345" gives 3, and "7" or an empty value gives 0.
        /// </summary>
        private static int GetValueDecimalPointPosition(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            int decPointPos = value.IndexOf('.');
            if (decPointPos < 0)
            {
                decPointPos = value.IndexOf(',');
                if (decPointPos < 0)
                    return 0;
            }
            return (value.Length - decPointPos - 1);
        }

        /// <summary>
        /// Removes only '.' characters; an empty or null value becomes "".
        /// </summary>
        private static string GetValueWithoutDecimalPoint(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            return value.Replace(".", "");
        }

        /// <summary>
        /// Builds the packed entries in two passes. First, each combined row whose AIs are all
        /// present with non-empty data becomes one entry. Then every remaining non-empty AI gets
        /// its own base-table row, and the call throws if none exists. Empty values are never
        /// encoded.
        /// </summary>
        private PackNodeList CreateEncodingList()
        {
            PackNodeList eList = new PackNodeList();

            List<PackedObjectIDTableRow> combinedRows = PackedObjectIDTable.BaseTable.GetCombinedRows();
            Dictionary<int, bool> handledAI = new Dictionary<int, bool>();

            foreach (PackedObjectIDTableRow row in combinedRows)
            {
                List<string> neededAIs = row.GetCombinedAiList();
                List<EncNode> foundNodes = new List<EncNode>();
                foreach (string aiStr in neededAIs)
                {
                    EncNode eNode = GetEncNodeByAiStr(aiStr);
                    if (eNode == null)
                        break;
                    if (string.IsNullOrEmpty(eNode.Data))
                        break;
                    foundNodes.Add(eNode);
                }
                // Only a complete match is used; the loop above stops at the first missing or
                // empty AI, leaving fewer nodes than needed.
                if (neededAIs.Count == foundNodes.Count)
                {
                    eList.Add(new PackedEncNode() { BaseRow = row, Nodes = foundNodes });
                    foreach (string aiStr in neededAIs)
                    {
                        EncNode eNode = GetEncNodeByAiStr(aiStr);
                        if (eNode == null)
                            break;
                        if (!handledAI.ContainsKey(eNode.Ai))
                            handledAI[eNode.Ai] = true;
                    }
                }
            }

            foreach (EncNode eNode in _idList)
            {
                if (!handledAI.ContainsKey(eNode.Ai) && !string.IsNullOrEmpty(eNode.Data))
                {
                    string aiStr = GetAiStrToFind(eNode.Ai);
                    PackedObjectIDTableRow row = PackedObjectIDTable.BaseTable.FindRowByAiString(aiStr);
                    if (row == null)
                        throw new Exception(string.Format("No appropriate ID for AI = {0}", eNode.Ai));
                    eList.Add(new PackedEncNode() { BaseRow = row, Nodes = new List<EncNode>() { eNode } });
                }
            }
            return eList;
        }

        /// <summary>
        /// Packs ID values in pairs as first*MaxEntriesCount+second in DoubleIDBitSize bits. An odd
        /// final value goes out alone in SingleIDBitSize bits. For example, three entries give one
        /// pair and one single.
        /// </summary>
        private void _encodeIDVals(PackNodeList elist, BitStream bs)
        {
            PackedObjectIDTable.IDValueSizeInfo sizeInfo = PackedObjectIDTable.BaseTable.GetSizeInfo();
            int[] buf = new int[2];
            int nSaved = 0;
            foreach (PackedEncNode node in elist)
            {
                buf[nSaved] = node.BaseRow.IdValue;
                nSaved++;
                if (nSaved >= 2)
                {
                    nSaved = 0;
                    int value = buf[0] * sizeInfo.MaxEntriesCount + buf[1];
                    bs.Write(value, sizeInfo.DoubleIDBitSize);
                }
            }
            if (nSaved == 1)
                bs.Write(buf[0], sizeInfo.SingleIDBitSize);
        }

        /// <summary>
        /// Applies only to a single-AI entry whose base row lists '/'-separated alternatives, where
        /// the chosen one contains "%x" and has one fixed-length constraint. Every check runs
        /// before any write, so returning false leaves the stream untouched.
        /// </summary>
        private bool _encodeBaseTableSecIDs(PackedEncNode node, BitStream bs)
        {
            if (node.Nodes.Count != 1)
                return false;
            string[] aSeq = node.BaseRow.IdString.Split('/');
            if (aSeq.Length < 2)
                return false;
            string aiToFind = GetAiStrToFind(node.Nodes[0].Ai);
            int iCurRow = node.BaseRow.GetAIIndex(aiToFind);
            if (iCurRow < 0)
                return false;
            if (iCurRow >= aSeq.Length)
                return false;
            string baseConstraint = aSeq[iCurRow];
            if (baseConstraint.IndexOf("%x") < 0)
                return false;
            PackedObjectIDTableRowConstarint.ConstraintNodeList constraint = node.BaseRow.Constraint.GetConstraint(aiToFind);
            if (constraint == null)
                return false;
            if (constraint.Count != 1)
                return false;
            PackedObjectIDTableRowConstarint.ConstraintNode constraintNode = constraint[0];
            if (constraintNode.MaxLen != constraintNode.MinLen)
                throw new Exception("Base table row constraint alternative does not support variable length fields");
            // The alternative index needs just enough bits for the row's constraint count, and the
            // decimal-point count just enough for MaxLen; the decoder reads the same widths.
            int i2LenBits = EncodeHelper.Instance.GetMinBitLengthForRange(node.BaseRow.Constraint.ConstraintCount);
            bs.Write(iCurRow, i2LenBits);
            int decimalPointPos = GetValueDecimalPointPosition(node.Nodes[0].Data);
            int iLenBits = EncodeHelper.Instance.GetMinBitLengthForRange(constraintNode.MaxLen);
            bs.Write(decimalPointPos, iLenBits);
            return true;
        }

        /// <summary>
        /// Entries without a base-table alternative and without a secondary table write nothing
        /// here. The others write the secondary row ID and, for variable-length rows, a
        /// decimal-point count per paired node.
        /// </summary>
        private void _encodeSecondaryIds(PackNodeList elist, BitStream bs)
        {
            foreach (PackedEncNode node in elist)
            {
                bool isEncodedInBaseTable = _encodeBaseTableSecIDs(node, bs);
                if (!isEncodedInBaseTable)
                {
                    string secTableID = node.BaseRow.GetSecondaryTableID();
                    if (!string.IsNullOrEmpty(secTableID))
                    {
                        PackedObjectIDTable sTable = PackedObjectIDTable.FindIdTableById(secTableID);
                        if (sTable == null)
                            throw new Exception(string.Format("Secondary ID Table = {0} not supported", secTableID));
                        string ai = GetAiStrToFind(node.Nodes[0].Ai);
                        PackedObjectIDTableRow sRow = sTable.FindRowByAiString(ai);
                        if (sRow == null)
                            throw new Exception(string.Format("Secondary Table {0} does not contain AI = {1}", secTableID, ai));
                        bs.Write(sRow.IdValue, sTable.IDBitSize);
                        if (sRow.Constraint.ConstraintCount != 1)
                            throw new Exception("Invalid Secondary ID Table format string");
                        if (sRow.IsVariableLength)
                        {
                            PackedObjectIDTableRowConstarint.ConstraintNodeList sConstraintList = sRow.Constraint.GetConstraint(sRow.GetAI(0));
                            if (sConstraintList == null)
                                throw new Exception(string.Format("Invalid secondary ID Table '{0}'", sTable.KText1));
                            for (int sNodeIdx = 0; sNodeIdx < sConstraintList.Count; sNodeIdx++)
                            {
                                PackedObjectIDTableRowConstarint.ConstraintNode sCNode = sConstraintList[sNodeIdx];
                                if (sNodeIdx < node.Nodes.Count)
                                {
                                    int decimalPointPos = GetValueDecimalPointPosition(node.Nodes[sNodeIdx].Data);
                                    int iLenBits = EncodeHelper.Instance.GetMinBitLengthForRange(sCNode.MaxLen);
                                    bs.Write(decimalPointPos, iLenBits);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a single marker bit that _decodeAux skips. Numeric variable-length nodes always
        /// get a length; alphanumeric ones get one except the last, whose length is implied by the
        /// remaining combined string.
        /// </summary>
        private void _encodeAux(PackNodeList elist, BitStream bs)
        {
            bs.Write(1, 1);
            int anSectionCount = elist.AlphaNumericNodeCount;
            int encodedAuxSecionCount = 0;
            elist.EnumerateAUXNodes((int idx,
                PackedEncNode node,
                EncNode eNode,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) => 
            {
                if (cNode.Charset == PackedObjectIDTableRowConstarint.ConstraintCharset.AlphaNumeric)
                {
                    if (encodedAuxSecionCount >= (anSectionCount - 1))
                        return;
                    encodedAuxSecionCount++;
                }
                EncodeHelper.Instance.AUXEncodeLength(bs, eNode.Data.Length, cNode.MinLen, cNode.MaxLen);
            });
        }

        /// <summary>
        /// Fixed-length nodes are written at their declared MaxLen, while variable numeric nodes
        /// use the current text length; the boolean tells EncodeK10NumericNode which case applies.
        /// </summary>
        private void _encodeFixedData(PackNodeList elist, BitStream bs)
        {
            elist.EnumerateFixedLenNodes((int idx,
                PackedEncNode node,
                EncNode eNode,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
            {
                int dataLen = eNode.Data.Length;
                if (cNode.MaxLen == cNode.MinLen)
                    dataLen = cNode.MaxLen;
                EncodeHelper.Instance.EncodeK10NumericNode(bs, eNode.Data, dataLen, cNode.MaxLen == cNode.MinLen);
            });
        }

        /// <summary>
        /// Concatenates every variable-length alphanumeric value in enumeration order and writes
        /// them as one block, which the decoder splits using the AUX lengths; nothing is written if
        /// the result is empty.
        /// </summary>
        private void _encodeAlphaNumericVarLenData(PackNodeList elist, BitStream bs)
        {
            string resData = "";
            elist.EnumerateAlphaNumericNodes((int idx,
                PackedEncNode node,
                EncNode eNode,
                PackedObjectIDTableRowConstarint.ConstraintNode cNode) =>
            {
                if (cNode.MaxLen != cNode.MinLen && cNode.Charset == PackedObjectIDTableRowConstarint.ConstraintCharset.AlphaNumeric)
                {
                    resData += eNode.Data;
                }
            });
            if (!string.IsNullOrEmpty(resData))
                EncodeHelper.Instance.AlphaNumericVarLenEncode(bs, resData);
        }

        /// <inheritdoc />
        public override byte[] Encode(bool alignToWords)
        {
            BitStream bs = new BitStream();

            PackNodeList elist = CreateEncodingList();

            // Trimming happens before any section is written, so lengths and decimal-point counts
            // are computed from the trimmed values.
            ClearTrailingZeros(elist);

            _encodeIDVals(elist, bs);
            _encodeSecondaryIds(elist, bs);
            _encodeAux(elist, bs);
            _encodeFixedData(elist, bs);
            _encodeAlphaNumericVarLenData(elist, bs);

            // Adds the bits of the EBV-3 entry count and one padding flag bit to the body length.
            // RecalcTotalBitLenWithEBV6Length then adjusts the total for the EBV-6 length field.
            int totalLenBits = bs.Length + EncodeHelper.Instance.GetEBVValueLength(elist.Count - 1, 3) + 1;
            totalLenBits = EncodeHelper.Instance.RecalcTotalBitLenWithEBV6Length(totalLenBits);
            int dataBytes = totalLenBits / 8;
            bool hasPaddingBits = false;
            // Pads to a whole byte with one set bit followed by zeros, which GetTotalBits strips
            // back off. For example, 45 bits gives 5 remaining bits, so a 1 and two 0s are
            // written, making 48 bits and 6 bytes.
            if ((totalLenBits % 8) != 0)
            {
                hasPaddingBits = true;
                dataBytes++;
                bs.Write(true);
                for (int i = 0; i < 7 - (totalLenBits % 8); i++)
                    bs.Write(0, 1);
                totalLenBits = 8 * dataBytes;
            }

            // The header goes in its own stream because its length field depends on the finished
            // body; after a fixed leading byte, IDLPOHeader.Decode reads its fields in this order.
            BitStream headerBS = new BitStream();
            headerBS.Write(0x89, 8);
            EncodeHelper.Instance.EncodeEBVValue(headerBS, dataBytes, 6);
            headerBS.Write(hasPaddingBits);
            EncodeHelper.Instance.EncodeEBVValue(headerBS, elist.Count - 1, 3);

            // Appends the body after the header bit by bit, since the two streams were built
            // separately.
            for (int i = 0; i < bs.Length; i++)
                if (bs[i])
                    headerBS.Write(1, 1);
                else
                    headerBS.Write(0, 1);

            // Ends with eight zero bits.
            headerBS.Write(0, 8);
            byte[] result = null;
            if(alignToWords)
                result= headerBS.ToDoubleBytesArray();
            else
                result = headerBS.ToBytesArray();
            return result;
        }

        public object SelectedProduct
        {
            // Looks up a product by the UPC-based search code; returns null when no support object
            // is registered.
            get { return RfidCommonCoreSupportHelper.RfidCommonCoreSupport?.SelectedProduct(ProductSearchCode); }
        }

        public string ProductSearchCode
        {
            // Uses Upc, so the search code follows its GTIN, GCTIN and Marking fallback order and
            // can be empty.
            get { return Upc; }
        }
    }
}
