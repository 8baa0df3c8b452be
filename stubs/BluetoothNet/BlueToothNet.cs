// Stand-in for the handheld's Bluetooth SDK BluetoothNet.dll (newer release). The radio opens when this machine has
// a Bluetooth adapter (/sys/class/bluetooth); the stand-in has no radio link of its own, so discovery, service and
// connection searches find nothing and connecting fails.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace BluetoothNet
{
    public class BlueToothNet
    {
        public enum BT_Profile_Type
        {
            BT_SPP_PROFILE_TYPE = 1,
            BT_HID_HOST_PROFILE_TYPE = 2,
            BT_LE_HID_HOST_PROFILE_TYPE = 3,
        }

        public enum BT_DeviceType_t
        {
            BT_CLASSIC_DEVICE_TYPE = 1,
            BT_LOW_ENERGY_DEVICE_TYPE = 2,
        }

        public enum SDP_Data_Element_Type_t
        {
            deUUID_16 = 0x0B,
            deUUID_128 = 0x0D,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BD_ADDR_t
        {
            public byte BD_ADDR0;
            public byte BD_ADDR1;
            public byte BD_ADDR2;
            public byte BD_ADDR3;
            public byte BD_ADDR4;
            public byte BD_ADDR5;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct UUID_16_t
        {
            public byte UUID_Byte0;
            public byte UUID_Byte1;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct UUID_128_t
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] UUID_Bytes;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SDP_UUID_Value_t
        {
            public UUID_16_t UUID_16;
            public UUID_128_t UUID_128;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SDP_UUID_Entry_t
        {
            public SDP_Data_Element_Type_t SDP_Data_Element_Type;
            public SDP_UUID_Value_t value;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RemoteSerialPortProfileInfo_t
        {
            public uint RFCOMMServerPort;
            public bool UseActiveSync;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ProfileInformation_t
        {
            public RemoteSerialPortProfileInfo_t RemoteSerialPortProfileInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Device_Info_t
        {
            public BD_ADDR_t BD_ADDR;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 248)]
            public byte[] Name;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Device_Query_Ex_t
        {
            public ushort Size;
            public uint DeviceAttributes;
            public BT_DeviceType_t DeviceType;
            public ushort InquiryTimeout;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Service_Query_t
        {
            public BD_ADDR_t BD_ADDR;
            public uint NumberServiceUUID;
            public IntPtr Service;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Service_Info_Ex_t
        {
            public ushort Size;
            public BT_Profile_Type ProfileType;
            public ushort MajorVersion;
            public ushort MinorVersion;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] ServiceName;
            public ProfileInformation_t _profileinformation;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Connection_Info_t
        {
            public BD_ADDR_t BD_ADDR;
            public uint ConnectionID;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Connection_Info_Ex_t
        {
            public ushort Size;
            public BT_Profile_Type ProfileType;
            public BD_ADDR_t BD_ADDR;
            public uint ConnectionID;
            public uint ConnectionAttributes;
            public uint LocalCOMPort;
            public ushort MajorVersion;
            public ushort MinorVersion;
            public ProfileInformation_t _profileinformation;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BT_Connection_Query_t
        {
            public uint ConnectionAttributes;
        }

        public delegate int BT_Authentication_Callback_t(BD_ADDR_t BD_ADDR, sbyte Passkey, Array CallbackParameter);

        /// <summary>Result codes: 1 = found / done, 4 = no more entries, 0 = failed.</summary>
        private const int BT_OK = 1;
        private const int BT_FAILED = 0;

        private bool opened;

        public bool Open()
        {
            opened = Directory.Exists("/sys/class/bluetooth") && Directory.GetFileSystemEntries("/sys/class/bluetooth").Length > 0;
            return opened;
        }

        public void Close()
        {
            opened = false;
        }

        public int FindFirstDeviceEx(ref IntPtr handle, ref BT_Device_Info_t info, ref BT_Device_Query_Ex_t query)
        {
            return BT_FAILED;
        }

        public int FindNextDevice(IntPtr handle, ref BT_Device_Info_t info)
        {
            return BT_FAILED;
        }

        public int FindDeviceClose(IntPtr handle)
        {
            return BT_OK;
        }

        public int FindFirstServiceEx(ref IntPtr handle, ref BT_Service_Info_Ex_t info, ref BT_Service_Query_t query)
        {
            return BT_FAILED;
        }

        public int FindNextServiceEx(IntPtr handle, ref BT_Service_Info_Ex_t info)
        {
            return BT_FAILED;
        }

        public int FindServiceClose(IntPtr handle)
        {
            return BT_OK;
        }

        public int FindFirstConnection(ref IntPtr handle, ref BT_Connection_Info_t info, ref BT_Connection_Query_t query)
        {
            return BT_FAILED;
        }

        public int FindNextConnection(IntPtr handle, ref BT_Connection_Info_t info)
        {
            return BT_FAILED;
        }

        public int FindConnectionClose(IntPtr handle)
        {
            return BT_OK;
        }

        public int CreateConnectionEx(ref BT_Connection_Info_Ex_t info)
        {
            return BT_FAILED;
        }

        public int Connect(uint connectionId)
        {
            return BT_FAILED;
        }

        public int Disconnect(uint connectionId)
        {
            return BT_OK;
        }

        public void ASSIGN_UUID_16(ref UUID_16_t uuid, byte b0, byte b1)
        {
            uuid.UUID_Byte0 = b0;
            uuid.UUID_Byte1 = b1;
        }

        public void ASSIGN_UUID_128(ref UUID_128_t uuid, byte b0, byte b1, byte b2, byte b3, byte b4, byte b5, byte b6, byte b7,
            byte b8, byte b9, byte b10, byte b11, byte b12, byte b13, byte b14, byte b15)
        {
            uuid.UUID_Bytes = new byte[] { b0, b1, b2, b3, b4, b5, b6, b7, b8, b9, b10, b11, b12, b13, b14, b15 };
        }
    }
}
