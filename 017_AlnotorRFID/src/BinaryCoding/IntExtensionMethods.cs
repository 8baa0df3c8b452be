namespace Alnotor.RFID.BinaryCoding
{
    /// <summary>
    /// Extension methods for numbers.
    /// </summary>
    public static class IntExtensionMethods
    {
        /// <summary>
        /// Converts bytes to bits.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static int InBits(this int i)
        {
            return (i * 8);
        }

        /// <summary>
        /// Converts bits to bytes. 
        /// It calculates minimum possible value - 9 bits will converted to 2 bytes.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static int InBytesCeiling(this int i)
        {
            return ((i + 7) / 8);
        }

        /// <summary>
        /// Converts bits to words. 
        /// It calculates minimum possible value - 20 bits will converted to 2 words.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static int InWords(this int i)
        {
            return ((i + 15) / 16);
        }

        /// <summary>
        /// Converts bits to bytes. 
        /// Converts bits to bytes. Recalculation double bytes
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static int InDoubleBytesCeiling(this int i)
        {
            return (((i + 15) / 16) * 2);
        }

        /// <summary>
        /// Converts bits to bytes.
        /// It calculates maximum possible value - 9 bits will converted to 1 byte.
        /// </summary>
        /// <param name="i">Convertible value.</param>
        /// <returns>Converted value.</returns>
        public static int InBytesFloor(this int i)
        {
            return (i / 8);
        }
    }
}
