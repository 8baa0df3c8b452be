using System;
using Alnotor.DataCollection;

namespace Alnotor.RFID.PackedObjects;

/// <summary>
///   Enumerates value storing formats of PackedObject.
/// </summary>
public enum ValueBaseType
{

    /// <summary>
    ///   Unknown base type.
    /// </summary>
    Unknown = -1,

    /// <summary>
    ///   Decimal digits.
    /// </summary>
    Base10 = 0,

    /// <summary>
    ///   Base 13 character set.
    /// </summary>
    Base13 = 1,

    /// <summary>
    ///   Base 30 character set.
    /// </summary>
    Base30 = 2,

    /// <summary>
    ///   Base 40 character set.
    /// </summary>
    Base40 = 3,

    /// <summary>
    ///   Base 74 character set.
    /// </summary>
    Base74 = 4,

    /// <summary>
    ///   Base 84 character set.
    /// </summary>
    Base84 = 5,

    /// <summary>
    ///   Plain 8-bit characters.
    /// </summary>
    Base256 = 6
}
