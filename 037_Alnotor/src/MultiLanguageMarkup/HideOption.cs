/*
 * Declares three hide choices, node, tree and none, in lowercase.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MultiLanguageMarkup
{
  public enum HideOption { node, tree, none }
}
