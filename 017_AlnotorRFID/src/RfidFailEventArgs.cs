using System;

namespace Alnotor.RFID {
	/// <summary>
	/// rfid fail event args.
	/// </summary>
	public class RfidFailEventArgs {
		private RfidCommand command;
		private Exception error;
		private RfidTag[] tags;

		private bool handled;

		/// <summary>
		/// creates an instance of rfid fail event args.
		/// </summary>
		/// <param name="error">the error.</param>
		/// <param name="tags">the tags</param>
		public RfidFailEventArgs(Exception error, params RfidTag[] tags)
			: this(null, error, tags) {
		}

		/// <summary>
		/// creates an instance of rfid fail event args.
		/// </summary>
		/// <param name="command">the command.</param>
		/// <param name="error">the error.</param>
		/// <param name="tags">the tags</param>
		public RfidFailEventArgs(RfidCommand command, Exception error, params RfidTag[] tags) {
			this.command = command;
			this.error = error;

			if (tags == null) { this.tags = new RfidTag[] { }; } else { this.tags = tags; }
		}


		/// <summary>
		/// gets the command.
		/// </summary>
		public RfidCommand Command { get { return command; } }

		/// <summary>
		/// gets the error.
		/// </summary>
		public Exception Error { get { return error; } }

		/// <summary>
		/// gets the tags.
		/// </summary>
		public RfidTag[] Tags { get { return tags; } }


		/// <summary>
		/// gets/sets if the error is handled.
		/// </summary>
		public bool Handled { get { return handled; } set { handled = value; } }
	}
}
