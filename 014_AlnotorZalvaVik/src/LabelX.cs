/*
 * Draws label text whose pieces, separated by '¶', alternate between the label's regular font and
 * a bold copy of it, laid out left to right on one line.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Alnotor.ZalvaVik
{
    #region LabelX class

    /// <summary>
    /// Pairs one text piece with the font it is drawn in.
    /// </summary>
    public class StringToPaint
    {
        public string Value;
        public Font Font;
        public StringToPaint(string Value, Font Font)
        {
            this.Value = Value;
            this.Font = Font;
        }
    }
    class LabelX : Label
    {
        private void DrawALineOfText(PaintEventArgs e, List<StringToPaint> strings)
        {
            Point drawPoint = new System.Drawing.Point(0, 0);
            TextFormatFlags flags = TextFormatFlags.NoPadding;
            Size proposedSize = new Size(int.MaxValue, int.MaxValue);
            //  Measure text with the new font.
            foreach (StringToPaint stp in strings)
            {
                string name = stp.Value;
                Font fontToUse = stp.Font;
                // Measures each piece with NoPadding and moves the x position on by its width, so
                // the pieces sit edge to edge; every piece is drawn in black rather than in
                // ForeColor.
                Size textSize = TextRenderer.MeasureText(e.Graphics,
                    name, fontToUse, proposedSize, flags);
                // Draw measured text.
                TextRenderer.DrawText(e.Graphics, name, fontToUse,
                      drawPoint, Color.Black, flags);
                // Move the Starting point for next string to draw
                drawPoint.X += textSize.Width;
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Point drawPoint = new Point(0, 0);
            string[] names = Text.Split('¶');
            // Styled drawing needs at least three pieces: "a¶b¶c" draws a and c regular and b
            // bold, while "a¶b" gives two pieces and is drawn as plain text, pilcrow included.
            if (names.Length > 2)
            {
                Font fontRegularFace = Font;
                Font fontBoldFace = new Font(fontRegularFace, FontStyle.Bold);
                Font[] fonts = { fontRegularFace, fontBoldFace };
                List<StringToPaint> strings = new List<StringToPaint>();
                for (int i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    Font fontToUse = fonts[i % 2];
                    strings.Add(new StringToPaint(name, fontToUse));
                }
                DrawALineOfText(e, strings);
                // The bold font is created on every paint, so it is disposed here; the regular
                // font belongs to the control and is left alone.
                fontBoldFace.Dispose();
            }
            else
            {
                TextRenderer.DrawText(e.Graphics, Text, Font, drawPoint, ForeColor);
            }
        }
    }
    #endregion
}
