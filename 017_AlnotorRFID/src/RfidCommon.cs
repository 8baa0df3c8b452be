using System;
using Alnotor.Barcoding;
using Alnotor.Common;
using Alnotor.DataCollection;
using Alnotor.Parsing;

namespace Alnotor.RFID;

/// <summary>
///   Available bank contents.
/// </summary>
public enum RfidBankId
{
    /// <summary>
    ///   Both Kill and Access passwords.
    /// </summary>
    RESERVED = 0x00,

    /// <summary>
    ///   EPC bank.
    /// </summary>
    EPC = 0x01,

    /// <summary>
    ///   Tag identifier bank.
    /// </summary>
    TID = 0x02,

    /// <summary>
    ///   User memory bank.
    /// </summary>
    USER = 0x03,

    /// <summary>
    ///   No bank specified.
    /// </summary>
    None = 0xFF
}

/// <summary>
///   Possible states of RfidReader object.
/// </summary>
public enum RfidReaderState
{
    /// <summary>
    ///   No connection.
    /// </summary>
    Disconnected,

    /// <summary>
    ///   Connecting.
    /// </summary>
    Connecting,

    /// <summary>
    ///   Connected, not doing anything.
    /// </summary>
    Connected,

    /// <summary>
    ///   Reading tags.
    /// </summary>
    ReadingTags,

    /// <summary>
    ///   Writing to tags.
    /// </summary>
    WritingTags,

    /// <summary>
    ///   Disconnecting.
    /// </summary>
    Disconnecting,

    /// <summary>
    ///   Error.
    /// </summary>
    Error
}

/// <summary>
///   Possible inventory session values.
/// </summary>
public enum InventorySession
{
    S0 = 0,
    S1 = 1,
    S2 = 2,
    S3 = 3
}

/// <summary>
///   Possible lock payload values.
/// </summary>
public enum LockPayload
{
    None = 0,
    Lock = 1,

    Unlock = 2,
    Permalock = 3
}

/// <summary>
///   Possible reader model.
/// </summary>
public enum RfidReaderModel
{
    Auto,
    MotorolaFX7400,
    MotorolaXR480,
    Virtual,
    Unknown
}

/// <summary>
///   Contains some frequently used terms into one collection, to not mock with string literals.
/// </summary>
public static class RfidTerms
{
    public const String TagId = "tagid";

    #region Bank names

    public const String EPC_BANK = "epc";
    public const String TID_BANK = "tid";
    public const String USER_BANK = "user";
    public const String RESERVED_BANK = "reserved";

    #endregion

    #region Format names

    public const String EPC = "epc";
    public const String SGTIN = "sgtin";
    public const String SSCC = "sscc";
    public const String GDTI = "gdti";
    public const String GIAI = "giai";
    public const String UII = "uii";
    public const String ANSI = "ansi";
    public const String EANUCC = "eanucc";
    public const String DI = "di";
    public const String Asset = "asset";
    public const String Lib = "lib";

    /// <summary>
    ///   Generic scheme, 96bit EPC.
    /// </summary>
    public const String Default96 = "default96";

    /// <summary>
    ///   Generic scheme, 224bit EPC.
    /// </summary>
    public const String Default224 = "default224";

    #endregion

    #region Tag models

    public const String Monza3 = "monza3";
    public const String Monza4D = "monza4d";
    public const String Monza4E = "monza4e";
    public const String Monza4QT = "monza4qt";
    public const String Higgs3 = "higgs3";
    public const String Higgs4 = "higgs4";

    #endregion
}

public delegate void RfidSuccessEventHandler(Object sender, RfidSuccessEventArgs e);

public delegate void RfidFailEventHandler(Object sender, RfidFailEventArgs e);

/// <summary>
///   Defines user-defined field encoder interface.
/// </summary>
public delegate void RfidFieldCustomEncodeHandler(BitStream bits, Object value);

/// <summary>
///   Defines user-defined field decoder interface.
/// </summary>
public delegate Object RfidFieldCustomDecodeHandler(BitStream bits);
