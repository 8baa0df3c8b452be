namespace Alnotor.RFID {
	/// <summary>
	/// rfid success event args.
	/// </summary>
	public class RfidSuccessEventArgs {
		
		/// <summary>
		/// creates an instance of rfid success event args.
		/// </summary>
		public RfidSuccessEventArgs(RfidCommand command, params RfidTag[] tags) {
			this.command = command;
			if (tags == null) { this.tags = new RfidTag[] { }; } else { this.tags = tags; }
		}

		#region Attributes

		private RfidCommand command;
		private RfidTag[] tags;
		private bool handled;

		#endregion

		#region Properties

		/// <summary>
		/// gets the issued command.
		/// </summary>
		public RfidCommand Command { get { return command; } }

		/// <summary>
		/// gets the tags.
		/// </summary>
		public RfidTag[] Tags { get { return tags; } }

		/// <summary>
		/// gets/sets if the event is handled.
		/// </summary>
		public bool Handled { get { return handled; } set { handled = value; } }

		#endregion
	}
}
