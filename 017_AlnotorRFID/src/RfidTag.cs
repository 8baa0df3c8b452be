using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Alnotor.RFID.BinaryCoding;
using Alnotor.RFID.GS1;
using Alnotor.RFID.ISO;
using DSFID = Alnotor.RFID.ISO.DSFID;

namespace Alnotor.RFID
{
    /// <summary>
    /// RFID tag
    /// </summary>
    [ComVisible(true)]
	[Guid("C09ADAB6-18B4-46fd-9FFB-FF944C9A0387")]
	public class RfidTag
    {
        #region private and internal fields

        string _tagId;
        int idHash;
        ObjectIdentity              private_identity;

        /// <internal/>
        internal  RESERVED_BANK             reserved;
        /// <internal/>
        internal  EPCUII_BANK               epcuii_bank;
        /// <internal/>
        internal  TID_BANK                  tid;
        /// <internal/>
        internal  USER_BANK                 user;

        #endregion

        #region Class constructors

        /// <summary>
        /// Show's unknown EPC/UII.
        /// Special case. Cannot determine EPC/UII at the moment.
        /// </summary>
        /// <param name="tagId">EPC/UII of the tag</param>
		public RfidTag(string tagId)
            : this(tagId, default(AttributeBits))
        { }
        /// <summary>
        /// Decode EPC with specified correction bits.
        /// Special case. It is not possible to identify EPC attribure bits usage.
        /// </summary>
        /// <param name="tagId">EPC</param>
        /// <param name="bits">EPC correction bits attribute</param>
		public RfidTag(string tagId, AttributeBits bits)
            : this(null, 0, 0, tagId, Epc.Decode(tagId, bits, false))
        { }

        /// <summary>
        /// Create new RFID tag from UII and AFI.
        /// Special case. It is not possible to identify UII AFI at the moment.
        /// </summary>
        /// <param name="uii">UII</param>
        /// <param name="afi">AFI</param>
		public RfidTag(string uii, Alnotor.RFID.ISO.Afi afi)
            : this(null, 0, 0, uii, Uii.Decode(uii, afi, false))
        { }

        /// <summary>
        /// Create new RFID tag with EPC or DSFID/CID.
        /// </summary>
        /// <param name="epcuii">EPC or DSFID/CID</param>
        public RfidTag(ObjectIdentity epcuii)
            : this(null, 0, 0, epcuii == null ? "" : epcuii.BinaryString, epcuii)
		{ }

        #endregion

        #region Extended fields and constructors

        private Dictionary<string, object> extendedFields = new Dictionary<string, object>();

		/// <summary>
		/// Constructor of RfidTag
		/// </summary>
		/// <param name="reader">Reader (or other source) where tag was collected. Type is object for driver compatibility purpose.</param>
		/// <param name="antennaId">Collected on antenna (may be useful to mark tag for reprocessing)</param>
		/// <param name="rssi">Signal Strength</param>
		/// <param name="tagId">String ID of the tag (EPC and/or Tag_ID range)</param>
		/// <param name="epcuii">EPC/UII/CID infostructure, decoded or error message.</param>
		public RfidTag(object reader, int antennaId, int rssi, string tagId, ObjectIdentity epcuii)
		{
			this.TagId = tagId;
			this.Identity = epcuii;
			this.epcuii_bank = new EPCUII_BANK(this.Identity);
			this.Reader = reader;
			this.AntennaId = antennaId.ToString();
			this.PeakRSSI = rssi;
			this.SeenCount = 1;
		}

        /// <summary>
        /// Constructor of RfidTag
        /// </summary>
        /// <param name="reader">Reader (or other source) where tag was collected. Type is object for driver compatibility purpose.</param>
        /// <param name="antennaId">Collected on antenna (may be useful to mark tag for reprocessing)</param>
        /// <param name="rssi">Signal Strength</param>
        /// <param name="tagId">String ID of the tag (EPC and/or Tag_ID range)</param>
        /// <param name="pc">PC field value of the EPC/UII bank.</param>
        public RfidTag(object reader, int antennaId, int rssi, string tagId, ushort pc)
        {
            this.TagId = tagId;
            this.Identity = ObjectIdentity.Decode(tagId, pc);
            this.epcuii_bank = new EPCUII_BANK(this.Identity, pc);
            this.Reader = reader;
            this.AntennaId = antennaId.ToString();
            this.PeakRSSI = rssi;
            this.SeenCount = 1;
        }


        /// <summary>
        /// Constructor of an empty tag with an empty EPC/UII bank, whose fields are set one by one.
        /// </summary>
        public RfidTag()
            : this(null, 0, 0, string.Empty, (ObjectIdentity)null)
        { }

        #endregion

		/// <summary>
		/// Copy uri from reader on scan
		/// </summary>
		public string RfidReaderUri { get; set; }

        /// <summary>
        /// String ID (visually readable) of the tag.
        /// May contain EPC attribute bit numbers coding at the end.
        /// </summary>
        public string TagId { get { return _tagId; } internal set { _tagId = value; } }

        /// <summary>
        /// Special value for quick search and compare tags.
        /// Calculated on tag switch.
        /// </summary>
        public int Hash
        {
            get
            {
				return idHash;
			}
			set
            {
				idHash = value;
            }
        }

        /// <summary>
        /// EPC global or ISO 15961 universal item identifier
        /// </summary>
        public ObjectIdentity Identity
        {
            get
            {
				if (epcuii_bank != null) return epcuii_bank.EPCUII;
                return private_identity;
            }
			set
            {
				if (epcuii_bank != null)
					epcuii_bank = new EPCUII_BANK(value);
				else
					private_identity = value;
            }
        }

        /// <summary>
        /// Reader used to get info about tag. Set by scaner class in reader driver, can ba any class.
        /// </summary>
        public object Reader { get; internal set; }

        /// <summary>
        /// Command initiated tag read
        /// </summary>
        public RfidCommand Command { get; set; }

        /// <summary>
        /// Extended user fields accociated with tag
        /// </summary>
        public Dictionary<string, Object> ExtendedFields { get { return extendedFields; } }

        #region Obsolete fields

