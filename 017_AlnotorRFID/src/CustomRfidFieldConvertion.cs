namespace Alnotor.RFID
{
    /// <summary>
    /// Describe custom RFID field convertion.
    /// </summary>
    public enum CustomRfidFieldConvertion
    {
        /// <summary>
        /// Default.
        /// </summary>
        Default,
        /// <summary>
        /// Hex.
        /// </summary>
        Hex,
        /// <summary>
        /// Int.
        /// </summary>
        Int,
        /// <summary>
        /// UInt.
        /// </summary>
        UInt,
        /// <summary>
        /// ASCII
        /// </summary>
        ASCII,
        /// <summary>
        /// ANSI
        /// </summary>
        ANSI
    }
}
