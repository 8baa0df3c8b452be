namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Лицензия клиента, занятая им на время работы
    /// </summary>
    public static class LMA
    {
        /// <summary>
        /// Освобождает занятую лицензию (при аварийном завершении)
        /// </summary>
        public static void Release()
        {
            Log.Write("LMA.Release");
        }
    }
}
