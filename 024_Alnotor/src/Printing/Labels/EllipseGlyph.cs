/*
 * Draws an ellipse glyph. It can draw through IPrintingGraphics at the stored bounds, or on a
 * Graphics scaled by the DPI factor, filled with Brush and outlined with Pen. It has no bindable
 * data, so the binding members do nothing.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    public class EllipseGlyph : ShapeGlyph
    {
        public EllipseGlyph() { }

        public override Glyph Clone()
        {
            EllipseGlyph item = new EllipseGlyph();
            this.FillProps(item);
            return item;
        }

        public override void Bind(Dictionary<string, object> data) { }
        public override void Bind(Glyph glyph) { }

        public override void Render(IPrintingGraphics g)
        {
            RectangleF rect = new RectangleF(Bounds.X, Bounds.Y, Size.Width, Size.Height);
            g.DrawEllipse(this, new Pen(BorderColor, BorderWidth), Color.Empty, rect);
        }

        public override void Render(System.Drawing.Graphics g, SizeF dpiFactor)
        {
            var coefficientX = dpiFactor.Width;
            var coefficientY = dpiFactor.Height;


            var width = Size.Width * coefficientX;
            var height = Size.Height * coefficientY;

            this.CheckBrushAndPen();

            var p = this.Pen.GetPen();
            p.Width = (float)p.Width * coefficientX;
            var pLineWidth = p.Width;
            // The pen width is scaled by the horizontal factor, and the ellipse is inset by that
            // width on every side so the outline stays inside the scaled area. Example: width 100
            // and pen 2 give an ellipse starting at x = 2 that is 96 wide.
            var rect = new RectangleF(pLineWidth, pLineWidth, width - 2 * pLineWidth, height - 2 * pLineWidth);
            
            if (this.Brush != null)
            {
                g.FillEllipse(this.Brush, rect.X, rect.Y, rect.Width, rect.Height);
            }
            if (this.Pen != null)
            {
                g.DrawEllipse(p, rect.X, rect.Y, rect.Width, rect.Height);
            }
            p.Dispose();
        }
        public override void SetBindingName(DataBinding dataBinding)
        {
        }
    }
}
