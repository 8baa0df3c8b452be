/*
 * Models the Impinj Monza 5 with XTID, MCS header 5 and extended MCS header 2, and accepts only
 * TMN 304. The serial is rebuilt from TID bit fields into 48 bits, using one of two layouts chosen
 * by whether bits 80-84 are zero.
 */
using System;
using Alnotor.Core;

namespace Alnotor.RFID
{
    public class Monza5Chip : RfidChipModel
    {
        public Monza5Chip(string displayName, UInt32 reservedBankSize, UInt32 epcuiiBankSize, UInt32 tidBankSize, UInt32 userBankSize)
            : base(RfidChipManufacturers.Impinj, Monza5_Tmn, true, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        { }

        public const int Monza5_Tmn = 304;

        private static bool IsMonza5(UInt64 model)
        {
            return (Monza5_Tmn == model);
        }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        public override UInt64 McsHeader { get { return 5; } }

        protected override UInt64 ExtendedMcsHeader { get { return 2; } }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            UInt64 model = (UInt64)bits[20, 12];
            if (!IsMonza5(model))
            {
                throw new NotSupportedException("Incorrect tid value for this chip model");
            }

            BitStream serial = new BitStream(6);
            // Zero case: 2 zeros, bits 80-84 (known to be zero here), 6 zeros, 85-92, 65-79,
            // 93-95, bit 64 and 56-63, so the top 13 bits are always zero.
            if (bits.GetRange(80, 84) == 0)
            {
                serial.Write(0, 2);
                AppendRange(serial, bits, 80, 84);
                serial.Write(0, 6);
                AppendRange(serial, bits, 85, 92);
                AppendRange(serial, bits, 65, 79);
                AppendRange(serial, bits, 93, 95);
                serial.Write(bits[64]);
                AppendRange(serial, bits, 56, 63);
                return (UInt64)serial[0, serial.WriteOffset];
            }
            else
            {
                // Non-zero case: 2 zeros, 80-84, 3 zeros, 85-95, 64-79, 52-53 and 55-63, leaving
                // bit 54 uncopied. Both layouts give 48 bits.
                serial.Write(0, 2);
                AppendRange(serial, bits, 80, 84);
                serial.Write(0, 3);
                AppendRange(serial, bits, 85, 95);
                AppendRange(serial, bits, 64, 79);
                AppendRange(serial, bits, 52, 53);
                AppendRange(serial, bits, 55, 63);
                return (UInt64)serial[0, serial.WriteOffset];
            }
        }

        /// <summary>
        /// Swaps reversed bounds and copies the inclusive range of to - from + 1 bits, the same as
        /// the helper in the other Monza models.
        /// </summary>
        private void AppendRange(BitStream result, BitStream bits, int from, int to)
        {
            if (from > to)
            {
                int temp = to;
                to = from;
                from = temp;
            }

            result.Write(bits.GetRange(from, to), to - from + 1);
        }
    }
}
