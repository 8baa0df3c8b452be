/*
 * Draws one straight line inside the glyph's box, with Direction choosing the two ends from the
 * edge midpoints and corners. GetPoints turns a pixel size into those ends, and both Render
 * overloads use it. The GDI+ overload scales Size by the dpi factor and rounds up first, while the
 * IPrintingGraphics overload passes Size unscaled. All three binding overrides accept the data and
 * do nothing with it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alnotor.Printing.Labels
{
	public class LineGlyph : ShapeGlyph
	{
		private LineDirection lineDirection;

		public LineGlyph()
		{
		}

		public LineDirection Direction
		{
			get { return lineDirection; }
			set { lineDirection = value; }
		}

		public void GetPoints(int Width, int Height, out PointF p0, out PointF p1)
		{
			// Midpoints use integer division, so a Height of 5 puts a horizontal line at y 2. The
			// diagonal cases come in pairs that give the same segment drawn in opposite order. A
			// Direction outside these six values throws.
			switch (lineDirection)
			{
				case LineDirection.Horizontal:
					p0 = new PointF(0, Height / 2);
					p1 = new PointF(Width, Height / 2);
					break;
				case LineDirection.Vertical:
					p0 = new PointF(Width / 2, 0);
					p1 = new PointF(Width / 2, Height);
					break;
				case LineDirection.BottomLeftToTopRight:
					p0 = new PointF(0, Height);
					p1 = new PointF(Width, 0);
					break;
				case LineDirection.TopLeftToBottomRight:
					p0 = new PointF(0, 0);
					p1 = new PointF(Width, Height);
					break;
				case LineDirection.TopRightToBottomLeft:
					p0 = new PointF(Width, 0);
					p1 = new PointF(0, Height);
					break;
				case LineDirection.BottomRightToTopLeft:
					p0 = new PointF(Width, Height);
					p1 = new PointF(0, 0);
					break;
				default:
					throw new Exception();
			}
		}

		public override Glyph Clone()
		{
			var result = new LineGlyph { Direction = this.Direction };
			FillProps(result);
			return result;
		}

		// Преобразует размер в пикселы и вызывает метод GetPoints(int Width, int Height, out PointF p0, out PointF p1).
		// coefficientX и coefficientY -- коэффициенты перевода из hundredths of inch в пиксели по горизонтали и вертикали.
		private void GetPoints(float coefficientX, float coefficientY, out PointF p0, out PointF p1)
		{
			int Width  = (int)Math.Ceiling(Size.Width  * coefficientX);
			int Height = (int)Math.Ceiling(Size.Height * coefficientY);
			GetPoints(Width, Height, out p0, out p1);
		}

		public override void Render(Graphics g, SizeF dpiFactor)
		{
			float coefficientX = dpiFactor.Width;
			float coefficientY = dpiFactor.Height;

			int Width  = (int)Math.Ceiling(Size.Width*coefficientX);
			int Height = (int)Math.Ceiling(Size.Height*coefficientY);
			PointF p0, p1;
			GetPoints(Width, Height, out p0, out p1);
			CheckBrushAndPen();
			System.Drawing.Pen pen = Pen.GetPen();
			pen.Width = pen.Width * coefficientX;
			g.DrawLine(pen, p0, p1);
			pen.Dispose();
		}

		public override void Render(IPrintingGraphics g)
		{
			PointF p0, p1;
			GetPoints(Size.Width, Size.Height, out p0, out p1);
			g.DrawLine(this, new Pen(BorderColor, BorderWidth), p0, p1); 
		}

		public override void SetBindingName(DataBinding dataBinding)
		{
		}

		public override void Bind(System.Collections.Generic.Dictionary<string, object> data)
		{
		}

		public override void Bind(Glyph glyph)
		{
		}
	}
}
