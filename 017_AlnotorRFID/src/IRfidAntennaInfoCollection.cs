using System.Runtime.InteropServices;

namespace Alnotor.RFID
{
    /// <summary>
    /// Interfaces <see cref="RfidAntennaInfoCollection"/>.
    /// </summary>
    [Guid("1F9E6778-320B-471b-BBFA-A50158E02A73"), ComVisible(true)]
	public interface IRfidAntennaInfoCollection
	{
		/// <summary>
		/// Determines the index of a specific item in the <see cref="IRfidAntennaInfoCollection"/>.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="IRfidAntennaInfoCollection"/>.</param>
		/// <returns>The index of the specified object.</returns>
		int IndexOf(RfidAntennaInfo item);

		/// <summary>
		/// Inserts an item to the <see cref="IRfidAntennaInfoCollection"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should be inserted.</param>
		/// <param name="item">The object to insert.</param>
		void Insert(int index, RfidAntennaInfo item);

		/// <summary>
		/// Removes the <see cref="IRfidAntennaInfoCollection"/> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		void RemoveAt(int index);

		/// <summary>
		/// Gets the <see cref="IRfidAntennaInfoCollection"/> with specified index.
		/// </summary>
		RfidAntennaInfo this[int index]{get;set;}

		/// <summary>
		/// Adds an item to the <see cref="IRfidAntennaInfoCollection"/>.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="IRfidAntennaInfoCollection"/>.</param>
		void Add(RfidAntennaInfo item);

		/// <summary>
		/// Removes all items from the <see cref="IRfidAntennaInfoCollection"/>.
		/// </summary>
		void Clear();

		/// <summary>
		/// Determines whether the <see cref="IRfidAntennaInfoCollection"/> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="IRfidAntennaInfoCollection"/>.</param>
		/// <returns><c>True</c> if item is found in the <see cref="IRfidAntennaInfoCollection"/>; <c>False</c> otherwise.</returns>
		bool Contains(RfidAntennaInfo item);

		/// <summary>
		/// Copies the elements of the <see cref="IRfidAntennaInfoCollection"/> to an <c>Array</c>, starting at a particular <c>Array</c> index.
		/// </summary>
		/// <param name="array"><c>One-dimensional</c> array that is the destination of the elements copied from <see cref="IRfidAntennaInfoCollection"/>. The array must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
		void CopyTo(RfidAntennaInfo[] array, int arrayIndex);

		/// <summary>
		/// Gets the number of items contained in the <see cref="IRfidAntennaInfoCollection"/>.
		/// </summary>
		int Count{get;}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="IRfidAntennaInfoCollection"/>.
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="IRfidAntennaInfoCollection"/>.</param>
		/// <returns>True if item is successfully removed; otherwise, false. This method also returns false if item was not found in the original <see cref="IRfidAntennaInfoCollection"/>.</returns>
		bool Remove(RfidAntennaInfo item);
	}
}
