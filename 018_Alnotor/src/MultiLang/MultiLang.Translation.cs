using System.Reflection;
using System.Resources;
using System.Text;
using System.Globalization;
using System.Threading;

namespace MultiLang
{
    /// <summary>
    /// Looks up strings under "_" plus the ID in the "&lt;RootNamespace&gt;.MultiLang" resources.
    /// Russian is the only listed culture.
    /// </summary>
    internal static class TR
    {
        private static string RootNamespace = "Alnotor.Mivanix.PassthroughDriver";
        
        #region Arabicizer generated code
        public static string[] SupportedCultures = new string[]{"ru"};
        #endregion

        static readonly ResourceManager _resMgr;
        static TR()
        {
            if (RootNamespace.Length > 0)
            {
                _resMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            }
            else
            {
                _resMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
            }
        }

        public static void UseCulture(CultureInfo ci)
        {
            // Affects only the calling thread; other threads keep their own UI culture.
            Thread.CurrentThread.CurrentUICulture = ci;
        }
        
        /// <summary>
        /// Returns a translated string for the strings from existing resources
        /// </summary>
        /// <param name="StringID">Text to search</param>
        /// <returns>Returns a translated form.</returns>
        public static string Translate(object StringID)
        {
            // Returns null for a missing key; a null StringID throws.
            return _resMgr.GetString("_" + StringID.ToString());
        }
        
        /// <summary>
        /// Returns a translated form for the passed text. If no translation has been found returns the
        /// passed back argument.
        /// </summary>
        /// <param name="StringID">Text to translate, should be a constant text-holding variable</param>
        /// <param name="Text">Text value that will be returned if translation not found</param>
        public static string Translate(object StringID, string Text)
        {
            try
            {
                string result = Translate(StringID);
                
                if (string.IsNullOrEmpty(result))
                {
                    return Text;
                }
                else
                {
                    return result;
                }
            }
            catch
            {
                return Text;
            }
        }
    }
}
