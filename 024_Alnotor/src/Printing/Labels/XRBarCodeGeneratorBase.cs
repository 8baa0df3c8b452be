using System.Collections;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// Base of the 1-D barcode generators: turns the text into bar modules and draws them, with the
	/// human-readable text under the bars when ShowText is set.
	/// </summary>
	public abstract class XRBarCodeGeneratorBase
	{
		protected static StringFormat sfLeft;
		protected static StringFormat sfRight;
		protected static StringFormat sfCenter;

		static XRBarCodeGeneratorBase()
		{
			sfLeft = new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near };
			sfRight = new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Near };
			sfCenter = new StringFormat(StringFormat.GenericTypographic) { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };
			// libgdiplus lays a line out a little higher than Font.GetHeight, the height of the text box under the
			// bars: with LineLimit it draws no line there
			foreach (var sf in new[] { sfLeft, sfRight, sfCenter })
				sf.FormatFlags &= ~StringFormatFlags.LineLimit;
		}

		/// <summary>
		/// Bar modules of the formatted text, true for a dark module.
		/// </summary>
		protected abstract bool[] GetPattern(string finalText);

		protected internal virtual string FormatText(string text)
		{
			return text;
		}

		/// <summary>
		/// Pads with leading zeros, or cuts, to len characters.
		/// </summary>
		protected string FormatText(string text, int len)
		{
			if (text.Length >= len)
				return text.Substring(0, len);
			return text.PadLeft(len, '0');
		}

		protected internal virtual string MakeDisplayText(string text)
		{
			return text;
		}

		protected static int Char2Int(char ch)
		{
			return ch - '0';
		}

		protected virtual float GetLeftSpacing(Graphics gr, XRBarCodeViewData data)
		{
			return 0;
		}

		protected float MeasureCharWidth(Graphics gr, char ch, XRBarCodeViewData data, StringFormat sf)
		{
			return gr.MeasureString(new string(ch, 1), data.Font, PointF.Empty, sf).Width;
		}

		protected virtual void DrawText(Graphics gr, RectangleF bounds, XRBarCodeViewData data)
		{
			gr.DrawString(data.DisplayText, data.Font, data.Brush, bounds, sfCenter);
		}

		/// <summary>
		/// Draws text as a barcode in bounds: data.Module is the width of one module, data.Padding the
		/// space left of the barcode.
		/// </summary>
		public void Draw(Graphics gr, RectangleF bounds, string text, XRBarCodeViewData data)
		{
			data.FinalText = FormatText(text);
			data.DisplayText = MakeDisplayText(data.FinalText);
			bool[] modules = GetPattern(data.FinalText);
			data.Pattern = new ArrayList(modules);

			bool showText = data.ShowText && data.Font != null;
			float textHeight = showText ? data.Font.GetHeight(gr) : 0;
			float left = bounds.X + data.Padding + (showText ? GetLeftSpacing(gr, data) : 0);
			float barHeight = bounds.Height - textHeight;
			for (int i = 0; i < modules.Length; i++)
			{
				if (modules[i])
					gr.FillRectangle(data.Brush, left + i * data.Module, bounds.Y, data.Module, barHeight);
			}
			if (showText)
				DrawText(gr, new RectangleF(left, bounds.Y + barHeight, modules.Length * data.Module, textHeight), data);
		}
	}
}
