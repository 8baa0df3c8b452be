using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// EAN-13: twelve digits and the check digit. The first digit stands left of the bars, the other
	/// twelve in two groups under them.
	/// </summary>
	public class XREAN13Generator : XRBarCodeGeneratorBase
	{
		protected internal override string FormatText(string text)
		{
			return FormatText(text, 12);
		}

		/// <summary>
		/// EAN check digit of the first twelve digits: weights 1 and 3 from the left.
		/// </summary>
		protected char CalcCheckDigit(string text)
		{
			int sum = 0;
			for (int i = 0; i < 12; i++)
				sum += Char2Int(text[i]) * (i % 2 == 0 ? 1 : 3);
			return (char)('0' + (10 - sum % 10) % 10);
		}

		protected override bool[] GetPattern(string finalText)
		{
			return new ZXing.OneD.EAN13Writer().encode(finalText + CalcCheckDigit(finalText));
		}

		protected override float GetLeftSpacing(Graphics gr, XRBarCodeViewData data)
		{
			return MeasureCharWidth(gr, data.FinalText[0], data, sfRight) + 10;
		}

		protected override void DrawText(Graphics gr, RectangleF bounds, XRBarCodeViewData data)
		{
			var text1 = data.FinalText.Substring(1, 6);
			var text2 = data.FinalText.Substring(7, 5) + CalcCheckDigit(data.FinalText);

			var rect1 = bounds;
			rect1.Width /= 2;
			var rect2 = rect1;
			rect2.X = rect1.Right;

			var rectCh1 = bounds;
			rectCh1.Width = GetLeftSpacing(gr, data);
			rectCh1.X -= rectCh1.Width;

			gr.DrawString(text1, data.Font, data.Brush, rect1, sfCenter);
			gr.DrawString(text2, data.Font, data.Brush, rect2, sfCenter);
			gr.DrawString(new string(data.FinalText[0], 1), data.Font, data.Brush, rectCh1, sfRight);
		}
	}
}
