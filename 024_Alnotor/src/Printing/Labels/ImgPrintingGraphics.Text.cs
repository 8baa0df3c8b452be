/*
 * Declares two option structs: one groups text layout flags and alignment, the other a fit mode
 * with minimum and maximum font sizes.
 */
using System.Drawing.Printing;

namespace Alnotor.Printing.Labels
{
    public struct TextFormatOptions
    {
        public bool Multiline { get; set; }
        public bool WordWrap { get; set; }
        public TextAlignment TextAlignment { get; set; }
    }

    public struct TextFitOptions
    {
        public FitText FitText { get; set; }
        public float MinFontSize { get; set; }
        public float MaxFontSize { get; set; }
    }
}
