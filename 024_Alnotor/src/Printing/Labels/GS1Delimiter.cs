namespace Alnotor.Printing.Labels
{
    public enum GS1Delimiter
    {
        FNC1,
        GS
    }
}
