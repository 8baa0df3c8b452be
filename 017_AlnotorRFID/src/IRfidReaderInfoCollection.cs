/*
 * Declares a list-like contract over RfidReaderInfo items that COM clients can see, under its own
 * fixed GUID so the COM interface identity stays the same between builds.
 */
using System;

namespace Alnotor.RFID;

[System.Runtime.InteropServices.ComVisible(true)]
[System.Runtime.InteropServices.Guid("CA69A0FB-BE15-4c3b-896E-7A011EE8749D")]
public interface IRfidReaderInfoCollection
{
    Int32 IndexOf(RfidReaderInfo item);

    void Insert(Int32 index, RfidReaderInfo item);

    void RemoveAt(Int32 index);

    /// <summary>
    /// The indexer can replace an entry as well as read it.
    /// </summary>
    RfidReaderInfo this[Int32 index] { get; set; }

    void Add(RfidReaderInfo item);

    void Clear();

    Boolean Contains(RfidReaderInfo item);

    void CopyTo(RfidReaderInfo[] array, Int32 arrayIndex);

    Int32 Count { get; }

    Boolean Remove(RfidReaderInfo item);
}