        /// <summary>
        /// EPC (if presented) or null.
        /// </summary>
        [Obsolete]
        public Epc EPC
        {
            get
            {
				return this.Identity as Epc;
            }
            set
            {
				this.Identity = value;
            }
        }

        /// <summary>
        /// Provide general ISO15691 UII
        /// </summary>
        [Obsolete]
        public Uii UII
        {
            get
            {
				return this.Identity as Uii;
            }
            set
            {
				this.Identity = value;
            }
        }

        #endregion

        #region Banks support

        /// <summary>
        /// Get RESERVED bank if available or null.
        /// </summary>
        public RESERVED_BANK RESERVED
        {
            get
            {
                return reserved;
            }
        }

        /// <summary>
        /// Get EPC/EPCUII if available or null.
        /// </summary>
        public EPCUII_BANK EPCUIIBANK
        {
            get
            {
                return epcuii_bank;
            }
        }

        /// <summary>
        /// Get TID if available or null.
        /// </summary>
        public TID_BANK TID
        {
            get
            {
                return tid;
            }
            set
            {
				tid = value;
            }
        }

        /// <summary>
        /// Get USER if available or null.
        /// </summary>
        public USER_BANK USER
        {
            get
            {
                return user;
            }
            set
            {
				user = value;
            }
        }

        #endregion

        #region Additional fields

        /// <summary>
        /// Antenna id command includes int value also (may be useful to mark tag for reprocessing)
        /// </summary>
        public string AntennaId { get; set; }

        /// <summary>
        /// First Time Seen - UTC date and time
        /// </summary>
        public DateTime FirstTimeSeen { get; set; }

        /// <summary>
        /// Last Time Seen - UTC date and time
        /// </summary>
        public DateTime LastTimeSeen { get; set; }

        /// <summary>
        /// Tag collected times
        /// </summary>
        public int SeenCount { get; set; }

        /// <summary>
        /// Tag peak signal rssi
        /// </summary>
        public int PeakRSSI { get; set; }
        #endregion

        #region Additional methods

        /// <summary>
        /// Decode bank bytes using this.TagId for prefiltering, if necessary.
        /// </summary>
        /// <param name="data">Bank data</param>
        public void Decode( RfidBankData data )
        {
            switch (data.BankId)
            {
            case RfidBankId.EPC:
                epcuii_bank = EPCUII_BANK.BinaryCoding.Decode(data, false);
                break;
            case RfidBankId.TID:
                tid = TID_BANK.Decode(data, false);
                break;
            case RfidBankId.RESERVED:
                reserved = RESERVED_BANK.Decode(data, false);
                break;
            case RfidBankId.USER:
                user = USER_BANK.Decode(data.Data, false);
                break;
            }
        }

        /// <summary>
        /// Encode tag bank bytes.
        /// </summary>
        /// <param name="bankId">Bank Id</param>
        /// <returns>Byte array</returns>
        public byte[] Encode( RfidBankId bankId )
        {
            switch (bankId)
            {
            case RfidBankId.EPC:
                if (epcuii_bank != null)
                    return epcuii_bank.Encode(this.TagId);
                return new EPCUII_BANK(Identity).Encode();
            case RfidBankId.TID:
                return tid.Encode();
            case RfidBankId.USER:
                return user.Encode();
            default:
                throw new ArgumentException("bankId");
            }
        }

        /// <summary>
        /// Encode tag bank bytes.
        /// If read tag in ISO format, but TagID is GS1 EPC96,
        /// the TagID will be used as EPC bank value and bit shift
        /// (64 bits) will be applied to barcode data.
        /// </summary>
        /// <param name="bankId">Bank Id</param>
        /// <param name="br">Output shift range</param>
        /// <returns>Byte array</returns>
        public byte[] EncodeAllowAnyTagID( RfidBankId bankId, ref MemoryBankBitRange br )
        {
            try
            {
                return this.Encode(bankId);
            }
            catch (Exception)
            {
                if (bankId == RfidBankId.EPC && !string.IsNullOrEmpty(this.TagId))
                {
                    byte[] bytes = BitStream.RotateBytes(HexString.GetBytes(TagId));
                    br = new MemoryBankBitRange(32, bytes.Length * 8);
                    return bytes;
                }
                throw;
            }
        }

        /// <summary>
        /// Checks if both tag objects are equal or not. If all basic parameters of all banks are qeal.
        /// </summary>
        /// <param name="obj">Other object</param>
        /// <returns>True if are parameters are equal</returns>
        public override bool Equals(object obj)
        {
            RfidTag that = obj as RfidTag;
            if (that == null) return base.Equals(obj);

            if (!String.Equals(TagId, that.TagId, StringComparison.InvariantCultureIgnoreCase)) return false;
            if (tid != null) return tid.Equals(that.tid);
            if ((that.tid != null) && !that.tid.Equals(tid)) return false;
            return true;
        }

        /// <summary>
        /// Does appropriate calculations for associative container key.
        /// </summary>
        /// <returns>Hash value</returns>
        public override int GetHashCode()
        {
            int h = idHash;
            if (h == 0)
                h = this.TagId.GetHashCode();
            if (TID != null)
                h ^= TID.GetHashCode();
            if (USER != null)
                h ^= USER.GetHashCode();
            if (RESERVED != null)
                h ^= RESERVED.GetHashCode();

            return h;
        }

        /// <summary>
        /// Returns the tag ID.
        /// </summary>
        /// <returns>Tag ID string</returns>
        public override string ToString()
        {
            return TagId;
        }

        /// <summary>
        /// PC field of EPC/UII bank if available or null.
        /// </summary>
        [Obsolete]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public EPCUII_BANK.PC_FIELD PC
        {
            get
            {
                if (epcuii_bank != null)
                    return epcuii_bank.PC;
                return null;
            }
        }

        /// <summary>
        /// Obsolete method to creaet TID bank from URI
        /// </summary>
        /// <param name="uri">URI string</param>
        /// <returns>TID bank</returns>
        public static RfidTag.TID_BANK TIDBANKFromUri( string uri )
        {
            return RfidTag.TID_BANK.FromURI(uri);
        }
        #endregion

        /// <summary>
        /// Banks
        /// </summary>
        [ComVisible(true)]
        [Guid("BF174961-B741-4b95-96EB-AC30358D4A2F")]
        public class EPCUII_BANK : IBinaryEncodable
        {
            internal string errorString;
            internal bool isValid = true;

