namespace Alnotor.RFID {
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	/// <summary>
	/// A list of common RFID chip manufacturers.
	/// </summary>
	public static class RfidChipManufacturers {
		/// <summary>
		/// The map of registered RFID chip manufacturers.
		/// </summary>
		private static Dictionary<uint, RfidChipManufacturer> lookup = new Dictionary<uint, RfidChipManufacturer>();

		private static RfidChipManufacturer unknown = new RfidChipManufacturer( "Unknown", 0x000, true );
		private static RfidChipManufacturer impinj = new RfidChipManufacturer( "Impinj", 1, true );
		private static RfidChipManufacturer texasInstruments = new RfidChipManufacturer( "Texas Instruments", 2, true );
		private static RfidChipManufacturer alienTechnology = new RfidChipManufacturer( "Alien Technology", 3, true );
		private static RfidChipManufacturer intelleflex = new RfidChipManufacturer( "Intelleflex", 4, true );
		private static RfidChipManufacturer atmel = new RfidChipManufacturer( "Atmel", 5, true );
		private static RfidChipManufacturer nxp_Semiconductors = new RfidChipManufacturer( "NXP Semiconductors", 6, true );
		private static RfidChipManufacturer st_Microelectronics = new RfidChipManufacturer( "ST Microelectronics", 7, true );
		private static RfidChipManufacturer ep_Microelectronics = new RfidChipManufacturer( "EP Microelectronics", 8, true );
		private static RfidChipManufacturer motorola = new RfidChipManufacturer( "Motorola", 9, true );
		private static RfidChipManufacturer sentechSndBhd = new RfidChipManufacturer( "Sentech Snd Bhd", 10, true );
		private static RfidChipManufacturer em_Microelectronics = new RfidChipManufacturer( "EM Microelectronics", 11, true );
		private static RfidChipManufacturer renesasTechnologyCorp = new RfidChipManufacturer( "Renesas Technology Corp.", 12, true );
		private static RfidChipManufacturer mstar = new RfidChipManufacturer( "Mstar", 13, true );

		/// <summary>
		/// Gets the manufacturer of a chip with the specified MDID.
		/// </summary>
		/// <param name="mdid">The MDID.</param>
		/// <returns>An RfidChipManufacturer instance if manufacturer with specified MDID is registered; otherwise, <c>null</c></returns>
		public static RfidChipManufacturer Get ( uint mdid ) {
			RfidChipManufacturer man = null;

			if ( lookup.TryGetValue( ( mdid & 0x007FF ) | 0x00800, out man ) ) {
				return man;
			} else {
				return null;
			}
		}

		/// <summary>
		/// Registers a new RFID chip manufacturer, if it is not registered yet.
		/// </summary>
		/// <param name="man">The RFID chip manufacturer.</param>
		[SuppressMessage( "Microsoft.Usage", "CA2301:EmbeddableTypesMustNotBeComVisible", MessageId = "0#", Justification = "man is a managed class" )]
		internal static void Add ( RfidChipManufacturer man ) {
			lock ( typeof( RfidChipManufacturers ) ) {
				lookup.Add( man.MDIDwithXTID, man);
			}
		}

		#region Common manufacturers

		/// <summary>
		/// Gets a value representing an unknown chip manufacturer.
		/// </summary>
		/// <value>The instance representing an unknown manufacturer.</value>
		public static RfidChipManufacturer Unknown { get { return unknown; } }

		#endregion

		#region Well-known manufacturers

		/// <summary>
		/// Gets a value representing Impinj.
		/// </summary>
		/// <value>The instance representing Impinj.</value>
		public static RfidChipManufacturer Impinj { get { return impinj; } }

		/// <summary>
		/// Gets a value representing Texas Instruments.
		/// </summary>
		/// <value>The instance representing Texas Instruments.</value>
		public static RfidChipManufacturer TexasInstruments { get { return texasInstruments; } }

		/// <summary>
		/// Gets a value representing Alien Technology.
		/// </summary>
		/// <value>The instance representing Alien Technology.</value>
		public static RfidChipManufacturer AlienTechnology { get { return alienTechnology; } }

		/// <summary>
		/// Gets a value representing Intelleflex.
		/// </summary>
		/// <value>The instance representing Intelleflex.</value>
		public static RfidChipManufacturer Intelleflex { get { return intelleflex; } }

		/// <summary>
		/// Gets a value representing Atmel.
		/// </summary>
		/// <value>The instance representing Atmel.</value>
		public static RfidChipManufacturer Atmel { get { return atmel; } }

		/// <summary>
		/// Gets a value representing NXP Semiconductors.
		/// </summary>
		/// <value>The instance representing NXP Semiconductors.</value>
		public static RfidChipManufacturer NXP_Semiconductors { get { return nxp_Semiconductors; } }

		/// <summary>
		/// Gets a value representing ST Microelectronics.
		/// </summary>
		/// <value>The instance representing ST Microelectronics.</value>
		public static RfidChipManufacturer ST_Microelectronics { get { return st_Microelectronics; } }

		/// <summary>
		/// Gets a value representing EP Microelectronics.
		/// </summary>
		/// <value>The instance representing EP Microelectronics.</value>
		public static RfidChipManufacturer EP_Microelectronics { get { return ep_Microelectronics; } }

		/// <summary>
		/// Gets a value representing Motorola.
		/// </summary>
		/// <value>The instance representing Motorola.</value>
		public static RfidChipManufacturer Motorola { get { return motorola; } }

		/// <summary>
		/// Gets a value representing Sentech Snd Bhd.
		/// </summary>
		/// <value>The instance representing Sentech Snd Bhd.</value>
		public static RfidChipManufacturer SentechSndBhd { get { return sentechSndBhd; } }

		/// <summary>
		/// Gets a value representing EM Microelectronics.
		/// </summary>
		/// <value>The instance representing EM Microelectronics.</value>
		public static RfidChipManufacturer EM_Microelectronics { get { return em_Microelectronics; } }

		/// <summary>
		/// Gets a value representing Renesas Technology Corp.
		/// </summary>
		/// <value>The instance representing Renesas Technology Corp.</value>
		public static RfidChipManufacturer RenesasTechnologyCorp { get { return renesasTechnologyCorp; } }

		/// <summary>
		/// Gets a value representing Mstar.
		/// </summary>
		/// <value>The instance representing Mstar.</value>
		public static RfidChipManufacturer Mstar { get { return mstar; } }

		#endregion
	}
}
