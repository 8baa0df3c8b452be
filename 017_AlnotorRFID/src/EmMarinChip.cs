/*
 * Models EM Microelectronics chips whose TID carries a serial usable for MCS serialization, with
 * header value 4. Serial extraction checks the XTID flag and a 6-bit field, then joins 3 high bits
 * with a 32-bit word whose position depends on XTID.
 */
using System;

namespace Alnotor.RFID
{
    public class EmMarinChip : RfidChipModel
    {
        /// <summary>
        /// Kept separately from the base class so it can be compared with the XTID bit read from
        /// each TID.
        /// </summary>
        private readonly bool _xtid;

        public EmMarinChip(UInt32 tmn, bool xtid, string displayName, UInt32 reservedBankSize, UInt32 epcuiiBankSize, UInt32 tidBankSize, UInt32 userBankSize)
            : base(RfidChipManufacturers.EM_Microelectronics, tmn, xtid, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        {
            this._xtid = xtid;
        }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        public override UInt64 McsHeader
        { get { return 4; } }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            // Bit 8 is compared with the configured XTID flag, so a TID from a chip configured the
            // other way is rejected.
            Boolean xtid_from_bits = bits[8];
            if (!IsSupportMcsSerialization(bits) || this._xtid != xtid_from_bits)
            {
                throw new NotSupportedException("Incorrect tid value for this chip model");
            }

            if (!IsCorrectTidLengthForMcs(bits.Length, xtid_from_bits))
            {
                throw new ArgumentException("bank data is too short");
            }

            // With XTID the 32-bit word starts at bit 64, otherwise at bit 32. Example: bits
            // 26..28 = 101 and a word of 0x10 give 0x500000010.
            int numSerialOffset = xtid_from_bits ? 64 : 32;
            UInt64 numLo = (UInt64)bits[numSerialOffset, 32];
            UInt64 numHi = (UInt64)(bits[26, 3] << 32);
            UInt64 result = numHi | numLo;
            return result;
        }

        private static bool IsSupportMcsSerialization(BitStream bits)
        {
            long mdid = bits[20, 6];
            // Requires at least 32 bits, and the 6 bits at offset 20 must equal 2.
            return (bits.Length >= 32) && (mdid == 2);
        }

        private static bool IsCorrectTidLengthForMcs(int lengthInBits, Boolean hasXfid)
        {
            // The required length is the serial offset plus 32: 96 bits with XTID and 64 without.
            return (hasXfid && lengthInBits >= 96)
                || (!hasXfid && lengthInBits >= 64);
        }
    }
}
