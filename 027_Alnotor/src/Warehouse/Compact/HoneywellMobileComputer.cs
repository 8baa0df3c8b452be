/*
 * Adapts the base mobile computer to one device model by building a device id from the hardware
 * serial number, and creates one scanner and one Bluetooth interface on first use.
 */
using System;
using Alnotor;

namespace Alnotor.Warehouse.Compact
{
	public class HoneywellMobileComputer : MobileComputer
	{
		const string TAG = "Alnotor.Compact.Core.Honeywell.Dolphin.60s::HoneywellMobileComputer";

		private const string DEVICE_NAME_SHORT = "DOLPHIN-60S-";
		private const string DEVICE_NAME_LONG = "Honeywell Dolphin 60s";

		private HoneywellBarcodeScanner _scanner;
		private Microsoft.WindowsMobile.SharedSource.Bluetooth.BluetoothInterface _bluetooth;

		public override string GetDeviceId()
		{
			try
			{
				String DeviceSerial = HSM.Embedded.Utility.UtilMethods.GetSerialNumber();
				// The short-name prefix is added before CleanupDeviceId runs, so it goes through
				// the same cleanup as the serial.
				return CleanupDeviceId(DEVICE_NAME_SHORT + DeviceSerial);
			}
			catch (Exception Exc)
			{
				Log.Write(string.Format("{0}#GetDeviceId failed", TAG), Exc);
				// On failure, the exception message stands in for the id, so callers get a string
				// instead of an exception.
				return Exc.Message;
			}
		}

		protected override string GetDefaultDeviceName()
		{
			return DEVICE_NAME_LONG;
		}

		public override BarcodeScanner Scanner
		{
			get
			{
				if (_scanner == null)
				{
					_scanner = new HoneywellBarcodeScanner();
				}
				return _scanner;
			}
		}

		public override BluetoothInterface Bluetooth
		{
			get
			{
				if (_bluetooth == null)
				{
					_bluetooth = new Microsoft.WindowsMobile.SharedSource.Bluetooth.BluetoothInterface();
				}
				return _bluetooth;
			}
		}
	}
}
