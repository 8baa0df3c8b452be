/*
 * Looks up localized strings in an embedded resource table of the executing assembly, using the
 * key "_" plus the identifier's text and the thread's UI culture, which UseCulture sets. The
 * two-argument overload returns the caller's text whenever lookup yields null or empty, or throws.
 */
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MultiLang {
  /// <summary>
  /// Момент, который нужно для использования многоязычности.
  /// </summary>
  static class TR {
    static string RootNamespace = "Alnotor.Infrastructure.Forms";
    public static string[] SupportedCultures = new string[] { "en", "ru" };
    private static readonly ResourceManager _resMgr;

    static TR() {
      // With a root namespace the resource base name becomes
      // "Alnotor.Infrastructure.Forms.MultiLang".
      if (RootNamespace.Length > 0)
        _resMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
      else
        _resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
    }

    public static void UseCulture(System.Globalization.CultureInfo ci) {
      Thread.CurrentThread.CurrentUICulture = ci;
    }

    public static string Translate(object StringID) {
      // Текст результата.
      string _res = _resMgr.GetString("_" + StringID.ToString());
      return _res;
    }

    /// <summary>
    /// Example: Translate(5, "Save") reads key "_5". A missing or empty entry, or any exception,
    /// such as a null StringID, returns "Save".
    /// </summary>
    public static string Translate(object StringID, string Text) {
      try {
        string res = Translate(StringID);
        if (string.IsNullOrEmpty(res))
          return Text;
        else
          return res;
      }
      catch {
        return Text;
      }
    }
  }
}
