/*
 * Models the Impinj Monza 6 with XTID and MCS header 5, and accepts only TMN 352. The serial is
 * assembled into a 64-bit value from scattered TID bit fields with zero padding. Monza6ChipCommon
 * builds the same layout but accepts the whole family range.
 */
using System;
using Alnotor.Core;

namespace Alnotor.RFID
{
    public class Monza6Chip : RfidChipModel
    {
        public Monza6Chip(string displayName, UInt32 reservedBankSize, UInt32 epcuiiBankSize, UInt32 tidBankSize, UInt32 userBankSize)
            : base(RfidChipManufacturers.Impinj, Monza6_Tmn, true, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        { }

        public const int Monza6_Tmn = 352;

        private static bool IsMonza6(UInt64 model)
        {
            return (Monza6_Tmn == model);
        }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        public override UInt64 McsHeader { get { return 5; } }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            UInt64 model = (UInt64)bits[20, 12];
            if (!IsMonza6(model))
            {
                throw new NotSupportedException("Incorrect tid value for this chip model");
            }

            BitStream serial = new BitStream(6);
            // Layout: bits 48-50, 1 zero, 80-82, 14 zeros, 83-84, 2 zeros, bit 52, then 85-95,
            // 64-79 and 53-63. That is 64 bits, the full width of the UInt64 result.
            AppendRange(serial, bits, 48, 50);
            serial.Write(0, 1);
            AppendRange(serial, bits, 80, 82);
            serial.Write(0, 14);
            AppendRange(serial, bits, 83, 84);
            serial.Write(0, 2);
            serial.Write(bits[52]);

            AppendRange(serial, bits, 85, 95);
            AppendRange(serial, bits, 64, 79);
            AppendRange(serial, bits, 53, 63);

            return (UInt64)serial[0, serial.WriteOffset];
        }

        /// <summary>
        /// Copies the inclusive range, swapping reversed bounds first.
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