            PC_FIELD pc = new PC_FIELD();
            RfidBankData originalData;
            string binaryString;
            ObjectIdentity epcuii;

            EPCUII_BANK() { }

            /// <summary>
            /// Make a new EPC/UII/CID bank.CRC16 will be calculated automatically.
            /// </summary>
            /// <param name="epcuii">EPC or UII or CID block</param>
            /// <param name="pc">PC field</param>
            public EPCUII_BANK( ObjectIdentity epcuii, PC_FIELD pc )
            {
                this.epcuii = epcuii;
                this.pc = pc != null ? pc : new PC_FIELD();
            }

            /// <summary>
            /// Make a new EPC/UII/CID bank.CRC16 will be calculated automatically.
            /// </summary>
            /// <param name="epcuii">EPC or UII or CID block</param>
            /// <param name="pc">PC decoded (ushort)</param>
            public EPCUII_BANK( ObjectIdentity epcuii, ushort pc )
            {
                this.epcuii = epcuii;
                this.pc = PC_FIELD.Decode(pc);
            }

            /// <summary>
            /// Make a new EPC/UII/CID bank.CRC16 will be calculated automatically.
            /// EPC_ATTRIBUTES will be initialized as DEFAULT FOR EPC 96 if epc is EPC
            /// and as DEFAULT FOR ISO 15961 if epc is UII.
            /// </summary>
            /// <param name="epcuii">EPC or UII or CID block</param>
            public EPCUII_BANK( ObjectIdentity epcuii )
                : this ( epcuii, null )
            {
                if (epcuii is Epc)
                    pc.AttributeBits = (epcuii as Epc).AttributeBits;
                else if (epcuii is Uii)
                    pc.AFI = (epcuii as Uii).AFI;
            }

            /// <summary>Offset of EPC block from the beginning of Epc/UII/CID bank.</summary>
            public static readonly int EpcUiiOffset = 32;

            #region Fields and const values

            /// <summary>Creates new error bank.</summary>
            /// <param name="error">Error string</param>
            /// <returns>New bank object</returns>
            public static EPCUII_BANK FromError( string error )
            {
                EPCUII_BANK epc = new EPCUII_BANK()
                {
                    isValid = false,
                    errorString = error
                };
                return epc;
            }

            /// <summary>
            /// Checks that block is valid, has no errors, read succesfully.
            /// </summary>
            public bool IsValid { get { return isValid && errorString == null && epcuii != null && epcuii.IsValid; } }

            /// <summary>Last EPC/UII error.</summary>
            public string ErrorString
            {
                get
                {
                    if (String.IsNullOrEmpty(errorString) && epcuii != null)
                        return epcuii.ErrorString;
                    return errorString;
                }
            }

            /// <summary>Original bank data</summary>
            public RfidBankData OriginalData { get { return originalData; } }

            /// <summary>Printable binary string of bank.</summary>
            public string BinaryString
            {
                get
                {
                    if (binaryString == null)
                        try
                        {
                            binaryString = HexString.GetBinaryString(this.Encode());
                        }
                        catch (Exception e)
                        {
                            Log.Write(LR.Get("EPC Binary String Error"), e);
                            binaryString = "[" + e.Message + "]";
                        }
                    return binaryString;
                }
            }

            /// <summary>
            /// Obsolete. For development purposes only in EPC driver.
            /// </summary>
            [Obsolete]
            public string TagId
            {
                get;
                internal set;
            }

            /// <summary>EPCgloabal or ISO 15691 identifier or error info.</summary>
            public ObjectIdentity EPCUII
            {
                get
                {
                    return epcuii;
                }
            }

            /// <summary>ISO 15961 universal item identifier or null.</summary>
            [Obsolete]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public Uii UII
            {
                get
                {
                    return epcuii as Uii;
                }
            }

            /// <summary>EPCglobal EPC identifier or null.</summary>
            [Obsolete]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public Epc EPC
            {
                get
                {
                    return epcuii as Epc;
                }
                set
                {
                    epcuii = value;
                }
            }

            /// <summary>Checks if UII/CID/EPC's binary string consists of GS1-valid parameters.</summary>
            public bool IsEPGglobalCompliant
            {
                get
                {
                    return (epcuii is Epc) && (epcuii.IsValid);
                }
            }

            /// <summary>Checks if UII/CID/EPC's binary string consists of ISO-valid parameters.</summary>
            public bool IsISO15961Compliant
            {
                get
                {
                    return (epcuii is Uii) && (epcuii.IsValid);
                }
            }

            #endregion

            #region Public Methods

            /// <summary>CRC16 of EPC/UII Bank</summary>
            [RfidField(RfidBankId.EPC, 32-32, 16)]
            public ushort CRC16
            {
                get;
                internal set;
            }

            /// <summary>PC field of EPC/UII Bank</summary>
            [RfidField(RfidBankId.EPC, 32-17, 16)]
            public PC_FIELD PC
            {
                get { return pc; }
            }

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="epcbankBinaryString"></param>
            /// <returns></returns>
            public static EPCUII_BANK Decode(string epcbankBinaryString)
            {
                return BinaryCoding.Decode(epcbankBinaryString, false);
            }

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="epcbankBinaryString"></param>
            /// <param name="throwException"></param>
            /// <returns></returns>
            public static EPCUII_BANK Decode(string epcbankBinaryString, bool throwException)
            {
                return BinaryCoding.Decode(epcbankBinaryString, throwException);
            }

            /// <summary>Encodes the bank. CRC16 is recalculated in all cases.</summary>
            /// <returns>Encoded byte array</returns>
            public byte[] Encode()
            {
                return BinaryCoding.Encode(this);
            }

            /// <summary>Encodes the bank. CRC16 is recalculated in all cases.</summary>
            /// <param name="tagid">TagID to use as EPC bank value</param>
            /// <returns>Encoded byte array</returns>
            public byte[] Encode( string tagid )
            {
                return BinaryCoding.Encode(this, tagid);
            }

            /// <summary>For development purposes only.</summary>
            /// <returns>UII/EPC string representation</returns>
            public override string ToString()
            {
                return binaryString ?? epcuii.ToString();
            }

