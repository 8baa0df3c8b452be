using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alnotor.Warehouse.Compact
{
    // DirectShow (Windows CE) COM interop of the camera: the interfaces in vtable order up to the last method
    // the camera calls, the structures and constants of the DirectShow headers.

    [StructLayout(LayoutKind.Sequential)]
    public class CGuid
    {
        private Guid _guid;

        public CGuid(Guid guid)
        {
            _guid = guid;
        }
    }

    public static class CLSID
    {
        public static readonly Guid FilterGraph = new Guid("E436EBB3-524F-11CE-9F53-0020AF0BA770");
        public static readonly Guid CaptureGraphBuilder = new Guid("BF87B6E1-8C27-11D0-B3F0-00AA003761C5");
        public static readonly Guid VideoCapture = new Guid("F80B6E95-B55A-4619-AEC4-A10EAEDE980C");
        public static readonly Guid VideoRenderer = new Guid("70E102B0-5556-11CE-97C0-00AA0055595A");
        /// <summary>
        /// Фильтр SampleGrabberFilter.dll, поставляемой с клиентом устройства. Её в репозитории нет, и её GUID
        /// неизвестен: здесь временный, заменить на GUID этой библиотеки
        /// </summary>
        public static readonly Guid SampleGrabber = new Guid("D9E4B1A6-6C54-4B7D-9C1B-3F6E2A0C5B11");
        /// <summary>
        /// Класс устройств-камер Windows CE (DEVCLASS_CAMERA_GUID)
        /// </summary>
        public static readonly Guid Camera = new Guid("CB998A05-122C-4166-846A-933E4D7E3C86");
        public static readonly Guid PIN_CATEGORY_CAPTURE = new Guid("FB6C4281-0353-11D1-905F-0000C0CC16BA");
        public static readonly Guid PIN_CATEGORY_PREVIEW = new Guid("FB6C4282-0353-11D1-905F-0000C0CC16BA");
        public static readonly Guid PIN_CATEGORY_STILL = new Guid("FB6C428A-0353-11D1-905F-0000C0CC16BA");
        public static readonly Guid MEDIATYPE_Video = new Guid("73646976-0000-0010-8000-00AA00389B71");
        public static readonly Guid VideoInfo = new Guid("05589F80-C356-11CE-BF01-00AA0055595A");
        public static readonly Guid VideoInfo2 = new Guid("F72A76A0-EB0A-11D0-ACE4-0000C0CC16BA");
    }

    public static class IID
    {
        public static readonly Guid IFilterGraph2 = new Guid("36B73882-C2C8-11CF-8B46-00805F6CEF60");
        public static readonly Guid ICaptuGraphBuilder2 = new Guid("93E5A4E0-2D50-11D2-ABFA-00A0C9C6E38D");
        public static readonly Guid IBaseFilter = new Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770");
    }

    [Flags]
    public enum FileAccess : uint
    {
        GenericRead = 0x80000000,
        GenericWrite = 0x40000000
    }

    [Flags]
    public enum FileShare : uint
    {
        ShareNone = 0,
        ShareRead = 1,
        ShareWrite = 2
    }

    public enum PinDirection
    {
        Input,
        Output
    }

    public enum OABool
    {
        OAFalse = 0,
        OATrue = -1
    }

    [Flags]
    public enum VideoControlFlags
    {
        FlipHorizontal = 0x1,
        FlipVertical = 0x2,
        ExternalTriggerEnable = 0x4,
        Trigger = 0x8
    }

    public enum EventCode
    {
        Complete = 0x01,
        UserAbort = 0x02,
        ErrorAbort = 0x03
    }

    /// <summary>
    /// IMediaEventEx::SetNotifyFlags: 0 - сообщения графа идут, AM_MEDIAEVENT_NONOTIFY - нет
    /// </summary>
    public enum GraphEventNotify
    {
        Enable = 0,
        Disable = 1
    }

    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate void GrabberCallback(IntPtr pBuffer, int nLength);

    [StructLayout(LayoutKind.Sequential)]
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        [MarshalAs(UnmanagedType.Bool)] public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)] public bool temporalCompression;
        public int sampleSize;
        public Guid formatType;
        public IntPtr unkPtr;
        public int formatSize;
        public IntPtr formatPtr;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DsRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct BitmapInfoHeader
    {
        public int Size;
        public int Width;
        public int Height;
        public short Planes;
        public short BitCount;
        public int Compression;
        public int ImageSize;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VideoInfoHeader
    {
        public DsRect SrcRect;
        public DsRect TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct VideoInfoHeader2
    {
        public DsRect SrcRect;
        public DsRect TargetRect;
        public int BitRate;
        public int BitErrorRate;
        public long AvgTimePerFrame;
        public int InterlaceFlags;
        public int CopyProtectFlags;
        public int PictAspectRatioX;
        public int PictAspectRatioY;
        public int ControlFlags;
        public int Reserved2;
        public BitmapInfoHeader BmiHeader;
    }

    [ComImport, Guid("56A86895-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBaseFilter
    {
        [PreserveSig] int GetClassID(out Guid pClassID);
        [PreserveSig] int Stop();
        [PreserveSig] int Pause();
        [PreserveSig] int Run(long tStart);
        [PreserveSig] int GetState(int dwMilliSecsTimeout, out int filtState);
        [PreserveSig] int SetSyncSource(IntPtr pClock);
        [PreserveSig] int GetSyncSource(out IntPtr pClock);
        [PreserveSig] int EnumPins(out IEnumPins ppEnum);
        [PreserveSig] int FindPin([MarshalAs(UnmanagedType.LPWStr)] string Id, out IPin ppPin);
        [PreserveSig] int QueryFilterInfo(IntPtr pInfo);
        [PreserveSig] int JoinFilterGraph(IntPtr pGraph, [MarshalAs(UnmanagedType.LPWStr)] string pName);
        [PreserveSig] int QueryVendorInfo([MarshalAs(UnmanagedType.LPWStr)] out string pVendorInfo);
    }

    [ComImport, Guid("56A86891-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPin
    {
        [PreserveSig] int Connect(IPin pReceivePin, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int ReceiveConnection(IPin pReceivePin, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int Disconnect();
        [PreserveSig] int ConnectedTo(out IPin ppPin);
        [PreserveSig] int ConnectionMediaType([Out, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int QueryPinInfo(IntPtr pInfo);
        [PreserveSig] int QueryDirection(out PinDirection pPinDir);
        [PreserveSig] int QueryId([MarshalAs(UnmanagedType.LPWStr)] out string Id);
        [PreserveSig] int QueryAccept([In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int EnumMediaTypes(out IEnumMediaTypes ppEnum);
    }

    [ComImport, Guid("56A86893-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumFilters
    {
        [PreserveSig] int Next(int cFilters, out IBaseFilter ppFilter, out int pcFetched);
        [PreserveSig] int Skip(int cFilters);
        [PreserveSig] int Reset();
    }

    [ComImport, Guid("56A86892-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumPins
    {
        [PreserveSig] int Next(int cPins, out IPin ppPins, out int pcFetched);
        [PreserveSig] int Skip(int cPins);
        [PreserveSig] int Reset();
    }

    [ComImport, Guid("89C31040-846B-11CE-97D3-00AA0055595A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumMediaTypes
    {
        [PreserveSig] int Next(int cMediaTypes, out IntPtr ppMediaTypes, out int pcFetched);
        [PreserveSig] int Skip(int cMediaTypes);
        [PreserveSig] int Reset();
    }

    [ComImport, Guid("56A868A9-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGraphBuilder
    {
        [PreserveSig] int AddFilter(IBaseFilter pFilter, [MarshalAs(UnmanagedType.LPWStr)] string pName);
        [PreserveSig] int RemoveFilter(IBaseFilter pFilter);
        [PreserveSig] int EnumFilters(out IEnumFilters ppEnum);
        [PreserveSig] int FindFilterByName([MarshalAs(UnmanagedType.LPWStr)] string pName, out IBaseFilter ppFilter);
        [PreserveSig] int ConnectDirect(IPin ppinOut, IPin ppinIn, [In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int Reconnect(IPin ppin);
        [PreserveSig] int Disconnect(IPin ppin);
        [PreserveSig] int SetDefaultSyncSource();
        [PreserveSig] int Connect(IPin ppinOut, IPin ppinIn);
        [PreserveSig] int Render(IPin ppinOut);
        [PreserveSig] int RenderFile([MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFile, [MarshalAs(UnmanagedType.LPWStr)] string lpcwstrPlayList);
        [PreserveSig] int AddSourceFilter([MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFileName, [MarshalAs(UnmanagedType.LPWStr)] string lpcwstrFilterName, out IBaseFilter ppFilter);
        [PreserveSig] int SetLogFile(IntPtr hFile);
    }

    [ComImport, Guid("93E5A4E0-2D50-11D2-ABFA-00A0C9C6E38D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ICaptureGraphBuilder2
    {
        [PreserveSig] int SetFiltergraph(IGraphBuilder pfg);
        [PreserveSig] int GetFiltergraph(out IGraphBuilder ppfg);
        [PreserveSig] int SetOutputFileName([In, MarshalAs(UnmanagedType.LPStruct)] CGuid pType, [MarshalAs(UnmanagedType.LPWStr)] string lpstrFile, out IBaseFilter ppbf, out IntPtr ppSink);
        [PreserveSig] int FindInterface([In, MarshalAs(UnmanagedType.LPStruct)] CGuid pCategory, [In, MarshalAs(UnmanagedType.LPStruct)] CGuid pType, IBaseFilter pbf, ref Guid riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppint);
        [PreserveSig] int RenderStream([In, MarshalAs(UnmanagedType.LPStruct)] CGuid pCategory, [In, MarshalAs(UnmanagedType.LPStruct)] CGuid pType, [MarshalAs(UnmanagedType.IUnknown)] object pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
        [PreserveSig] int ControlStream([In, MarshalAs(UnmanagedType.LPStruct)] CGuid pCategory, [In, MarshalAs(UnmanagedType.LPStruct)] CGuid pType, IBaseFilter pFilter, IntPtr pstart, IntPtr pstop, short wStartCookie, short wStopCookie);
        [PreserveSig] int AllocCapFile([MarshalAs(UnmanagedType.LPWStr)] string lpstr, long dwlSize);
        [PreserveSig] int CopyCaptureFile([MarshalAs(UnmanagedType.LPWStr)] string lpwstrOld, [MarshalAs(UnmanagedType.LPWStr)] string lpwstrNew, int fAllowEscAbort, IntPtr pCallback);
        [PreserveSig] int FindPin([MarshalAs(UnmanagedType.IUnknown)] object pSource, PinDirection pindir, [In, MarshalAs(UnmanagedType.LPStruct)] CGuid pCategory, [In, MarshalAs(UnmanagedType.LPStruct)] CGuid pType, [MarshalAs(UnmanagedType.Bool)] bool fUnconnected, int num, out IPin ppPin);
    }

    [ComImport, Guid("C6E13340-30AC-11D0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMStreamConfig
    {
        [PreserveSig] int SetFormat([In, MarshalAs(UnmanagedType.LPStruct)] AMMediaType pmt);
        [PreserveSig] int GetFormat(out IntPtr pmt);
    }

    [ComImport, Guid("6A2E0670-28E4-11D0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMVideoControl
    {
        [PreserveSig] int GetCaps(IPin pPin, out int pCapsFlags);
        [PreserveSig] int SetMode(IPin pPin, uint Mode);
    }

    [ComImport, Guid("C6E13370-30AC-11D0-A18C-00A0C9118956"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAMCameraControl
    {
    }

    [ComImport, Guid("56A868B1-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaControl
    {
        [PreserveSig] int Run();
        [PreserveSig] int Pause();
        [PreserveSig] int Stop();
        [PreserveSig] int GetState(int msTimeout, out int pfs);
        [PreserveSig] int RenderFile([MarshalAs(UnmanagedType.BStr)] string strFilename);
        [PreserveSig] int AddSourceFilter([MarshalAs(UnmanagedType.BStr)] string strFilename, [MarshalAs(UnmanagedType.IDispatch)] out object ppUnk);
        [PreserveSig] int get_FilterCollection([MarshalAs(UnmanagedType.IDispatch)] out object ppUnk);
        [PreserveSig] int get_RegFilterCollection([MarshalAs(UnmanagedType.IDispatch)] out object ppUnk);
        [PreserveSig] int StopWhenReady();
    }

    [ComImport, Guid("56A868B4-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IVideoWindow
    {
        [PreserveSig] int put_Caption([MarshalAs(UnmanagedType.BStr)] string caption);
        [PreserveSig] int get_Caption([MarshalAs(UnmanagedType.BStr)] out string caption);
        [PreserveSig] int put_WindowStyle(int windowStyle);
        [PreserveSig] int get_WindowStyle(out int windowStyle);
        [PreserveSig] int put_WindowStyleEx(int windowStyleEx);
        [PreserveSig] int get_WindowStyleEx(out int windowStyleEx);
        [PreserveSig] int put_AutoShow(OABool autoShow);
        [PreserveSig] int get_AutoShow(out OABool autoShow);
        [PreserveSig] int put_WindowState(int windowState);
        [PreserveSig] int get_WindowState(out int windowState);
        [PreserveSig] int put_BackgroundPalette(OABool backgroundPalette);
        [PreserveSig] int get_BackgroundPalette(out OABool backgroundPalette);
        [PreserveSig] int put_Visible(OABool visible);
        [PreserveSig] int get_Visible(out OABool visible);
        [PreserveSig] int put_Left(int left);
        [PreserveSig] int get_Left(out int left);
        [PreserveSig] int put_Width(int width);
        [PreserveSig] int get_Width(out int width);
        [PreserveSig] int put_Top(int top);
        [PreserveSig] int get_Top(out int top);
        [PreserveSig] int put_Height(int height);
        [PreserveSig] int get_Height(out int height);
        [PreserveSig] int put_Owner(IntPtr owner);
    }

    [ComImport, Guid("56A868C0-0AD4-11CE-B03A-0020AF0BA770"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IMediaEventEx
    {
        [PreserveSig] int GetEventHandle(out IntPtr hEvent);
        [PreserveSig] int GetEvent(out EventCode lEventCode, out int lParam1, out int lParam2, int msTimeout);
        [PreserveSig] int WaitForCompletion(int msTimeout, out EventCode pEvCode);
        [PreserveSig] int CancelDefaultHandling(EventCode lEvCode);
        [PreserveSig] int RestoreDefaultHandling(EventCode lEvCode);
        [PreserveSig] int FreeEventParams(EventCode lEvCode, int lParam1, int lParam2);
        [PreserveSig] int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
        [PreserveSig] int SetNotifyFlags(GraphEventNotify lNoNotifyFlags);
    }

    /// <summary>
    /// Интерфейс фильтра SampleGrabberFilter.dll: кадр отдаётся обратному вызову (GrabberCallback).
    /// IID временный (см. CLSID.SampleGrabber)
    /// </summary>
    [ComImport, Guid("5F7A2C3E-8B1D-4E6A-9F02-7C4D3B2A1E90"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISampleGrabber
    {
        [PreserveSig] int RegisterCallback(IntPtr pCallback);
    }

    [ComImport, Guid("3127CA40-446E-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IErrorLog
    {
    }

    [ComImport, Guid("55272A00-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPropertyBag
    {
        [PreserveSig] int Read([MarshalAs(UnmanagedType.LPWStr)] string pszPropName, out object pVar, IErrorLog pErrorLog);
        [PreserveSig] int Write([MarshalAs(UnmanagedType.LPWStr)] string pszPropName, ref object pVar);
    }

    [ComImport, Guid("37D84F60-42CB-11CE-8135-00AA004BB851"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IPersistPropertyBag
    {
        [PreserveSig] int GetClassID(out Guid pClassID);
        [PreserveSig] int InitNew();
        [PreserveSig] int Load(IPropertyBag pPropBag, [MarshalAs(UnmanagedType.IUnknown)] object pErrorLog);
    }

    /// <summary>
    /// Набор свойств, который фильтр захвата читает при загрузке (имя камеры VCapName)
    /// </summary>
    [ComVisible(true)]
    public class CPropertyBag : IPropertyBag
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public int Read(string pszPropName, out object pVar, IErrorLog pErrorLog)
        {
            return _values.TryGetValue(pszPropName, out pVar) ? 0 : E_FAIL;
        }

        public int Write(string pszPropName, ref object pVar)
        {
            _values[pszPropName] = pVar;
            return 0;
        }
    }

    public static class ColorSpaceConverter
    {
        /// <summary>
        /// Кадр RGB565 (2 байта на точку, младший байт первым) в 24 бита на точку в порядке байтов Format24bppRgb (синий, зелёный, красный)
        /// </summary>
        public static byte[] ConvertFromRGB565(byte[] source, int width, int height)
        {
            byte[] result = new byte[width * height * 3];
            for (int i = 0, j = 0; i < width * height && i * 2 + 1 < source.Length; i++, j += 3)
            {
                int v = source[i * 2] | (source[i * 2 + 1] << 8);
                int r = (v >> 11) & 0x1F;
                int g = (v >> 5) & 0x3F;
                int b = v & 0x1F;
                result[j] = (byte)((b << 3) | (b >> 2));
                result[j + 1] = (byte)((g << 2) | (g >> 4));
                result[j + 2] = (byte)((r << 3) | (r >> 2));
            }
            return result;
        }
    }
}
