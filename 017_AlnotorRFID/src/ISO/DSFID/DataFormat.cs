namespace Alnotor.RFID.ISO.DSFID;

/// <summary>
///   Available Data Formats in DSFID/AFI layout.
/// </summary>
public enum DataFormat : byte
{
    NotFormatted = 0x00,
    FullFeatured = 0x01,
    RootOidEncoded = 0x02,
    Iso15434 = 0x03,
    Iso6523 = 0x04,
    Iso15459 = 0x05,
    Iso28560 = 0x06,
    Iso15961Combined = 0x08,
    EanUcc = 0x09,
    Di = 0x0A,
    Upu = 0x0B,
    Iata = 0x0C,
    AnsiDiMappingTable = 0x0D
}
