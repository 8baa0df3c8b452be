/*
 * Turns any CheckResult into Visible and anything else, null included, into Collapsed, so the
 * element also gives up its layout space when no result is bound. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Alnotor.Requirements.Problems;

namespace Alnotor.Requirements.GUI
{
	public class CheckResultToVisibilityCollapsedConverter : IValueConverter
	{
		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is CheckResult)
				return Visibility.Visible;
			else
				return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
