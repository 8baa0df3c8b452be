using System;
using BluetoothNet;
using System.Text;
using System.Runtime.InteropServices;
using Alnotor.Warehouse.Compact;


namespace Alnotor.Compact.Core.M3Black
{
	public class InternalBluetoothDevice : BluetoothDevice, IMobilePrinter, IMobileDevice, System.IDisposable
	{

		public BlueToothNet.BT_Connection_Info_Ex_t m_ConnectionInfo = new BlueToothNet.BT_Connection_Info_Ex_t();


		const uint GENERIC_READ = 0x80000000;
		const uint GENERIC_WRITE = 0x40000000;
		const uint OPEN_EXISTING = 3;
		const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] incomingPIN;

		public uint incomingPINLen;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] outgoingPIN;

		public uint outgoingPINLen;


		/// <summary>
		/// The BlueToothNet framework object.
		/// </summary>
		internal BlueToothNet Bluetooth;

		/// <summary>
		/// The Bluetooth address for this device.
		/// </summary>
		internal BlueToothNet.BD_ADDR_t BD_ADDR;

		/// <summary>
		/// The serial stream to this device.
		/// </summary>
		internal InternalFileStream stream;

		/// <summary>
		/// Service UUID.
		/// </summary>
		public uint serviceUUID = 0x10;

		/// <summary>
		/// Represents current connection info.
		/// </summary>
		private BlueToothNet.BT_Connection_Info_t currentConnectInfo;

		/// <summary>
		/// Represents Authentication_Callback.
		/// </summary>
		private BlueToothNet.BT_Authentication_Callback_t bt_Authentication_Callback;

		/// <summary>
		/// Represents the calback parameter.
		/// </summary>
		private Array calbackParameter;

		/// <summary>
		/// Initializes a new instance of the <see cref="InternalBluetoothDevice"/> class.
		/// </summary>
		/// <param name="name">The device name.</param>
		/// <param name="BD_ADDR">The device address.</param>
		/// <param name="Bluetooth">The bluetooth.</param>
		public InternalBluetoothDevice(string name, BlueToothNet.BD_ADDR_t BD_ADDR, BluetoothNet.BlueToothNet Bluetooth) : base(name, M3Bluetooth.BD_ADDR_t_ToArray(ref BD_ADDR))
		{
			this.BD_ADDR = BD_ADDR;
			this.Bluetooth = Bluetooth;
			InitConnectionInfo();

		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InternalBluetoothDevice"/> class.
		/// </summary>
		/// <param name="url">The url.</param>
		/// <param name="Bluetooth">The bluetooth.</param>
		public InternalBluetoothDevice(string url, BluetoothNet.BlueToothNet Bluetooth) : base(url)
		{
			SetBD_ADDRFromAdress();
			this.Bluetooth = Bluetooth;
			InitConnectionInfo();
		}

		public uint ClassOfDevice { get; set; }

		/// <summary>
		/// Initializes the connection info.
		/// </summary>
		private void InitConnectionInfo() {
			m_ConnectionInfo.Size = (ushort)System.Runtime.InteropServices.Marshal.SizeOf(typeof(BlueToothNet.BT_Connection_Info_Ex_t));
			m_ConnectionInfo.ProfileType = BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SPP_PROFILE_TYPE;
			m_ConnectionInfo.BD_ADDR = BD_ADDR;
		}

		/// <summary>
		/// Sets the BD_ADDR from adress.
		/// </summary>
		private void SetBD_ADDRFromAdress() {
			BD_ADDR.BD_ADDR0 = this.Address[0];
			BD_ADDR.BD_ADDR1 = this.Address[1];
			BD_ADDR.BD_ADDR2 = this.Address[2];
			BD_ADDR.BD_ADDR3 = this.Address[3];
			BD_ADDR.BD_ADDR4 = this.Address[4];
			BD_ADDR.BD_ADDR5 = this.Address[5];
		}

		/// <summary>
		/// Finds the service.
		/// </summary>
		private bool FindService()
		{
			//* Create the data for storing the service handle.
			IntPtr iServiceHandle;
			iServiceHandle = new IntPtr();

			//* Create the structure for storing the service informaiton.
			BlueToothNet.BT_Service_Info_Ex_t ServiceInfo;
			ServiceInfo = new BlueToothNet.BT_Service_Info_Ex_t();
			ServiceInfo.Size = (ushort)System.Runtime.InteropServices.Marshal.SizeOf(typeof(BlueToothNet.BT_Service_Info_Ex_t));

			//* Create the structure for storing the service query information.
			BlueToothNet.BT_Service_Query_t ServiceQuery;
			ServiceQuery = new BlueToothNet.BT_Service_Query_t();
			ServiceQuery.BD_ADDR = m_ConnectionInfo.BD_ADDR;
			ServiceQuery.NumberServiceUUID = 1;
			BlueToothNet.SDP_UUID_Entry_t SDP_UUID_Entry;
			SDP_UUID_Entry = new BlueToothNet.SDP_UUID_Entry_t();
			SDP_UUID_Entry.SDP_Data_Element_Type = BluetoothNet.BlueToothNet.SDP_Data_Element_Type_t.deUUID_16;

			//* Determine the type of service UUID that needs to be associated with the custom service query.
			switch (m_ConnectionInfo.ProfileType)
			{
				case BlueToothNet.BT_Profile_Type.BT_SPP_PROFILE_TYPE:
					{
						if (serviceUUID == 0x80)
						{
							SDP_UUID_Entry.SDP_Data_Element_Type = BluetoothNet.BlueToothNet.SDP_Data_Element_Type_t.deUUID_128;

							Bluetooth.ASSIGN_UUID_128(ref SDP_UUID_Entry.value.UUID_128, 0x85, 0x60, 0xCA, 0x18, 0x62, 0x3F, 0x4A, 0x77, 0x9F, 0x5E, 0x3C, 0x52, 0x66, 0x68, 0x05, 0x1A);
						}
						else
						{
							Bluetooth.ASSIGN_UUID_16(ref SDP_UUID_Entry.value.UUID_16, 0x11, 0x01);
						}
						break;
					}
				case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_HID_HOST_PROFILE_TYPE:
				case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_LE_HID_HOST_PROFILE_TYPE:
					{
						Bluetooth.ASSIGN_UUID_16(ref SDP_UUID_Entry.value.UUID_16, 0x11, 0x24);
						break;
					}
			}

			//* Allocate memory for the UUID and marshal it over to unmanaged code.
			ServiceQuery.Service = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(System.Runtime.InteropServices.Marshal.SizeOf(SDP_UUID_Entry));
			System.Runtime.InteropServices.Marshal.StructureToPtr(SDP_UUID_Entry, ServiceQuery.Service, false);

			//* Find the first matching service.
			int iResult = Bluetooth.FindFirstServiceEx(ref iServiceHandle, ref ServiceInfo, ref ServiceQuery);
			if (1 == iResult)
			{
				//* Loop through and find device UUID.
				do
				{
					m_ConnectionInfo.ProfileType = ServiceInfo.ProfileType;
					m_ConnectionInfo.MajorVersion = ServiceInfo.MajorVersion;
					m_ConnectionInfo.MinorVersion = ServiceInfo.MinorVersion;

					BlueToothNet.BT_Profile_Type BT_CurrentDeviceType = m_ConnectionInfo.ProfileType;
					switch (BT_CurrentDeviceType)
					{
						case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SPP_PROFILE_TYPE:
							{

								m_ConnectionInfo._profileinformation.RemoteSerialPortProfileInfo.RFCOMMServerPort = ServiceInfo._profileinformation.RemoteSerialPortProfileInfo.RFCOMMServerPort;
								m_ConnectionInfo._profileinformation.RemoteSerialPortProfileInfo.UseActiveSync = ServiceInfo._profileinformation.RemoteSerialPortProfileInfo.UseActiveSync;
								string servicename;
								servicename = string.Format("{0:G}", System.Text.Encoding.Default.GetString(ServiceInfo.ServiceName, 0, M3Bluetooth.GetByteLength(ServiceInfo.ServiceName)));

								break;
							}
					}

					iResult = Bluetooth.FindNextServiceEx(iServiceHandle, ref ServiceInfo);
				} while (1 == iResult);

				Bluetooth.FindServiceClose(iServiceHandle);
				System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ServiceQuery.Service);

				if (4 != iResult)
					return false;

				return true;
			}
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ServiceQuery.Service);
			return false;
		}

		/// <summary>
		/// Creates the connection.
		/// </summary>
		private bool CreateConnection()
		{

			m_ConnectionInfo.ConnectionAttributes = 3;
			m_ConnectionInfo.LocalCOMPort = 9;

			//Repeated here to avoid the possibility that the current
			//connection profile type will be changed during
			//device descovery...
			m_ConnectionInfo.ProfileType = BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SPP_PROFILE_TYPE;

			int iResult = Bluetooth.CreateConnectionEx(ref m_ConnectionInfo);
			if (1 == iResult)
				return true;
			return false;
		}

		/// <summary>
		/// Attempts to establish the connection.
		/// </summary>
		private bool Connect(ref string errorStr)
		{

			//* Establish the connection.
			int iResult = Bluetooth.Connect(m_ConnectionInfo.ConnectionID);
			if (1 == iResult)
			{
				return true;		
			}
			if (2 == iResult)
			{
				errorStr = ". " + LR.Get("Parameter is incorrect");
				return false;
			}
			errorStr = "";
			return false;
		}

		/// <summary>
		/// Finds a connection
		/// </summary>
		private bool FindConnection()
		{
			//* Create the data for storing the Connection handle.
			IntPtr iConnectionHandle;
			iConnectionHandle = new IntPtr();

			//* Create the structure for storing the Connection query.
			BlueToothNet.BT_Connection_Info_t ConnectionInfo;
			ConnectionInfo = new BlueToothNet.BT_Connection_Info_t();


			BlueToothNet.BT_Connection_Query_t ConnectionQuery;
			ConnectionQuery = new BlueToothNet.BT_Connection_Query_t();
			ConnectionQuery.ConnectionAttributes = 1;


			//* Find the first matching Connection.
			int iResult = Bluetooth.FindFirstConnection(ref iConnectionHandle, ref ConnectionInfo, ref ConnectionQuery);
			if (1 == iResult)
			{
				do
				{
					bool same = M3Bluetooth.CompareBD_ADDR(ref ConnectionInfo.BD_ADDR, ref this.BD_ADDR);
					if (same)
					{
						//* Set the m_ConnectionInfo
						m_ConnectionInfo.ConnectionID = ConnectionInfo.ConnectionID;
						Bluetooth.FindConnectionClose(iConnectionHandle);
						return true;
					}
					iResult = Bluetooth.FindNextConnection(iConnectionHandle, ref ConnectionInfo);
				} while (1 == iResult);

				//* Close the service discovery session.
				Bluetooth.FindConnectionClose(iConnectionHandle);
			}
			else
			{
				return false;
			}
			return false;
		}

		/// <summary>
		/// BT_Authentication_Callback
		/// </summary>
		/// <param name="BD_ADDR"></param>
		/// <param name="Passkey"></param>
		/// <param name="CallbackParameter"></param>
		public int BT_Authentication_Callback(BlueToothNet.BD_ADDR_t BD_ADDR, SByte Passkey, Array CallbackParameter)
		{
			return 1;
		}


		public override System.IO.Stream Connect()
		{
			lock (this) {
				if (stream != null && !stream.IsDisposed) {
					BluetoothInterface.haveActiveConnection = true;
					return stream;
				}

				if (M3Bluetooth.connectedDevice != null) {
					M3Bluetooth.connectedDevice.Dispose();
				}

				string errorStr = "";
				if (!FindConnection()) {
					if (!FindService()) {
						throw new Exception(LR.Get("Couldn't connect to a bluetooth device")+Name+".");
					}
					if (!CreateConnection())
					{
						throw new Exception(LR.Get("Couldn't connect to a bluetooth device")+Name+".");
					}
				} else {
					if (!Connect(ref errorStr))
					{
						throw new Exception(LR.Get("Couldn't connect to a bluetooth device")+Name+errorStr+".");
					}
				}


				stream = new InternalFileStream(this, "COM9:", System.IO.FileMode.OpenOrCreate);
				BluetoothInterface.haveActiveConnection = true;

				return stream;
			}
		}

		public override bool HardwareCheckConnection()
		{
			return true;
		}

		public new void Dispose()
		{
			BluetoothInterface.haveActiveConnection = false;
			if (stream != null)
			{
				stream.Close();
				stream = null;
			}
		}

		#region IMobilePrinter Members

		bool IMobilePrinter.IsMobilePrinter()
		{
			return true;
		}

		string IMobilePrinter.GetMobilePrinterModel()
		{
			return _strPrinterModel;
		}

		#endregion

	}
}
