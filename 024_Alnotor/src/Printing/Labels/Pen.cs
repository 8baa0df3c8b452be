/*
 * Holds a thickness together with either a brush or a color. Equality and hashing look only at the
 * brush and the thickness, so two color-built pens of equal thickness compare equal. GetPen
 * returns a new GDI+ pen on each call, and the caller disposes it.
 */
using System;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	public class Pen
	{
		private float thickness;
		private Brush brush;
		public Color color;

		public float Thickness { get { return thickness; } }

		public override int GetHashCode() { return thickness.GetHashCode() ^ (brush != null ? brush.GetHashCode() : 0); }

		public override bool Equals(object obj)
		{
			Pen p = obj as Pen;
			// An argument that is not a Pen falls back to reference equality.
			if (p == null) return base.Equals(obj);
			return object.Equals(brush, p.brush) && thickness.Equals(p.thickness);
		}
		private static Pen defaultPen = new Pen(Color.Black, 1.0f);

		public static Pen DefaultPen { get { return defaultPen; } }

		public Pen(Brush brush, float thickness)
		{
			if (brush == null) throw new ArgumentNullException("brush");
			if (thickness < 0.0d) throw new ArgumentOutOfRangeException("thickness");
			this.brush = brush;
			this.thickness = thickness;
		}

		public Pen(Color color, float thickness)
		{
			this.color = color;
			this.thickness = thickness;
		}

		public Color Color { get { return color; } }
		public Brush Brush { get { return brush; } }

		// Создать перо для GDI+.
		public System.Drawing.Pen GetPen()
		{
			return new System.Drawing.Pen(System.Drawing.Color.Black, thickness);
		}
	}
}
