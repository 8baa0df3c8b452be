using System;
using System.Reflection;

namespace Alnotor.RFID
{
	/// <summary>
	/// Reads and writes a dotted property path ("epc.serial", "PC.Toggle") of an object; names are case-insensitive.
	/// </summary>
	public static class Reflection
	{
		private const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

		/// <summary>Value at the path; null when a member on the way is null.</summary>
		public static object GetPath(string path, object obj)
		{
			foreach (string name in path.Split('.'))
			{
				if (obj == null)
					return null;
				obj = GetProperty(obj, name).GetValue(obj, null);
			}
			return obj;
		}

		/// <summary>Sets the value at the path, converting it to the property's type.</summary>
		public static void SetPath(string path, object obj, object value)
		{
			string[] names = path.Split('.');
			for (int i = 0; i < names.Length - 1; i++)
			{
				obj = GetProperty(obj, names[i]).GetValue(obj, null);
				if (obj == null)
					throw new NullReferenceException(path + ": " + names[i] + " is null");
			}

			PropertyInfo property = GetProperty(obj, names[names.Length - 1]);
			Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
			if (value != null && !type.IsInstanceOfType(value))
			{
				if (type.IsEnum)
					value = value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
				else
					value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
			}
			property.SetValue(obj, value, null);
		}

		private static PropertyInfo GetProperty(object obj, string name)
		{
			PropertyInfo property = null;
			foreach (PropertyInfo candidate in obj.GetType().GetProperties(Flags))
			{
				if (string.Equals(candidate.Name, name, StringComparison.OrdinalIgnoreCase) && candidate.GetIndexParameters().Length == 0)
				{
					// the most derived declaration wins over hidden ones
					if (property == null || property.DeclaringType.IsAssignableFrom(candidate.DeclaringType))
						property = candidate;
				}
			}
			if (property == null)
				throw new MissingMemberException(obj.GetType().FullName, name);
			return property;
		}
	}
}
