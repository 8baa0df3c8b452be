namespace Alnotor.Printing.Labels
{
    public enum LineDirection
    {
        Horizontal,
        Vertical,
        BottomLeftToTopRight,
        TopLeftToBottomRight,
        TopRightToBottomLeft,
        BottomRightToTopLeft
    }
}
