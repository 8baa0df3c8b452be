/*
 * Describes the M3 Black handheld to the warehouse code: it creates one scanner for its lifetime,
 * creates a Bluetooth adapter on first use and then reuses it, and builds a device id from the
 * system GUID.
 */
using System;
using Alnotor.Warehouse.Compact;
using SystemNet;


namespace Alnotor.Compact.Core.M3Black
{
	public class SELTARELComputer : MobileComputer
	{
		SELTARELScanner scanner;

		public SELTARELComputer()
			: base()
		{

			scanner = new SELTARELScanner();

		}

		public override BarcodeScanner Scanner
		{
			get
			{
				return scanner;
			}
		}

		public override string GetDeviceId()
		{
			try
			{
				SystemNet.SystemNet sn = new SystemNet.SystemNet();
				sn.GetDeviceInfo();
				// Dashes are stripped from the GUID and a fixed prefix is added before the base
				// cleanup.
				string guid = sn.GetGuid().Replace("-","");
				string device_id = "M3-BLACK-"+guid;
				return CleanupDeviceId(device_id);
			}
			catch (Exception ee)
			{
				Alnotor.Log.Write(LR.Get("Couldn't generate DeviceID"), ee);
				// On failure, a message text is returned in place of an id, so callers get no
				// exception.
				return LR.Get("DeviceID not generated");
			}
		}

		private BluetoothInterface _bluetooth = null;
		public override BluetoothInterface Bluetooth
		{
			get
			{
				if (_bluetooth == null) {
					_bluetooth = new M3Bluetooth();
				}
				return _bluetooth;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (scanner != null)
			{
				scanner.Dispose();
			}
		}

	}

}
