namespace Alnotor.Printing.Labels
{
    public enum EncodingMode
    {
        Auto,
        Numeric,
        AlphaNumeric,
        Byte
    }
}
