using System;
using System.ComponentModel;
using System.Globalization;

namespace Alnotor.Warehouse.Design
{
    /// <summary>
    /// Преобразование строкового свойства в значение перечисления и обратно; значения - стандартный список
    /// </summary>
    public class StringEnumConverter : TypeConverter
    {
        private readonly Type _enumType;

        public StringEnumConverter(Type enumType)
        {
            _enumType = enumType;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
                return Enum.Parse(_enumType, text, true).ToString();
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null)
                return Enum.Parse(_enumType, value.ToString(), true).ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(Enum.GetNames(_enumType));
        }
    }
}
