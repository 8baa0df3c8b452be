/*
 * Maps a bool to one of two fixed values for WPF bindings; each sealed subclass only fixes the
 * pair, for example Visible/Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alnotor.Windows.Controls
{
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }
        public T False { get; set; }

        public virtual object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-bool value, including null, maps to False.
            return value is bool && (bool)value ? True : False;
        }

        public virtual object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns true only for a T equal to True; for example, Hidden or Collapsed sent back
            // through a visibility converter gives false.
            return value is T && ((T)value).Equals(True);
        }
    }

    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed) { }
    }


    public sealed class BooleanToVisibilityHiddenConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityHiddenConverter() : base(Visibility.Visible, Visibility.Hidden) { }
    }
    public sealed class BooleanToBooleanConverter : BooleanConverter<bool>
    {
        public BooleanToBooleanConverter() : base(true, false) { }
    }
}
