namespace Alnotor.Printing.Labels
{
    public enum XRBarCodeOrientation
    {
        Normal,
        UpsideDown,
        RotateLeft,
        RotateRight
    }
}
