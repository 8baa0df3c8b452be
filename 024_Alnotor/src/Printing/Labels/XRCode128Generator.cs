using System.Collections;
using System.Collections.Generic;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// Code 128. charSetA holds the character of every code set A value; the function codes that
	/// can stand in the text (FNC1 = 102 …) are characters above the ASCII range.
	/// </summary>
	public class XRCode128Generator : XRBarCodeGeneratorBase
	{
		protected static char[] charSetA;

		static XRCode128Generator()
		{
			charSetA = new char[106];
			for (int i = 0; i < 64; i++)
				charSetA[i] = (char)(' ' + i);
			for (int i = 64; i < 96; i++)
				charSetA[i] = (char)(i - 64);
			charSetA[96] = '\u00f3'; // FNC3
			charSetA[97] = '\u00f2'; // FNC2
			charSetA[98] = '\u0080'; // SHIFT
			charSetA[99] = '\u0081'; // CODE C
			charSetA[100] = '\u0082'; // CODE B
			charSetA[101] = '\u00f4'; // FNC4
			charSetA[102] = '\u00f1'; // FNC1
			charSetA[103] = '\u0083'; // START A
			charSetA[104] = '\u0084'; // START B
			charSetA[105] = '\u0085'; // START C
		}

		/// <summary>
		/// Adds the function codes ('f' = FNC1) that the text may hold.
		/// </summary>
		protected virtual void InsertControlCharsIndexes(ArrayList text)
		{
		}

		/// <summary>
		/// Keeps the printable ASCII characters and the allowed function codes.
		/// </summary>
		protected virtual char[] PrepareText(string text)
		{
			var controls = new ArrayList();
			InsertControlCharsIndexes(controls);
			var result = new List<char>();
			foreach (char ch in text)
			{
				if (ch >= ' ' && ch <= '~')
					result.Add(ch);
				else if (ch == charSetA[102] && controls.Contains('f'))
					result.Add(ch);
			}
			return result.ToArray();
		}

		protected override bool[] GetPattern(string finalText)
		{
			return new ZXing.OneD.Code128Writer().encode(new string(PrepareText(finalText)));
		}
	}
}
