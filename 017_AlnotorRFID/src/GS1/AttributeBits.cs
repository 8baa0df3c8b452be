using System;

namespace Alnotor.RFID.GS1;

/// <summary>
///   Enumeration to store 'EPC Tag Attributes', a bit-encoded code which codifies the abilities of a tag.
/// </summary>
[Flags]
public enum AttributeBits : ushort
{
    /// <summary>
    ///   No attribute bits set.
    /// </summary>
    Unassigned = 0x0000,

    /// <summary>
    ///   Hazardous Parameter Bit.
    /// </summary>
    Hazardous = 0x0040

}
