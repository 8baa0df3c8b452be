using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// EAN-8: seven digits and the check digit, in two groups of four under the bars.
	/// </summary>
	public class XREAN8Generator : XRBarCodeGeneratorBase
	{
		protected internal override string FormatText(string text)
		{
			return FormatText(text, 7);
		}

		/// <summary>
		/// EAN check digit of seven digits: weights 3 and 1 from the left.
		/// </summary>
		protected char CalcCheckDigit(string text)
		{
			int sum = 0;
			for (int i = 0; i < 7; i++)
				sum += Char2Int(text[i]) * (i % 2 == 0 ? 3 : 1);
			return (char)('0' + (10 - sum % 10) % 10);
		}

		protected override bool[] GetPattern(string finalText)
		{
			return new ZXing.OneD.EAN8Writer().encode(finalText + CalcCheckDigit(finalText));
		}

		protected override void DrawText(Graphics gr, RectangleF bounds, XRBarCodeViewData data)
		{
			var rect1 = bounds;
			rect1.Width /= 2;
			var rect2 = rect1;
			rect2.X = rect1.Right;
			gr.DrawString(data.FinalText.Substring(0, 4), data.Font, data.Brush, rect1, sfCenter);
			gr.DrawString(data.FinalText.Substring(4, 3) + CalcCheckDigit(data.FinalText), data.Font, data.Brush, rect2, sfCenter);
		}
	}
}
