/*
 * A rectangle glyph with an optional brush fill and a black border. It renders either through
 * IPrintingGraphics at its design bounds, or onto a GDI+ Graphics in pixels from its own origin.
 * The Bind and SetBindingName overrides are empty because the rectangle has no data to show.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alnotor.Printing.Labels
{
	[Serializable]
	public class RectangleGlyph : ShapeGlyph
	{
		public RectangleGlyph()
		{

		}

		public override Glyph Clone()
		{
			RectangleGlyph g = new RectangleGlyph();
			// FillProps copies the shared glyph properties into the new instance.
			FillProps(g);
			return g;
		}

		public override void Bind(System.Collections.Generic.Dictionary<string, object> data)
		{
			
		}

		public override void Bind(Glyph glyph)
		{
			
		}

		public override void Render(IPrintingGraphics g)
		{
			// Uses the design bounds directly, with a transparent fill.
			RectangleF rect = new RectangleF((float)Bounds.X, (float)Bounds.Y, (float)Size.Width, (float)Size.Height);
			g.DrawRectangle(g, new Pen(Color.Black, this.BorderWidth), Color.Transparent, rect);
		}

		public override void Render(Graphics g, SizeF dpiFactor)
		{
			var hscale = dpiFactor.Width;
			var vscale = dpiFactor.Height;

			var width = (int)Math.Ceiling(Size.Width * hscale);
			var height = (int)Math.Ceiling(Size.Height * vscale);
			var w = this.BorderWidth * hscale;
			var pen = new System.Drawing.Pen(Color.Black, w);
			// Insets the shape by the pen width on each side. Example: size 20 x 10, factor 8 and
			// border 0.5 give 160 x 80 pixels with a 4-pixel pen, so rect = (4, 4, 152, 72). This
			// keeps the stroke inside the clip set by the caller.
			var rect = new RectangleF(w, w, width - 2 * w, height - 2 * w);
			if (this.Brush != null)
			{
				g.FillRectangle(this.Brush, rect);
			}
			if (pen != null)
			{
				g.DrawRectangle(pen, w, w, width - 2 * w, height - 2 * w);
			}
			pen.Dispose();
		}

		public override void SetBindingName(DataBinding dataBinding)
		{
		}
	}
}
