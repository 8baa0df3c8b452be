/*
 * Renders label content onto an in-memory bitmap sized for the target printer and writes each
 * finished page to a stream as JPEG. The page size is fixed at construction, with the width
 * rounded up to a multiple of 8 pixels. Design coordinates are scaled to printer pixels by the
 * ratio of printer DPI to source DPI. A page runs BeginPage, then SetClipAndRotation followed by a
 * Draw call for each element, then FinishAndRenderPage; the Graphics exists only between BeginPage
 * and EndPage. Elements implementing INativeDraw render themselves into the prepared Graphics,
 * while lines, ellipses and rectangles are drawn here with GDI+.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;

namespace Alnotor.Printing.Labels
{
	public class ImgPrintingGraphics : IPrintingGraphics, IDisposable
	{
		/// <summary>
		/// Bitmap of the page being drawn or of the last finished page; it is disposed on the next
		/// BeginPage, on PrintImage with another bitmap, or on Dispose.
		/// </summary>
		protected Bitmap _currentPage;
		/// <summary>
		/// Created in BeginPage and disposed in EndPage, so every drawing and transform method
		/// needs an open page.
		/// </summary>
		Graphics _g;

		/// <summary>
		/// Rotation and clip of the current element, set by SetClipAndRotation and read by
		/// PrepareNativeDraw; in the native path the clip is already in printer pixels.
		/// </summary>
		float _curAngle;
		RectangleF _curClip;

		public DpiScale Dpi { get; internal set; }
		public DpiScale SourceDpi { get; internal set; }
		public PrintLabelSettings PrintLabelSettings { get; set; }

		Size bounds;
		public Size Bounds
		{
			get { return bounds; }
			internal set
			{
				int widthInPx = value.Width;
				// Example: 203 becomes (25 + 1) * 8 = 208, while 200 stays 200.
				if (widthInPx % 8 != 0) // в zpl ширина указывается кратно 8, пишем ближайшее кратное восьми число
				{
					widthInPx = ((widthInPx / 8) + 1) * 8;
				}
				bounds = new Size(widthInPx, value.Height);
			}
		}
		public bool UseNativeDraw { get; set; }

		float coefficientX;
		float coefficientY;

		/// <summary>
		/// Ratio of printer DPI to source DPI per axis, so 300 over 100 gives 3; each call
		/// overwrites coefficients passed to the four-argument constructor.
		/// </summary>
		protected void SetCoefficient()
		{
			coefficientX = (float)Dpi.DpiX / SourceDpi.DpiX;
			coefficientY = (float)Dpi.DpiY / SourceDpi.DpiY;
			DpiFactor = new SizeF(coefficientX, coefficientY);
		}
		/// <summary>
		/// Base page transform holding only the DPI scaling; replaced by a copy of the Graphics
		/// transform in BeginPage and restored by ResetTransform and SetClipAndRotation.
		/// </summary>
		Matrix _mainMatrix = new Matrix();

		/// <summary>
		/// Same origin as the clip, but the glyph size is scaled without rounding; its size becomes
		/// the clip in PrepareNativeDraw.
		/// </summary>
		RectangleF _curGlyphRec;

		Rectangle _pageClip = Rectangle.Empty;

		public bool CanSaveImage { get; set; } = true;

		protected bool _checkTopShift = true;


		/// <summary>
		/// Defaults used by every public constructor before it sets its own DPI and size.
		/// </summary>
		ImgPrintingGraphics()
		{
			this.SourceDpi = Alnotor.Printing.Labels.DpiScale.DesignDefault;
			this.Dpi = Alnotor.Printing.Labels.DpiScale.PrintDefault;
			UseNativeDraw = true;
			SetCoefficient();
		}

		void SetBounds(int widthInPx, int heightInPx)
		{
			if (widthInPx % 8 != 0) // в zpl ширина указывается кратно 8, пишем ближайшее кратное восьми число
			{
				widthInPx = ((widthInPx / 8) + 1) * 8;
			}
			Bounds = new Size(widthInPx, heightInPx);
		}

		public ImgPrintingGraphics(float widthInMM, float heightInMM, DpiScale printDpi) : this()
		{
			Dpi = printDpi;

			// Millimetres to pixels: 58 mm at 203 DPI gives floor(11774 / 25.4) = 463, which the
			// bounds round up to 464.
			var widthInPx = (int)Math.Floor(widthInMM * printDpi.DpiX / 25.4f);
			var heightInPx = (int)Math.Floor(heightInMM * printDpi.DpiY / 25.4f);

			SetBounds(widthInPx, heightInPx);
			// Recomputed because Dpi changed after the chained constructor had already set the
			// coefficients.
			SetCoefficient();
		}


		public ImgPrintingGraphics(Size sizeInPoints, PrintLabelSettings printLabelSettings) : this()
		{
			Dpi = printLabelSettings.Dpi;
			PrintLabelSettings = printLabelSettings;
			Bounds = sizeInPoints;
			SetCoefficient();
		}

		public ImgPrintingGraphics(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : this(sizeInPoints, printLabelSettings)
		{
			// The chained constructor computes coefficients from DPI first; these values then
			// replace them.
			this.coefficientX = coefficientX;
			this.coefficientY = coefficientY;
			DpiFactor = new SizeF(coefficientX, coefficientY);
		}

		public float CoefficientX
		{
			get { return coefficientX; }
		}

		public float CoefficientY
		{
			get { return coefficientY; }
		}

		/// <summary>
		/// Offsets by the current clip origin and rounds each coordinate up, so 2.1 becomes 3.
		/// </summary>
		Point GetGlobalPoint(PointF start)
		{
			int x = (int)Math.Ceiling(start.X + _curClip.X);
			int y = (int)Math.Ceiling(start.Y + _curClip.Y);
			return new Point(x, y);
		}

		Rectangle GetGlobalRectangle(RectangleF rect)
		{
			int x = (int)Math.Ceiling(rect.X + _curClip.X);
			int y = (int)Math.Ceiling(rect.Y + _curClip.Y);

			int width = (int)Math.Ceiling(rect.Width);
			int height = (int)Math.Ceiling(rect.Height);

			return new Rectangle(x, y, width, height);
		}

		public void DrawLine(Object sender, Pen pen, PointF start, PointF end)
		{
			if (UseNativeDraw)
			{
				using (var p = pen.GetPen())
					_g.DrawLine(p, start, end);
			}
		}

		public void DrawEllipse(Object sender, Pen pen, Color backcolor, RectangleF rect)
		{
			if (UseNativeDraw)
			{
				float draftThickness = pen.Thickness;
				// Inset by the pen thickness on every side and placed at (thickness, thickness),
				// ignoring rect's own position, so drawing is relative to the translated origin; a
				// 50 by 30 rect with thickness 2 becomes (2, 2, 46, 26).
				RectangleF pRectangle = new RectangleF(draftThickness, draftThickness, rect.Width - 2 * draftThickness, rect.Height - 2 * draftThickness);

				// Transparent and Empty skip the fill; filling before the outline keeps the
				// outline on top.
				if (!backcolor.Equals(Color.Transparent) && !backcolor.Equals(Color.Empty))
				{
					using (Brush b = new SolidBrush(backcolor))
						_g.FillEllipse(b, pRectangle);
				}

				using (var p = pen.GetPen())
					_g.DrawEllipse(p, pRectangle);
			}
		}

		public void DrawRectangle(Object sender, Pen pen, Color backcolor, RectangleF rect)
		{
			// Unlike the other primitives, this draws whether or not UseNativeDraw is set.
			if (!backcolor.Equals(Color.Transparent) && !backcolor.Equals(Color.Empty))
			{
				using (Brush b = new SolidBrush(backcolor))
					_g.FillRectangle(b, rect);
			}

			using (var p = pen.GetPen())
				_g.DrawRectangle(p, rect.X, rect.Y, rect.Width, rect.Height);
		}

		Point GetPanelLocation()
		{
			Rectangle rec = CurrentPanel.Bounds;
			// Panel position scaled to printer pixels and rounded up.
			int x = (int)Math.Ceiling(rec.X * coefficientX);
			int y = (int)Math.Ceiling(rec.Y * coefficientY);

			return new Point(x, y);
		}

		public void DrawImage(Object sender, Image image, RectangleF rect, ImageSizeMode mode, BorderSide borders, Pen borderPen)
		{
			if (UseNativeDraw)
			{
				var inative = sender as INativeDraw;
				if (inative != null)
				{
					// Must run before Render so the element draws in its own translated, rotated
					// and clipped space; the DPI scaling reaches it as DpiFactor rather than
					// through the transform.
					PrepareNativeDraw();
					inative.Render(_g, DpiFactor);
				}
				else
				{
					int stride;
					int height;
					//тут сложно обернуть
					ConverterBitMapToByteArray.Convert(this.CurrentPanel, this.SourceDpi, out stride, out height);
				}
			}
			else
			{
				int stride;
				int height;
				//тут сложно обернуть
				ConverterBitMapToByteArray.Convert(this.CurrentPanel, this.SourceDpi, out stride, out height);
			}
		}

		public void DrawText(Object sender, string text, Color forecolor, Font font, RectangleF rect, TextFormatOptions formatOptions, TextFitOptions fitOptions, Color backcolor, BorderSide borders, Pen borderPen)
		{
			if (UseNativeDraw)
			{
				INativeDraw inative = sender as INativeDraw;
				if (inative != null)
				{
					PrepareNativeDraw();
					inative.Render(_g, DpiFactor);
				}
			}
		}

		public void DrawBarcode(Object sender, string text, RectangleF rect, BarcodeSettings barcodeSettings)
		{
			if (UseNativeDraw)
			{
				var inative = sender as INativeDraw;
				if (inative != null)
				{
					PrepareNativeDraw();
					inative.Render(_g, DpiFactor);
				}
				else
				{
					int stride;
					int height;
					//тут сложно обернуть
					ConverterBitMapToByteArray.Convert(this.CurrentPanel, this.Dpi, out stride, out height);
				}
			}
			else
			{
				int stride;
				int height;
				//тут сложно обернуть
				ConverterBitMapToByteArray.Convert(this.CurrentPanel, this.Dpi, out stride, out height);
			}
		}

		public void SetClipAndRotation(TransformationPanelInfo panel)
		{
			var glyph = panel.GlyphInfo.Glyph;
			CurrentPanel = panel;
			// Elements that do not draw themselves get their transform applied to the Graphics at
			// once, with the glyph size as the clip size.
			if (!UseNativeDraw || !(glyph is INativeDraw))
			{
				SetClipAndRotation(new RectangleF(panel.Bounds.Location, glyph.Size), panel.RotationAngle);
			}
			else
			{
				var rec = panel.Bounds;
				// Native path: bounds are scaled to printer pixels and rounded up, and nothing
				// touches the Graphics until PrepareNativeDraw.
				int width = (int)Math.Ceiling(rec.Width * coefficientX);
				int height = (int)Math.Ceiling(rec.Height * coefficientY);

				int x = (int)Math.Ceiling(rec.X * coefficientX);
				int y = (int)Math.Ceiling(rec.Y * coefficientY);

				_curClip = new RectangleF(x, y, width, height);
				_curAngle = panel.RotationAngle;

				_curGlyphRec = new RectangleF(x, y, glyph.Size.Width * coefficientX, glyph.Size.Height * coefficientY);
			}
		}

		public TransformationPanelInfo CurrentPanel { get; set; }

		public SizeF DpiFactor { get; set; }

		protected void PrepareNativeDraw()
		{
			// Dropping the page scaling here keeps it from being applied twice, since Render
			// receives DpiFactor.
			_g.ResetTransform();
			if (this._curAngle != 0f)
			{
				RectangleF rec = this._curGlyphRec;
				// The panel rebuilds its rotation matrix around the glyph rectangle, and that
				// matrix becomes the base transform.
				this.CurrentPanel.RestoreMatrix(rec);
				_g.Transform = this.CurrentPanel.Matrix;
			}

			// TranslateTransform prepends, so the clip origin is applied inside the rotated space;
			// the clip then covers the glyph size from that origin.
			_g.TranslateTransform(this._curClip.X, this._curClip.Y);
			_g.SetClip(new RectangleF(0, 0, this._curGlyphRec.Width, this._curGlyphRec.Height));
		}

		protected void PrepareNativeDrawOld()
		{
			_g.ResetTransform();
			PointF[] pts = new PointF[] { new PointF(_curClip.X, _curClip.Y), new PointF(_curClip.Width, _curClip.Height) };
			_mainMatrix.TransformPoints(pts);

			float x1 = pts[0].X;
			float y1 = pts[0].Y;
			float w = pts[1].X;
			float h = pts[1].Y;

			if (_curAngle != 0f)
			{
				Matrix m = new Matrix();
				PointF center = new PointF(x1 + w / 2, y1 + h / 2);
				m.RotateAt(_curAngle, center, MatrixOrder.Append);

				pts = new PointF[]{
					new PointF(x1, y1),
					new PointF(x1+w, y1),
					new PointF(x1+w,y1+h),
					new PointF(x1, y1+h)
				};

				m.TransformPoints(pts);
				RectangleF bnd = CalcRectangle(pts);

				float shift_x = x1 - bnd.Left;
				float shift_y = y1 - bnd.Top;

				m.Translate(shift_x, shift_y, MatrixOrder.Append);

				_g.Transform = m;
				m.Dispose();
			}
			_g.TranslateTransform(x1, y1);

			_g.SetClip(new RectangleF(0, 0, w, h));
		}

		/// <summary>
		/// NaN marks a bound not yet set.
		/// </summary>
		RectangleF CalcRectangle(PointF[] pnts)
		{
			//тут важна точность загонки
			float left = float.NaN;
			float right = float.NaN;
			float top = float.NaN;
			float bottom = float.NaN;

			// Builds the axis-aligned box around the points: corners (0,0), (10,0), (10,5), (0,5)
			// turned 90 degrees about (5, 2.5) give the box (2.5, -2.5, 5, 10). An empty array
			// returns NaN in every field.
			foreach (PointF pp in pnts)
			{
				if (float.IsNaN(left) || pp.X < left) left = pp.X;
				if (float.IsNaN(right) || pp.X > right) right = pp.X;
				if (float.IsNaN(top) || pp.Y < top) top = pp.Y;
				if (float.IsNaN(bottom) || pp.Y > bottom) bottom = pp.Y;
			}

			return new RectangleF(left, top, right - left, bottom - top);
		}

		public void SetClipAndRotation(RectangleF clip, float angle)
		{
			_curClip = clip;
			_curAngle = angle;

			// Starting from the page scaling keeps earlier element transforms from accumulating.
			_g.Transform = _mainMatrix;
			if (angle == 0f)
			{
				// With no rotation the origin moves by the clip position in source units, because
				// the translation is prepended to the scaling.
				_g.TranslateTransform(clip.X, clip.Y);
				return;
			}

			// The page matrix holds only scaling, so the origin and the size passed as a point
			// both come out in printer pixels.
			PointF[] pts = new PointF[] { new PointF(_curClip.X, _curClip.Y), new PointF(_curClip.Width, _curClip.Height) };
			_mainMatrix.TransformPoints(pts);

			float x1 = pts[0].X;
			float y1 = pts[0].Y;
			float w = pts[1].X;
			float h = pts[1].Y;

			Matrix m = new Matrix();
			PointF center = new PointF(x1 + w / 2, y1 + h / 2);
			m.RotateAt(_curAngle, center, MatrixOrder.Append);

			pts = new PointF[]{
					new PointF(x1, y1),
					new PointF(x1+w, y1),
					new PointF(x1+w,y1+h),
					new PointF(x1, y1+h)
				};

			m.TransformPoints(pts);
			RectangleF bnd = CalcRectangle(pts);

			// Moves the rotated box so its top-left lands on the unrotated top-left; for the box
			// above the shift is (-2.5, 2.5).
			float shift_x = x1 - bnd.Left;
			float shift_y = y1 - bnd.Top;

			m.Translate(shift_x, shift_y, MatrixOrder.Append);

			// This replaces the page scaling, so the translation and the DpiFactor scale below
			// restore it inside the rotated frame.
			_g.Transform = m;
			m.Dispose();

			_g.TranslateTransform(x1, y1);
			_g.ScaleTransform(this.DpiFactor.Width, this.DpiFactor.Height);
		}

		public void ResetTransform()
		{
			// Returns to the page scaling with no clip; the next element must call
			// SetClipAndRotation again.
			_curAngle = 0;
			_curClip = RectangleF.Empty;
			_g.ResetClip();
			_g.Transform = _mainMatrix;
		}

		public void SetSourceDpi(DpiScale sourceDpi)
		{
			// Recomputes the coefficients, replacing any passed explicitly to the constructor.
			SourceDpi = sourceDpi;
			SetCoefficient();
		}


		/// <summary>
		/// Empty hook for subclasses; this class writes one image per page.
		/// </summary>
		public virtual void StartJob(Stream stream)
		{

		}

		public virtual void BeginPage()
		{
			// Disposes the previous Graphics first so it never outlives its bitmap.
			EndPage();

			// Width comes from Bounds and is already a multiple of 8; the bitmap carries the
			// printer DPI as its resolution.
			var bitMap = new Bitmap(Bounds.Width, Bounds.Height);
			bitMap.SetResolution(Dpi.DpiX, Dpi.DpiY);

			if (_currentPage != null)
			{
				_currentPage.Dispose();
				_currentPage = null;
			}

			_currentPage = bitMap;
			_pageClip = new Rectangle(0, 0, Bounds.Width, Bounds.Height);

			_g = Graphics.FromImage(bitMap);
			_g.PageUnit = GraphicsUnit.Pixel;

			//Задача этой части: оптимизировать гашевание так, чтобы всё хорошо смотрелось, и ничего не мылилось.
			_g.CompositingQuality = CompositingQuality.AssumeLinear;
			_g.PixelOffsetMode = PixelOffsetMode.Half;
			// Text is drawn without anti-aliasing and snapped to the pixel grid.
			_g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

			_g.SetClip(_pageClip);
			// A new bitmap starts as transparent black, so the page is filled white before
			// drawing.
			_g.FillRectangle(Brushes.White, _pageClip);
			//Переводим на DPI принтера
			_g.ScaleTransform(Dpi.DpiX / SourceDpi.DpiX, Dpi.DpiY / SourceDpi.DpiY);
			// Copy of the scaling alone, used as the base whenever a transform is reset.
			_mainMatrix = _g.Transform.Clone();
			flBeginPage = true;
		}

		void GetImageData()
		{
		}

		bool flBeginPage;

		void EndPage()
		{
			// Without a page there is nothing to close, and the Graphics is left as it is.
			if (_currentPage == null)
				return;

			if (_g != null)
			{
				_g.Dispose();
				_g = null;
			}
		}

		public virtual void FinishAndRenderPage(Stream stream)
		{
			// Disposing the Graphics first finishes drawing before saving; a page from BeginPage
			// or PrintImage must exist.
			EndPage();
			if (CanSaveImage)
				_currentPage.Save(stream, ImageFormat.Jpeg);
			flBeginPage = false;
		}

		public virtual void FinishJob(Stream stream)
		{

		}

		public void PrintImage(Bitmap image, Stream stream, bool checkTopShift)
		{
			// Kept in a protected field for subclasses.
			_checkTopShift = checkTopShift;
			EndPage();
			// The given bitmap becomes the current page and is disposed by this object later; it
			// is not disposed here when it already is the current page.
			if (_currentPage != null && _currentPage != image)
				_currentPage.Dispose();
			_currentPage = image;
			FinishAndRenderPage(stream);
		}

		public void Dispose()
		{
			EndPage();
			if (_currentPage != null)
			{
				_currentPage.Dispose();
				_currentPage = null;
			}
		}
	}
}
