using System;
using System.Globalization;

namespace Alnotor.RFID.BinaryCoding
{
    /// <summary>
    /// Extension methods for bytes.
    /// </summary>
    public static class Byte
    {
        /// <summary>
        /// Reverses bits in byte value.
        /// </summary>
        /// <param name="value">Value to rotation of bits.</param>
        /// <returns>Converted value.</returns>
        public static byte RotateBits(this byte value)
        {
            if (value == 0 || value == 0)
            {
                return value;
            }
            byte resultValue = 0;
            byte mask = 0x01;
            for (byte shift = 0x80; shift > 0; shift >>= 1)
            {
                if ((value & mask) != 0)
                    resultValue |= shift;
                mask <<= 1;
            }
            return resultValue;
        }

        /// <summary>
        /// Converts value to hex value.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        public static string ToHex(this byte value)
        {
            return value.ToString("X");
        }

        /// <summary>
        /// Converts byte as a hex to a byte value .
        /// </summary>
        /// <param name="value">String that represents hex value.</param>
        /// <returns>Converted value.</returns>
        public static byte FromHex(this string value)
        {
            Core.ThrowHelper.Argument.NotNullOrEmpty("value", value);
            return byte.Parse(value, NumberStyles.HexNumber);
        }
    }
}
