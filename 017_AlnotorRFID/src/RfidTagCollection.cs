namespace Alnotor.RFID {
	using System;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A collection of RFID tags.
	/// </summary>
	[ComVisible(true)]
	[Guid("9ED21D01-FEAC-4934-91F6-DA27CD55E349")]
	public class RfidTagCollection : System.Collections.Generic.List<RfidTag>, IRfidTagCollection {
		/// <summary>
		/// Adds the specified RFID tag identifier (EPC code).
		/// </summary>
		/// <param name="tagId">The hexadecimal string.</param>
		public void Add ( string tagId ) {
			RfidTag tag = new RfidTag( tagId );
			base.Add( tag );
		}

		/// <summary>
		/// Adds an RFID tag to the collection.
		/// </summary>
		/// <param name="tagId">The RFID tag to be added.</param>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public void AddByTagId ( string tagId ) {
			Add( tagId );
		}
	}
}
