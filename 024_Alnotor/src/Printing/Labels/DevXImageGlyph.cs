using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// A picture: stored in the component description as base64 ("Image"), or bound as bytes or an
	/// Image; drawn stretched, zoomed or at its own size.
	/// </summary>
	public class DevXImageGlyph : DevXGlyph, INativeDraw
	{
		public Image Image { get; set; }
		public ImageSizeMode Sizing { get; set; }

		public override void Load(Dictionary<string, object> dict)
		{
			SetValue(dict, "Image", obj =>
			{
				Image = FromBytes(Convert.FromBase64String(obj as string));
			});
			SetValue(dict, "Sizing", obj =>
			{
				Sizing = (ImageSizeMode)Enum.Parse(typeof(ImageSizeMode), obj as string);
			});
			SetValue(dict, "Bounds", SetSize);
		}

		static Image FromBytes(byte[] bytes)
		{
			return new Bitmap(new MemoryStream(bytes));
		}

		public override bool OverwriteGraphics
		{
			get { return true; }
		}

		public override Glyph Clone()
		{
			return new DevXImageGlyph() { Image = Image, Sizing = Sizing };
		}

		public override void Render(Graphics g, SizeF dpiFactor)
		{
			if (Image == null)
				return;
			float width = Size.Width * dpiFactor.Width;
			float height = Size.Height * dpiFactor.Height;
			switch (Sizing)
			{
				case ImageSizeMode.StretchImage:
					g.DrawImage(Image, 0, 0, width, height);
					break;
				case ImageSizeMode.ZoomImage:
					float scale = Math.Min(width / Image.Width, height / Image.Height);
					float w = Image.Width * scale;
					float h = Image.Height * scale;
					g.DrawImage(Image, (width - w) / 2, (height - h) / 2, w, h);
					break;
				default:
					g.DrawImage(Image, 0, 0, Image.Width * dpiFactor.Width * 100f / Image.HorizontalResolution, Image.Height * dpiFactor.Height * 100f / Image.VerticalResolution);
					break;
			}
		}

		public override void Render(IPrintingGraphics g)
		{
			g.DrawImage(this, Image, (RectangleF)Bounds, Sizing, Borders, new Pen(new SolidBrush(BorderColor), BorderWidth));
		}

		public override void SetBindingName(DataBinding dataBinding)
		{
			BindingName = dataBinding.BindingName;
		}

		public override void Bind(Dictionary<string, object> data)
		{
			if (!string.IsNullOrEmpty(BindingName) && data.ContainsKey(BindingName))
			{
				var value = data[BindingName];
				if (value is Image)
					Image = (Image)value;
				else if (value is byte[])
					Image = FromBytes((byte[])value);
			}
		}

		public override void Bind(Glyph glyph)
		{
			var imageGlyph = glyph as DevXImageGlyph;
			if (imageGlyph != null)
			{
				Image = imageGlyph.Image;
			}
		}
	}
}
