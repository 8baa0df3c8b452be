using System;
using System.Runtime.InteropServices;

namespace Alnotor.RFID {
	[ComVisible(true)]
	[Guid("1A36DB1B-DD3B-414d-9304-9D531CA3BE6C")]
	public class RfidReaderInfo {
		/// <summary>
		/// gets the display name.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// gets the url of the reader.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// gets if the reader is connected right now.
		/// </summary>
		public bool IsConnected { get; set; }

		/// <summary>
		/// gets the model of the reader.
		/// </summary>
		public RfidReaderModel Model { get; set; }
	}
}