            /// <summary>Checks that banks parameters are equal.</summary>
            /// <param name="obj">Other obj</param>
            /// <returns>True if obj is equal to the current instance</returns>
            public override bool Equals(object obj)
            {
                EPCUII_BANK that = obj as EPCUII_BANK;
                if (that == null) return base.Equals(obj);

                return Object.Equals(pc, that.pc) && Object.Equals(epcuii, that.epcuii);
            }

            #endregion

            /// <summary>Offset of TOGGLE field from the beginning of Epc/UII/CID bank.</summary>
            public static readonly int ToggleOffset = 32 - 32 + 15 + 8;

            /// <summary>Range of CRC16 fight from the beginning of Epc/UII/CID bank.</summary>
            public static readonly MemoryBankBitRange CRC16Range = new MemoryBankBitRange(0, 16);

            /// <summary>Range of Epc/UII/CID header from the beginning of Epc/UII/CID bank.</summary>
            public static readonly MemoryBankBitRange EpcBankHeaderRange = new MemoryBankBitRange(0, 32);

            #region Encoding and decoding

            internal class BinaryCoding
            {
                /// <summary>Decode bank from binary string.</summary>
                /// <param name="epcbankBinaryString">EPC bank value.</param>
                /// <param name="throwException">Flat to throw exception on error.</param>
                /// <returns>Decoded EPC/UII/CID bank object.</returns>
                internal static EPCUII_BANK Decode( string epcbankBinaryString, bool throwException )
                {
                    if (epcbankBinaryString == null)
                    {
                        if (throwException)
                            throw new ArgumentNullException("epc");
                        return new EPCUII_BANK(Epc.FromError("[EPC is null]"));
                    }
                    return Decode(new RfidBankData(RfidBankId.EPC, epcbankBinaryString), throwException);
                }

                /// <summary>Decode bank from binary string, saved in RfidTagField structure.</summary>
                /// <param name="data">Data straucture contains EPC bank value.</param>
                /// <param name="throwException">Flat to throw exception on error.</param>
                /// <returns>Decoded EPC/UII/CID bank object.</returns>
                public static EPCUII_BANK Decode( RfidBankData data, bool throwException )
                {
                    if (data == null)
                    {
                        if (throwException)
                            throw new ArgumentNullException("data");
                        return new EPCUII_BANK(Epc.FromError("[data is null]"));
                    }
                    if (data.MemoryRange.Offset > ToggleOffset)
                    {
                        if (throwException)
                            throw new ArgumentException("data");
                        return new EPCUII_BANK(Epc.FromError("[data too short]"));
                    }

                    BitStream bits = new BitStream(data.Data);

                    ushort crc = 0;
                    if (data.MemoryRange.Contains(CRC16Range))
                    {
                        crc = (ushort)bits[0, 16];
                        ushort calccrc = Alnotor.RFID.BinaryCoding.CRC.CRC16_CCITT(data.Data, 2);
                        if (crc != calccrc)
                        {
                            if (throwException) throw new ArgumentException("CRC16");
                            return new EPCUII_BANK(Epc.FromError("CRC16"));
                        }
                    }

                    PC_FIELD pcField = PC_FIELD.Decode(bits, 16 - data.MemoryRange.Offset);

                    bits = new BitStream(bits.ToBytesArray(4.InBits() - data.MemoryRange.Offset, bits.Length - 4.InBits() + data.MemoryRange.Offset));
                    ObjectIdentity EPCUII;
                    if (!pcField.Toggle)
                    {
                        EPCUII = Epc.Decode(bits, pcField.AttributeBits, throwException);
                    }
                    else
                    {
                        EPCUII = Uii.Decode(bits, pcField.AFI, throwException);
                    }

                    EPCUII_BANK epc_uii;
                    epc_uii = new EPCUII_BANK(EPCUII);
                    epc_uii.originalData = data;
                    epc_uii.binaryString = HexString.GetString(data.Data);

                    epc_uii.CRC16 = crc;
                    epc_uii.pc = pcField;

                    return epc_uii;
                }

                /// <summary>Encodes EPC/UII/CID bank. CRC16 will be calculated automatically.</summary>
                /// <returns>Encoded byte array</returns>
                internal static byte[] Encode(EPCUII_BANK bank)
                {
                    return Encode(bank, null);
                }

                /// <summary>Encodes EPC/UII/CID bank. CRC16 will be calculated automatically.</summary>
                /// <param name="tagid">TagID to use as EPC bank value</param>
                /// <returns>Encoded byte array</returns>
                internal static byte[] Encode( EPCUII_BANK bank, string tagid )
                {
                    byte[] epcuiiBytes;

                    if (bank.epcuii != null)
                        epcuiiBytes = bank.epcuii.Encode(true);
                    else if (!String.IsNullOrEmpty(tagid))
                        epcuiiBytes = BitStream.RotateBytes(HexString.GetBytes(tagid));
                    else
                        epcuiiBytes = new byte[12];

                    BitStream pc = new BitStream(4);

                    if (bank.pc.Length == 0)
                        bank.pc.Length = (uint)epcuiiBytes.Length * 8;
                    bank.pc.Toggle = bank.epcuii is Uii;

                    bank.pc.Encode(pc, 16);

                    byte[] bytes = new byte[EpcUiiOffset / 8 + epcuiiBytes.Length];
                    pc.ToBytesArray().CopyTo(bytes, 0);
                    epcuiiBytes.CopyTo(bytes, EpcUiiOffset / 8);

                    ushort crc = Alnotor.RFID.BinaryCoding.CRC.CRC16_CCITT(bytes, 2);
                    pc[0, 16] = crc;
                    pc.ToBytesArray().CopyTo(bytes, 0);

                    return bytes;
                }

                /// <summary>Encodes PC field's parameters in bit stream from offset.</summary>
                /// <param name="pc">PC field object</param>
                /// <param name="bits">Output bit stream to write</param>
                /// <param name="offset">Bit offset in bit stream to start writing at</param>
                internal static void Encode_PC( PC_FIELD pc, BitStream bits, int offset )
                {
                    bits[offset, 5] = (byte)(pc.Length / 16);
                    bits[offset + 5] = pc.UMI;
                    bits[offset + 6] = pc.XI;
                    bits[offset + 7] = pc.Toggle;
                    if (!pc.Toggle)
                        bits[offset + 8, 8] = (byte)(ushort)pc.AttributeBits;
                    else
                        bits[offset + 8, 8] = (byte)(ushort)pc.AFI;
                }

