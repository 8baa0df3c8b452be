/*
 * Holds raw data read from one memory bank: the hex text, its bytes after BitStream.RotateBytes,
 * and the bit range they cover starting at offset.
 */
using System.Text;

namespace Alnotor.RFID {
	public class RfidBankData {
		public RfidBankData(RfidBankId bankId, string hex, int offset) {
			this.BankId = bankId;
			// Null hex gives an empty range at offset with no Data; otherwise hex decoding to two
			// bytes gives a 16-bit range.
			if (hex == null) {
				this.MemoryRange = new MemoryBankBitRange(offset, 0);
            } else {
				this.OriginalHex = hex;
				this.Data = (byte[])BitStream.RotateBytes(HexString.GetBytes(hex));
				this.MemoryRange = new MemoryBankBitRange(offset, Data.Length * 8);
			}
		}
		public RfidBankData(RfidBankId bankId, string hex) : this(bankId, hex, 0) { }
		public RfidBankData(RfidBankId bankId) : this(bankId, null) { }

		public RfidBankId BankId { get; private set; }
		public MemoryBankBitRange MemoryRange { get; private set; }
		public string OriginalHex { get; private set; }
		public byte[] Data { get; private set; }
	}
}
