using System;
using System.ComponentModel;
using System.Globalization;

namespace Alnotor.DataCollection
{
    /// <summary>
    /// Преобразования значений полей: в строку и из строки без зависимости от языка системы.
    /// </summary>
    public static class Convertion
    {
        public static string ToString(object value)
        {
            if (value == null || value is DBNull)
                return "";
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "true" : "false";
            IFormattable f = value as IFormattable;
            if (f != null && !(value is Enum))
                return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        public static decimal ToDecimal(object value)
        {
            if (value == null || value is DBNull)
                return 0m;
            if (value is string)
            {
                string s = ((string)value).Trim().Replace(',', '.');
                return s.Length == 0 ? 0m : decimal.Parse(s, NumberStyles.Any, CultureInfo.InvariantCulture);
            }
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        public static bool ToBoolean(string value)
        {
            return bool.Parse(value.Trim());
        }

        /// <summary>
        /// Приводит значение к типу; строки разбираются без зависимости от языка системы (десятичная запятая допускается).
        /// </summary>
        public static object Convert(object value, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            Type plain = Nullable.GetUnderlyingType(type);
            if (value == null || value is DBNull || (plain != null && value is string && ((string)value).Length == 0))
                return type.IsValueType && plain == null ? Activator.CreateInstance(type) : null;
            if (plain != null)
                type = plain;
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return ToString(value);
            string s = value as string;
            if (s != null)
            {
                s = s.Trim();
                if (type.IsEnum)
                    return Enum.Parse(type, s, true);
                if (type == typeof(bool))
                    return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
                if (type == typeof(decimal))
                    return ToDecimal(s);
                if (type == typeof(double) || type == typeof(float))
                    return System.Convert.ChangeType(double.Parse(s.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
                if (type == typeof(DateTime))
                    return DateTime.Parse(s, CultureInfo.InvariantCulture);
                if (type == typeof(Guid))
                    return new Guid(s);
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter != null && converter.CanConvertFrom(typeof(string)))
                    return converter.ConvertFromInvariantString(s);
            }
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
