using System;
using System.Runtime.InteropServices;



namespace Alnotor.RFID {
	/// <summary>
	/// rfid capabilities.
	/// </summary>
	[ComVisible(true)]
	[Guid("B3B214C7-EBE0-4bd2-8650-B883C1DBF73A")]
	public class RfidReaderCapabilities {
		/// <summary>
		/// creaetes an instance of rfid reader capabilities.
		/// </summary>
		public RfidReaderCapabilities() {
		}
		public RfidReaderCapabilities(RfidAntennaInfoCollection antennas) :this() {
			this.antennas = antennas;
		}


		private RfidAntennaInfoCollection antennas = new RfidAntennaInfoCollection();

		/// <summary>
		/// gets the antennas info.
		/// </summary>
		public RfidAntennaInfoCollection Antennas { get { return antennas; } }

		private System.Collections.Generic.List<RfidGPOInfo> gpo = new System.Collections.Generic.List<RfidGPOInfo>();

		public System.Collections.Generic.List<RfidGPOInfo> GPO { get { return gpo; } }
	}
}
