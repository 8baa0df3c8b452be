/*
 * Displays placeholder text in the grid instead of the printer-settings byte array. A null value
 * shows the "not selected" text, and any other value shows the generic settings text. Only
 * conversion to string is offered.
 */
using MultiLang;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace PrinterSetup.InstallWizard.PropertiesGrid
{
    public class PrinterSettingTypeConverter : TypeConverter
    {
        public PrinterSettingTypeConverter()
        {
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            string result = TR.Translate("AkUDZA-45", "<Printer settings...>");

            if (value == null)
                result = TR.Translate("AkUDZw-46", "<Printer settings not selected...>");
            return result;
        }
    }
}
