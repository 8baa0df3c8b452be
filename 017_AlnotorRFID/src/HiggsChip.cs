/*
 * Models Alien Higgs chips with fixed bank sizes of 64, 128, 96 and 128 for the reserved, EPC, TID
 * and user banks, and MCS header 6. Its serialization check accepts only the two TMN constants
 * declared here and reads a 35-bit serial from the end of a 96-bit TID.
 */
using Alnotor.Core;
using System;

namespace Alnotor.RFID
{
    public class HiggsChip : RfidChipModel
    {
        public const UInt16 Higs3_Tmn = 1042;
        public const UInt16 Higs4_Tmn = 1044;

        public HiggsChip(UInt16 tmn, string displayName)
            : base(RfidChipManufacturers.AlienTechnology, tmn, false, displayName, 64,
                128, 96, 128)
        { }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        /// <summary>
        /// Formats the 64 bits at offset 32 as hex; X8 pads to at least eight digits, and longer
        /// values keep all their digits.
        /// </summary>
        public override string GetSerialNumber(BitStream bits)
        {
            return bits[32, 64].ToString("X8");
        }

        public override UInt64 McsHeader { get { return 6; } }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            ThrowHelper.ArgumentNull.NotNull("bits", bits);

            UInt64 model = (UInt64)bits[20, 12];
            if ((model != Higs3_Tmn) && (model != Higs4_Tmn))
            {
                throw new NotSupportedException("Incorrect tid value for this chip model");
            }

            // Bits 61..95, the last 35 bits of a 96-bit TID.
            return (ulong)bits[61, 35];
        }

        /// <summary>
        /// The EPC bank reports its base maximum plus the user bank size, while other banks keep
        /// the base value.
        /// </summary>
        public override int GetBankMaxSize(RfidBankId bankid)
        {
            if (bankid == RfidBankId.EPC)
                return (int)base.GetBankMaxSize(bankid) + (int)this.UserBankSize;
            else
                return (int)base.GetBankMaxSize(bankid);
        }
    }
}
