namespace Alnotor.ISO
{
    /// <summary>
    /// Describes ISO standards.
    /// </summary>
    public enum IsoStandard : int
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// ISO15961 describes RFID for EPCglobal.
        /// </summary>
        ISO15961 = 1,

        /// <summary>
        /// ISO28560 describes RFID for library.
        /// </summary>
        ISO28560 = 2
    }
}
