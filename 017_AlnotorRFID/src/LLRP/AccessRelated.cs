namespace Alnotor.RFID.LLRP {
	/// <summary>
	/// A tag access read description.
	/// </summary>
	public class AccessRead {
		/// <summary>
		/// The read word offset in the bank.
		/// </summary>
		public int OffsetInWords;

		/// <summary>
		/// The read length in words (uint16_t).
		/// </summary>
		public int LengthInWords;

		/// <summary>
		/// Gets or sets the id of the bank to read.
		/// </summary>
		/// <value>The bank identifier.</value>
		public RfidBankId BankId { get; set; }
	}

	/// <summary>
	/// A tag access write description.
	/// </summary>
	public class AccessWrite {
		/// <summary>
		/// The write word offset in the bank.
		/// </summary>
		public int OffsetInWords;

		private byte[] _data;

		/// <summary>
		/// Gets or sets the data to write.
		/// </summary>
		/// <value>The data.</value>
		public byte[] Data { get { return this._data; } set { this._data = value; } }

		/// <summary>
		/// Gets or sets the id of the bank to write.
		/// </summary>
		/// <value>The bank identifier.</value>
		public RfidBankId BankId { get; set; }

		/// <summary>
		/// The lock paylod.
		/// </summary>
		public LockPayload Lock;

		/// <summary>
		/// Gets the size of the data in bytes
		/// </summary>
		/// <value>The size of the data in bytes.</value>
		public int DataLength { get { return this.Data != null ? this.Data.Length : 0; } }

		/// <summary>
		/// Returns the data to write with the bitorder that is compatible with LLRP v1.1
		/// </summary>
		/// <returns></returns>
		public byte[] GetRightBitOrderData () {
			if ( this.BankId == RfidBankId.EPC )
				return BitStream.RotateBytes( this._data );
			else
				return this._data;
		}
	}
}
