namespace Alnotor.RFID
{
	/// <summary>
	/// General purpose output of a reader.
	/// </summary>
	public class RfidGPOInfo
	{
		public RfidGPOInfo(int id, bool enable)
		{
			Id = id;
			Enable = enable;
		}

		public int Id { get; private set; }

		/// <summary>Output is switched on.</summary>
		public bool Enable { get; set; }
	}
}
