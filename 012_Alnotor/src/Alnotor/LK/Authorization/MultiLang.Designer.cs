namespace Alnotor.LK.Authorization
{
    using System.Diagnostics;

    /// <summary>
    ///  Мета-класс ресурсов со строго типизированными именами
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MultiLang
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MultiLang()
        {
        }
        /// <summary>
        /// Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.LK.Authorization.MultiLang", typeof(MultiLang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
        internal static string _LKAuth_0 {
            get {
                return ResourceManager.GetString("_LKAuth-0", resourceCulture);
            }
        }
        internal static string _LKAuth_1 {
            get {
                return ResourceManager.GetString("_LKAuth-1", resourceCulture);
            }
        }
        internal static string _LKAuth_2 {
            get {
                return ResourceManager.GetString("_LKAuth-2", resourceCulture);
            }
        }
        internal static string _LKAuthOpt_1 {
            get {
                return ResourceManager.GetString("_LKAuthOpt-1", resourceCulture);
            }
        }
        internal static string _LKAuthOpt_2 {
            get {
                return ResourceManager.GetString("_LKAuthOpt-2", resourceCulture);
            }
        }
        internal static string _LKAuthOpt_3 {
            get {
                return ResourceManager.GetString("_LKAuthOpt-3", resourceCulture);
            }
        }
    }
}