                /// <summary>Decode PC field from bits stream.</summary>
                /// <param name="header">Bit stream to decode from</param>
                /// <param name="offset">Decode start position</param>
                /// <returns>PC field</returns>
                internal static PC_FIELD Decode_PC( BitStream header, int offset )
                {
                    PC_FIELD pc = new PC_FIELD();

                    long length = header[offset, 5] * 16;
                    pc.Length = (uint)length;
                    pc.UMI = header[offset + 5];
                    pc.XI = header[offset + 6];
                    pc.Toggle = header[offset + 7];
                    long code = header[offset + 8, 8];
                    if (!pc.Toggle)
                        pc.AttributeBits = (AttributeBits)code;
                    else
                        pc.AFI = (Afi)code;
                    return pc;
                }
            }

            #endregion

            /// <summary>PC field of EPC/UII/CID bank.</summary>
            [ComVisible(true)]
            [Guid("6E162E73-505A-471a-AF55-6A00E2AC6EC5")]
            public class PC_FIELD
            {
                /// <summary>Length of EPC/UII/CID in bits.</summary>
                public uint Length { get; internal set; }

                /// <summary>User memory indicator.</summary>
                [RfidField(RfidBankId.EPC, 21, 1)]
                public bool UMI { get; internal set; }

                /// <summary>XPC indicator.</summary>
                [RfidField(RfidBankId.EPC, 22, 1)]
                public bool XI { get; set; }

                /// <summary>Numbering system toggle: false for EPCglobal, true for ISO.</summary>
                [RfidField(RfidBankId.EPC, 23, 1)]
                public bool Toggle { get; set; }

                /// <summary>Inverse of toggle.</summary>
                public bool EPCGlobalCompliant
                {
                    get { return !Toggle; }
                    set { Toggle = !value; }
                }

                /// <summary>EPC attribute bits.</summary>
                [RfidField(RfidBankId.EPC, 24, 8)]
                public AttributeBits AttributeBits { get; set; }

                /// <summary>ISO application family identifier.</summary>
                [RfidField(RfidBankId.EPC, 24, 8)]
                public Afi AFI { get; set; }

                /// <summary>Encodes PC field's parameters in bit stream from offset.</summary>
                /// <param name="bits">Output bit stream to write</param>
                /// <param name="offset">Bit offset in bit stream to start writing at</param>
                public void Encode( BitStream bits, int offset )
                {
                    BinaryCoding.Encode_PC(this, bits, offset);
                }

                /// <summary>Decode PC field from its 16-bit value.</summary>
                /// <param name="pc">PC value</param>
                /// <returns>PC field</returns>
                public static PC_FIELD Decode( ushort pc )
                {
                    byte[] raw = BitConverter.GetBytes(pc);
                    raw = BitStream.RotateBytes(new byte[] { raw[1], raw[0] });
                    return Decode(new BitStream(raw), 0);
                }

                internal static PC_FIELD Decode( BitStream header, int offset )
                {
                    return BinaryCoding.Decode_PC(header, offset);
                }

                /// <summary>Checks that PC fields are equal.</summary>
                /// <param name="obj">Other obj</param>
                /// <returns>True if obj is equal to the current instance</returns>
                public override bool Equals(object obj)
                {
                    PC_FIELD that = obj as PC_FIELD;
                    if (that == null) return base.Equals(obj);

                    return Toggle == that.Toggle && AFI == that.AFI && Length == that.Length && AttributeBits == that.AttributeBits;
                }
            }
        }

        /// <summary>Banks</summary>
        [ComVisible(true)]
        [Guid("675CB7D9-1A4B-461C-8CE1-7400804A1FC7")]
        public class RESERVED_BANK
        {
            #region Constructors

            public RESERVED_BANK( uint accessPassword, uint killPassword, params byte[] extendedBytes )
            {
                AccessPassword = accessPassword;
                KillPassword = killPassword;
                ExtededBytes = extendedBytes;
            }

            public RESERVED_BANK( string errorString )
            {
                this.errorString = errorString;
            }

            public RESERVED_BANK()
            { }

            #endregion

            #region Fields

            string errorString;
            RfidBankData originalData;
            string binaryString;

            public RfidBankData OriginalData { get { return originalData; } }

            #endregion

            #region Properties

            public uint AccessPassword { get; set; }
            public uint KillPassword { get; set; }
            public byte[] ExtededBytes { get; set; }

            #endregion

            #region Public Methods

            /// <summary>Printable binary string of bank.</summary>
            public string BinaryString
            {
                get
                {
                    if (binaryString == null)
                        try
                        {
                            binaryString = HexString.GetBinaryString(this.Encode());
                        }
                        catch (Exception e)
                        {
                            binaryString = "[" + e.Message + "]";
                        }
                    return binaryString;
                }
            }

            public override int GetHashCode()
            {
                var bs = binaryString;
                if (string.IsNullOrEmpty(bs)) return 0;
                return bs.GetHashCode();
            }

            public override string ToString()
            {
                if (errorString != null)
                    return errorString;

                if (ExtededBytes != null)
                    return String.Format("{{ap={0}, kp={1}, bytes={2}}}", AccessPassword, KillPassword, HexString.GetString(ExtededBytes));
                return String.Format("{{ap={0}, kp={1}}}", AccessPassword, KillPassword);
            }

            #endregion

            #region Encoding and decoding

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="bankBinaryString"></param>
            /// <returns></returns>
            public static RESERVED_BANK Decode( string bankBinaryString )
            {
                return Decode(bankBinaryString, false);
            }

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="bankBinaryString"></param>
            /// <param name="throwException"></param>
            /// <returns></returns>
            public static RESERVED_BANK Decode( string bankBinaryString, bool throwException )
            {
                if (bankBinaryString == null)
                {
                    if (throwException) throw new ArgumentNullException("bankBinaryString");
                    return new RESERVED_BANK("[RESERVED bank BinaryString is null]");
                }

                if (bankBinaryString.Length < 8) throw new ArgumentOutOfRangeException("bankBinaryString", SR.Invalid_RESERVED_string);

                return Decode(new RfidBankData(RfidBankId.RESERVED, bankBinaryString), throwException);
            }

