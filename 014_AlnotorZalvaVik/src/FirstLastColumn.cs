namespace Alnotor.ZalvaVik
{
    #region FirstLastColumn class

    /// <summary>
    /// Интервал столбцов [FirstColumn;LastColumn]
    /// </summary>
    public class FirstLastColumn
    {
        /// <summary>
        /// Первый столбец
        /// </summary>
        public int FirstColumn { get; set; }

        /// <summary>
        /// Последний столбец
        /// </summary>
        public int LastColumn { get; set; }
    }

    #endregion
}
