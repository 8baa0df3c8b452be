namespace Alnotor.RFID {
	using System;

	/// <summary>
	/// A chip manufacturer for RFID tags.
	/// </summary>
	public class RfidChipManufacturer {
		/// <summary>
		/// Initializes a new instance of the <see cref="RfidChipManufacturer"/> class.
		/// </summary>
		/// <param name="name">The name of this instance.</param>
		/// <param name="mdid">The identifier of this instance.</param>
		/// <param name="known">If set to <c>true</c> the instance will be added to the RfidChipManufacturers map.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="name" /> is null.</exception>
		internal RfidChipManufacturer ( string name, uint mdid, bool known ) {
			if ( string.IsNullOrEmpty( name ) ) {
				throw new ArgumentNullException( "name" );
			}

			this.Name = name;
			this.MDIDnoXTID = mdid & 2047;

			if ( known ) {
				RfidChipManufacturers.Add( this );
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RfidChipManufacturer" /> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="mdid">The MDID.</param>
		/// <exception cref="System.ArgumentNullException"><paramref name="name" /> is null.</exception>
		public RfidChipManufacturer ( string name, uint mdid ) : this( name, mdid, false ) { }

		/// <summary>
		/// Gets the name of this instance.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the MDID without XTID in a variable-length ISO TID.
		/// </summary>
		/// <value>The MDID without XTID.</value>
		public uint MDIDnoXTID { get; private set; }

		/// <summary>
		/// Gets the MDID with XTID in a variable-length ISO TID.
		/// </summary>
		/// <value>The MDID with XTID.</value>
		public uint MDIDwithXTID { get { return this.MDIDnoXTID | 2048; } }
	}
}
