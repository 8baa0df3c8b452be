namespace Alnotor.Diagnostics
{
    /// <summary>
    /// Диагностика действий клиента (см. ExternalInterface).
    /// </summary>
    public static class DiagnosticsHelper
    {
        /// <summary>
        /// Записывает накопленное и начинает новый файл диагностики
        /// </summary>
        public static void SetNewLog()
        {
            ExternalInterface.SetNewLog();
        }
    }
}
