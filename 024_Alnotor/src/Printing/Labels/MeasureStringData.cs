/*
 * Serializable record of a text with the width and height it should occupy; DevXLabelGlyph uses
 * Height, scaled by the vertical DPI factor, as the target text height.
 */
using System;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    [Serializable]
    public class MeasureStringData
    {
        public MeasureStringData() { }
        public MeasureStringData(string text, float width, float height)
        {
            Text = text;
            Width = width;
            Height = height;
        }
        public MeasureStringData(string text, System.Drawing.SizeF size)
        {
            Text = text;
            Width = size.Width;
            Height = size.Height;
        }

        public string Text { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }
}
