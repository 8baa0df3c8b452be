#pragma warning disable 1591
namespace MultiLang {
	
	
	/// <summary>
	///   Индексатор строковых ресурсов, локализованных для нужного языка.
	/// </summary>
	internal static class TR {
		
		private static global::System.String RootNamespace;
		
		public static global::System.String[] SupportedCultures;
		
		private static readonly global::System.Resources.ResourceManager _resMgr;

		static TR() {
			RootNamespace = "SetupProject.Addition.Wix";
			SupportedCultures = new System.String[] { "en", "ru"};
			if ((RootNamespace.Length > 0)) {
				_resMgr = new global::System.Resources.ResourceManager((RootNamespace + ".MultiLang"), global::System.Reflection.Assembly.GetExecutingAssembly());
			}
			 else {
				_resMgr = new global::System.Resources.ResourceManager("MultiLang", global::System.Reflection.Assembly.GetExecutingAssembly());
			}
		}
		
		public static  void UseCulture(global::System.Globalization.CultureInfo ci) {
			global::System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
		}
		
		/// <summary>
		///   Поиск локализованной строки по её идентификатору.
		/// </summary>
		public static string Translate(object StringID) {
			return _resMgr.GetString(("_" 
							+ StringID.ToString()));
		}
		
		/// <summary>
		/// Перевод строки с возвратом в случае пустого файла ресурсов исходной строки
		/// </summary>
		public static string Translate(object StringID, string Text) {
			try {
				string ResText = Translate(StringID);
				if (string.IsNullOrEmpty(ResText)) {
					return Text;
				}
				else {
					return ResText;
				}
			}
			catch {
				return Text;
			}
		}
	}
}
#pragma warning restore 1591
