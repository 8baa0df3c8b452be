/*
 * Declares the HideOption enum, whose three values are node, tree and none.
 */
namespace MultiLanguageMarkup
{
    public enum HideOption
    {
        node, tree, none
    }
}
