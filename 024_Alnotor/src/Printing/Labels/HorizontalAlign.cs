namespace Alnotor.Printing.Labels
{
    public enum HorizontalAlign
    {
        Left,
        Center,
        Right
    }
}
