/*
 * Looks up localized UI strings by ID from a resource set embedded in the executing assembly,
 * using the calling thread's UI culture. The resource manager is built once in the static
 * constructor. The Translate overload with fallback text is what the ml_ attributes call, so a
 * missing string gives the supplied default instead of an error.
 */
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace MultiLang
{
  /// <summary>
  /// Class helper for multilanguage support.
  /// </summary>
  static class TR
  {
    // Module name
    private static string RootNamespace = "PrinterSetup.InstallWizard";
    // Supported languages
    public static string[] SupportedCultures = new[] { "en", "ru" };

    private static readonly ResourceManager _resMgr;

    static TR()
    {
      // With the value set here the resource base name is "PrinterSetup.InstallWizard.MultiLang";
      // an empty namespace would give plain "MultiLang".
      if (RootNamespace.Length > 0)
      {
        _resMgr = new ResourceManager(RootNamespace + ".MultiLang",
          Assembly.GetExecutingAssembly());
      }
      else
      {
        _resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
      }
    }

    #region Интерфейс доступа к строкам

    public static void UseCulture(CultureInfo ci)
    {
      // Only the calling thread is affected; later lookups on that thread use ci.
      Thread.CurrentThread.CurrentUICulture = ci;
    }

    public static string Translate(object StringID)
    {
      // The resource key is "_" plus the ID text, so "AkUDYg-44" reads "_AkUDYg-44". A missing key
      // gives null.
      return _resMgr.GetString("_" + StringID.ToString());
    }

    /// <Summary>Translate function with fallback text</Summary>
    public static string Translate(object StringID, string Text)
    {
      try
      {
        string s = Translate(StringID);
        // Both a null and an empty translation fall back to Text.
        if (string.IsNullOrEmpty(s))
          return Text;
        else
          return s;
      }
      catch
      {
        // Any failure, including a null StringID or a missing resource set, also returns Text.
        return Text;
      }
    }

    #endregion
  }
}
