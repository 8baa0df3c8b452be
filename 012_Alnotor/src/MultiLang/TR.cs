/*
 * Looks up localized strings in the MultiLang resources of the authorization namespace, falling
 * back to caller-supplied text. The static constructor builds one ResourceManager, and lookups use
 * the current thread's UI culture, which UseCulture sets.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace MultiLang
{
    internal static class TR
    {
        private static string RootNamespace;
        public static string[] SupportedCultures;
        private static readonly ResourceManager _resMgr;
        static TR()
        {
            RootNamespace = "Alnotor.LK.Authorization";
            SupportedCultures = new string[]
            {
                "en",
                "ru"
            };
            if (RootNamespace.Length > 0)
            {
                _resMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
                return;
            }
            _resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }
        public static void UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }
        public static string Translate(object StringID)
        {
            // Resource names carry a leading underscore, so "LKAuth-0" is looked up as
            // "_LKAuth-0".
            return _resMgr.GetString("_" + StringID.ToString());
        }
        /// <summary>
        /// Returns Text when the lookup yields null or empty or throws, for example when no
        /// resources can be found for the culture.
        /// </summary>
        public static string Translate(object StringID, string Text)
        {
            string result;
            try
            {
                string text = TR.Translate(StringID);
                if (string.IsNullOrEmpty(text))
                {
                    result = Text;
                }
                else
                {
                    result = text;
                }
            }
            catch
            {
                result = Text;
            }
            return result;
        }
    }
}
