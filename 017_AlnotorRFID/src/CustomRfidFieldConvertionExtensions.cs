/*
 * Converts a single tag field value to and from bits in a BitStream according to the chosen
 * conversion kind. Both Encode overloads choose a branch by the conversion and write the value.
 * Only the Int and UInt branches of the length-aware overload honour lengthInBits; the Hex, ANSI
 * and ASCII branches write whatever the value encodes to. Decode reads a fixed bit count, or
 * everything left in the stream when no positive length is given, and returns the raw result for
 * the caller to interpret.
 */
using System;

using Alnotor;

namespace Alnotor.RFID
{
    public static class CustomRfidFieldConvertionExtensions
    {
        public static void Encode(this CustomRfidFieldConvertion fieldConvertion, BitStream stream, object value)
        {
            if (fieldConvertion == CustomRfidFieldConvertion.Int)
            {
                // Int without a length always takes 64 bits, high word first: 5 writes 0x00000000
                // then 0x00000005, and -1 writes 0xFFFFFFFF twice.
                long intValue = Convert.ToInt64(value);
                stream.Write((uint)(intValue >> 32), 32);
                stream.Write((uint)intValue, 32);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.UInt)
            {
                stream.Write(Convert.ToUInt32(value), 32);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.Hex)
            {
                // Hex accepts only an IBinaryEncodable or a hex string; any other value, including
                // null, raises NotSupportedException. A conversion that matches none of these
                // branches writes nothing.
                if (value is IBinaryEncodable)
                {
                    stream.Write((value as IBinaryEncodable).Encode());
                    return;
                }
                else if (value is String)
                {
                    stream.WriteHex(value as string);
                    return;
                }

                throw new NotSupportedException();
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.ANSI)
            {
                ISO.MemoryBank.BinaryCoding.WriteANSIString(stream, Convert.ToString(value));
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.ASCII)
            {
                ISO.MemoryBank.BinaryCoding.WriteASCIIString(stream, Convert.ToString(value));
            }
        }

        /// <summary>
        /// Same branches as the overload above, except that Int and UInt write exactly lengthInBits
        /// bits instead of a fixed 64 and 32.
        /// </summary>
        public static void Encode(this CustomRfidFieldConvertion fieldConvertion, BitStream stream, object value, int lengthInBits)
        {
            if (fieldConvertion == CustomRfidFieldConvertion.Int)
            {
                stream.Write(Convert.ToInt64(value), lengthInBits);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.UInt)
            {
                stream.Write(Convert.ToUInt32(value), lengthInBits);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.Hex)
            {
                if (value is IBinaryEncodable)
                {
                    stream.Write((value as IBinaryEncodable).Encode());
                    return;
                }
                else if (value is String)
                {
                    stream.WriteHex(value as string);
                    return;
                }

                throw new NotSupportedException();
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.ANSI)
            {
                ISO.MemoryBank.BinaryCoding.WriteANSIString(stream, Convert.ToString(value));
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.ASCII)
            {
                ISO.MemoryBank.BinaryCoding.WriteASCIIString(stream, Convert.ToString(value));
            }
        }

        public static object Decode(this CustomRfidFieldConvertion fieldConvertion, BitStream stream, int lengthInBits)
        {
            // A length of zero or less means read to the end: with Length 96 and ReadOffset 32,
            // len becomes 64.
            int len = lengthInBits;
            if (lengthInBits <= 0)
                len = stream.Length - stream.ReadOffset;

            if (fieldConvertion == CustomRfidFieldConvertion.Int)
            {
                // Int and UInt share the same call, so both return whatever stream.Read yields for
                // len bits.
                return stream.Read(len);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.UInt)
            {
                return stream.Read(len);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.Hex)
            {
                return stream.ReadHex(len);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.ANSI)
            {
                return ISO.MemoryBank.BinaryCoding.ReadANSIString(stream, len);
            }
            else if (fieldConvertion == CustomRfidFieldConvertion.ASCII)
            {
                return ISO.MemoryBank.BinaryCoding.ReadASCIIString(stream, len);
            }
            else
            {
                // Unlike Encode, which writes nothing for an unknown conversion, Decode fails with
                // ArgumentException.
                throw new ArgumentException();
            }
        }
    }
}
