/*
 * Wraps one remote Bluetooth device as a serial-port link and gives callers a stream over the
 * local COM9 port. Connect first looks for an existing connection record with this device's
 * address and reconnects it by ID. If there is none, it runs a service query and creates a new
 * serial connection bound to local port 9. The returned InternalFileStream is cached in the stream
 * field. Disposing that stream clears the field, resets the shared haveActiveConnection flag and
 * disconnects by the ConnectionID held in m_ConnectionInfo, the record that every step reads or
 * fills in.
 */
using System;
using Alnotor.Warehouse.Compact;
using Alnotor.Barcoding;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Remoting;

namespace Alnotor.Compact.Core.M3Black {
    public class InternalBluetoothDevice : BluetoothDevice, IMobilePrinter, IDisposable {

        const uint GENERIC_READ = 0x80000000;
        const uint GENERIC_WRITE = 0x40000000;
        const uint OPEN_EXISTING = 3;
        const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// Connection record set up by InitConnectionInfo and filled in stages: FindService copies
        /// profile, version and port data into it, FindConnection stores the ConnectionID, and
        /// InternalFileStream.Dispose reads that ID to disconnect.
        /// </summary>
        public BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t m_ConnectionInfo = new BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t();
        /// <summary>
        /// The default 16 differs from FILE_ATTRIBUTE_NORMAL (0x80, which is 128), so FindService
        /// queries a 16-bit UUID unless this field is set to 128.
        /// </summary>
        public uint serviceUUID = 16;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] incomingPIN;
        public UInt32 incomingPINLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] outgoingPIN;
        public UInt32 outgoingPINLen;


        internal BluetoothNet.BlueToothNet Bluetooth;
        internal BluetoothNet.BlueToothNet.BD_ADDR_t BD_ADDR;
        /// <summary>
        /// Cached stream: Connect returns it while it is not disposed, and
        /// InternalFileStream.Dispose sets it back to null.
        /// </summary>
        internal InternalFileStream stream;
        private BluetoothNet.BlueToothNet.BT_Connection_Info_t currentConnectInfo;
        private BluetoothNet.BlueToothNet.BT_Authentication_Callback_t bt_Authentication_Callback;
        private Array calbackParameter;

        private void InitConnectionInfo() {
            // Stores the marshaled size of the structure in its own Size field before the record
            // reaches any native call.
            m_ConnectionInfo.Size = (ushort) Marshal.SizeOf(typeof(BluetoothNet.BlueToothNet.BT_Connection_Info_Ex_t));
            m_ConnectionInfo.ProfileType = BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SERIAL_PORT_TYPE;
            // Reads BD_ADDR, so each constructor must set BD_ADDR before calling this method.
            m_ConnectionInfo.BD_ADDR = this.BD_ADDR;
        }

        private void SetBD_ADDRFromAdress() {
            // Reads the first six bytes of the base Address, so the base constructor must already
            // have filled Address from the url.
            BD_ADDR.BD_ADDR0 = base.Address[0];
            BD_ADDR.BD_ADDR1 = base.Address[1];
            BD_ADDR.BD_ADDR2 = base.Address[2];
            BD_ADDR.BD_ADDR3 = base.Address[3];
            BD_ADDR.BD_ADDR4 = base.Address[4];
            BD_ADDR.BD_ADDR5 = base.Address[5];
        }

        //constructor
        public InternalBluetoothDevice(String name, BluetoothNet.BlueToothNet.BD_ADDR_t BD_ADDR, BluetoothNet.BlueToothNet Bluetooth)
            : base(name, M3Bluetooth.BD_ADDR_t_ToArray(ref BD_ADDR)) {
                // The base class gets the same address as an 8-byte array from BD_ADDR_t_ToArray;
                // the struct form is kept here for the native queries.
                this.BD_ADDR = BD_ADDR;
                this.Bluetooth = Bluetooth;
                InitConnectionInfo();
        }

        public InternalBluetoothDevice(String url, BluetoothNet.BlueToothNet Bluetooth)
            : base(url) {
            // Runs after base(url), so Address is available, and before InitConnectionInfo, which
            // copies the result.
            SetBD_ADDRFromAdress();
            this.Bluetooth = Bluetooth;
            InitConnectionInfo();
        }

        /// <summary>
        /// Queries the device's service records for one UUID and copies the profile type, version
        /// and, for serial-port records, the RFCOMM server port into m_ConnectionInfo. Returns true
        /// only when the first lookup succeeds and enumeration then ends with code 4; any other
        /// outcome returns false.
        /// </summary>
        bool FindService() {
            IntPtr hFind = new IntPtr();

            BluetoothNet.BlueToothNet.BT_Service_Info_Ex_t pServiceInfoBuffer = new BluetoothNet.BlueToothNet.BT_Service_Info_Ex_t();
            pServiceInfoBuffer.Size = (ushort) Marshal.SizeOf(typeof(BluetoothNet.BlueToothNet.BT_Service_Info_Ex_t));

            BluetoothNet.BlueToothNet.BT_Service_Query_t Query = new BluetoothNet.BlueToothNet.BT_Service_Query_t();
            Query.BD_ADDR = m_ConnectionInfo.BD_ADDR;
            Query.NumberServiceUUID = 1;

            BluetoothNet.BlueToothNet.SDP_UUID_Entry_t uuidEntry = new BluetoothNet.BlueToothNet.SDP_UUID_Entry_t();
            uuidEntry.SDP_Data_Element_Type = BluetoothNet.BlueToothNet.SDP_Data_Element_Type_t.SDP_ET_UUID_16;
            switch (m_ConnectionInfo.ProfileType) {
                case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SERIAL_PORT_TYPE:
                    // Trace with the default serviceUUID 16: 16 != 128, so the else branch assigns
                    // the 16-bit UUID.
                    if (serviceUUID == FILE_ATTRIBUTE_NORMAL) {
                        uuidEntry.SDP_Data_Element_Type = BluetoothNet.BlueToothNet.SDP_Data_Element_Type_t.SDP_ET_UUID_128;
                        Bluetooth.ASSIGN_UUID_128(ref uuidEntry.value.UUID_128, 0x85, 0x60, 0xCA, 0x18, 0x62, 0x3F, 0x4A, 0x77,
                                                                0x9F, 0x5E, 0x3C, 0x52, 0x66, 0x68, 0x05, 0x1A);
                    } else {
                        Bluetooth.ASSIGN_UUID_16(ref uuidEntry.value.UUID_16, 0x11, 0x01);
                    }
                    break;

                case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_OBEX_TYPE:
                case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_FTP_TYPE:
                    Bluetooth.ASSIGN_UUID_16(ref uuidEntry.value.UUID_16, 0x11, 0x24);
                    break;
            }

            // The UUID entry is marshaled into unmanaged memory that Query points to, and each
            // return path below frees it with FreeCoTaskMem.
            Query.Service = Marshal.AllocCoTaskMem(Marshal.SizeOf(uuidEntry));
            Marshal.StructureToPtr(uuidEntry, Query.Service, false);
            int rc = Bluetooth.FindFirstServiceEx(ref hFind, ref pServiceInfoBuffer, ref Query);
            if (rc == 1)
            {
                do
                {
                    // Each record found overwrites these fields, so when several records match,
                    // the last one enumerated is kept.
                    m_ConnectionInfo.ProfileType = pServiceInfoBuffer.ProfileType;
                    m_ConnectionInfo.MajorVersion = pServiceInfoBuffer.MajorVersion;
                    m_ConnectionInfo.MinorVersion = pServiceInfoBuffer.MinorVersion;
                    
                    switch (m_ConnectionInfo.ProfileType)
                    {
                        case BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SERIAL_PORT_TYPE:
                            m_ConnectionInfo._profileinformation.RemoteSerialPortProfileInfo.RFCOMMServerPort = pServiceInfoBuffer._profileinformation.RemoteSerialPortProfileInfo.RFCOMMServerPort;
                            m_ConnectionInfo._profileinformation.RemoteSerialPortProfileInfo.UseActiveSync = pServiceInfoBuffer._profileinformation.RemoteSerialPortProfileInfo.UseActiveSync;
                            String strServcieName = String.Format("{0:G}", ASCIIEncoding.Default.GetString(pServiceInfoBuffer.ServiceName, 0, M3Bluetooth.GetByteLength(pServiceInfoBuffer.ServiceName)));
                            break;

                    }
                    rc = Bluetooth.FindNextServiceEx(hFind, ref pServiceInfoBuffer);
                } while (rc == 1);

                // Code 4 is the only non-1 result treated as a normal end of enumeration. Any
                // other code returns false after the search handle and memory are released.
                if (rc != 4)
                {
                    Bluetooth.FindServiceClose(hFind);
                    Marshal.FreeCoTaskMem(Query.Service);
                    return false;
                }
                Bluetooth.FindServiceClose(hFind);
                Marshal.FreeCoTaskMem(Query.Service);
                return true;

            }
            Marshal.FreeCoTaskMem(Query.Service);
            return false;
        }

        /// <summary>
        /// Sets attributes 3 and local port 9 before creating the connection; port 9 is why Connect
        /// opens "COM9:" afterward. Only result code 1 counts as success.
        /// </summary>
        bool CreateConnection() {
            //struct member: ConnectionAttributes
            m_ConnectionInfo.ConnectionAttributes = 3;

            //struct member: LocalCOMPort
            m_ConnectionInfo.LocalCOMPort = 9;

            //struct member: ProfileType
            m_ConnectionInfo.ProfileType = BluetoothNet.BlueToothNet.BT_Profile_Type.BT_SERIAL_PORT_TYPE;

            int rc = Bluetooth.CreateConnectionEx(ref m_ConnectionInfo);
            if (rc == 1) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reconnects the connection whose ConnectionID FindConnection stored. Code 1 is success,
        /// code 2 sets a localized wrong-parameter suffix, and any other failure leaves errorStr
        /// empty.
        /// </summary>
        bool Connect(ref String errorStr) {
            int rc = Bluetooth.Connect(m_ConnectionInfo.ConnectionID);
            if (rc == 1) {
                return true;
            }
            if (rc == 2) {
                errorStr = LR.Get(". Wrong parameter");
                return false;
            }
            errorStr = "";
            return false;
        }

        /// <summary>
        /// Enumerates connection records matching attribute 1 and stops at the first one whose
        /// address equals BD_ADDR, storing its ConnectionID. Returns false when the first lookup
        /// fails or nothing matches; the search handle is closed on both the match path and the
        /// exhausted path.
        /// </summary>
        bool FindConnection() {
            IntPtr hFind = new IntPtr();
            BluetoothNet.BlueToothNet.BT_Connection_Info_t pConnectInformation = new BluetoothNet.BlueToothNet.BT_Connection_Info_t();

            BluetoothNet.BlueToothNet.BT_Connection_Query_t Query = new BluetoothNet.BlueToothNet.BT_Connection_Query_t();
            Query.ConnectionAttributes = 1;

            int rc = Bluetooth.FindFirstConnection(ref hFind, ref pConnectInformation, ref Query);

            if (rc == 1) {
                do {
                    if (M3Bluetooth.CompareBD_ADDR(ref pConnectInformation.BD_ADDR, ref BD_ADDR)) {
                        m_ConnectionInfo.ConnectionID = pConnectInformation.ConnectionID;
                        Bluetooth.FindConnectionClose(hFind);
                        return true;
                    }
                    rc = Bluetooth.FindNextConnection(hFind, ref pConnectInformation);
                } while (rc == 1);
                Bluetooth.FindConnectionClose(hFind);
            } else {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns 1 for every call without looking at the address, passkey or parameter.
        /// </summary>
        public int BT_Authentication_Callback(BluetoothNet.BlueToothNet.BD_ADDR_t BD_ADDR, SByte Passkey, Array CallbackParameter) {
            return 1;
        }

        uint _ClassOfDevice = 0;
        public uint ClassOfDevice { get { return _ClassOfDevice; } set { _ClassOfDevice = value; } }

        /// <summary>
        /// Serialized on this instance. A live cached stream is returned as is. Otherwise any
        /// device held in M3Bluetooth.connectedDevice is disposed, then an existing connection is
        /// reused or a new one is created. A failure at any step throws with the device name in the
        /// message.
        /// </summary>
        public override System.IO.Stream Connect() {
            lock (this) {
                if (stream != null && !stream.IsDisposed) {
                    BluetoothInterface.haveActiveConnection = true;
                    return stream;
                }
                if (M3Bluetooth.connectedDevice != null) { M3Bluetooth.connectedDevice.Dispose(); }
                String errorStr = "";
                if (!FindConnection()) {
                    if (!FindService()) {
                        throw new Exception(LR.Get("Couldn't connect to a bluetooth device") + this.Name + ".");
                    }

                    if (!CreateConnection()) {
                        throw new Exception(LR.Get("Couldn't connect to a bluetooth device") + this.Name + ".");
                    }
                } else {
                    if (!Connect(ref errorStr)) {
                        throw new Exception(LR.Get("Couldn't connect to a bluetooth device") + this.Name + errorStr + ".");
                    }
                }
                // The path matches the LocalCOMPort value 9 set in CreateConnection.
                stream = new InternalFileStream(this, "COM9:", FileMode.OpenOrCreate);
                BluetoothInterface.haveActiveConnection = true;
                return stream;
            }
        }

        /// <summary>
        /// Reports true without querying the hardware.
        /// </summary>
        public override bool HardwareCheckConnection() {
            return true;
        }

        /// <summary>
        /// Closing the stream runs InternalFileStream.Dispose, which also disconnects and clears
        /// device.stream. With no stream open, this only clears the shared flag.
        /// </summary>
        public void Dispose() {
            BluetoothInterface.haveActiveConnection = false;
            if (stream != null) {
                stream.Close();
                stream = null;
            }
        }



        #region IMobilePrinter Members

        /// <summary>
        /// Every instance reports itself as a mobile printer.
        /// </summary>
        bool IMobilePrinter.IsMobilePrinter() {
            return true;
        }

        string IMobilePrinter.GetMobilePrinterModel() {
            return _strPrinterModel;
        }

        #endregion
    }

    /// <summary>
    /// FileStream over the COM port whose disposal also ends the owning device's Bluetooth
    /// connection.
    /// </summary>
    internal class InternalFileStream : FileStream {

        InternalBluetoothDevice device;

        public InternalFileStream(InternalBluetoothDevice device, String file, System.IO.FileMode mode)
            : base(file, mode) {
            this.device = device;
        }

        bool _IsDisposed;
        public bool IsDisposed {
            get { return _IsDisposed; }
            private set { _IsDisposed = value; }
        }

        /// <summary>
        /// Order matters: the flag is set first so Connect stops reusing this stream, then the file
        /// is closed, the device's cached reference is dropped, and the connection is disconnected
        /// by the ID stored in m_ConnectionInfo.
        /// </summary>
        protected override void Dispose(bool disposing) {
            IsDisposed = true;
            base.Dispose(disposing);
            BluetoothInterface.haveActiveConnection = false;
            device.stream = null;
            device.Bluetooth.Disconnect(device.m_ConnectionInfo.ConnectionID);
        }
    }
}
