/*
 * Supplies a stub Hide option that always reports HideOption.node and ignores writes, and a TR
 * translator backed by a resource set named from RootNamespace plus "MultiLang" in the executing
 * assembly. Translate looks up each id with an underscore prefix. The two-argument form falls back
 * to the given text when the lookup returns null or empty, or throws.
 */
using System.Globalization;
using System.Threading;
using System.Windows;
using MultiLang;
using MultiLanguageMarkup;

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


namespace MultiLang
{
	static class TR
	{
		private static string RootNamespace = "Alnotor.ZalvaVik.Desktop";
		public static string[] SupportedCultures = new string[] { "ru" };
		private static readonly System.Resources.ResourceManager _resMgr;

		static TR()
		{
			if (RootNamespace.Length > 0)
			{
				// Resource base name becomes "Alnotor.ZalvaVik.Desktop.MultiLang" in the
				// executing assembly.
				_resMgr = new System.Resources.ResourceManager(RootNamespace + "." + "MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
			}
			else
			{
				_resMgr = new System.Resources.ResourceManager("MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
			}
		}

		/// <summary>
		/// Resource lookups without an explicit culture use the current thread's UI culture, so
		/// this affects only later translations made on the calling thread.
		/// </summary>
		public static void UseCulture(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentUICulture = ci;
		}

		public static string Translate(object StringID)
		{
			return _resMgr.GetString("_" + StringID.ToString());
		}

		public static string Translate(object StringID, string Text)
		{
			try
			{
				string Ret = Translate(StringID);
				if (string.IsNullOrEmpty(Ret) == true)
				{
					return Text;
				}
				return Ret;
			}
			catch
			{
				return Text;
			}
		}

	}
}
