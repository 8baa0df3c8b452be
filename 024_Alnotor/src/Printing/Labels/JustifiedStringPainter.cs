using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// Draws text justified to both edges of the box: words are wrapped into lines, and the spare
	/// width of every line but the last is shared between its gaps.
	/// </summary>
	public static class JustifiedStringPainter
	{
		public static void DrawString(string text, Graphics g, Font font, Brush brush, RectangleF rect, StringFormat sf)
		{
			var lines = new List<List<string>>();
			foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
			{
				var line = new List<string>();
				foreach (var word in paragraph.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
				{
					line.Add(word);
					if (line.Count > 1 && g.MeasureString(string.Join(" ", line), font).Width > rect.Width)
					{
						line.RemoveAt(line.Count - 1);
						lines.Add(line);
						line = new List<string> { word };
					}
				}
				lines.Add(line);
				lines.Add(null); // конец абзаца: последняя строка не растягивается
			}

			float lineHeight = font.GetHeight(g);
			int count = 0;
			foreach (var line in lines)
			{
				if (line != null) count++;
			}
			float y = rect.Y;
			if (sf.LineAlignment == StringAlignment.Center)
				y += (rect.Height - count * lineHeight) / 2;
			else if (sf.LineAlignment == StringAlignment.Far)
				y += rect.Height - count * lineHeight;

			for (int i = 0; i < lines.Count; i++)
			{
				var line = lines[i];
				if (line == null) continue;
				bool last = i + 1 >= lines.Count || lines[i + 1] == null;
				float wordsWidth = 0;
				foreach (var word in line)
					wordsWidth += g.MeasureString(word, font, int.MaxValue, StringFormat.GenericTypographic).Width;
				float gap = g.MeasureString(" ", font).Width;
				if (!last && line.Count > 1)
					gap = (rect.Width - wordsWidth) / (line.Count - 1);
				float x = rect.X;
				foreach (var word in line)
				{
					g.DrawString(word, font, brush, x, y, StringFormat.GenericTypographic);
					x += g.MeasureString(word, font, int.MaxValue, StringFormat.GenericTypographic).Width + gap;
				}
				y += lineHeight;
			}
		}
	}
}
