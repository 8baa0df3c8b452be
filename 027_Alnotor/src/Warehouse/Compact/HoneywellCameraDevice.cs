/*
 * Drives a device camera through a DirectShow filter graph. TurnOn builds a graph in which the
 * capture filter's preview pin feeds a video renderer shown inside a caller's control and its
 * still pin feeds a sample grabber; TurnOff or Dispose tears it down. A shutter key release, or a
 * direct MakePhoto call, puts the still pin in trigger mode. It then blocks until the grabber
 * callback OnFrame turns the native frame into a rotated 24-bit bitmap and signals an event. A
 * flash icon and key handlers toggle flash mode, and the flash is switched through device I/O
 * control calls around each shot. The constructor must run first: it initialises COM, registers
 * the grabber filter and finds the camera's device name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Drawing.Imaging;

namespace Alnotor.Warehouse.Compact
{
	public class HoneywellCameraDevice : CameraDevice, IDisposable
	{
		/// <summary>
		/// Target of graph event notifications through a registered window message; TurnOn creates
		/// it only when a media event interface is present.
		/// </summary>
		private GraphEventWindow _graphEventWindow;
		private int	_nMessage;

		private PictureBox _picFlash;
        private Image flashonImage;
        private Image flashoffImage;

        /// <summary>
        /// Auto-reset event that OnFrame sets after storing _picture and that MakePhoto waits on;
        /// each successful wait consumes the signal.
        /// </summary>
        private System.Threading.AutoResetEvent _eventPicture = new System.Threading.AutoResetEvent(false);

        /// <summary>
        /// Pin category and major type GUIDs passed to FindPin and RenderStream to select the
        /// capture filter's preview and still outputs.
        /// </summary>
        static private readonly CGuid _guidPinCategoryPreview	= new CGuid(CLSID.PIN_CATEGORY_PREVIEW);
		static private readonly CGuid _guidPinCategoryCapture	= new CGuid(CLSID.PIN_CATEGORY_CAPTURE);
		static private readonly CGuid _guidPinCategoryStill		= new CGuid(CLSID.PIN_CATEGORY_STILL);
		static private readonly CGuid _guidMediaTypeVideo		= new CGuid(CLSID.MEDIATYPE_Video);

		/// <summary>
		/// Re-entrancy guard: set while MakePhoto waits for a frame, so a second shot request
		/// returns null instead of triggering again.
		/// </summary>
		private bool				_fShooting;
		/// <summary>
		/// Set only at the end of a complete TurnOn and cleared at the end of TurnOff; the key and
		/// click handlers ignore input while it is false.
		/// </summary>
		private bool				_fTurnedOn;
		private IGraphBuilder		_graph;
		private ICaptureGraphBuilder2	_capture;

		private IBaseFilter			_videoFilter;
		private IBaseFilter			_rendererFilter;
		private IBaseFilter			_grabberFilter;
		
		private IVideoWindow		_videoWindow;
		private IAMVideoControl		_videoControl;
		private IMediaControl		_mediaControl;
		private IAMCameraControl	_cameraControl;
		private ISampleGrabber		_grabber;
		private IMediaEventEx		_mediaEvent;

		/// <summary>
		/// Format of the still pin, read just before each trigger; OnFrame takes the frame size
		/// from it and then frees its format block.
		/// </summary>
		private AMMediaType			_mediaTypeStill;
        private Picture _picture;

		/// <summary>
		/// Device name found by FindFirstDevice in the constructor, written into the property bag
		/// as VCapName before the capture filter loads it.
		/// </summary>
		private object				_objCameraName;
		/// <summary>
		/// Kept in a field because native code holds only a function pointer to it. Without a
		/// managed reference the garbage collector could reclaim the delegate while the grabber
		/// still calls it.
		/// </summary>
		private GrabberCallback		_grabberCallback;
		/// <summary>
		/// Handle of the log file opened in TurnOn; zero means none is open, and TurnOff closes it
		/// and resets it to zero.
		/// </summary>
		private IntPtr				_hLog = IntPtr.Zero;

		/// <summary>
		/// Register and unregister the COM server of the grabber filter DLL; the constructor
		/// registers it before any graph is built and Dispose unregisters it.
		/// </summary>
		[DllImport("SampleGrabberFilter.dll", EntryPoint="DllRegisterServer", PreserveSig=false)]
		private static extern int DllRegisterServer();
		[DllImport("SampleGrabberFilter.dll", EntryPoint="DllUnregisterServer", PreserveSig=false)]
		private static extern int DllUnregisterServer();

        public override bool IsTurnedOn
        {
            get { return _fTurnedOn; }
        }

		/// <summary>
		/// Loads the flash on/off icons from embedded resources, initialises COM for the
		/// multithreaded model, registers the grabber filter and locates the camera by its device
		/// class GUID. Throws when registration fails or no matching device is found.
		/// </summary>
		public HoneywellCameraDevice()
		{
            flashoffImage = new Bitmap(typeof(HoneywellCameraDevice).Assembly.GetManifestResourceStream(
                "Alnotor.Compact.Core.Honeywell.Dolphin._60s.Images.flashoff.png"));
            flashonImage = new Bitmap(typeof(HoneywellCameraDevice).Assembly.GetManifestResourceStream(
                "Alnotor.Compact.Core.Honeywell.Dolphin._60s.Images.flashon.png"));

            NativeMethods.CoInitializeEx(IntPtr.Zero, NativeMethods.CoInit.MultiThreaded);

			int hr					= DllRegisterServer();
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			// FindFirstDevice takes the search GUID through a pointer, so the GUID is marshalled
			// into unmanaged memory that is freed on both outcomes of the search.
			IntPtr lpData			= Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Guid)));
			if (lpData == IntPtr.Zero)
				throw new OutOfMemoryException();

			Marshal.StructureToPtr(CLSID.Camera, lpData, false);
			
			NativeMethods.DEVMGR_DEVICE_INFORMATION devInfo = new NativeMethods.DEVMGR_DEVICE_INFORMATION();

			// FindFirstDevice expects the size field to be set before it fills in the structure.
			devInfo.dwSize			= (uint)Marshal.SizeOf(devInfo);
            
			IntPtr hFindHandle		= NativeMethods.FindFirstDevice(NativeMethods.DeviceSearchType.ByGuid, lpData, ref devInfo);
			// Both a null handle and INVALID_HANDLE_VALUE (-1) count as failure. The last error is
			// read before FreeHGlobal runs, so it still describes the search.
			if (hFindHandle == IntPtr.Zero || hFindHandle == new IntPtr(-1))
			{
				int nError			= NativeMethods.GetLastError();
				Marshal.FreeHGlobal(lpData);
			    throw new Exception("FindFirstDevice error: " + nError);
			}

			// Only the first match is used: the search handle is closed right away and just the
			// legacy name is kept.
			NativeMethods.FindClose(hFindHandle);
			Marshal.FreeHGlobal(lpData);

            this._objCameraName = devInfo.szLegacyName;
		}

		/// <summary>
		/// Collects all filters first and then removes them one by one, so the enumerator is
		/// already released when the graph changes. The first failing RemoveFilter throws and
		/// leaves the remaining filters in the graph. When no graph exists, EnumFilters returns an
		/// empty list and nothing happens.
		/// </summary>
		private void RemoveFilters()
		{
			List<IBaseFilter> filters = EnumFilters();
			foreach(IBaseFilter filter in filters)
			{
				int hr = _graph.RemoveFilter(filter);
				if (hr != 0)
					throw new COMException("_graph.RemoveFilter", hr);

			}//foreach
	
		}//RemoveFilters

		/// <summary>
		/// Applies a format through the pin's IAMStreamConfig and returns the HRESULT unchanged
		/// instead of throwing, leaving error handling to the caller.
		/// </summary>
		private int SetMediaType(IPin pin, AMMediaType mediaType)
		{
			IAMStreamConfig streamConfig = (IAMStreamConfig)pin;
			int hr = streamConfig.SetFormat(mediaType);
			Marshal.ReleaseComObject(streamConfig);
			return hr;
		}

		/// <summary>
		/// Grabber callback for a still frame. It copies the native buffer and converts it from
		/// RGB565 to 3 bytes per pixel, using the size stored in _mediaTypeStill. It then flips the
		/// rows, transposes the image and flips again, which turns the picture a quarter turn
		/// counter-clockwise and swaps width and height. The result becomes _picture, and the event
		/// releases MakePhoto.
		/// </summary>
		private void OnFrame(IntPtr pBuffer, int nLength)
		{
			int nWidth, nHeight, nBPP;
			byte[] b = new byte[nLength];

			Marshal.Copy(pBuffer, b, 0, b.Length);

			object objData	= GetMediaTypeInfo(_mediaTypeStill, out nWidth, out nHeight, out nBPP);
			// The format block is freed right after the size is read. MakePhoto reads a fresh
			// media type before each trigger, and FreeMediaType zeroes the fields, so a later call
			// on the same object does nothing.
			FreeMediaType(_mediaTypeStill);

			byte[] bResult	= ColorSpaceConverter.ConvertFromRGB565(b, nWidth, nHeight);

			// Each converted pixel takes 3 bytes, so a 4 x 2 frame has a 12-byte stride and 24
			// bytes in all.
			int nStride = nWidth * 3;
			//Перевернем изображение
			int nOffset	= (nHeight - 1) * nStride;
			int nPosition = 0;

			byte[] bTemp	= new Byte[bResult.Length];
			// Copies rows from last to first. In the 4 x 2 example the first pass copies bytes
			// 12..23 to 0..11 and the second copies 0..11 to 12..23, flipping the image
			// vertically.
			for(int y = 0; y < nHeight; y++)
			{
				Array.Copy(bResult, nOffset, bTemp, nPosition, nStride);
				nOffset -= nStride;
				nPosition += nStride;
			}//for

			byte[]	bConvert	= new byte[bTemp.Length];

			// Transposes the image: pixel (x, y), read with stride nWidth*3, is written to row x,
			// column y of a buffer whose stride is nHeight*3, because SetRGB's x parameter
			// receives y. In the 4 x 2 example, pixel (3, 0) at offset 9 lands at offset 3*6 + 0 =
			// 18.
			for(int y = 0; y < nHeight; y++)
				for(int x = 0; x < nWidth; x++)
				{
					byte r;
					byte g;
					byte b1;

					GetRGB(bTemp, x, y, nWidth * 3, out r, out g, out b1);
					SetRGB(bConvert, y, x, nHeight * 3, r, g, b1);
				}//for

			// Swaps the dimensions to match the transposed buffer: the 4 x 2 frame becomes 2 wide
			// and 4 high.
			int nTemp = nWidth;
			nWidth = nHeight;
			nHeight = nTemp;

			nStride = nWidth * 3;
			//Перевернем изображение
			nOffset	= (nHeight - 1) * nStride;
			nPosition = 0;

			byte[] bTemp1	= new Byte[bConvert.Length];
			// Flipping the transposed image completes the quarter turn. With the swapped sizes the
			// stride is now 6 bytes and the loop runs over 4 rows, so rows A B C D / E F G H end
			// up as D H / C G / B F / A E.
			for(int y = 0; y < nHeight; y++)
			{
				Array.Copy(bConvert, nOffset, bTemp1, nPosition, nStride);
				nOffset -= nStride;
				nPosition += nStride;
			}//for
			
			Rectangle rect					= new Rectangle(0, 0, nWidth, nHeight);
			Bitmap bmp						= new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

			// LockBits gives write access to the bitmap's pixel memory. The rotated bytes are
			// copied in one block from Scan0, and UnlockBits commits them before the bitmap is
			// wrapped.
			System.Drawing.Imaging.BitmapData bmpData		= bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

			//Копируем наше изображение
			Marshal.Copy(bTemp1, 0, bmpData.Scan0, bTemp1.Length);
			bmp.UnlockBits(bmpData);
			// _picture must be assigned before the event is set, because MakePhoto returns it as
			// soon as its wait succeeds.
			_picture	= new Picture(bmp);
			_eventPicture.Set();
		}
        
		/// <summary>
		/// Reads the 3 bytes of pixel (x, y) from a packed 3-byte-per-pixel buffer; for x = 2, y =
		/// 1 and a 12-byte stride the offset is 1*12 + 2*3 = 18.
		/// </summary>
		private void GetRGB(byte[] bBuffer, int x, int y, int nStride, out byte r, out byte g, out byte b)
		{
			int nOffset		= y * nStride + x * 3;
			r				= bBuffer[nOffset];
			g				= bBuffer[nOffset + 1];
			b				= bBuffer[nOffset + 2];

		}//GetRGB

		/// <summary>
		/// Writes a pixel with the same offset rule as GetRGB; OnFrame passes the coordinates
		/// swapped to transpose the image.
		/// </summary>
		private void SetRGB(byte[] bufferBytes, int x, int y, int nStride, byte r, byte g, byte b)
		{
			int nOffset		= y * nStride + x * 3;
			bufferBytes[nOffset] = r;
			bufferBytes[nOffset + 1] = g;
			bufferBytes[nOffset + 2] = b;
		}//SetRGB

        /// <summary>
        /// Returns null when the pin is null or has no IAMStreamConfig; otherwise returns the
        /// format the pin is currently set to. GetFormat allocates the structure with the COM
        /// allocator, and only that outer block is freed here. The managed copy still points at the
        /// format block, which FreeMediaType releases later.
        /// </summary>
        private AMMediaType GetCurrentMediaType(IPin pin)
		{
			AMMediaType mediaType = null;
			if ( pin == null)
				return mediaType;

			if (!(pin is IAMStreamConfig))
				return mediaType;

			IAMStreamConfig streamConfig = (IAMStreamConfig) pin;
			if (streamConfig == null)
				return mediaType;
			
			IntPtr lpData;
			int hr	= streamConfig.GetFormat(out lpData);
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);
			
			mediaType		= (AMMediaType)Marshal.PtrToStructure(lpData, typeof(AMMediaType));
			Marshal.FreeCoTaskMem(lpData);
			return mediaType;
		}//GetCurrentMediaType
        
		/// <summary>
		/// Returns the filters the graph's enumerator yields, or an empty list when there is no
		/// graph. Next returns 0 while it fetches a filter and non-zero at the end, which stops the
		/// loop. The enumerator is released here, but the filter references pass to the caller.
		/// </summary>
		private List<IBaseFilter> EnumFilters()
		{
			List<IBaseFilter> filters = new List<IBaseFilter>();
			if (_graph == null)
				return filters;

			IEnumFilters enumFilters;
			int hr	= _graph.EnumFilters(out enumFilters);
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			hr = enumFilters.Reset();
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			IBaseFilter filter;
			while ((hr = enumFilters.Next(1, out filter, out int fetched)) == 0)
			    filters.Add(filter);

			Marshal.ReleaseComObject(enumFilters);
			return filters;
		}//EnumFilters

        /// <summary>
        /// Same enumeration pattern as EnumFilters, applied to the pins of one filter; the pin
        /// references pass to the caller.
        /// </summary>
        private List<IPin> EnumPins(IBaseFilter filter)
		{
			List<IPin> pins = new List<IPin>();
			IEnumPins enumPins;
			int hr	= filter.EnumPins(out enumPins );
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			hr = enumPins.Reset();
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			IPin pin;
			while ((hr = enumPins.Next(1, out pin, out int fetched)) == 0)
			    pins.Add(pin);

			Marshal.ReleaseComObject(enumPins );
			return pins;
		}//EnumPins
        
		/// <summary>
		/// Lists a pin's media types, or an empty list for a null pin. Each native structure
		/// returned by Next is copied into a managed one whose format pointer still refers to
		/// native memory.
		/// </summary>
		private List<AMMediaType> EnumMediaTypes(IPin pin)
		{
			List<AMMediaType> enumMediatypes = new List<AMMediaType>();
			if (pin == null)
				return enumMediatypes;

			IEnumMediaTypes enumMediaTypes;
			int hr	= pin.EnumMediaTypes(out enumMediaTypes);
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			hr = enumMediaTypes.Reset();
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			while ((hr = enumMediaTypes.Next(1, out IntPtr mt, out int fetched)) == 0)
			{
				AMMediaType mediatype	=  (AMMediaType)Marshal.PtrToStructure(mt, typeof(AMMediaType));
				enumMediatypes.Add(mediatype);
            }
			Marshal.ReleaseComObject(enumMediaTypes);
			return enumMediatypes;
		}//EnumMediaTypes
        
		/// <summary>
		/// Reads width, height and bit depth from the format block for the two video header kinds
		/// it recognises, and returns the header structure. Any other format type yields zeros and
		/// null. Height is made positive because a negative bitmap height only marks a top-down
		/// image, so -480 becomes 480.
		/// </summary>
		private object GetMediaTypeInfo(AMMediaType mediaType, out int nWidth, out int nHeight, out int nBPP)
		{
			object objData = null;
			if (mediaType.formatType == CLSID.VideoInfo)
			{
				VideoInfoHeader vih	= (VideoInfoHeader)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader));

				nWidth  = vih.BmiHeader.Width;
				nHeight = vih.BmiHeader.Height;

				if (nHeight < 0)
					nHeight = nHeight*-1;

				nBPP    = vih.BmiHeader.BitCount;

				return vih;
			
			}//if

			if (mediaType.formatType == CLSID.VideoInfo2)
			{
				VideoInfoHeader2 vih2	= (VideoInfoHeader2)Marshal.PtrToStructure(mediaType.formatPtr, typeof(VideoInfoHeader2));

				nWidth  = vih2.BmiHeader.Width;
				nHeight = vih2.BmiHeader.Height;
				if (nHeight < 0)
					nHeight = nHeight*-1;

				nBPP    = vih2.BmiHeader.BitCount;

				return vih2;
			
			}//if

			nWidth  = 0;
			nHeight = 0;
			nBPP    = 0;

			return objData;
		}//GetMediaTypeInfo

        /// <summary>
        /// Creates an in-process COM object and throws for any failing HRESULT, so callers cast the
        /// result without checking it.
        /// </summary>
        private object CreateInstance(Guid guidCLSID, Guid guidIID)
		{
			object objComObject = null;
		    
			int hr				= NativeMethods.CoCreateInstance(ref guidCLSID, IntPtr.Zero, 1/*CLSCTX.CLSCTX_INPROC_SERVER*/, ref guidIID, out objComObject);
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			return objComObject;
		}//CreateInstance
                
		/// <summary>
		/// Frees the format block and releases the optional IUnknown held by a media type, zeroing
		/// each field afterwards. A repeated call or a null argument therefore does nothing, and
		/// the managed object itself stays usable.
		/// </summary>
		private void FreeMediaType(AMMediaType mediaType)
		{
			if (mediaType != null)
			{
				if (mediaType.formatSize != 0)
				{
					Marshal.FreeCoTaskMem(mediaType.formatPtr);
					mediaType.formatSize = 0;
					mediaType.formatPtr = IntPtr.Zero;
				}//if
		        
				if (mediaType.unkPtr != IntPtr.Zero)
				{
					Marshal.Release(mediaType.unkPtr);
					mediaType.unkPtr = IntPtr.Zero;
				}//if
			}//if
		}//FreeMediaType
        
		/// <summary>
		/// Ignored while the camera is off; otherwise it flips the stored flash mode, passes it to
		/// SetFlashState and shows the matching icon. The key handlers call it directly with a null
		/// sender.
		/// </summary>
		private void _picFlash_Click(object sender, EventArgs e)
		{
			if (!_fTurnedOn)
				return;

			_fFlashState = !_fFlashState;
			SetFlashState(_fFlashState);

			if (_fFlashState)
				_picFlash.Image = flashonImage;
			else
				_picFlash.Image = flashoffImage;
		}//_picFlash_Click

        /// <summary>
        /// Takes one still picture and returns it. It returns null when a shot is already in
        /// progress, when no frame arrives within 60 seconds, or when any step throws, in which
        /// case the exception is logged. The still pin's format is read first so OnFrame knows the
        /// frame size, and Trigger mode then requests the still. The preview window is hidden and
        /// detached before the wait and is not shown again here.
        /// </summary>
        public override Picture MakePhoto()
		{
			if (_fShooting)
				return null;

			_fShooting = true;

            try
			{
				if (_videoControl == null)
					throw new ArgumentNullException("_videoControl");

				//Создаем пин для позитивного потока данных. видео с PIN_CATEGORY_STILL, 
				int hr			= _capture.FindPin(_videoFilter, PinDirection.Output, _guidPinCategoryStill, _guidMediaTypeVideo, false, 0, out IPin pinStill);

				if (hr != 0)
					Marshal.ThrowExceptionForHR(hr);

				if (pinStill == null)
					throw new ArgumentNullException("MakePhoto::pinStill");

				_mediaTypeStill	= GetCurrentMediaType(pinStill);

				hr				= _videoControl.SetMode(pinStill, (uint)VideoControlFlags.Trigger);
				if (hr != 0)
					throw new COMException("_videoControl.SetMode(pinStill, (uint)VideoControlFlags.Trigger)", hr);

				hr				= _videoWindow.put_Visible(OABool.OAFalse);
				if (hr != 0)
					throw new COMException("_videoWindow.put_Visible(-1)", hr);
									   
				hr				= _videoWindow.put_Owner(IntPtr.Zero);
				if (hr != 0)
					throw new COMException("_videoWindow.put_Owner(IntPtr.Zero)", hr);

				// OnFrame stores _picture before signalling, so a successful wait returns that
				// frame. On timeout null is returned, and finally still clears _fShooting.
				if (this._eventPicture.WaitOne(60000, false))	//60 s
					return _picture;
                
                return null;
			}
			catch (Exception ex)
			{
				Log.Write("MakePhoto", ex);
                return null;
			}
			finally
			{
				_fShooting = false;
			}
		}//MakePhoto

		/// <summary>
		/// Builds and starts the camera graph and shows its preview in previewBox; does nothing
		/// when the camera is already on. The scanner module is stopped first and restarted by
		/// TurnOff. _fTurnedOn is set only after every step succeeds, so an exception leaves it
		/// false with the objects created so far still in the fields, which Dispose then releases.
		/// </summary>
		public override void TurnOn(Control previewBox)
		{
			if (_fTurnedOn)
				return;

			CommonDevice.Current.Scanner.StopScannerModule();

			_graph			= (IGraphBuilder)CreateInstance(CLSID.FilterGraph, IID.IFilterGraph2);
			_capture		= (ICaptureGraphBuilder2)CreateInstance(CLSID.CaptureGraphBuilder, IID.ICaptuGraphBuilder2);

			_videoFilter	= (IBaseFilter)CreateInstance(CLSID.VideoCapture, IID.IBaseFilter);
			_grabberFilter	= (IBaseFilter)CreateInstance(CLSID.SampleGrabber, IID.IBaseFilter);
			_rendererFilter	= (IBaseFilter)CreateInstance(CLSID.VideoRenderer, IID.IBaseFilter);

			// Optional interfaces are obtained by type tests, so a filter that lacks one leaves
			// the matching field null.
			if (_graph is IMediaControl)
				_mediaControl	= (IMediaControl)_graph;

			if (_videoFilter is IAMVideoControl)
				_videoControl	= (IAMVideoControl)_videoFilter;

			if (_videoFilter is IAMCameraControl)
				_cameraControl	= (IAMCameraControl)_videoFilter;

			if (_rendererFilter is IVideoWindow)
				_videoWindow	= (IVideoWindow)_rendererFilter;

			if (_grabberFilter is ISampleGrabber)
				_grabber		= (ISampleGrabber)_grabberFilter;

			int hr;

			// The log file is recreated on each TurnOn. Failing to open it is only logged, while a
			// failing SetLogFile aborts TurnOn.
			IntPtr hLog	= NativeMethods.CreateFile(@"\dshow.log", 
				(uint)FileAccess.GenericWrite,
				(uint)FileShare.ShareRead,
				IntPtr.Zero,
				(uint)NativeMethods.CreationDisposition.CreateAlways,
				0,
				IntPtr.Zero);
			
			if (NativeMethods.IsInvalidHandle(hLog))
				Log.Write("Can' create directshow log file");
			else
			{
				_hLog	= hLog;
				hr		= _graph.SetLogFile(hLog);
				if (hr != 0)
					throw new COMException("_graph.SetLogFile", hr);
			}//if

			// The capture builder is attached to the graph before the filters are added, so its
			// later RenderStream calls connect pins within this graph.
			hr			= _capture.SetFiltergraph(_graph);
			if (hr != 0)
				throw new COMException("_capture.SetFiltergraph", hr);

			hr			= _graph.AddFilter(_videoFilter, "Video Capture");
			if (hr != 0)
				throw new COMException("_graph.AddFilter(Video Capture)", hr);

			hr			= _graph.AddFilter(_rendererFilter, "Preview Renderer");
			if (hr != 0)
				throw new COMException("_graph.AddFilter(Preview Renderer)", hr);

			hr			= _graph.AddFilter(_grabberFilter, "Sample Grabber");
			if (hr != 0)
				throw new COMException("_graph.AddFilter(Sample Grabber)", hr);

			// Registers OnFrame with the grabber through a raw function pointer; still frames that
			// reach the grabber are delivered to OnFrame.
			_grabberCallback	= new GrabberCallback(OnFrame);
			IntPtr pCallback	= Marshal.GetFunctionPointerForDelegate(_grabberCallback);
			if (pCallback == IntPtr.Zero)
				throw new Exception("GetFunctionPointerForDelegate");

			hr					= _grabber.RegisterCallback(pCallback);
			if (hr != 0)
				throw new COMException("_grabber.RegisterCallback", hr);

			// Graph events are routed through a registered message to a message-only window, which
			// drains them.
			if (_mediaEvent != null)
			{
				int nMessage		= (int)NativeMethods.RegisterWindowMessage("GRAPH_EVENT");
				_graphEventWindow	= new GraphEventWindow(_mediaEvent, nMessage);
				hr					= _mediaEvent.SetNotifyWindow(_graphEventWindow.Hwnd, nMessage, IntPtr.Zero);

				if (hr != 0)
					throw new COMException("_mediaEvent.SetNotifyWindow", hr);

				hr					= _mediaEvent.SetNotifyFlags(GraphEventNotify.Enable);
				if (hr != 0)
					throw new COMException("_mediaEvent.SetNotifyFlags", hr);
			}//if

			// The capture filter loads the device name from a property bag under VCapName. This
			// happens before RenderStream, so the pins are connected with the name already loaded.
			CPropertyBag propBag	= new CPropertyBag();
			
			hr				= propBag.Write("VCapName", ref _objCameraName);
			if (hr != 0) 
				throw new COMException("pbCapName.Write", hr);

			IPersistPropertyBag persistPropBag	= (IPersistPropertyBag)_videoFilter;
			hr				= persistPropBag.Load(propBag, null);

			if (hr != 0)
				throw new COMException("propBag.Load", hr);

			// Two branches: the preview pin is rendered to the video renderer and the still pin to
			// the sample grabber. Passing null for the intermediate filter lets the builder choose
			// any filters needed between them.
			hr				= _capture.RenderStream(_guidPinCategoryPreview, _guidMediaTypeVideo, _videoFilter, null, _rendererFilter);
			if (hr != 0)
				throw new COMException("_capture.RenderStream(_guidPinCategoryPreview, _guidMediaTypeVideo, _videoFilter, null, _rendererFilter)", hr);

			hr				= _capture.RenderStream(_guidPinCategoryStill, _guidMediaTypeVideo, _videoFilter, null,  _grabberFilter);
			if (hr != 0)
				throw new COMException("_capture.RenderStream(_guidPinCategoryStill, _guidMediaTypeVideo, _videoFilter, null, _grabberFilter)", hr);
            
			hr				= _mediaControl.Run();
			if (hr != 0)
				Marshal.ThrowExceptionForHR(hr);

			// The renderer window becomes a child of previewBox with clipped children; this is
			// skipped when the renderer exposes no IVideoWindow.
			if (_videoWindow != null)
			{
				const int WS_CHILD			= 0x40000000;
				const int WS_CLIPCHILDREN	= 0x02000000;

				hr			= _videoWindow.put_Owner(previewBox.Handle);
				if (hr != 0)
					Marshal.ThrowExceptionForHR(hr);

				hr			= _videoWindow.put_WindowStyle(WS_CHILD | WS_CLIPCHILDREN);
				if (hr != 0)
					Marshal.ThrowExceptionForHR(hr);

				hr			= _videoWindow.put_Visible(OABool.OATrue);
				if (hr != 0)
					Marshal.ThrowExceptionForHR(hr);
			}//if

			// Flash control
			if (_picFlash == null)
			{
				_picFlash = new PictureBox();
                _picFlash.Size = new Size(32, 32);
                _picFlash.SizeMode = PictureBoxSizeMode.StretchImage;
			}

			if (_fFlashState)
				_picFlash.Image = flashonImage;
			else
				_picFlash.Image = flashoffImage;

			// The Click handler is attached on each TurnOn and detached in TurnOff, so the icon,
			// created once and reused, has one handler per on/off cycle.
			_picFlash.Click += new EventHandler(_picFlash_Click);

			// The icon is shown on the current form only when that form is an ActionForm.
			ActionForm af	= Alnotor.CompactForms.FormStack.Current as ActionForm;

			if (af != null)
				af.AddControlPic(_picFlash);

			// Hooks global key events so the handlers below see the shutter, flash and cancel
			// keys; TurnOff unhooks them.
			Alnotor.CompactForms.FormControl.GlobalKeyDown += FormControl_GlobalKeyDown;
			Alnotor.CompactForms.FormControl.GlobalKeyUp += FormControl_GlobalKeyUp;

			_fTurnedOn = true;
        }

		/// <summary>
		/// Reverses TurnOn when the camera is on. It unhooks the keys, hides and detaches the
		/// preview, stops the graph, and removes and releases the graph objects. It then closes the
		/// log, removes the flash icon and restarts the scanner. An exception from the window calls
		/// propagates and leaves _fTurnedOn true.
		/// </summary>
		public override void TurnOff()
		{
		   if (!_fTurnedOn)
				return;

			Alnotor.CompactForms.FormControl.GlobalKeyDown -= FormControl_GlobalKeyDown;
			Alnotor.CompactForms.FormControl.GlobalKeyUp -= FormControl_GlobalKeyUp;

			if (_videoWindow != null)
			{
				int hr			= _videoWindow.put_Visible(OABool.OAFalse);
				if (hr != 0)
					Marshal.ThrowExceptionForHR(hr);

				hr				= _videoWindow.put_Owner(IntPtr.Zero);
				if (hr != 0)
					Marshal.ThrowExceptionForHR(hr);
			}//if
	        
			if (_mediaControl != null)
				_mediaControl.StopWhenReady();

			// Filters are removed while the graph is still referenced; ReleaseGraph then drops
			// every interface and nulls the fields.
			RemoveFilters();
			ReleaseGraph();

			if (_hLog != IntPtr.Zero)
			{
				NativeMethods.CloseHandle(_hLog);
				_hLog		= IntPtr.Zero;
			}//if

			if (_picFlash != null)
			{
				_picFlash.Click -= _picFlash_Click;

				ActionForm af	= Alnotor.CompactForms.FormStack.Current as ActionForm;
				if (af != null)
				{
					af.RemoveControlPic(_picFlash);
				}
				else
				{
					// Without an ActionForm, the icon is simply detached from whatever parent it
					// has.
					_picFlash.Parent = null;
				}
			}//if

			CommonDevice.Current.Scanner.StartScannerModule();

			_fTurnedOn = false;
		}//TurnOff

		/// <summary>
		/// Message-only window that serves as the notification target for graph events. On its
		/// registered message it calls GetEvent with a zero timeout until no event is left,
		/// discarding each one; all other messages go to the base handler.
		/// </summary>
		class GraphEventWindow : Microsoft.WindowsCE.Forms.MessageWindow
		{
			private IMediaEventEx _mediaEvent;
			private int	_nMessage;

			public GraphEventWindow(IMediaEventEx mediaEvent, int nMessage)
				: base()
			{
				if (mediaEvent == null)
					throw new ArgumentNullException("mediaEvent");
				
				_mediaEvent		= mediaEvent;
				_nMessage		= nMessage;
			}//constructor

			protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
			{
				if (msg.Msg == _nMessage)
				{
					while (_mediaEvent.GetEvent(out EventCode evCode, out int nParam1, out int nParam2, 0) == 0)
					{
						;
					}//while
					return;

				}//if

				base.WndProc (ref msg);
			}//WndProc

		}//GraphEventWindow

        /// <summary>
        /// Ignored while the camera is off. Releasing the shutter key takes the photo and switches
        /// the flash off if flash mode is on. It then saves a JPEG to Path unless ToMemory is set,
        /// and raises OnPhoto with Success false when no picture was taken. The flash key toggles
        /// flash mode, and Escape or Back dispose the camera before OnCancel is raised.
        /// </summary>
        private void FormControl_GlobalKeyUp(object sender, KeyEventArgs e)
        {
            if (!_fTurnedOn)
                return;

            if (e.KeyCode == _keyShoot)
            {
                e.Handled	= true;

                Picture pct	= MakePhoto();

                if (_fFlashState)
					if (!FlashOff())
						Log.Write("Camera.FlashOff error");

				if (!ToMemory && pct != null)
				{
                    Image im = pct.GetImage();
					// Saving happens only for a non-null picture; the event is still raised with a
					// null picture so listeners see the failure.
					im.Save(Path, ImageFormat.Jpeg);
				}//if

                PhotoArgs e1 = new PhotoArgs();
                e1.Picture = pct;
                e1.Success = (pct != null);

                this.OnPhoto(e1);
            }
			else if (e.KeyCode == _keyFlash)
			{
				e.Handled	= true;
				_picFlash_Click(null, EventArgs.Empty);   
            }
			else if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Back)
			{
				e.Handled			= true;
				Dispose();
				OnCancel();
			}
        }

        /// <summary>
        /// Pressing the shutter key switches the flash on when flash mode is set. The light is then
        /// on from key press until FlashOff runs after the shot on key release.
        /// </summary>
        private void FormControl_GlobalKeyDown(object sender, KeyEventArgs e)
		{
			if (!_fTurnedOn)
				return;

			if (e.KeyCode == _keyShoot)
			{
				e.Handled	= true;

				if (_fFlashState)
					if (!FlashOn())
						Log.Write("Camera.FlashOn error");
			}
			else if (e.KeyCode == _keyFlash)
			{
				e.Handled	= true;
				_picFlash_Click(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Opens the camera driver CAM3: exclusively, sends the flash-on control code and closes
		/// the handle in finally. Returns false when the device cannot be opened, when
		/// DeviceIoControl fails (its last error is logged) or when anything throws.
		/// </summary>
		private bool FlashOn()
		{
		    IntPtr hHandle	= IntPtr.Zero;

		    const uint IOCTL_HAL_POST_FLASH		= 0x610;

		    try
		    {
		        hHandle	= NativeMethods.CreateFile("CAM3:", (uint)(FileAccess.GenericRead | FileAccess.GenericWrite), (uint)FileShare.ShareNone, IntPtr.Zero, (uint)NativeMethods.CreationDisposition.OpenExisting, 0, IntPtr.Zero);
		        if (hHandle == IntPtr.Zero || hHandle == new IntPtr(-1))
		            return false;

		        uint dwReturn		= 0;
		        if (!NativeMethods.DeviceIoControl(hHandle, IOCTL_HAL_POST_FLASH, IntPtr.Zero, 0, IntPtr.Zero, 0, ref dwReturn, IntPtr.Zero))
		        {
		            int nError	= NativeMethods.GetLastError();
		            Log.Write(new COMException("FlashOn.DeviceIoControl(0x611)", nError));
		            return false;
		        }//if

		        return true;
		    }
		    catch(Exception ex)
		    {
			    Log.Write("FlashOn error", ex);
			    return false;
		    }
		    finally
		    {
		        if (hHandle != IntPtr.Zero && hHandle != new IntPtr(-1))
		        {
		            NativeMethods.CloseHandle(hHandle);
		            hHandle	= IntPtr.Zero;
		        }//if

		    }//finally

		}//FlashOn

		/// <summary>
		/// Same sequence as FlashOn with the flash-off control code; Dispose calls it before
		/// TurnOff whatever the flash mode.
		/// </summary>
		private bool FlashOff()
		{
		    IntPtr hHandle	= IntPtr.Zero;

		    const uint IOCTL_HAL_UNPOST_FLASH	= 0x611;

		    try
		    {
		        hHandle	= NativeMethods.CreateFile("CAM3:", (uint)(FileAccess.GenericRead | FileAccess.GenericWrite), (uint)FileShare.ShareNone, IntPtr.Zero, (uint)NativeMethods.CreationDisposition.OpenExisting, 0, IntPtr.Zero);
		        if (hHandle == IntPtr.Zero || hHandle == new IntPtr(-1))
		            return false;

		        uint dwReturn		= 0;
		        if (!NativeMethods.DeviceIoControl(hHandle, IOCTL_HAL_UNPOST_FLASH, IntPtr.Zero, 0, IntPtr.Zero, 0, ref dwReturn, IntPtr.Zero))
		        {
		            int nError	= NativeMethods.GetLastError();
		            Log.Write(new COMException("FlashOff.DeviceIoControl(0x611)", nError));
		            return false;
		        }//if

		        return true;
		    }
		    catch(Exception ex)
		    {
			    Log.Write("FlashOff error", ex);
			    return false;
		    }
		    finally
		    {
		        if (hHandle != IntPtr.Zero && hHandle != new IntPtr(-1))
		        {
		            NativeMethods.CloseHandle(hHandle);
		            hHandle	= IntPtr.Zero;
		        }//if

		    }//finally

		}//FlashOff

		/// <summary>
		/// Probes a COM object against each interface ID listed under HKEY_CLASSES_ROOT\Interface.
		/// IDs for which Type.GetTypeFromCLSID returns null are skipped. An ID is added when
		/// QueryInterface succeeds with a non-null pointer, so the result lists the matching key
		/// names.
		/// </summary>
		private List<string> GetSupportedInterfaces(object objCOM)
		{
			List<string> supportInterfaces	= new List<string>();
			RegistryKey regInterface		= Registry.ClassesRoot.OpenSubKey("Interface");

			string[] interfaces				= regInterface.GetSubKeyNames();

			foreach(string clsInterfaceID in interfaces)
			{
				Guid guidInterface			= new Guid(clsInterfaceID);
				Type typeInterface			= Type.GetTypeFromCLSID(guidInterface);

				if (typeInterface == null)
					continue;

				IntPtr pI					= Marshal.GetIUnknownForObject(objCOM);

				if (pI == IntPtr.Zero)
					continue;

				IntPtr pINew				= IntPtr.Zero;
				
				int hr						= Marshal.QueryInterface(pI, ref guidInterface, out pINew);

				if (hr != 0 || pINew == IntPtr.Zero)
					continue;

				object objNew				= Marshal.GetObjectForIUnknown(pINew);
				if (objNew != null)
					supportInterfaces.Add(clsInterfaceID);

				Marshal.ReleaseComObject(objNew);
			}//foreach

			return supportInterfaces;
		}//GetSupportedInterfaces

		/// <summary>
		/// Switches the flash off, then turns the camera off, which already releases the graph when
		/// it was on. The window, media control and event steps below act only on objects left over
		/// when TurnOff had nothing to do, such as after a TurnOn that threw part way. The grabber
		/// DLL is then unregistered, with a failure only logged, and CoUninitialize pairs with the
		/// constructor's CoInitializeEx.
		/// </summary>
		public void Dispose()
		{
			FlashOff();

			TurnOff();

			int hr	= 0;

			if (_videoWindow != null)
			{
				hr	= _videoWindow.put_Owner(IntPtr.Zero);
				if (hr != 0)
					throw new COMException("Dispose._videoWindow.put_Owner", hr);

				hr	= _videoWindow.put_Visible(OABool.OAFalse);
				if (hr != 0)
					throw new COMException("Dispose._videoWindow.put_Visible", hr);

			}//if

			if (_mediaControl != null)
			{
				hr	= _mediaControl.StopWhenReady();
				if (hr != 0)
					throw new COMException("Dispose._mediaControl.StopWhenReady", hr);

			}//if

			if (_mediaEvent != null)
			{
				hr	= _mediaEvent.SetNotifyWindow(IntPtr.Zero, _nMessage, IntPtr.Zero);
				if (hr != 0)
					throw new COMException("Dispose._mediaEvent.SetNotifyWindow(null)", hr);

			}//if

			// RemoveFilters and ReleaseGraph do nothing when the fields are already null, as they
			// are after TurnOff has run.
			RemoveFilters();
			FreeMediaType(_mediaTypeStill);
			ReleaseGraph();

			hr					= DllUnregisterServer();
			if (hr != 0)
				Log.Write("Dispose.DllUnregisterServer", new COMException("Dispose._mediaEvent.SetNotifyWindow(null)", hr));
            
			NativeMethods.CoUninitialize();
		}//Dispose

		/// <summary>
		/// Releases the interfaces taken from each filter before the filter itself, and the graph
		/// last. It then nulls all eleven fields so that later RemoveFilters, ReleaseGraph or
		/// Dispose calls find nothing to release.
		/// </summary>
		private void ReleaseGraph()
		{
			ReleaseComObject(_cameraControl);
			ReleaseComObject(_videoControl);
			ReleaseComObject(_videoFilter);
			ReleaseComObject(_videoWindow);
			ReleaseComObject(_rendererFilter);
			ReleaseComObject(_grabber);
			ReleaseComObject(_grabberFilter);
			ReleaseComObject(_capture);
			ReleaseComObject(_mediaEvent);
			ReleaseComObject(_mediaControl);
			ReleaseComObject(_graph);

			_cameraControl	= null;
			_videoControl	= null;
			_videoFilter	= null;
			_videoWindow	= null;
			_rendererFilter	= null;
			_grabber		= null;
			_grabberFilter	= null;
			_capture		= null;
			_mediaEvent		= null;
			_mediaControl	= null;
			_graph			= null;
		}//ReleaseGraph

		/// <summary>
		/// Releases the wrapper for a non-null object. The caller's field is not changed, which is
		/// why ReleaseGraph nulls the fields itself.
		/// </summary>
		private void ReleaseComObject(object objObject)
		{
			if (objObject != null)
			{
				Marshal.ReleaseComObject(objObject);
				objObject	= null;
			}//if
		}
	}
}
