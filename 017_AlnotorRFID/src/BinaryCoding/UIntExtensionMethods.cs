namespace Alnotor.RFID.BinaryCoding
{
    /// <summary>
    /// Extension methods for numbers.
    /// </summary>
    public static class UIntExtensionMethods
    {
        /// <summary>
        /// Converts bytes to bits.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static uint InBits(this uint i)
        {
            return (i * 8);
        }

        /// <summary>
        /// Converts bits to bytes. 
        /// It calculates minimum possible value - 9 bits will converted to 2 bytes.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static uint InBytesCeiling(this uint i)
        {
            return ((i + 7) / 8);
        }

        /// <summary>
        /// Converts bits to words. 
        /// It calculates minimum possible value - 20 bits will converted to 2 words.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static uint InWords(this uint i)
        {
            return ((i + 15) / 16);
        }

        /// <summary>
        /// Converts bits to bytes. 
        /// Converts bits to bytes. Recalculation double bytes
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static uint InDoubleBytesCeiling(this uint i)
        {
            return (((i + 15) / 16) * 2);
        }

        /// <summary>
        /// Converts bits to bytes.
        /// It calculates maximum possible value - 9 bits will converted to 1 byte.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static uint InBytesFloor(this uint i)
        {
            return (i / 8);
        }
    

        /// <summary>
        /// Number of significant bits of the value (position of its highest set bit, counted from 1).
        /// </summary>
        /// <param name="i">Value.</param>
        /// <returns>Bit count; 0 for 0.</returns>
        public static int GetMostSignificantBitPosition(this uint i)
        {
            int position = 0;
            while (i != 0)
            {
                position++;
                i >>= 1;
            }
            return position;
        }
    }
}
