/*
 * Holds the reported state of one reader antenna for COM clients: its id, optional enabled and
 * connected flags, gain and transmit power. Code in this assembly can change them.
 */
using System;
using System.Runtime.InteropServices;

namespace Alnotor.RFID
{
	[ComVisible(true)]
	[Guid("34F4D070-BFDA-4afa-8F98-63B72D4BBC25")]
	public class RfidAntennaInfo
	{
		/// <summary>
		/// RfidReaderUri is not set here and stays null until a caller assigns it.
		/// </summary>
		public RfidAntennaInfo(int id, bool? enabled, bool? connected, decimal gain, decimal transmitPower)
		{
			this.Id = id;
			this.IsEnabled = enabled;
			this.IsConnected = connected;
			this.Gain = gain;
			this.TransmitPower = transmitPower;
		}

		public string RfidReaderUri
		{
			get;
			set;
		}

		public int Id
		{
			get;
			internal set;
		}

		public bool? IsEnabled
		{
			get;
			internal set;
		}

		public bool? IsConnected
		{
			get;
			internal set;
		}

		public decimal Gain
		{
			get;
			internal set;
		}

		public decimal TransmitPower
		{
			get;
			internal set;
		}
	}
}
