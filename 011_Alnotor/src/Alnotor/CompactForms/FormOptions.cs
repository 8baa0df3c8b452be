namespace Alnotor.CompactForms
{
    /// <summary>
    /// Режим экранов клиента
    /// </summary>
    public static class FormOptions
    {
        /// <summary>
        /// Режим киоска: экраны во весь экран, без рамки и меню (настройка "kiosk")
        /// </summary>
        public static bool Kiosk { get; set; }
    }
}
