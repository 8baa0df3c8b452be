/*
 * A COM-visible list of antenna descriptions that adds nothing beyond List and
 * IRfidAntennaInfoCollection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alnotor.RFID
{
	[ComVisible(true)]
	[Guid("02620F4F-6CC7-400d-82E2-D9E0B39CAE7F")]
	public class RfidAntennaInfoCollection : System.Collections.Generic.List<RfidAntennaInfo>,IRfidAntennaInfoCollection
	{
	}
}
