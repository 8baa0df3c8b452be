namespace Alnotor.Printing.Labels
{
    public enum DataMatrixSize
    {
        Auto
    }
}