            /// <summary>Decode bank from binary string, saved in RfidTagField structure.</summary>
            /// <param name="data">Data straucture contains EPC bank value.</param>
            /// <param name="throwException">Flat to throw exception on error.</param>
            /// <returns>Decoded RESERVED bank object.</returns>
            public static RESERVED_BANK Decode( RfidBankData data, bool throwException )
            {
                if (data == null)
                {
                    if (throwException) throw new ArgumentNullException("data");
                    return new RESERVED_BANK("[RESERVED bank bytes are null]");
                }

                BitStream bits = new BitStream(data.Data);
                uint kp = (uint)bits[0, 32];
                uint ap = (uint)bits[32, 32];
                byte[] ext = new byte[data.Data.Length - 8];

                return new RESERVED_BANK(ap, kp, ext) { originalData = data };
            }

            /// <summary>Encodes the bank.</summary>
            /// <returns>Encoded byte array</returns>
            public byte[] Encode()
            {
                byte[] bpw = BitConverter.GetBytes(AccessPassword);
                Array.Reverse(bpw);
                byte[] bkp = BitConverter.GetBytes(KillPassword);
                Array.Reverse(bkp);
                byte[] data = new byte[8 + (ExtededBytes == null ? 0 : ExtededBytes.Length)];
                bkp.CopyTo(data, 0);
                bpw.CopyTo(data, bkp.Length);

                if (ExtededBytes != null)
                    ExtededBytes.CopyTo(data, bpw.Length + bkp.Length);

                return BitStream.RotateBytes(data);
            }

            #endregion
        }

        /// <summary>Banks</summary>
        [ComVisible(true)]
        [Guid("960E6A2F-0B05-4FB5-8307-27D92B4C6D00")]
        public class TID_BANK : IBinaryEncodable
        {
            #region Constructors

            public TID_BANK( ushort mdid, ushort tmn, string serialNumber )
            {
                if (mdid > 0xfff)
                    throw new ArgumentOutOfRangeException("mdid", String.Format(SR.MDID_too_big, mdid));
                if (tmn > 0xfff)
                    throw new ArgumentOutOfRangeException("tmn", String.Format(SR.TMN_too_big, tmn));
                MDID = mdid;
                TMN = tmn;
                _serialNumber = serialNumber;
                _isEPGglobalCompliant = true;
                ChipModel = null;
            }

            public TID_BANK( string errorString )
            {
                this._errorString = errorString;
            }

            TID_BANK()
            {
                ChipModel = null;
            }

            #endregion

            #region Fields and Constants

            readonly string _errorString;
            RfidBankData _originalData;
            bool _isEPGglobalCompliant;
            string _serialNumber = null;
            string _binaryString;

            readonly XTID_FIELD _xtid = new XTID_FIELD();

            public RfidBankData OriginalData { get { return _originalData; } }

            #endregion

            #region Properties

            public bool IsEPGglobalCompliant { get { return _isEPGglobalCompliant; } }

            [Obsolete]
            public bool ConformToGS1 { get { return _isEPGglobalCompliant; } }

            public ushort MDID { get; set; }
            public ushort TMN { get; set; }
            public RfidChipModel ChipModel { get; set; }
            public string SerialNumber { get { return _serialNumber ?? _xtid.SerialNumber; } internal set { _serialNumber = value; } }

            [RfidField(RfidBankId.TID, -1, -1)]
            public bool IsMcsSerializable
            {
                get
                {
                    if ((ChipModel != null) && ChipModel.SupportsMcsSerialization && OriginalData != null)
                        return OriginalData.MemoryRange.Contains(0);
                    return false;
                }
            }

            public ulong McsSerial
            {
                get
                {
                    if (!IsMcsSerializable)
                        throw new NotSupportedException();

                    return ChipModel.GetSgtinSerial(OriginalData.OriginalHex);
                }
            }

            public XTID_FIELD XTID { get { return _xtid; } }

            #endregion

            #region Encoding and decoding

            /// <summary>Printable binary string of bank.</summary>
            public string BinaryString
            {
                get
                {
                    _initBinaryString();

                    return _binaryString;
                }
            }

            void _initBinaryString()
            {
                if (_binaryString != null) return;
                try
                {
                    _binaryString = HexString.GetBinaryString(this.Encode());
                }
                catch (Exception e)
                {
                    _binaryString = "[" + e.Message + "]";
                }
            }

            public string Uri
            {
                get
                {
                    return String.Format("urn:epc:stid:x{0:X}.x{1:X}.x{2}", MDID, TMN, SerialNumber);
                }
            }

            public override string ToString()
            {
                if (_errorString != null)
                    return _errorString;

                if (!_isEPGglobalCompliant)
                    return String.Format("[NON-GS1, {0}]", BinaryString);

                StringBuilder sb = new StringBuilder("[");

                if (this.ChipModel != null)
                    sb.Append(ChipModel.DisplayName);
                else
                    sb.AppendFormat(null, "MDID={0:X3}, TMN={1:X3}", MDID, TMN);

                if (SerialNumber != null)
                    sb.Append(", Serial=").Append(SerialNumber);

                sb.Append("]");

                return sb.ToString();
            }

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="tidbankBinaryString"></param>
            /// <returns></returns>
            public static TID_BANK Decode( string tidbankBinaryString )
            {
                return Decode(tidbankBinaryString, false);
            }

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="tidbankBinaryString"></param>
            /// <param name="throwException"></param>
            /// <returns></returns>
            public static TID_BANK Decode( string tidbankBinaryString, bool throwException )
            {
                return Decode(tidbankBinaryString, throwException, true);
            }

