using System;
using System.Globalization;
using System.Windows.Data;
using MultiLang;

namespace Alnotor.ZalvaVik.ServerAdmin
{
    /// <summary>
    /// Inverse boolean converter (dependency properties and binding support API for data bindings)
    /// </summary>
	  [ValueConversion(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Converts a boolean value to the inversed boolean value
        /// </summary>
        /// <param name="value">Parameter value</param>
        /// <param name="targetType">Target value</param>
        /// <param name="parameter">Filter condition</param>
        /// <param name="culture">Culture info</param>
        /// <returns>converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(bool))
                return !((bool)value);
            if (targetType == typeof(bool?))
            {
                bool? io = (bool?)value;
                if (io.HasValue)
                    return !(io.Value);
                return io;
            }
            throw new InvalidOperationException(TR.TKTranslate("ARw5GQ-1/ The target must be a boolean"));
        }

        /// <summary>
        /// Converts a boolean value to the inversed boolean value
        /// </summary>
        /// <param name="value">Parameter value</param>
        /// <param name="targetType">Target value</param>
        /// <param name="parameter">Filter condition</param>
        /// <param name="culture">Culture info</param>
        /// <returns>converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
