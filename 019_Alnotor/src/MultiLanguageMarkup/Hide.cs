/*
 * Returns HideOption.node for every object; setting an option does nothing.
 */
using System.Windows;

namespace MultiLanguageMarkup {
  public static class Hide {
    public static HideOption GetOption(object obj) {
      return HideOption.node;
    }

    public static void SetOption(object obj, HideOption value) {
    }
  }
}
