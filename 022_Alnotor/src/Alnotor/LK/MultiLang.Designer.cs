namespace Alnotor.LK {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class MultiLang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MultiLang() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.LK.MultiLang", typeof(MultiLang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Database named &apos;{0}&apos; with ID &apos;{1}&apos; was not added to personal account. Statuscode - &apos;{2}&apos;..
        /// </summary>
        internal static string _ClLkDb_1 {
            get {
                return ResourceManager.GetString("_ClLkDb-1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Database named &apos;{0}&apos; with ID &apos;{1}&apos; was not added to personal account. User is not authorized..
        /// </summary>
        internal static string _ClLkDb_2 {
            get {
                return ResourceManager.GetString("_ClLkDb-2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Database with ID &apos;{0}&apos; was not deleted from personal account. Statuscode - &apos;{1}&apos;..
        /// </summary>
        internal static string _ClLkDb_3 {
            get {
                return ResourceManager.GetString("_ClLkDb-3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Database with ID &apos;{0}&apos; was not deleted from personal account. User is not authorized..
        /// </summary>
        internal static string _ClLkDb_4 {
            get {
                return ResourceManager.GetString("_ClLkDb-4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Address {0} from {1} is not valid..
        /// </summary>
        internal static string _ClLkDb_5 {
            get {
                return ResourceManager.GetString("_ClLkDb-5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Common config was not loaded..
        /// </summary>
        internal static string _ClLkDb_6 {
            get {
                return ResourceManager.GetString("_ClLkDb-6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error getting user token from {0} file..
        /// </summary>
        internal static string _LKConnSett_1 {
            get {
                return ResourceManager.GetString("_LKConnSett-1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error getting user id from {0} file..
        /// </summary>
        internal static string _LKConnSett_2 {
            get {
                return ResourceManager.GetString("_LKConnSett-2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error getting user object from {0} file..
        /// </summary>
        internal static string _LKConnSett_3 {
            get {
                return ResourceManager.GetString("_LKConnSett-3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Insufficient permissions to edit the authorization file lk.json. Interaction with the personal account will operate in reduced functionality mode. Try running diagnostics and automatic error fixing..
        /// </summary>
        internal static string _LKConnSett_4 {
            get {
                return ResourceManager.GetString("_LKConnSett-4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to edit the authorization file lk.json. Interface interaction with the personal account will operate in a limited mode. Try running diagnostics and automatic error fixing..
        /// </summary>
        internal static string _LKConnSett_5 {
            get {
                return ResourceManager.GetString("_LKConnSett-5", resourceCulture);
            }
        }
    }
}
