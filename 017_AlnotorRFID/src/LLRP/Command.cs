namespace Alnotor.RFID.LLRP {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;

	using Alnotor.RFID;

	/// <summary>
	/// An LLRP-style command.
	/// </summary>
	public class Command {
		private IList<PreFilter> prefilters = new List<PreFilter> ();
		private IList<AccessRead> reads = new List<AccessRead> ();
		private IList<AccessWrite> writes = new List<AccessWrite> ();

		/// <summary>
		/// Initializes a new instance of the Command class using a RfidCommand structure previously received from the reader.
		/// </summary>
		/// <param name="rfidCommand">A previously received <see cref="RfidCommand"/> structure.</param>
		/// <exception cref="System.ArgumentNullException">Value of 'rfidCommand' cannot be null.</exception>
		public Command ( RfidCommand rfidCommand ) {
			if ( rfidCommand == null ) {
				throw new ArgumentNullException( "rfidCommand" );
			}

			CommandBuilder.BuildCommand( rfidCommand, this );
		}

		/// <summary>
		/// Gets a user-defined identifier of the command.
		/// </summary>
		/// <value>The identifier.</value>
		public string Id { get; internal set; }

		/// <summary>
		/// Gets the list of tag filters for the command. If a tag doesn't apply to any of the filters it will not execute command.
		/// </summary>
		/// <value>The filters.</value>
		public IList<PreFilter> Prefilters { get { return this.prefilters; } }

		/// <summary>
		/// Gets or sets the tag memory access password.
		/// </summary>
		/// <value>The password.</value>
		public uint AccessPassword { get; set; }

		/// <summary>
		/// Gets the list of tag read operations to perform.
		/// </summary>
		/// <value>The read list.</value>
		public IList<AccessRead> Reads { get { return this.reads; } }

		/// <summary>
		/// Gets the list of tag write operations to perform.
		/// </summary>
		/// <value>The write list.</value>
		public IList<AccessWrite> Writes { get { return this.writes; } }
	}
}
