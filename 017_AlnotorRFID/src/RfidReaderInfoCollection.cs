using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;



namespace Alnotor.RFID {
	/// <summary>
	/// A collection of rfid readers info.
	/// </summary>
	[ComVisible(true)]
	[Guid("D9185C03-4FDA-4771-9184-533170843F14")]
	public class RfidReaderInfoCollection : System.Collections.Generic.List<RfidReaderInfo>, IRfidReaderInfoCollection { }
}