            /// <summary>Decode bank from binary string.</summary>
            /// <param name="tidbankBinaryString"></param>
            /// <param name="throwException"></param>
            /// <param name="logErrors">Log errors flag</param>
            /// <returns></returns>
            public static TID_BANK Decode( string tidbankBinaryString, bool throwException, bool logErrors )
            {
                if (tidbankBinaryString == null)
                {
                    if (throwException) throw new ArgumentNullException("tidbankBinaryString");
                    return new TID_BANK("[" + SR.Null_TID_string + "]");
                }

                if (tidbankBinaryString.Length < 4) throw new ArgumentOutOfRangeException("tidbankBinaryString", SR.Invalid_TID_string);
                return Decode(new RfidBankData(RfidBankId.TID, tidbankBinaryString), throwException, logErrors);
            }

            /// <summary>Decode bank from binary string, saved in RfidTagField structure.</summary>
            /// <param name="data">Data straucture contains EPC bank value.</param>
            /// <param name="throwException">Flat to throw exception on error.</param>
            /// <returns>Decoded EPC/UII bank object.</returns>
            public static TID_BANK Decode( RfidBankData data, bool throwException )
            {
                return Decode(data, throwException, true);
            }

            /// <summary>Decode bank from binary string, saved in RfidTagField structure.</summary>
            /// <param name="data">Data straucture contains EPC bank value.</param>
            /// <param name="throwException">Flat to throw exception on error.</param>
            /// <param name="logErrors">Log errors flag</param>
            /// <returns>Decoded EPC/UII bank object.</returns>
            public static TID_BANK Decode( RfidBankData data, bool throwException, bool logErrors )
            {
                if (!data.MemoryRange.Contains(0))
                {
                    if (throwException) throw new ArgumentException("data too short");
                    return new TID_BANK("data too short");
                }

                TID_BANK bank = new TID_BANK {_originalData = data};

                BitStream bits = new BitStream(data.Data);

                string fallBackSerial = data.OriginalHex;
                if (0xE0 != bits[0, 8] && 0xE2 == bits[0, 8])
                {
                    bank._isEPGglobalCompliant = true;

                    if (data.MemoryRange.Contains(new MemoryBankBitRange(8, 12)))
                        bank.MDID = (ushort)bits[8, 12];

                    if (data.MemoryRange.Contains(new MemoryBankBitRange(20, 12)))
                        bank.TMN = (ushort)bits[20, 12];

                    bank.DetermineModel();

                    if (bits[8])
                    {
                        try
                        {
                            //XTID Header
                            bank._xtid.ExtendedHeaderPresent = bits[32];                        //XTID header
                            bank._xtid.ReservedForFutureUse = (byte)bits[33, 8];                    //RFU
                            bool utid = bits[42];
                            bool xtid = bits[43];
                            bool ai_support = bits[44];
                            int serial_length = 48 + 16 * (((byte)bits[45, 3]) - 1);
                            int offset = 48;

                            if (serial_length > 0)
                            {
                                bank._xtid.SerialNumber = bits[offset, serial_length].ToString("X");
                                offset += serial_length;
                            }

                            //Optional command: AI support
                            if (ai_support)
                            {
                                bank._xtid.OptionalCommand_MaxEPCSizeSupported = ((int)bits[offset + 0, 5]) * 16;       // Max EPC size supported 
                                bank._xtid.OptionalCommand_RecomSupport = bits[offset + 5];                             // Structural Commands: RECOM support 
                                bank._xtid.OptionalCommand_AccessSupported = bits[offset + 6];                          // Structural Commands: ACCESS support 
                                bank._xtid.OptionalCommand_SeparateLockbitsSupported = bits[offset + 7];                // Structural Commands: Separate Lockbits support 
                                bank._xtid.OptionalCommand_AutoUMISupport = bits[offset + 8];                           // Authenticate and AUTH_RAN: Auto UMI support 
                                offset += 8 * 2;    // 8 bits rfu
                            }

                            //Optional command: ? not described in standart. However assert, if flag set, then ADDITIONAL attributes presents in tag (and TID too).
                            if (xtid)
                                offset += 64;

                            //Optional command: UID/TID support
                            if (utid)
                                offset += 32;
                        }
                        catch (Exception exception)
                        {
                            if (logErrors) Log.Write(String.Format("TSD XTID, " + SR.Invalid_TID_string, fallBackSerial), exception);
                        }
                    }

                    try
                    {
                        if (bank.ChipModel != null)
                        {
                            string serial = bank.ChipModel.GetSerialNumber(bits);
                            if (serial != null)
                                bank._serialNumber = serial;
                        }
                    }
                    catch (Exception exception)
                    {
                        if (logErrors) Log.Write(String.Format("CUSTOM STID, " + SR.Invalid_TID_string, fallBackSerial), exception);
                    }
                }

                bank._initBinaryString();

                return bank;
            }

            public void DetermineModel()
            {
                ChipModel = RfidChipModels.Get(MDID, TMN);
            }

            /// <summary>Encodes the bank. CRC16 is recalculated in all cases.</summary>
            /// <returns>Hex encoded UID string, rotated bits</returns>
            public string EncodeToString()
            {
                return HexString.GetString(BitStream.RotateBytes(this.Encode()));
            }

            /// <summary>Encodes the bank. CRC16 is recalculated in all cases.</summary>
            /// <returns>Encoded byte array</returns>
            public byte[] Encode()
            {
                if (_originalData != null)
                {
                    string originalHex = _originalData.OriginalHex;
                    if ((ChipModel != null) && (ChipModel.TidBankSize > 0))
                    {
                        int max_len_chars = ChipModel.TidBankSize / 4;
                        if (originalHex.Length > max_len_chars)
                            originalHex = originalHex.Substring(0, max_len_chars);
                    }
                    return BitStream.RotateBytes(HexString.GetBytes(originalHex));
                }
                if (!_isEPGglobalCompliant)
                {
                    return new byte[4];
                }
                return new BitStream(BitStream.RotateBytes(new byte[] { 0xe2, 0x00, 0x00, 0x00 }))
                {
                    [8, 12] = MDID,
                    [20, 12] = TMN,
                }.ToBytesArray();
            }

            #endregion

