namespace Alnotor.RFID.BinaryCoding
{
	/// <summary>
	/// Checksums of memory banks.
	/// </summary>
	public static class CRC
	{
		/// <summary>
		/// EPC Gen2 CRC-16 (polynomial 0x1021, preset 0xFFFF, result complemented) over the bytes
		/// from <paramref name="start"/>; the bytes are bit stream bytes (lowest bit first).
		/// </summary>
		public static ushort CRC16_CCITT(byte[] data, int start)
		{
			ushort crc = 0xFFFF;
			for (int i = start; i < data.Length; i++)
			{
				crc ^= (ushort)(data[i].RotateBits() << 8);
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
			}
			return (ushort)~crc;
		}
	}
}
