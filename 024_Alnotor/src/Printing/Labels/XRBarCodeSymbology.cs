namespace Alnotor.Printing.Labels
{
    public enum XRBarCodeSymbology
    {
        Code128,
        EAN13,
        UPCA,
        EAN8,
        EAN128,
        UPCSupp2,
        UPCSupp5,
        Codabar
    }
}
