namespace Alnotor.Printing.Labels
{
    public enum QRCodeErrorLevel
    {
        L,
        M,
        Q,
        H
    }
}
