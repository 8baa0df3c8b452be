using System;
using System.Drawing;
using System.IO;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// Drawing surface that glyphs render through (Glyph.Render(IPrintingGraphics)); the sender is the
	/// glyph that draws.
	/// </summary>
	public interface IPrintingGraphics
	{
		void DrawLine(Object sender, Pen pen, PointF start, PointF end);
		void DrawEllipse(Object sender, Pen pen, Color backcolor, RectangleF rect);
		void DrawRectangle(Object sender, Pen pen, Color backcolor, RectangleF rect);
		void DrawImage(Object sender, Image image, RectangleF rect, ImageSizeMode mode, BorderSide borders, Pen borderPen);
		void DrawText(Object sender, string text, Color forecolor, Font font, RectangleF rect, TextFormatOptions formatOptions, TextFitOptions fitOptions, Color backcolor, BorderSide borders, Pen borderPen);
		void DrawBarcode(Object sender, string text, RectangleF rect, BarcodeSettings barcodeSettings);
		void SetClipAndRotation(TransformationPanelInfo panel);
		void SetClipAndRotation(RectangleF clip, float angle);
		void ResetTransform();
		void StartJob(Stream stream);
		void BeginPage();
		void FinishAndRenderPage(Stream stream);
		void FinishJob(Stream stream);
	}
}
