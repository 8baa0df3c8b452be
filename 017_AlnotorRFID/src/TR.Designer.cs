namespace Alnotor.RFID {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class TR {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TR() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Alnotor.RFID.TR", typeof(TR).Assembly);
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
        ///   Ищет локализованную строку, похожую на {0} do not implemented accessMethod.
        /// </summary>
        internal static string accessMethod_not_implemented {
            get {
                return ResourceManager.GetString("accessMethod_not_implemented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ANSI: Invalid value: '{0}' for DI.
        /// </summary>
        internal static string ANSI_invalid_di_value {
            get {
                return ResourceManager.GetString("ANSI_invalid_di_value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ANSI: Unknown DI: {0}.
        /// </summary>
        internal static string ANSI_unknown_di {
            get {
                return ResourceManager.GetString("ANSI_unknown_di", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Auto.
        /// </summary>
        internal static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cannot get or set the antenna state or power levels: {0} antenna is not connected.
        /// </summary>
        internal static string Cannot_manage_antennas {
            get {
                return ResourceManager.GetString("Cannot_manage_antennas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Company prefix must be within {0} digits.
        /// </summary>
        internal static string Company_prefix_too_big {
            get {
                return ResourceManager.GetString("Company_prefix_too_big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Data are out of memory bank size.
        /// </summary>
        internal static string Data_are_out_of_memory_bank {
            get {
                return ResourceManager.GetString("Data_are_out_of_memory_bank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} does not implemented data format {1}.
        /// </summary>
        internal static string dataFormat_not_implemented {
            get {
                return ResourceManager.GetString("dataFormat_not_implemented", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DEMO.
        /// </summary>
        internal static string DEMO {
            get {
                return ResourceManager.GetString("DEMO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Non-EPCglobal header {0} is not supported.
        /// </summary>
        internal static string EPC_header_not_supported {
            get {
                return ResourceManager.GetString("EPC_header_not_supported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Illegal character &quot;{0}&quot; (code &quot;{1}&quot;) for &quot;{2}&quot; encoding.
        /// </summary>
        internal static string Illegal_char_for_ASCII {
            get {
                return ResourceManager.GetString("Illegal_char_for_ASCII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Illegal character &quot;{0}&quot; for &quot;{1}&quot; encoding.
        /// </summary>
        internal static string Illegal_char_for_encoding {
            get {
                return ResourceManager.GetString("Illegal_char_for_encoding", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid.
        /// </summary>
        internal static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid EAN13: {0}.
        /// </summary>
        internal static string Invalid_EAN13 {
            get {
                return ResourceManager.GetString("Invalid_EAN13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid EAN13 URI {0}: cannot evaluate EAN13 from TID.
        /// </summary>
        internal static string Invalid_EAN13_cannot_evaluate {
            get {
                return ResourceManager.GetString("Invalid_EAN13_cannot_evaluate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Company prefix specified by 2 different query parameters: {0} and {1}.
        /// </summary>
        internal static string Invalid_EAN13_company_prefix_2x {
            get {
                return ResourceManager.GetString("Invalid_EAN13_company_prefix_2x", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid EAN8: {0}.
        /// </summary>
        internal static string Invalid_EAN8 {
            get {
                return ResourceManager.GetString("Invalid_EAN8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid EAN8 URI {0}: cannot evaluate EAN8 from TID.
        /// </summary>
        internal static string Invalid_EAN8_cannot_evaluate {
            get {
                return ResourceManager.GetString("Invalid_EAN8_cannot_evaluate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid EPC header: {0}.
        /// </summary>
        internal static string Invalid_EPC_header {
            get {
                return ResourceManager.GetString("Invalid_EPC_header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid GTIN URI {0}: {1}.
        /// </summary>
        internal static string Invalid_GTIN {
            get {
                return ResourceManager.GetString("Invalid_GTIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid GTIN URI {0}: cannot evaluate GTIN from TID.
        /// </summary>
        internal static string Invalid_GTIN_cannot_evaluate {
            get {
                return ResourceManager.GetString("Invalid_GTIN_cannot_evaluate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid value for RESERVED data bank: &quot;{0}&quot;.
        /// </summary>
        internal static string Invalid_RESERVED_string {
            get {
                return ResourceManager.GetString("Invalid_RESERVED_string", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid TagID value: &quot;{0}&quot;. It should be HEX-encoded.
        /// </summary>
        internal static string Invalid_TagID_string {
            get {
                return ResourceManager.GetString("Invalid_TagID_string", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid value for TID data bank: &quot;{0}&quot;.
        /// </summary>
        internal static string Invalid_TID_string {
            get {
                return ResourceManager.GetString("Invalid_TID_string", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid {0} URI: {1}.
        /// </summary>
        internal static string Invalid_url {
            get {
                return ResourceManager.GetString("Invalid_url", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Inventory is in progress!.
        /// </summary>
        internal static string Inventory_is_in_progress {
            get {
                return ResourceManager.GetString("Inventory_is_in_progress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Company prefix + item reference together must be within {0} digits.
        /// </summary>
        internal static string Item_reference_and_company_prefix_too_big {
            get {
                return ResourceManager.GetString("Item_reference_and_company_prefix_too_big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Item reference must be within {0} digits.
        /// </summary>
        internal static string Item_reference_too_big {
            get {
                return ResourceManager.GetString("Item_reference_too_big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Item reference must be within {0} digits for EAN13.
        /// </summary>
        internal static string Item_reference_too_big_for_EAN13 {
            get {
                return ResourceManager.GetString("Item_reference_too_big_for_EAN13", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MDID must be within {0} digits.
        /// </summary>
        internal static string MDID_too_big {
            get {
                return ResourceManager.GetString("MDID_too_big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Tag is not EPCglobal compatible.
        /// </summary>
        internal static string Non_EPCglobal_tag {
            get {
                return ResourceManager.GetString("Non_EPCglobal_tag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TID value is null or empty.
        /// </summary>
        internal static string Null_TID_string {
            get {
                return ResourceManager.GetString("Null_TID_string", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на QQ.
        /// </summary>
        internal static string Qq {
            get {
                return ResourceManager.GetString("Qq", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Read wait.
        /// </summary>
        internal static string Read_wait {
            get {
                return ResourceManager.GetString("Read_wait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Reader {0} is not supported by this library.
        /// </summary>
        internal static string Reader_not_supported {
            get {
                return ResourceManager.GetString("Reader_not_supported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Contradicting \&apos;where\&apos; conditions: {0} and {1} in {2}.
        /// </summary>
        internal static string RFID_contradicting_where_conditions {
            get {
                return ResourceManager.GetString("RFID_contradicting_where_conditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Connection to RFID reader &quot;{0}&quot; already exists.
        /// </summary>
        internal static string RFID_reader_connection_already_exists {
            get {
                return ResourceManager.GetString("RFID_reader_connection_already_exists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RFID reader &quot;{0}&quot; is not connected.
        /// </summary>
        internal static string RFID_reader_is_not_connected {
            get {
                return ResourceManager.GetString("RFID_reader_is_not_connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на GS1-13.
        /// </summary>
        internal static string SGTIN_AllOthers {
            get {
                return ResourceManager.GetString("SGTIN_AllOthers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на GS1-128.
        /// </summary>
        internal static string SGTIN_FullCaseForTransport {
            get {
                return ResourceManager.GetString("SGTIN_FullCaseForTransport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на GTIN-14.
        /// </summary>
        internal static string SGTIN_PackTradeItemGrouping {
            get {
                return ResourceManager.GetString("SGTIN_PackTradeItemGrouping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на GS1-8.
        /// </summary>
        internal static string SGTIN_PointOfSaleTradeItem {
            get {
                return ResourceManager.GetString("SGTIN_PointOfSaleTradeItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Reserved 1.
        /// </summary>
        internal static string SGTIN_Reserved1 {
            get {
                return ResourceManager.GetString("SGTIN_Reserved1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Reserved 2.
        /// </summary>
        internal static string SGTIN_Reserved2 {
            get {
                return ResourceManager.GetString("SGTIN_Reserved2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на UPC-12.
        /// </summary>
        internal static string SGTIN_UnitInsideTradeItem {
            get {
                return ResourceManager.GetString("SGTIN_UnitInsideTradeItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на GS1 SSCC.
        /// </summary>
        internal static string SGTIN_UnitLoad {
            get {
                return ResourceManager.GetString("SGTIN_UnitLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Should be above 0.
        /// </summary>
        internal static string Should_be_above_zero {
            get {
                return ResourceManager.GetString("Should_be_above_zero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TMN must be within {0} digits.
        /// </summary>
        internal static string TMN_too_big {
            get {
                return ResourceManager.GetString("TMN_too_big", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Item from library.
        /// </summary>
        internal static string UII_LibraryItem {
            get {
                return ResourceManager.GetString("UII_LibraryItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unable to open connection to reader: &quot;{0}&quot;.
        /// </summary>
        internal static string Unable_to_open_connection_to_reader {
            get {
                return ResourceManager.GetString("Unable_to_open_connection_to_reader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unexpected end of memory bank.
        /// </summary>
        internal static string Unexpected_end_of_memory_bank {
            get {
                return ResourceManager.GetString("Unexpected_end_of_memory_bank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unknown.
        /// </summary>
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Value is too long and wont fit in the specified number of bits.
        /// </summary>
        internal static string Value_is_tool_long_to_fit_into_bits {
            get {
                return ResourceManager.GetString("Value_is_tool_long_to_fit_into_bits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Values are out of memory bank size.
        /// </summary>
        internal static string Values_are_out_of_memory_bank {
            get {
                return ResourceManager.GetString("Values_are_out_of_memory_bank", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Virtual Reader.
        /// </summary>
        internal static string Virtual_reader_name {
            get {
                return ResourceManager.GetString("Virtual_reader_name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Write wait.
        /// </summary>
        internal static string Write_wait {
            get {
                return ResourceManager.GetString("Write_wait", resourceCulture);
            }
        }
    }
}
