/*
 * Wraps a device's serial port file so that disposing the stream also ends that device's Bluetooth
 * connection.
 */
namespace Alnotor.Compact.Core.M3Black
{
	class InternalFileStream : System.IO.FileStream
	{
		InternalBluetoothDevice device;

		public InternalFileStream(InternalBluetoothDevice device, string file, System.IO.FileMode mode) : base(file, mode) {
			this.device = device;
		}

		/// <summary>
		/// IsDisposed is set first and device.stream is cleared, so the device's next Connect opens
		/// a new stream.
		/// </summary>
		protected override void Dispose(bool disposing) {
			this.IsDisposed = true;
			base.Dispose(disposing);
			Alnotor.Warehouse.Compact.BluetoothInterface.haveActiveConnection = false;
			this.device.stream = null;
			this.device.Bluetooth.Disconnect(this.device.m_ConnectionInfo.ConnectionID);
		}

		public bool IsDisposed { get; private set; }
	}
}
