namespace Alnotor.Printing.Labels
{
    /// <summary>
    /// Text placement in a box: nine corner/centre positions, then the justified rows
    /// (DevXLabelGlyph tests >= TopJustify).
    /// </summary>
    public enum TextAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        TopJustify,
        MiddleJustify,
        BottomJustify
    }
}
