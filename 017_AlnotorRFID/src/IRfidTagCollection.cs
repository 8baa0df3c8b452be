/*
 * Declares a list-like contract over RfidTag items that COM clients can see, identified by its own
 * fixed GUID.
 */
using System;

namespace Alnotor.RFID;

[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.Guid("084ABE5E-6DD4-4e7e-8C8C-F391EBFE81E7")]
public interface IRfidTagCollection
{
    Int32 IndexOf(RfidTag item);

    void Insert(Int32 index, RfidTag item);

    void RemoveAt(Int32 index);

    /// <summary>
    /// Read-only indexer, so entries change only through Add, Insert, Remove, RemoveAt or Clear.
    /// </summary>
    RfidTag this[Int32 index] { get; }

    void Add(RfidTag item);

    void Clear();

    Boolean Contains(RfidTag item);

    void CopyTo(RfidTag[] array, Int32 arrayIndex);

    Int32 Count { get; }

    Boolean Remove(RfidTag item);
}
