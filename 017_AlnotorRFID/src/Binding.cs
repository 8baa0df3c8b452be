using System;
using System.Text;

namespace Alnotor.RFID
{
	/// <summary>
	/// Binds a member (Path) of a command part to an expression written in braces, {expr}.
	/// The host evaluates the expression; here it is only kept and printed.
	/// </summary>
	public class Binding
	{
		public string Path { get; set; }
		public string Expression { get; set; }

		/// <summary>
		/// Appends the bound expression in braces, or else the value itself.
		/// </summary>
		public static void ValueToString(StringBuilder sb, object value, Binding binding)
		{
			if (binding != null)
			{
				sb.Append('{').Append(binding.Expression).Append('}');
			}
			else if (value == null)
			{
				sb.Append("null");
			}
			else if (value is string)
			{
				sb.Append('"').Append(value).Append('"');
			}
			else
			{
				sb.Append(value);
			}
		}
	}
}
