namespace Alnotor.RFID.ISO
{
	public partial class DataElement
	{
		/// <summary>
		/// Кодирует один элемент данных (без DSFID), как он записывается в область памяти
		/// </summary>
		public byte[] Encode()
		{
			var memoryBank = new MemoryBank(new MemoryBank.BinaryCoding.DSFID {
				AccessMethod = Alnotor.RFID.ISO.DSFID.AccessMethod.NonDirectory,
			});
			memoryBank.DataElements.Add(this);
			return memoryBank.Encode(false, false);
		}
	}
}
