/*
 * Draws a text label into a Graphics, scaled by a DPI factor, with an optional solid background
 * and a one-pixel glow outline. Render takes its layout from Alignment.GetStringFormat, adding
 * NoWrap for single-line text. It draws in local coordinates starting at (0,0), with the box sized
 * from the glyph's Size times the factor.
 */
#region using directives

using System;
using System.Drawing;
using System.Drawing.Printing;
using System.CodeDom;
using System.Collections.Generic;

using System.Drawing.Imaging;

#endregion

namespace Alnotor.Printing.Labels
{
	public class TextGlyph : DevXGlyph, INativeDraw
	{
		#region fields

		float coefficientX;
		float coefficientY;

		#endregion

		#region constructors

		public TextGlyph() : base()
		{
		}

		#endregion

		#region properties

		public Color BackColor { get; set; }

		public bool Multiline { get; set; }

		public ContentAlignment TextAlign { get; set; }

		public Color GlowColor { get; set; }

		public Color ForeColor { get; set; }

		public TextSizeMode SizeMode { get; set; }

		/// <summary>
		/// A non-transparent BackColor fills the glyph's whole scaled rectangle in Render, so
		/// whatever lies beneath is covered.
		/// </summary>
		public override bool OverwriteGraphics
		{
			get
			{
				return BackColor != Color.Transparent;
			}
		}

        #endregion

        public override void Load(Dictionary<string, object> dict)
        {
        }

        #region methods

        /// <summary>
        /// Text is copied too. Only the properties declared in this class are set on the copy.
        /// </summary>
        public override Glyph Clone()
		{
			return new TextGlyph()
			{
				BackColor = this.BackColor,
				Multiline = this.Multiline,
				TextAlign = this.TextAlign,
				GlowColor = this.GlowColor,
				ForeColor = this.ForeColor,
				SizeMode = this.SizeMode,
				Text = Text
			};
		}

		public string Text { get; set; }

		const string RTFKEY = "{\\rtf1";

		public override void Render(System.Drawing.Graphics g, SizeF dpiFactor)
		{

			coefficientX = dpiFactor.Width;
			coefficientY = dpiFactor.Height;

			// Sizes are rounded up so the text box is never smaller than the scaled size; for
			// example, width 50 at a factor of 2.03 gives 101.5, which becomes 102.
			int imgWidth = (int)Math.Ceiling(Size.Width * coefficientX);
			int imgHeight = (int)Math.Ceiling(Size.Height * coefficientY);

			SizeF imgSize = new SizeF((float)imgWidth, (float)imgHeight);

			if(BackColor != Color.Transparent)
			{
				using (SolidBrush brush = new SolidBrush(BackColor))
					g.FillRectangle(brush, 0, 0, imgWidth, imgHeight);
			}

			Rectangle rect = new Rectangle(new Point(0, 0), System.Drawing.Size.Round(imgSize));

		    using (StringFormat format = Alignment.GetStringFormat(this.TextAlign))
		    {
		        // Without NoWrap, GDI+ breaks long text onto more lines. With it, overflow is cut
		        // off with the ellipsis trimming set by the format.
		        if (!this.Multiline)
		            format.FormatFlags |= StringFormatFlags.NoWrap;
                
		        // The glow is the text drawn in GlowColor at all eight one-pixel offsets around
		        // the box. The foreground is then drawn over the centre, which leaves a one-pixel
		        // outline.
		        if (this.GlowColor != Color.Transparent)
		        {
		            SolidBrush br = new SolidBrush(this.GlowColor);
		            Rectangle r1 = rect;
		            r1.Offset(-1, -1);
		            g.DrawString(Text, Font, br, r1, format);
		            Rectangle r2 = rect;
		            r2.Offset(1, -1);
		            g.DrawString(Text, Font, br, r2, format);
		            r2 = rect;
		            r2.Offset(-1, 1);
		            g.DrawString(Text, Font, br, r2, format);
		            r2 = rect;
		            r2.Offset(1, 1);
		            g.DrawString(Text, Font, br, r2, format);
		            r2 = rect;
		            r2.Offset(0, -1);
		            g.DrawString(Text, Font, br, r2, format);
		            r2 = rect;
		            r2.Offset(0, 1);
		            g.DrawString(Text, Font, br, r2, format);
		            r2 = rect;
		            r2.Offset(-1, 0);
		            g.DrawString(Text, Font, br, r2, format);
		            r2 = rect;
		            r2.Offset(1, 0);
		            g.DrawString(Text, Font, br, r2, format);
		            br.Dispose();
		        }

		        using (SolidBrush foreBrush = new SolidBrush(ForeColor))
		            g.DrawString(Text, Font, foreBrush, rect, format);

		    }
		}

		public override void SetBindingName(DataBinding dataBinding)
		{
		}

		public override void Bind(Dictionary<string, object> data)
        {
		}

		public override void Bind(Glyph glyph)
        {
		}

		#endregion
	}
}
