/*
 * Option accessors where reading always returns HideOption.node and setting discards the value.
 */
namespace MultiLanguageMarkup
{
    public static class Hide
    {
        public static HideOption GetOption(object obj)
        {
            return HideOption.node;
        }

        public static void SetOption(object obj, HideOption value)
        {
        }
    }
}
