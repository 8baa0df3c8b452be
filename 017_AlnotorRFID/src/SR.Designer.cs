namespace Alnotor.RFID {
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// A strongly-typed resource class for looking up localized strings.
	/// </summary>
	[DebuggerNonUserCode]
	internal class SR {
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal SR () { }

		/// <summary>
		/// Gets the cached ResourceManager instance used by this class.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		internal static ResourceManager ResourceManager {
			get {
				if ( resourceMan == null ) {
					resourceMan = new ResourceManager( "Alnotor.RFID.SR", typeof( SR ).Assembly );
				}

				return resourceMan;
			}
		}

		/// <summary>
		/// Gets or sets the culture used for resource lookups.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		internal static CultureInfo Culture {
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string accessMethod_not_implemented { get { return ResourceManager.GetString( "accessMethod_not_implemented", resourceCulture ); } }
		internal static string ANSI_invalid_di_value { get { return ResourceManager.GetString( "ANSI_invalid_di_value", resourceCulture ); } }
		internal static string ANSI_unknown_di { get { return ResourceManager.GetString( "ANSI_unknown_di", resourceCulture ); } }
		internal static string Auto { get { return ResourceManager.GetString( "Auto", resourceCulture ); } }
		internal static string Cannot_manage_antennas { get { return ResourceManager.GetString( "Cannot_manage_antennas", resourceCulture ); } }
		internal static string Company_prefix_too_big { get { return ResourceManager.GetString( "Company_prefix_too_big", resourceCulture ); } }
		internal static string Data_are_out_of_memory_bank { get { return ResourceManager.GetString( "Data_are_out_of_memory_bank", resourceCulture ); } }
		internal static string dataFormat_not_implemented { get { return ResourceManager.GetString( "dataFormat_not_implemented", resourceCulture ); } }
		internal static string DEMO { get { return ResourceManager.GetString( "DEMO", resourceCulture ); } }
		internal static string EPC_header_not_supported { get { return ResourceManager.GetString( "EPC_header_not_supported", resourceCulture ); } }
		internal static string Illegal_char_for_ASCII { get { return ResourceManager.GetString( "Illegal_char_for_ASCII", resourceCulture ); } }
		internal static string Illegal_char_for_encoding { get { return ResourceManager.GetString( "Illegal_char_for_encoding", resourceCulture ); } }
		internal static string Invalid { get { return ResourceManager.GetString( "Invalid", resourceCulture ); } }
		internal static string Invalid_EAN13 { get { return ResourceManager.GetString( "Invalid_EAN13", resourceCulture ); } }
		internal static string Invalid_EAN13_cannot_evaluate { get { return ResourceManager.GetString( "Invalid_EAN13_cannot_evaluate", resourceCulture ); } }
		internal static string Invalid_EAN13_company_prefix_2x { get { return ResourceManager.GetString( "Invalid_EAN13_company_prefix_2x", resourceCulture ); } }
		internal static string Invalid_EAN8 { get { return ResourceManager.GetString( "Invalid_EAN8", resourceCulture ); } }
		internal static string Invalid_EAN8_cannot_evaluate { get { return ResourceManager.GetString( "Invalid_EAN8_cannot_evaluate", resourceCulture ); } }
		internal static string Invalid_EPC_header { get { return ResourceManager.GetString( "Invalid_EPC_header", resourceCulture ); } }
		internal static string Invalid_GTIN { get { return ResourceManager.GetString( "Invalid_GTIN", resourceCulture ); } }
		internal static string Invalid_GTIN_cannot_evaluate { get { return ResourceManager.GetString( "Invalid_GTIN_cannot_evaluate", resourceCulture ); } }
		internal static string Invalid_RESERVED_string { get { return ResourceManager.GetString( "Invalid_RESERVED_string", resourceCulture ); } }
		internal static string Invalid_TagID_string { get { return ResourceManager.GetString( "Invalid_TagID_string", resourceCulture ); } }
		internal static string Invalid_TID_string { get { return ResourceManager.GetString( "Invalid_TID_string", resourceCulture ); } }
		internal static string Invalid_url { get { return ResourceManager.GetString( "Invalid_url", resourceCulture ); } }
		internal static string Inventory_is_in_progress { get { return ResourceManager.GetString( "Inventory_is_in_progress", resourceCulture ); } }
		internal static string Item_reference_and_company_prefix_too_big { get { return ResourceManager.GetString( "Item_reference_and_company_prefix_too_big", resourceCulture ); } }
		internal static string Item_reference_too_big { get { return ResourceManager.GetString( "Item_reference_too_big", resourceCulture ); } }
		internal static string Item_reference_too_big_for_EAN13 { get { return ResourceManager.GetString( "Item_reference_too_big_for_EAN13", resourceCulture ); } }
		internal static string MDID_too_big { get { return ResourceManager.GetString( "MDID_too_big", resourceCulture ); } }
		internal static string Non_EPCglobal_tag { get { return ResourceManager.GetString( "Non_EPCglobal_tag", resourceCulture ); } }
		internal static string Null_TID_string { get { return ResourceManager.GetString( "Null_TID_string", resourceCulture ); } }
		internal static string Read_wait { get { return ResourceManager.GetString( "Read_wait", resourceCulture ); } }
		internal static string Reader_not_supported { get { return ResourceManager.GetString( "Reader_not_supported", resourceCulture ); } }
		internal static string ReadingEPCwithLibraryLicense { get { return ResourceManager.GetString( "ReadingEPCwithLibraryLicense", resourceCulture ); } }
		internal static string RFID_contradicting_where_conditions { get { return ResourceManager.GetString( "RFID_contradicting_where_conditions", resourceCulture ); } }
		internal static string RFID_reader_connection_already_exists { get { return ResourceManager.GetString( "RFID_reader_connection_already_exists", resourceCulture ); } }
		internal static string RFID_reader_is_not_connected { get { return ResourceManager.GetString( "RFID_reader_is_not_connected", resourceCulture ); } }
		internal static string SGTIN_AllOthers { get { return ResourceManager.GetString( "SGTIN_AllOthers", resourceCulture ); } }
		internal static string SGTIN_FullCaseForTransport { get { return ResourceManager.GetString( "SGTIN_FullCaseForTransport", resourceCulture ); } }
		internal static string SGTIN_PackTradeItemGrouping { get { return ResourceManager.GetString( "SGTIN_PackTradeItemGrouping", resourceCulture ); } }
		internal static string SGTIN_PointOfSaleTradeItem { get { return ResourceManager.GetString( "SGTIN_PointOfSaleTradeItem", resourceCulture ); } }
		internal static string SGTIN_Reserved1 { get { return ResourceManager.GetString( "SGTIN_Reserved1", resourceCulture ); } }
		internal static string SGTIN_Reserved2 { get { return ResourceManager.GetString( "SGTIN_Reserved2", resourceCulture ); } }
		internal static string SGTIN_UnitInsideTradeItem { get { return ResourceManager.GetString( "SGTIN_UnitInsideTradeItem", resourceCulture ); } }
		internal static string SGTIN_UnitLoad { get { return ResourceManager.GetString( "SGTIN_UnitLoad", resourceCulture ); } }
		internal static string Should_be_above_zero { get { return ResourceManager.GetString( "Should_be_above_zero", resourceCulture ); } }
		internal static string TMN_too_big { get { return ResourceManager.GetString( "TMN_too_big", resourceCulture ); } }
		internal static string UII_LibraryItem { get { return ResourceManager.GetString( "UII_LibraryItem", resourceCulture ); } }
		internal static string Unable_to_open_connection_to_reader { get { return ResourceManager.GetString( "Unable_to_open_connection_to_reader", resourceCulture ); } }
		internal static string Unexpected_end_of_memory_bank { get { return ResourceManager.GetString( "Unexpected_end_of_memory_bank", resourceCulture ); } }
		internal static string Unknown { get { return ResourceManager.GetString( "Unknown", resourceCulture ); } }
		internal static string Unknown_rfid_field { get { return ResourceManager.GetString( "Unknown_rfid_field", resourceCulture ); } }
		internal static string Unknown_value { get { return ResourceManager.GetString( "Unknown_value", resourceCulture ); } }
		internal static string Value_is_tool_long_to_fit_into_bits { get { return ResourceManager.GetString( "Value_is_tool_long_to_fit_into_bits", resourceCulture ); } }
		internal static string Values_are_out_of_memory_bank { get { return ResourceManager.GetString( "Values_are_out_of_memory_bank", resourceCulture ); } }
		internal static string Virtual_reader_name { get { return ResourceManager.GetString( "Virtual_reader_name", resourceCulture ); } }
		internal static string Write_wait { get { return ResourceManager.GetString( "Write_wait", resourceCulture ); } }
	}
}
