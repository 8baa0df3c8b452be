namespace Alnotor.RFID.ISO.DSFID;

/// <summary>
///   Three ways of accessing item data in DSFID/AFI layout.
/// </summary>
public enum AccessMethod : byte
{
    NonDirectory = 0x00,
    Directory = 0x01,
    SelfMappingTag = 0x02
}
