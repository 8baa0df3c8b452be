namespace Alnotor.Printing.Labels
{
    /// <summary>
    /// Printer command languages; PrinterSetting parses the model's "language" key case-insensitively.
    /// </summary>
    public enum PrinterLanguageType
    {
        ZPL,
        CPCL,
        TSPL,
        EscPos,
        EZPL,
        TPCL,
        DPL
    }
}
