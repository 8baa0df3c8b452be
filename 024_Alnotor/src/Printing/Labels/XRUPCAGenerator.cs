/*
 * Draws UPC-A captions on top of the EAN-13 generator. FormatText keeps at most the last 11 input
 * characters before passing them to the base formatter with length 12. DrawText then places the
 * character at FinalText index 1 outside the bars on the left, two five-digit groups under the
 * bars, and the computed check digit outside on the right. The two spacing methods size those
 * outer areas.
 */
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    public class XRUPCAGenerator : XREAN13Generator
    {
        protected override float GetLeftSpacing(Graphics gr, XRBarCodeViewData data)
        {
            // Width of the leading character plus a 10-unit margin.
            return MeasureCharWidth(gr, data.FinalText[1], data, sfRight) + 10;
        }

        protected float GetRightSpacing(Graphics gr, XRBarCodeViewData data)
        {
            // Check digit width plus the same 10-unit margin. DrawText subtracts the margin again
            // and uses it as the gap after the bars.
            return MeasureCharWidth(gr, CalcCheckDigit(data.FinalText), data, sfLeft) + 10;
        }

        protected override void DrawText(Graphics gr, RectangleF bounds, XRBarCodeViewData data)
        {
            var ch1 = new string(data.FinalText[1], 1);
            var text1 = data.FinalText.Substring(2, 5);
            var text2 = data.FinalText.Substring(7, 5);
            var ch2 = new string(CalcCheckDigit(data.FinalText), 1);

            // Each five-digit group gets half the bar area and is drawn centered in it.
            var rect1 = bounds;
            rect1.Width /= 2;
            var rect2 = rect1;
            rect2.X = rect1.Right;

            // Sits just left of the bars and is right-aligned, so the leading character ends at
            // the bars' left edge.
            var rectCh1 = bounds;
            rectCh1.Width = GetLeftSpacing(gr, data);
            rectCh1.X -= rectCh1.Width;

            var rectCh2 = bounds;
            rectCh2.Width = GetRightSpacing(gr, data) - 10;
            rectCh2.X = bounds.Right + 10;

            gr.DrawString(text1, data.Font, data.Brush, rect1, sfCenter);
            gr.DrawString(text2, data.Font, data.Brush, rect2, sfCenter);
            gr.DrawString(ch1, data.Font, data.Brush, rectCh1, sfRight);
            gr.DrawString(ch2, data.Font, data.Brush, rectCh2, sfLeft);
        }

        protected internal override string FormatText(string text)
        {
            // Longer input keeps only its last 11 characters: "0123456789012" becomes
            // "23456789012".
            if (text.Length < 11)
                return FormatText(text, 12);
            return FormatText(text.Substring(text.Length - 11, 11), 12);
        }
    }
}
