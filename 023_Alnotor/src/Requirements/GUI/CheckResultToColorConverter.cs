/*
 * Maps a CheckResult to a brush for status display: dark red for any error, orange for warnings
 * with no errors, green when there are neither, and gray when the bound value is not a
 * CheckResult. ConvertBack throws, so bindings that use it must be one-way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;
using Alnotor.Requirements.Problems;

namespace Alnotor.Requirements.GUI
{
	public class CheckResultToColorConverter : IValueConverter
	{
		/// <summary>
		/// Opaque orange built from explicit RGBA bytes, used when there are warnings but no
		/// errors.
		/// </summary>
		private static readonly SolidColorBrush WarningColor = new SolidColorBrush(new Color { R = 0xFF, G = 0x6A, B = 0x00, A = 0xFF });
		private static readonly SolidColorBrush ErrorColor = new SolidColorBrush(Colors.DarkRed);
		private static readonly SolidColorBrush SuccessColor = new SolidColorBrush(Colors.Green);
		private static readonly SolidColorBrush UndefinedColor = new SolidColorBrush(Colors.Gray);

		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var res = value as CheckResult;
			if (res == null)
				return UndefinedColor;

			if (res.Errors.Count() > 0)
				return ErrorColor;

			if (res.Warnings.Count() > 0)
				return WarningColor;

			return SuccessColor;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
