using System.Collections;
using System.Text;

namespace Alnotor.RFID
{
	public static class StringBuilderExtensions
	{
		/// <summary>Appends the items' text with the separator between them.</summary>
		public static StringBuilder Append(this StringBuilder sb, IEnumerable items, string separator)
		{
			bool first = true;
			foreach (object item in items)
			{
				if (!first)
					sb.Append(separator);
				sb.Append(item);
				first = false;
			}
			return sb;
		}
	}
}
