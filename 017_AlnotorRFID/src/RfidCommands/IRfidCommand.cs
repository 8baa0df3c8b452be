/*
 * Declares an RFID command as an IDispatch interface, so late-bound COM clients reach each member
 * through its fixed DispId, 100 to 104.
 */
using System;
using Alnotor.Common;

namespace Alnotor.RFID.RfidCommands;

/// <summary>
///   Basic RFID command, visible to COM.
/// </summary>
[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.Guid("124B488D-3BDD-4e2c-B945-3CDDA31DE3B0")]
[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType
    .InterfaceIsIDispatch)]
public interface IRfidCommand
{
    /// <summary>
    /// Late-bound callers look members up by DispId, so renumbering one sends existing COM callers
    /// to a different member or to none.
    /// </summary>
    [System.Runtime.InteropServices.DispId(100)]
    Int32 AccessPassword { get; set; }

    [System.Runtime.InteropServices.DispId(101)]
    Boolean ApplyPostFilters(RfidTag tag);

    [System.Runtime.InteropServices.DispId(102)]
    RfidChipModel GetMinimalRfidChip(RfidBankId bankId);

    [System.Runtime.InteropServices.DispId(103)]
    String Id { get; }

    [System.Runtime.InteropServices.DispId(104)]
    void Validate();
}
