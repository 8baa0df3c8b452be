namespace Alnotor.Printing.Labels
{
    public enum TextSizeMode
    {
        None,
        AutoSize
    }
}
