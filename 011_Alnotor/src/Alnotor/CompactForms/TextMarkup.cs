namespace Alnotor.CompactForms
{
    /// <summary>
    /// Разметка текста экранов
    /// </summary>
    public static class TextMarkup
    {
        /// <summary>
        /// Общая папка стилей разметки
        /// </summary>
        public static string CssStyleFolderCommon { get; set; }
    }
}
