using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// A QR code of TextToEncode (or of the bound value), scaled to fill the glyph's square.
	/// QRCodeSize, when above 0, is the QR version.
	/// </summary>
	public class ZintBarcodeGlyph : Glyph, INativeDraw
	{
		public string TextToEncode { get; set; }
		public int QRCodeSize { get; set; }

		public override bool OverwriteGraphics
		{
			get { return true; }
		}

		public override Glyph Clone()
		{
			return new ZintBarcodeGlyph() { TextToEncode = TextToEncode, QRCodeSize = QRCodeSize };
		}

		public override void Render(Graphics g, SizeF dpiFactor)
		{
			if (string.IsNullOrEmpty(TextToEncode))
				return;
			var hints = new Dictionary<EncodeHintType, object>();
			hints[EncodeHintType.CHARACTER_SET] = "UTF-8";
			hints[EncodeHintType.MARGIN] = 0;
			if (QRCodeSize > 0)
				hints[EncodeHintType.QR_VERSION] = QRCodeSize;
			BitMatrix matrix = new ZXing.QrCode.QRCodeWriter().encode(TextToEncode, BarcodeFormat.QR_CODE, 0, 0, hints);

			float side = System.Math.Min(Size.Width * dpiFactor.Width, Size.Height * dpiFactor.Height);
			float module = side / matrix.Width;
			for (int y = 0; y < matrix.Height; y++)
			{
				for (int x = 0; x < matrix.Width; x++)
				{
					if (matrix[x, y])
						g.FillRectangle(Brushes.Black, x * module, y * module, module, module);
				}
			}
		}

		public override void Render(IPrintingGraphics g)
		{
			g.DrawBarcode(this, TextToEncode, (RectangleF)Bounds, new BarcodeSettings { QRVersion = QRCodeSize });
		}

		public override void SetBindingName(DataBinding dataBinding)
		{
			BindingName = dataBinding.BindingName;
			BindingFormat = dataBinding.Format;
		}

		public override void Bind(Dictionary<string, object> data)
		{
			if (!string.IsNullOrEmpty(BindingName) && data.ContainsKey(BindingName))
			{
				object result = FormatData(data[BindingName]);
				TextToEncode = result != null ? result.ToString() : "";
			}
		}

		public override void Bind(Glyph glyph)
		{
			var barcodeGlyph = glyph as ZintBarcodeGlyph;
			if (barcodeGlyph != null)
			{
				TextToEncode = barcodeGlyph.TextToEncode;
			}
		}
	}
}
