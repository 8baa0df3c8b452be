namespace Alnotor.Printing.Labels
{
    public enum Charset128
    {
        Auto,
        A,
        B,
        C
    }
}
