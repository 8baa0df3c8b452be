namespace Alnotor.Printing.Labels
{
    public enum VerticalAlign
    {
        Top,
        Middle,
        Bottom
    }
}
