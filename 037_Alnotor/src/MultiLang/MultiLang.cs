/*
 * Looks up translated interface strings in the executing assembly's Alnotor.Licensing.LM.MultiLang
 * resources, using keys made of an underscore plus the string identifier. When a lookup yields
 * nothing or throws, it falls back to the default text the caller passes in. The current thread's
 * UI culture, which UseCulture sets, picks the language.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace MultiLang
{
    internal static class TR
	{
        private static String RootNamespace;
        private static System.Resources.ResourceManager _resMgr;

		public static String[] SupportedCultures = { "en", "ru" };

		static TR()
		{
			// RootNamespace is fixed and non-empty, so only the first branch runs.
			RootNamespace = "Alnotor.Licensing.LM";
			if (RootNamespace.Length > 0)
			{
				_resMgr = new System.Resources.ResourceManager(String.Concat(RootNamespace, ".MultiLang"), Assembly.GetExecutingAssembly());
			}
			else
			{
				_resMgr = new System.Resources.ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
			}
		}

		public static void UseCulture(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentUICulture = ci;
		}

        public static String Translate(object StringID)
        {
            // For identifier AU4VZA-55 the key is _AU4VZA-55; a missing key yields null.
            return _resMgr.GetString("_" + StringID.ToString());
        }

        public static String Translate(object StringID, String Text)
        {
            // Returns Text unchanged on any exception, such as missing resources, and on a null or
            // empty result.
            try
            {
                String ret = Translate(StringID);
                if (String.IsNullOrEmpty(ret)) return Text;
                else return ret;
            }
            catch
            {
                return Text;
            }
        }
    }
}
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
