/*
 * Higgs EC variant with its own TMN that keeps the inherited bank sizes and MCS header. It reads
 * the display serial from bits 48..95 and checks the model against a 16-bit value instead of the
 * 12-bit TMN.
 */
using Alnotor.Core;
using System;

namespace Alnotor.RFID
{
    public class HiggsEC_Chip : HiggsChip
    {
        public static readonly string DISPLAY_NAME = "Higgs EC";
        public static readonly ushort HigsEC_Tmd_Tmn = 14353;
        public static readonly ushort HigsEC_Tmn = 2065;

        public HiggsEC_Chip() : base(HigsEC_Tmn, DISPLAY_NAME) { }

        public override String GetSerialNumber(BitStream bits)
        {
            return bits[48, 48].ToString("X8");
        }

        protected override ulong GetSelfSerializationSerialNumber(BitStream bits)
        {
            ThrowHelper.ArgumentNull.NotNull("bits", bits);

            // The 16 bits from offset 16 are compared with HigsEC_Tmd_Tmn, not HigsEC_Tmn, so the
            // TMN passed to the base is not the value this check uses.
            ulong model = (ulong)bits[16, 16];
            if (model != HigsEC_Tmd_Tmn)
                throw new NotSupportedException("Incorrect tid value for HiggsEC_Chip model");

            return (ulong)bits[61, 35];
        }
    }
}
