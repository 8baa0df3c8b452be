/*
 * Looks up translated strings in the assembly's embedded MultiLang resources, using
 * underscore-prefixed keys and the current thread's UI culture, which UseCulture sets.
 */
using System.Text;
using System.Globalization;
using System.Resources;
using System.Reflection;

namespace MultiLang
{
    internal static class TR
    {
        private static string RootNamespace;
        public static string[] SupportedCultures = new string[] { "en", "ru" };
        private static readonly ResourceManager _resMgr;
        static TR()
        {
            RootNamespace = "Alnotor.ZalvaVik.ServerAdmin";
            // RootNamespace is always non-empty here, so the namespaced resource base name is
            // used.
            if (RootNamespace.Length > 0)
                _resMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                _resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        public static void UseCulture(CultureInfo ci)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string Translate(object StringID)
        {
            // For StringID 42 the key is "_42"; a missing key gives null.
            return _resMgr.GetString("_" + StringID.ToString());
        }

        public static string Translate(object StringID, string Text)
        {
            // Returns Text when the lookup throws or finds nothing.
            try
            {
                string s = Translate(StringID);
                return string.IsNullOrEmpty(s) ? Text : s;
            }
            catch
            {
                return Text;
            }
        }
    }
}
