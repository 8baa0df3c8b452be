using MultiLang;

namespace Alnotor.Mivanix.PassthroughDriver
{
    /// <summary>
    /// Перевод строк журнала: текст служит и ключом, и значением по умолчанию
    /// </summary>
    internal static class Translation
    {
        public static string TranslateLine(string text)
        {
            return TR.Translate(text, text);
        }
    }
}
