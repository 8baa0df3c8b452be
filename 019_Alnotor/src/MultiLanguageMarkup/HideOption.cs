using System.Windows;
using System.Windows.Markup;

namespace MultiLanguageMarkup
{
    public enum HideOption
    {
        /// <summary>
        /// Скрыть текущее значение. При этом список всё равно будет видим и по нему можно будет осуществлять поиск и переход по кнопкам.
        /// </summary>
        node,
        /// <summary>
        /// Скрыть весь список целиком.
        /// </summary>
        tree,
        none
    }
}
