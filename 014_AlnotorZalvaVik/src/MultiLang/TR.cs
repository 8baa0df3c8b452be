using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace MultiLang
{
    internal static class TR
    {
        /// <summary>
        /// Pass empty value to leave default root.
        /// </summary>
        private static string RootNamespace = "Alnotor.ZalvaVik";

        public static string[] SupportedCultures = { "en", "ru" };

        private static readonly ResourceManager _resMgr;
        static TR()
        {
            // The base name must match the embedded resource name.
            if (RootNamespace.Length > 0)
                _resMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                _resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Change a language
        /// </summary>
        /// <param name="ci">Culture info of the new language</param>
        public static void UseCulture(CultureInfo ci)
        {
            // Only the calling thread switches, because GetString reads this thread's UI culture.
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// Receive a message by ID
        /// </summary>
        /// <param name="StringID">ID of a string to translate</param>
        public static string Translate(object StringID)
        {
            // Resource keys carry a leading underscore, so an enum value Save is looked up as
            // "_Save". A null ID throws here.
            return _resMgr.GetString("_" + StringID.ToString());
        }

        /// <summary>
        /// Receive a message by ID.
        /// Return the received message, or Text if there is none.
        /// </summary>
        /// <param name="StringID">ID of a string to translate</param>
        /// <param name="Text">Value by default</param>
        public static string Translate(object StringID, string Text)
        {
            try
            {
                string st = Translate(StringID);
                if (string.IsNullOrEmpty(st))
                    return Text;
                return st;
            }
            catch
            {
                // Any failure, such as a null ID or a missing resource set, returns Text instead
                // of throwing.
                return Text;
            }
        }
    }
}
