using System;
using System.Globalization;

namespace Alnotor.DataCollection
{
	/// <summary>
	/// Culture-independent conversions of values to and from their text (the members the RFID library calls).
	/// </summary>
	public static class Convertion
	{
		public static decimal ToDecimal(string value)
		{
			return decimal.Parse(value.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
		}

		public static string ToString(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static bool ToBoolean(string value)
		{
			return bool.Parse(value.Trim());
		}
	}
}
