/*
 * Describes one tag chip type: its manufacturer, identifiers, display name and the bit size of
 * each of its four memory banks. Every constructor chains to the internal one, which checks its
 * arguments and registers the instance in RfidChipModels under a key built from MDID and TMN. The
 * size checks turn a hex string into a byte count and compare it with GetBankMaxSize, which
 * subclasses can override. The serialization helpers read a TID bit stream but depend on virtual
 * members that this base class leaves disabled.
 */
using System;
using Alnotor.Core;
using Alnotor.RFID.BinaryCoding;

namespace Alnotor.RFID
{
    public class RfidChipModel
    {
        #region создание чипов
        // данный конструктор регистрирует чип по МДИД+ТМН, если такой ещё не зарегистрирован
        internal RfidChipModel(RfidChipManufacturer manufacturer, uint tmn, bool xtid, string displayName, uint reservedBankSize, uint epcuiiBankSize, uint tidBankSize, uint userBankSize)
        {
            if (manufacturer == null)
                throw new ArgumentNullException("manufacturer");

            if (string.IsNullOrEmpty(displayName))
                throw new ArgumentNullException("displayName");

            // Every chip starts at -1; the property is virtual and settable, so subclasses or
            // callers may replace it.
            WritingVariableEPCBankSize = -1;

            Manufacturer = manufacturer;
            TMN = tmn;
            // The xtid flag picks which of the manufacturer's two identifiers becomes MDID, and
            // that value is part of the registry key.
            MDID = xtid ? manufacturer.MDIDwithXTID : manufacturer.MDIDnoXTID;
            DisplayName = displayName;

            ReservedBankSize = reservedBankSize;
            EpcUiiBankSize = epcuiiBankSize;
            TidBankSize = (int)tidBankSize;
            UserBankSize = userBankSize;

            // Registration comes last because the registry builds its key from MDID and TMN. If
            // the key is already taken, this model is not stored, but the new instance is still
            // usable.
            RfidChipModels.OptionalAdd(this);
        }

