namespace Alnotor.Printing.Labels
{
    /// <summary>
    /// How a label's font follows its box. None is the same as NotFit.
    /// </summary>
    public enum FitText
    {
        NotFit = 0,
        None = 0,
        OnlyDecrease,
        IncreaseAndDecrease
    }
}
