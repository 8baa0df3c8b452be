/*
 * Models the Impinj Monza 6 family with XTID and MCS header 5, taking its TMN from the caller
 * instead of a constant. Any TMN from 352 to 383 passes the family check, since the value shifted
 * right by 5 must equal 0x0B. The serial uses the same 64-bit layout as Monza6Chip, and a change
 * to one copy does not carry over to the other.
 */
using Alnotor.Core;
using System;

namespace Alnotor.RFID
{
    public class Monza6ChipCommon : RfidChipModel
    {
        public Monza6ChipCommon(UInt32 tmn, string displayName, UInt32 reservedBankSize, UInt32 epcuiiBankSize, UInt32 tidBankSize, UInt32 userBankSize)
            : base(RfidChipManufacturers.Impinj, tmn, true, displayName, reservedBankSize, epcuiiBankSize, tidBankSize, userBankSize)
        { }

        public override Boolean SupportsMcsSerialization
        { get { return true; } }

        public override UInt64 McsHeader { get { return 5; } }

        public static bool IsMonza_6_Family(UInt64 model)
        {
            // Example: 352 >> 5 = 11 = 0x0B, so Monza6Chip's TMN belongs to this family, while 384
            // >> 5 = 12 does not.
            return (model >> 5) == 0x0B;
        }

        protected override UInt64 GetSelfSerializationSerialNumber(BitStream bits)
        {
            UInt64 model = (UInt64)bits[20, 12];
            if (!IsMonza_6_Family(model))
            {
                throw new NotSupportedException("Model does not belong Monza 6 family.");
            }

            BitStream serial = new BitStream(6);
            // Bits 48-50, 1 zero, 80-82, 14 zeros, 83-84, 2 zeros, bit 52, 85-95, 64-79 and 53-63,
            // for 64 bits in total.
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