        /// <summary>
        /// Public constructors all use the Unknown manufacturer with TMN 0, so every such model
        /// gets the same registry key and Get(mdid, tmn) finds only the first one registered.
        /// </summary>
        public RfidChipModel(string displayName, uint reservedBankSize, uint epcuiiBankSize, uint tidBankSize, uint userBankSize)
            : this(RfidChipManufacturers.Unknown, 0, false, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        {
        }
        public RfidChipModel(string displayName, uint reservedBankSize, uint epcuiiBankSize, uint tidBankSize)
            : this(RfidChipManufacturers.Unknown, 0, false, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize: 0)
        {
        }
        public RfidChipModel(string displayName, uint reservedBankSize, uint epcuiiBankSize)
            : this(RfidChipManufacturers.Unknown, 0, false, displayName, reservedBankSize, epcuiiBankSize, tidBankSize: 64, userBankSize: 0)
        {
        }
        /// <summary>
        /// The reserved and TID banks default to 64 bits here, and the user bank to 0.
        /// </summary>
        public RfidChipModel(string displayName, uint epcuiiBankSize)
            : this(RfidChipManufacturers.Unknown, 0, false, displayName, 64, epcuiiBankSize, tidBankSize: 64, userBankSize: 0)
        {
        }
        #endregion

        #region	Saved Components
        // Information about manufacturer of chip
        public RfidChipManufacturer Manufacturer { get; private set; }

        // Manufacturer ID
        public uint MDID { get; private set; }

        // Tag model number
        public uint TMN { get; private set; }

        // What will be displayed to end user
        public string DisplayName { get; private set; }

        // ... and some data
        public uint ReservedBankSize { get; private set; }
        public uint EpcUiiBankSize { get; private set; }
        public int TidBankSize { get; private set; }
        public uint UserBankSize { get; private set; }
        #endregion

        #region	Checking data
        // функция проверки, что размер данных в банке не превышают размер чипа
        public void ThrowIfDataTooBig(ObjectIdentity oi)
        {
            // Null input is ignored instead of raising an error.
            if (oi == null)
                return;

            ThrowIfDataTooBig(new RfidTag.EPCUII_BANK(oi).BinaryString, RfidBankId.EPC);
        }

        public void ThrowIfDataTooBig(RfidTag.EPCUII_BANK bank01)
        {
            if (bank01 == null)
                return;

            ThrowIfDataTooBig(bank01.BinaryString, RfidBankId.EPC);
        }

        public void ThrowIfDataTooBig(string hex, RfidBankId bankId)
        {
            if (hex == null)
                return;

            // Rounds up to whole bytes: a 5-character string gives (5+1)/2 = 3 bytes.
            int lenInBytes = (hex.Length + 1) / 2;
            int maxSizeInBits = GetBankMaxSize(bankId);
            // The comparison is done in bytes, so the bit limit goes through InBytesFloor before
            // the check.
            int maxSizeInBytes = maxSizeInBits.InBytesFloor();

            // For example, a 32-character string gives 16 bytes and throws only when the byte
            // limit is below 16.
            if (lenInBytes > maxSizeInBytes)
                throw new ArgumentException(string.Format(SR.Data_are_out_of_memory_bank, hex, maxSizeInBits, bankId, DisplayName));
        }
        #endregion

        #region	Serialization helpers
        // Our chip supports reading/writing of self serialization EPCs?
        public virtual bool SupportsMcsSerialization { get { return false; } }
        public virtual UInt64 McsHeader { get { return 0; } }
        protected virtual UInt64 ExtendedMcsHeader { get { return 0; } }

        public UInt64 GetSgtinSerial(string hex)
        {
            ThrowHelper.ArgumentNull.NotNull("hex", hex);

            // Chips without support return 0 instead of throwing.
            if (!SupportsMcsSerialization)
                return 0;

            // The first 8 bits must equal 0xE2 and the next 12 bits must equal this chip's MDID;
            // otherwise the TID belongs to another chip type.
            var bits = new BitStream(hex);
            var deviceCode = bits[0, 8];
            var mdid = bits[8, 12];

            if (deviceCode != 0xE2 || mdid != MDID)
                throw new NotSupportedException("Incorrect tid value for current chip");

            // This length check runs after the header check, so input with a wrong header fails
            // with NotSupportedException first.
            if (bits.Length < TidBankSize)
                throw new ArgumentException("Tid value too short");

            var serialNumber = GetSelfSerializationSerialNumber(bits);

            // Shifts the header left by 35 bits and ORs in the serial masked by 0xFFFFFFFFF. With
            // McsHeader 0 the result is just the masked serial.
            return (McsHeader << 35) | (serialNumber & 0xFFFFFFFFF);
        }

        public virtual String GetSerialNumber(BitStream bits)
        {
            return null;
        }

        protected virtual UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            // GetSgtinSerial calls this only when SupportsMcsSerialization is true, so a subclass
            // that turns support on must override it too.
            throw new NotSupportedException();
        }
        #endregion
        #region Working with banks
        /// <summary>
        /// An id outside the four listed banks throws ArgumentException.
        /// </summary>
        public uint GetBankSize(RfidBankId bankid)
        {
            switch (bankid)
            {
                case RfidBankId.EPC: return EpcUiiBankSize;
                case RfidBankId.RESERVED: return ReservedBankSize;
                case RfidBankId.TID: return (uint)TidBankSize;
                case RfidBankId.USER: return UserBankSize;
                default: throw new ArgumentException("bankid");
            }
        }

        /// <summary>
        /// ThrowIfDataTooBig uses this method, so overriding it changes the limit that the checks
        /// enforce.
        /// </summary>
        public virtual int GetBankMaxSize(RfidBankId bankid)
        {
            return (int)(GetBankSize(bankid));
        }

        // Is this chip has variable length EPC-bank and how to write it (password and other needed data)?
        public virtual int WritingVariableEPCBankSize
        {
            get;
            set;
        }

        public virtual RfidCommandWriteParam CreateEPCInitializationWriteParam()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Lists and debug views show the display name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
