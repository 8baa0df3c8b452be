/*
 * Shows an element when the bound value is a CheckResult and hides it otherwise, null included.
 * Hidden keeps the element's layout space, unlike Collapsed. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Alnotor.Requirements.Problems;

namespace Alnotor.Requirements.GUI
{
	public class CheckResultToVisibilityConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is CheckResult)
				return Visibility.Visible;
			else
				return Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
