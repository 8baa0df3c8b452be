using System.Collections.Generic;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// UPC/EAN add-on of two or five digits: start guard 1011, then each digit in the odd ('0') or
	/// even ('a') set that the parity string of the check value gives, digits separated by 01.
	/// </summary>
	public abstract class XRUPCSupplementalNGeneratorBase : XRBarCodeGeneratorBase
	{
		static readonly string[] oddPatterns = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };
		static readonly string[] evenPatterns = { "0100111", "0110011", "0011011", "0100001", "0011101", "0111001", "0000101", "0010001", "0001001", "0010111" };

		protected abstract int CalcCheckDigit(string text);

		protected abstract int GetMaxCharsCount();

		protected abstract string GetParityString(int checkDigit);

		protected internal override string FormatText(string text)
		{
			return FormatText(text, GetMaxCharsCount());
		}

		protected override bool[] GetPattern(string finalText)
		{
			string parity = GetParityString(CalcCheckDigit(finalText));
			var modules = new List<bool>();
			foreach (char ch in "1011")
				modules.Add(ch == '1');
			for (int i = 0; i < finalText.Length; i++)
			{
				if (i > 0)
				{
					modules.Add(false);
					modules.Add(true);
				}
				int digit = Char2Int(finalText[i]);
				string pattern = parity[i] == 'a' ? evenPatterns[digit] : oddPatterns[digit];
				foreach (char ch in pattern)
					modules.Add(ch == '1');
			}
			return modules.ToArray();
		}
	}
}
