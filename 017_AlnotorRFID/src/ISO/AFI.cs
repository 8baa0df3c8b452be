namespace Alnotor.RFID.ISO;

/// <summary>
///   Known Application Family Identifier values.
/// </summary>
public enum Afi : ushort
{

    /// <summary>
    ///   No such AFI.
    /// </summary>
    Unknown = 0x0000,

    /// <summary>
    ///   To detect the items inside the store.
    /// </summary>
    InStock = 0x0007,

    /// <summary>
    ///   For tracking passenger luggage.
    /// </summary>
    Baggage = 0x00C1,

    /// <summary>
    ///   Library items.
    /// </summary>
    LibraryItem = 0x00C2,
}
