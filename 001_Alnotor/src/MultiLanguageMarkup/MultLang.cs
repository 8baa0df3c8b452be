/*
 * Hide is an attached-property style get/set pair whose getter always returns HideOption.node and
 * whose setter ignores its value. TR reads localized strings from the MultiLang resources in the
 * executing assembly and falls back to the caller's text. The ml_ attributes pass the translated
 * text to their base attribute constructors.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows.Markup;
using System.Xaml;
namespace MultiLanguageMarkup
{
	public static class Hide
	{
		public static HideOption GetOption(object obj)
		{
			return HideOption.node;
		}
		public static void SetOption(object obj, HideOption value) { }
	}
}

namespace MultiLang
{
	using System.Resources;
	using System.Reflection;
	using System.Globalization;

	internal static class TR
	{
		static private string RootNamespace = "Alnotor.Infrastructure.CertManager";

		public static string[] SupportedCultures = new string[] { "ru", "en" };

		/// <summary>
		/// Because RootNamespace is not empty, the base name here is
		/// "Alnotor.Infrastructure.CertManager.MultiLang".
		/// </summary>
		static readonly ResourceManager _resMgr = (RootNamespace.Length > 0) ?
				new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly())
			:
				new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
		/// <summary>
		/// GetString without a culture argument uses CurrentUICulture, so this changes later
		/// lookups on the calling thread only.
		/// </summary>
		public static void UseCulture(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentUICulture = ci;
		}
		public static string Translate(object StringID)
		{
			// Resource keys are the id with an underscore in front, so an id of 42 looks up "_42".
			// The lookup gives null for a missing key and throws if StringID is null.
			return _resMgr.GetString("_" + StringID.ToString());
		}
		public static string Translate(object StringID, string Text)
		{
			// A thrown exception, a null result or an empty result all give back Text.
			try
			{
				string s = Translate(StringID);
				if (string.IsNullOrEmpty(s)) return Text;
				return s;
			}
			catch { return Text;  }
		}
		/// <summary>
		/// Calls written TR.Translate("id", "text") bind here (string beats object), so Text holds
		/// the id and StringId the fallback text.
		/// </summary>
		public static string Translate(this string Text, string StringId)
		{
			return Translate((object)Text, StringId);
		}
		/// <summary>
		/// Text in the form "StringID/ Text".
		/// </summary>
		public static string TKTranslate(string IdAndText)
		{
			// For "Save/ Save file", the id is "Save" and the fallback text is "Save file".
			// Without "/ ", the whole string is returned with no lookup.
			int i = IdAndText.IndexOf("/ ");
			if (i < 0) return IdAndText;
			return Translate(IdAndText.Substring(0, i), IdAndText.Substring(i + 2));
		}

		internal class ml_DescriptionAttribute : System.ComponentModel.DescriptionAttribute
		{
			/// <summary>
			/// Translation happens when the attribute instance is built, so it uses the UI culture
			/// in effect at that moment.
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

	internal class ml_CategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		public ml_CategoryAttribute(string StringID, string Text) : base(TR.Translate(StringID, Text))
		{
		}

	}

}
