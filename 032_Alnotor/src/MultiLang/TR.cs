/*
 * Looks up localized strings in an embedded resource set by the current thread's UI culture. It
 * also supplies attributes that turn an ID into a translated description or display name when they
 * are constructed. The resource key is the ID with an underscore prefix.
 */
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace MultiLang
{
    /// <summary>
    /// Класс для поддержки мультиязычности
    /// </summary>
    static class TR
    {
        private static string RootNamespace;
        private static readonly System.Resources.ResourceManager _resMgr;
        public static string[] SupportedCultures;

        static TR()
        {
            RootNamespace = "Alnotor.Connectivity.TableSlicerConnector";
            SupportedCultures = new string[] { "en", "ru" };
            if (RootNamespace.Length > 0)
            {
                _resMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang",
                    Assembly.GetExecutingAssembly());
            }
            else
            {
                _resMgr = new System.Resources.ResourceManager("MultiLang",
                    Assembly.GetExecutingAssembly());
            }
        }

        /// <summary>
        /// Lookups made afterwards on this thread use this culture.
        /// </summary>
        public static void UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string Translate(object StringID)
        {
            // For ID "BNKeYQ-2" the key looked up is "_BNKeYQ-2", in the resource set named after
            // RootNamespace plus ".MultiLang".
            return _resMgr.GetString("_" + StringID.ToString());
        }

        public static string Translate(object StringID, string Text)
        {
            return Translate(StringID);
        }

        internal class ml_DescriptionAttribute : System.ComponentModel.DescriptionAttribute
        {
            /// <summary>
            /// The text is translated when the attribute object is built, so it follows the UI
            /// culture current at that moment.
            /// </summary>
            public ml_DescriptionAttribute(string StringID, string Text)
                : base(TR.Translate(StringID, Text))
            { }
        }

        internal class ml_DisplayTypeNameAttribute : Alnotor.Warehouse.Design.DisplayTypeNameAttribute
        {
            public ml_DisplayTypeNameAttribute(string StringID, string Text)
                : base(TR.Translate(StringID, Text))
            { }
        }
    }
}
