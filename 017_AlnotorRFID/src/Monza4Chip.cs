/*
 * Models the Impinj Monza 4 family with XTID and MCS header 5. Serial extraction accepts any TMN
 * whose value shifted right by 5 equals 0x08, that is 256 to 287. It rebuilds a 48-bit value by
 * copying TID bit fields in a fixed order with zero padding.
 */
using Alnotor.Core;
using System;

namespace Alnotor.RFID
{
    public class Monza4Chip : RfidChipModel
    {
        public Monza4Chip(UInt32 tmn, string displayName, UInt32 reservedBankSize, UInt32 epcuiiBankSize, UInt32 tidBankSize, UInt32 userBankSize)
            : base(RfidChipManufacturers.Impinj, tmn, true, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        { }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        public override UInt64 McsHeader { get { return 5; } }

        public static bool IsMonza4Family(UInt64 model)
        {
            return ((model >> 5) == 0x08);
        }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            UInt64 model = (UInt64)bits[20, 12];
            if (!IsMonza4Family(model))
            {
                throw new NotSupportedException("Incorrect tid value for this chip model");
            }

            BitStream serial = new BitStream(6);
            UInt64 indicator = (UInt64)bits[80, 5];
            // The write order fixes the layout: 2 zeros, bits 80-84, 3 zeros, 85-95, 64-79, 52-53,
            // bit 59, 54-57 and 60-63, 48 bits in total. The result is read back as one integer
            // from bit 0 to WriteOffset.
            serial.Write(0, 2);
            AppendRange(serial, bits, 80, 84);
            serial.Write(0, 3);
            AppendRange(serial, bits, 85, 95);
            AppendRange(serial, bits, 64, 79);
            AppendRange(serial, bits, 52, 53);
            serial.Write(bits[59]);
            AppendRange(serial, bits, 54, 57);
            AppendRange(serial, bits, 60, 63);

            return (UInt64)serial[0, serial.WriteOffset];
        }

        /// <summary>
        /// Accepts the bounds in either order and copies the inclusive range of to - from + 1 bits,
        /// so copying a single bit needs from equal to to.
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
