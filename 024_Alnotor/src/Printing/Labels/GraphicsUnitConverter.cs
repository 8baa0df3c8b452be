using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// Maps a TextAlignment onto the StringFormat alignments; the justified rows align to the left.
	/// </summary>
	public static class GraphicsUnitConverter
	{
		public static StringAlignment ToHorzStringAlignment(TextAlignment alignment)
		{
			switch (alignment)
			{
				case TextAlignment.TopCenter:
				case TextAlignment.MiddleCenter:
				case TextAlignment.BottomCenter:
					return StringAlignment.Center;
				case TextAlignment.TopRight:
				case TextAlignment.MiddleRight:
				case TextAlignment.BottomRight:
					return StringAlignment.Far;
				default:
					return StringAlignment.Near;
			}
		}

		public static StringAlignment ToVertStringAlignment(TextAlignment alignment)
		{
			switch (alignment)
			{
				case TextAlignment.MiddleLeft:
				case TextAlignment.MiddleCenter:
				case TextAlignment.MiddleRight:
				case TextAlignment.MiddleJustify:
					return StringAlignment.Center;
				case TextAlignment.BottomLeft:
				case TextAlignment.BottomCenter:
				case TextAlignment.BottomRight:
				case TextAlignment.BottomJustify:
					return StringAlignment.Far;
				default:
					return StringAlignment.Near;
			}
		}
	}
}