            /// <summary>Checks that banks parameters are equal.</summary>
            /// <param name="obj">Other obj</param>
            /// <returns>True if obj is equal to the current instance</returns>
            public override bool Equals(object obj)
            {
                if ((obj == null) && (MDID == 0) && (TMN == 0) && String.IsNullOrEmpty(SerialNumber))
                    return true;

                TID_BANK that = obj as TID_BANK;
                if (that == null) return base.Equals(obj);

                return MDID == that.MDID && TMN == that.TMN
                    && String.Equals(SerialNumber, that.SerialNumber, StringComparison.InvariantCultureIgnoreCase);
            }

            public override int GetHashCode()
            {
                return MDID.GetHashCode() ^ TMN.GetHashCode() ^ (SerialNumber == null ? 0 : SerialNumber.GetHashCode());
            }

            static TID_BANK lastcache;
            public static TID_BANK FromURI(string uri)
            {
                if (lastcache != null && lastcache.Uri == uri)
                    return lastcache;

                if (uri.ToLower().StartsWith("urn:epc:stid:"))
                {
                    try
                    {
                        uri = uri.Substring(14);
                        string[] parts = uri.Split('x');
                        if (parts.Length != 3)
                            return null;

                        ushort mdid, tmn;
                        string serialNumber;

                        mdid = UInt16.Parse(parts[0].EndsWith(".") ? (parts[0].Substring(0, parts[0].Length - 1)) : parts[0], NumberStyles.HexNumber);
                        tmn = UInt16.Parse(parts[1].EndsWith(".") ? (parts[1].Substring(0, parts[1].Length - 1)) : parts[1], NumberStyles.HexNumber);
                        serialNumber = parts[2];

                        TID_BANK tb = new TID_BANK(mdid, tmn, serialNumber)
                        {
                            ChipModel = RfidChipModels.Get(mdid, tmn),
                        };
                        lastcache = tb;
                        return tb;
                    }
                    catch (Exception)
                    { }
                }

                return null;
            }

            public class XTID_FIELD
            {
                public bool ExtendedHeaderPresent { get; set; }

                public byte ReservedForFutureUse { get; set; }

                public bool UserMemoryAndBlockPermalockSegmentPresent { get; set; }

                public bool BlockWriteAndBlockEraseSegmentPresent { get; set; }

                public int OptionalCommand_MaxEPCSizeSupported { get; set; }

                public bool OptionalCommand_RecomSupport { get; set; }

                public bool OptionalCommand_AccessSupported { get; set; }

                public bool OptionalCommand_SeparateLockbitsSupported { get; set; }

                public bool OptionalCommand_AutoUMISupport { get; set; }

                public string SerialNumber { get; set; }
            }
        }

        /// <summary>Banks</summary>
        [ComVisible(true)]
        [Guid("1E4DBCD5-7721-41E0-A8FC-E6CF67B7B428")]
        public class USER_BANK
        {
            #region Constructors

            Alnotor.RFID.ISO.MemoryBank memoryBank;

            public static USER_BANK FromError( string error )
            {
                return new USER_BANK(Alnotor.RFID.ISO.MemoryBank.FromError(error));
            }

            public USER_BANK( RootOid standard )
            {
                if (standard == RootOid.Undefined)
                {
                    memoryBank = new Alnotor.RFID.ISO.MemoryBank(
                        new Alnotor.RFID.ISO.MemoryBank.BinaryCoding.DSFID()
                        {
                            DataFormat = DSFID.DataFormat.NotFormatted,
                            AccessMethod = DSFID.AccessMethod.NonDirectory,
                        });
                }
                else if (standard == RootOid.ISO15961)
                {
                    memoryBank = new Alnotor.RFID.ISO.MemoryBank(
                        new Alnotor.RFID.ISO.MemoryBank.BinaryCoding.DSFID()
                        {
                            DataFormat = DSFID.DataFormat.Iso15961Combined,
                            AccessMethod = DSFID.AccessMethod.NonDirectory,
                        });
                }
                else if (standard == RootOid.ISO28560)
                {
                    memoryBank = new Alnotor.RFID.ISO.MemoryBank(
                        new Alnotor.RFID.ISO.MemoryBank.BinaryCoding.DSFID()
                        {
                            DataFormat = DSFID.DataFormat.Iso28560,
                            AccessMethod = DSFID.AccessMethod.NonDirectory,
                        });
                }
                else if (standard == RootOid.ANSI_MH10_8_2)
                {
                    memoryBank = new Alnotor.RFID.ISO.MemoryBank(
                        new Alnotor.RFID.ISO.MemoryBank.BinaryCoding.DSFID()
                        {
                            DataFormat = DSFID.DataFormat.Di,
                            AccessMethod = DSFID.AccessMethod.NonDirectory,
                        });
                }
                else if (standard == RootOid.ANSI_MH10_8_2_Optimised)
                {
                    memoryBank = new Alnotor.RFID.ISO.MemoryBank(
                        new Alnotor.RFID.ISO.MemoryBank.BinaryCoding.DSFID()
                        {
                            DataFormat = DSFID.DataFormat.AnsiDiMappingTable,
                            AccessMethod = DSFID.AccessMethod.NonDirectory,
                        });
                }
                else
                    throw new ArgumentException("standard");
            }

            USER_BANK( Alnotor.RFID.ISO.MemoryBank memoryBank )
            {
                this.memoryBank = memoryBank;
            }

            #endregion

            public DataElementCollection DataElements { get { return memoryBank.DataElements; } }

            #region Encoding and decoding

            /// <summary>Encodes the bank. CRC16 is recalculated in all cases.</summary>
            /// <returns>Encoded byte array</returns>
            public byte[] Encode()
            {
                return memoryBank.Encode();
            }

            public override int GetHashCode()
            {
                if (memoryBank == null) return 0;
                return memoryBank.GetHashCode();
            }

            public static USER_BANK Decode( string hexString )
            {
                return Decode(hexString, true);
            }

            public static USER_BANK Decode( string hexString, bool throwException )
            {
                return new USER_BANK(Alnotor.RFID.ISO.MemoryBank.Decode(hexString, throwException));
            }

            public static USER_BANK Decode( byte[] bytes )
            {
                return Decode(bytes, true);
            }

            public static USER_BANK Decode( byte[] bytes, bool throwException )
            {
                return new USER_BANK(Alnotor.RFID.ISO.MemoryBank.Decode(bytes, throwException));
            }

            #endregion
        }
    }
}
