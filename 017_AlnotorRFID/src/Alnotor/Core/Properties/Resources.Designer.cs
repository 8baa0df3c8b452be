namespace Alnotor.Core.Properties {
	using System.ComponentModel;
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// A strongly-typed resource class for looking up localized strings.
	/// </summary>
	internal class Resources {
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Resources () { }

		[EditorBrowsable( EditorBrowsableState.Advanced )]
		internal static ResourceManager ResourceManager {
			get {
				if ( resourceMan == null ) {
					resourceMan = new ResourceManager( "Alnotor.Core.Properties.Resources", typeof( Resources ).Assembly );
				}

				return resourceMan;
			}
		}

		[EditorBrowsable( EditorBrowsableState.Advanced )]
		internal static CultureInfo Culture {
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		/// <summary>Looks up a localized string similar to Value cannot be null or empty.</summary>
		internal static string ThrowHelper_Argument_NotNullOrEmpty_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_Argument_NotNullOrEmpty_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Collection cannot be null or empty.</summary>
		internal static string ThrowHelper_Argument_NotNullOrEmptyT_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_Argument_NotNullOrEmptyT_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Value must be equal to {0}.</summary>
		internal static string ThrowHelper_ArgumentOutOfRange_Equal_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_ArgumentOutOfRange_Equal_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Value must not be equal to {0}.</summary>
		internal static string ThrowHelper_ArgumentOutOfRange_NotEqual_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_ArgumentOutOfRange_NotEqual_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Value must be greater than {0}.</summary>
		internal static string ThrowHelper_ArgumentOutOfRange_Greater_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_ArgumentOutOfRange_Greater_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Value must be greater than or equal to {0}.</summary>
		internal static string ThrowHelper_ArgumentOutOfRange_GreaterOrEquals_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_ArgumentOutOfRange_GreaterOrEquals_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Value must be less than {0}.</summary>
		internal static string ThrowHelper_ArgumentOutOfRange_Less_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_ArgumentOutOfRange_Less_ExceptionText", resourceCulture ); } }
		/// <summary>Looks up a localized string similar to Value must be less than or equal to {0}.</summary>
		internal static string ThrowHelper_ArgumentOutOfRange_LessOrEquals_ExceptionText { get { return ResourceManager.GetString( "ThrowHelper_ArgumentOutOfRange_LessOrEquals_ExceptionText", resourceCulture ); } }
	}
}
