using System;

namespace Alnotor.RFID.GS1;


/// <summary>
///   Some GS1 coding schemes.
/// </summary>
public enum EpcScheme
{
    Unknown = 0,

    /// <summary>
    ///   Serialized Global Trade Item Number. Tag identifies a traded item.
    /// </summary>
    SGTIN = 1,

    /// <summary>
    ///   Serial Shipping Container Code. Identifies a logistic unit, shipment.
    /// </summary>
    SSCC = 2,

    /// <summary>
    ///   Global Location Number with Serial Number, shelves, pallets, machinery, workplaces.
    /// </summary>
    SGLN = 3,

    /// <summary>
    ///   Global Returnable Asset Identifier.
    /// </summary>
    GRAI = 4,

    /// <summary>
    ///   Global Individual Asset Identifier.
    /// </summary>
    GIAI = 5,

    /// <summary>
    ///   Global Service Relation Number.
    /// </summary>
    GSRN = 6,


    /// <summary>
    ///   Global Document Type Identifier. Flight tickets, bonds, stamps, etc.
    /// </summary>
    GDTI = 7,

    /// <summary>
    ///   General Identifier.
    /// </summary>
    GID = 8,

    /// <summary>
    ///   Especially for US DOD, used to identify shipping containers.
    /// </summary>
    USDOD = 9,
}
