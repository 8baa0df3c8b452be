/*
 * Splits a System.Drawing ContentAlignment into its vertical and horizontal parts and turns it
 * into GDI+ text layout settings. GetStringFormat is built on GetVertical and GetHorizontal.
 * GetTextAlignment maps the same nine values one to one onto TextAlignment.
 */
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	public abstract class Alignment
	{
		/// <summary>
		/// Only the three Bottom values give Bottom and only the three Middle values give Middle.
		/// Every other value falls to Top, including any value that is not one of the nine named
		/// ones.
		/// </summary>
		public static VerticalAlign GetVertical(ContentAlignment align)
		{
			if(align == ContentAlignment.BottomCenter | align == ContentAlignment.BottomLeft | align == ContentAlignment.BottomRight)
				return VerticalAlign.Bottom;
			else if(align == ContentAlignment.MiddleCenter | align == ContentAlignment.MiddleLeft | align == ContentAlignment.MiddleRight)
				return VerticalAlign.Middle;
			else
				return VerticalAlign.Top;
		}

		/// <summary>
		/// Left and Center are matched explicitly, so Right is the fallback for every other value,
		/// for example MiddleRight or an unnamed value.
		/// </summary>
		public static HorizontalAlign GetHorizontal(ContentAlignment align)
		{
			if(align == ContentAlignment.BottomLeft | align == ContentAlignment.MiddleLeft | align == ContentAlignment.TopLeft)
				return HorizontalAlign.Left;
			else if(align == ContentAlignment.BottomCenter | align == ContentAlignment.MiddleCenter | align == ContentAlignment.TopCenter)
				return HorizontalAlign.Center;
			else
				return HorizontalAlign.Right;
		}

		/// <summary>
		/// Near, Center or Far is chosen for each axis; for example, BottomRight gives
		/// LineAlignment Far and Alignment Far. The caller owns the returned StringFormat and must
		/// dispose it, as TextGlyph.Render does with a using block.
		/// </summary>
		public static StringFormat GetStringFormat(ContentAlignment align)
		{
			StringFormat format = new StringFormat();
			format.Trimming = StringTrimming.EllipsisCharacter;  
			switch(GetVertical(align))
			{
				case VerticalAlign.Top:
					format.LineAlignment = StringAlignment.Near;
					break;
				case VerticalAlign.Middle:
					format.LineAlignment = StringAlignment.Center;
					break;
				case VerticalAlign.Bottom:
					format.LineAlignment = StringAlignment.Far;
					break;
			}
			switch(GetHorizontal(align))
			{
				case HorizontalAlign.Left:
					format.Alignment = StringAlignment.Near;
					break;
				case HorizontalAlign.Center:
					format.Alignment = StringAlignment.Center;
					break;
				case HorizontalAlign.Right:
					format.Alignment = StringAlignment.Far;
					break;
			}
			return format;
		}

		public TextAlignment GetTextAlignment(ContentAlignment align)
		{
			switch(align)
			{
				case ContentAlignment.TopLeft:
					return TextAlignment.TopLeft;
				case ContentAlignment.TopCenter:
					return TextAlignment.TopCenter;
				case ContentAlignment.TopRight:
					return TextAlignment.TopRight;
				case ContentAlignment.MiddleLeft:
					return TextAlignment.MiddleLeft;
				case ContentAlignment.MiddleCenter:
					return TextAlignment.MiddleCenter;
				case ContentAlignment.MiddleRight:
					return TextAlignment.MiddleRight;
				case ContentAlignment.BottomLeft:
					return TextAlignment.BottomLeft;
				case ContentAlignment.BottomCenter:
					return TextAlignment.BottomCenter;
				case ContentAlignment.BottomRight:
					return TextAlignment.BottomRight;
				default:
					return TextAlignment.TopLeft;
			}
		}
	}
}
