using Alnotor.DataCollection;

namespace Alnotor.RFID.ISO;

/// <summary>
///   Available OIDs for coding format with Root OID.
/// </summary>
public enum RootOid
{
    Undefined = 0,
    ISO15961 = 1,
    ISO28560 = 2,
    EANUCC = 3,
    ANSI_MH10_8_2 = 4,
    ANSI_MH10_8_2_Optimised = 5
}
