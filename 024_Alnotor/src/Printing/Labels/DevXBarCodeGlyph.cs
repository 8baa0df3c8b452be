using System;
using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// A 1-D barcode of the bound text, drawn by the generator of its symbology.
	/// </summary>
	public class DevXBarCodeGlyph : DevXGlyph, INativeDraw
	{
		public DevXBarCodeGlyph()
		{
			Symbology = XRBarCodeSymbology.Code128;
			Module = 2;
			ShowText = true;
		}

		public string Text { get; set; }
		public XRBarCodeSymbology Symbology { get; set; }
		public float Module { get; set; }
		public bool ShowText { get; set; }

		public override void Load(Dictionary<string, object> dict)
		{
			SetValue(dict, "Text", obj =>
			{
				Text = obj as string;
			});
			SetValue(dict, "Symbology", obj =>
			{
				Symbology = (XRBarCodeSymbology)Enum.Parse(typeof(XRBarCodeSymbology), obj as string);
			});
			SetValue(dict, "Module", obj =>
			{
				Module = float.Parse(obj as string, System.Globalization.CultureInfo.InvariantCulture);
			});
			SetValue(dict, "ShowText", obj =>
			{
				ShowText = bool.Parse(obj as string);
			});
			SetValue(dict, "Bounds", SetSize);
			if (Font == null)
			{
				SetValue(dict, "Style_X_Font", obj =>
				{
					Font = Glyph.ParseFont(obj);
				});
			}
		}

		public override bool OverwriteGraphics
		{
			get { return true; }
		}

		public override Glyph Clone()
		{
			return new DevXBarCodeGlyph() { Text = Text, Symbology = Symbology, Module = Module, ShowText = ShowText };
		}

		public override void Render(Graphics g, SizeF dpiFactor)
		{
			if (string.IsNullOrEmpty(Text))
				return;
			var data = new XRBarCodeViewData
			{
				Module = Module * dpiFactor.Width,
				ShowText = ShowText,
				Font = Font,
				Brush = Brushes.Black
			};
			var bounds = new RectangleF(0, 0, Size.Width * dpiFactor.Width, Size.Height * dpiFactor.Height);
			XRBarCodeGeneratorFactory.Create(Symbology).Draw(g, bounds, Text, data);
		}

		public override void Render(IPrintingGraphics g)
		{
			g.DrawBarcode(this, Text, (RectangleF)Bounds, new BarcodeSettings { Module = Module, ShowCaption = ShowText, Font = Font });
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
				Text = result != null ? result.ToString() : "";
			}
		}

		public override void Bind(Glyph glyph)
		{
			var barCodeGlyph = glyph as DevXBarCodeGlyph;
			if (barCodeGlyph != null)
			{
				Text = barCodeGlyph.Text;
			}
		}
	}
}
