/*
 * Renders a label design page into one-bit images and hands the packed bytes to a subclass that
 * writes them in a printer language. Each render runs Init once, then Paint for each image, then
 * returns the text from Finish. GetText draws every panel into one page-sized bitmap and paints it
 * once at the origin. GetText2 draws each panel into its own bitmap and paints it at that panel's
 * offset. Design coordinates become pixels when multiplied by dpi / 100, and MaxHeight is cut to
 * the page height before Init reads it.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.Printing.Labels
{
	public abstract class PrintAsImageBase
	{
		protected DesignPageInfo designPageInfo;

		protected int DpiX;

		protected int DpiY;

		protected int MaxHeight;

		private float coefficientX;

		private float coefficientY;

		public abstract void Init();

		public abstract string Finish();

		public abstract void Paint(int x, int y, byte[] data, int width, int height);

		protected PrintAsImageBase(DesignPageInfo designPageInfo, int dpiX, int dpiY, int maxHeight)
		{
			this.designPageInfo = designPageInfo;
			DpiX = dpiX;
			DpiY = dpiY;
			MaxHeight = maxHeight;
			// These are pixels per design unit on each axis. At 203 dpi the factor is 2.03, so a
			// width of 150 becomes 304.5 before the callers round it up.
			this.coefficientX = dpiX / 100f;
			this.coefficientY = dpiY / 100f;
		}

		public void Bind(string[] keys, object[] data)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Keys and values pair by index. A null or empty key drops its value, a repeated key
			// keeps the last value, and a data array shorter than keys throws
			// IndexOutOfRangeException.
			for (int i = 0; i < keys.Length; i++)
			{
				string key = keys[i];
				object value = data[i];
				if (!string.IsNullOrEmpty(key))
				{
					dictionary[key] = value;
				}
			}
			this.designPageInfo.Bind(dictionary);
		}

		private void SetNotUseBit(byte[] rgbValues, int Height, int Stride, int Width, int requiredWidthSize)
		{
			// Bits in each row's last byte that lie beyond Width are set to 1, so the blank-byte
			// trimming treats them as white background. For example, a Width of 100 needs 13
			// bytes, which leaves 104 - 100 = 4 padding bits, so mask 0x0F is ORed into byte 12 of
			// every row.
			int num = requiredWidthSize * 8 - Width;
			if (num > 0)
			{
				int num2 = requiredWidthSize - 1;
				int num3 = 0;
				for (int i = 0; i < num; i++)
				{
					num3 <<= 1;
					num3 |= 1;
				}
				for (int i = 0; i < Height; i++)
				{
					rgbValues[i * Stride + num2] = (byte)(rgbValues[i * Stride + num2] | num3);
				}
			}
		}

		private int GetRightField(byte[] rgbValues, int Height, int Stride, int rightField)
		{
			bool flag = true;
			// Walks byte columns leftward from rightField for as long as every row holds 255
			// there. It returns the rightmost column with a dark bit, or -1 if every column is
			// blank.
			while (flag && rightField >= 0)
			{
				for (int i = 0; i < Height; i++)
				{
					if (rgbValues[i * Stride + rightField] != 255)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					rightField--;
				}
			}
			return rightField;
		}

		private int GetLeftField(byte[] rgbValues, int Height, int Stride, int rightField)
		{
			int num = 0;
			bool flag = true;
			// Walks byte columns rightward from 0 while they are fully blank. It returns the first
			// column with a dark bit, or rightField + 1 if there is none.
			while (flag && num <= rightField)
			{
				for (int i = 0; i < Height; i++)
				{
					if (rgbValues[i * Stride + num] != 255)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					num++;
				}
			}
			return num;
		}

		private int GetTopField(byte[] rgbValues, int Height, int Stride, int rightField)
		{
			int num = 0;
			// Scans bytes in raster order up to column rightField and stops at the first dark
			// byte. A row is counted only when its rightField byte is reached still blank, so the
			// result is the index of the first row with ink.
			for (int i = 0; i < rgbValues.Length; i++)
			{
				if (i % Stride <= rightField)
				{
					if (rgbValues[i] != 255)
					{
						break;
					}
					if (i % Stride == rightField)
					{
						num++;
					}
				}
			}
			return num;
		}

		private int GetBottomField(byte[] rgbValues, int Height, int Stride, int rightField)
		{
			int num = Height - 1;
			// Scans backward under the same column limit, decrementing whenever a row's byte 0 is
			// reached still blank. The result is the last row with ink, or -1 for an all-blank
			// image.
			for (int i = rgbValues.Length - 1; i >= 0; i--)
			{
				if (i % Stride <= rightField)
				{
					if (rgbValues[i] != 255)
					{
						break;
					}
					if (i % Stride == 0)
					{
						num--;
					}
				}
			}
			return num;
		}

		private void GetExtremeField(byte[] rgbValues, int Height, int Stride, ref int rightField, out int leftField, out int topField, out int bottomField, bool rightClippingOnly)
		{
			rightField = GetRightField(rgbValues, Height, Stride, rightField);
			// Right-only clipping keeps every row and the left edge, so painted images keep their
			// top-left origin.
			if (rightClippingOnly)
			{
				leftField = 0;
				topField = 0;
				bottomField = Height - 1;
				return;
			}
			leftField = GetLeftField(rgbValues, Height, Stride, rightField);
			topField = GetTopField(rgbValues, Height, Stride, rightField);
			bottomField = GetBottomField(rgbValues, Height, Stride, rightField);
		}

		public byte[] GetBitmapArray(System.Drawing.Bitmap bmp, out int width, out int height, bool rightClippingOnly)
		{
			width = (height = 0);
			bmp = MonochromeBitmap.Of(bmp);
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height);
			System.Drawing.Imaging.BitmapData bitmapData = bmp.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
			IntPtr scan = bitmapData.Scan0;
			// This is the number of bytes per row, rounded up, so a width of 100 gives 13. The
			// locked stride can be larger because GDI+ aligns rows to four bytes (16 in this
			// case), so stride is used for addressing and num only for the bytes in use.
			int num = (bmp.Width % 8 != 0) ? (bmp.Width / 8 + 1) : (bmp.Width / 8);
			int rightField = num - 1;
			int leftField = 0;
			int topField = 0;
			int bottomField = height - 1;
			int stride = bitmapData.Stride;
			int num2 = bitmapData.Stride * bmp.Height;
			byte[] array = new byte[num2];
			System.Runtime.InteropServices.Marshal.Copy(scan, array, 0, num2);
			SetNotUseBit(array, bmp.Height, stride, bmp.Width, num);
			GetExtremeField(array, bmp.Height, stride, ref rightField, out leftField, out topField, out bottomField, rightClippingOnly);
			height = bottomField - topField + 1;
			width = rightField - leftField + 1;
			byte[] array2 = new byte[height * width];
			int num3 = 0;
			int num4 = 0;
			num3 = topField * stride;
			while (num3 < (bottomField + 1) * stride)
			{
				int num5 = num3 % stride;
				if (num5 >= leftField && num5 <= rightField)
				{
					// Each byte is inverted so that dark pixels become 1 bits in the output, which
					// is sized in bytes across and rows down.
					array2[num4++] = (byte)(~array[num3]);
				}
				num3++;
			}
			bmp.UnlockBits(bitmapData);
			return array2;
		}

		public System.Drawing.Bitmap ResizeBitmap(System.Drawing.Bitmap bmp, int width, int height)
		{
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height);
			using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
			{
				graphics.DrawImage(bmp, 0, 0, width, height);
			}
			return bitmap;
		}

		public string GetText2()
		{
			System.Drawing.Size realSize = designPageInfo.PrintingPageInfo.GetRealSize();
			// Here the page height is truncated and then bumped by one row, whereas GetText rounds
			// it up. In both methods MaxHeight only ever decreases, and it stays lowered for later
			// calls.
			int num = (int)(realSize.Height * coefficientY) + 1;
			if (num < MaxHeight)
			{
				MaxHeight = num;
			}
			Init();
			System.Drawing.SizeF dpiFactor = new System.Drawing.SizeF(coefficientX, coefficientY);
			foreach (TransformationPanelInfo current in designPageInfo.Panels)
			{
				System.Drawing.Rectangle bounds = current.Bounds;
				int width = (int)System.Math.Ceiling((double)((float)bounds.Width * coefficientX));
				int height = (int)System.Math.Ceiling((double)((float)bounds.Height * coefficientY));
				// Offsets round up to whole pixels, so a bounds X of 25 at factor 2.03 gives 50.75
				// and lands at pixel 51.
				int x = (int)System.Math.Ceiling((double)((float)bounds.X * coefficientX));
				int y = (int)System.Math.Ceiling((double)((float)bounds.Y * coefficientY));
				Glyph glyph = current.GlyphInfo.Glyph;
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height))
				{
                    bitmap.SetResolution(DpiX, DpiY);
                    System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
					graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
					graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.AssumeLinear;
					graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
					// Single-bit grid-fit text keeps glyph edges free of antialiased grey, since
					// the image ends up as one bit per pixel.
					graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
					graphics.Clear(System.Drawing.Color.White);
					if (current.RotationAngle != 0f)
					{
						System.Drawing.SizeF sizeF = new System.Drawing.SizeF(glyph.Size.Width * coefficientX, glyph.Size.Height * coefficientY);
						current.RestoreMatrix(sizeF);
						graphics.Transform = current.Matrix;
					}
					glyph.Render(graphics, dpiFactor);
					if (current.RotationAngle != 0f)
					{
						graphics.ResetTransform();
					}
					graphics.Dispose();
					int num2;
					int num3;
					// Only trailing blank byte columns are trimmed from the panel bitmap before it
					// is painted at the panel's pixel offset.
					byte[] bitmapArray = GetBitmapArray(bitmap, out num2, out num3, true);
					Paint(x, y, bitmapArray, num2, num3);
					string fileName = "D:\\СмартБазы\\PrintXaml\\LabelTemplates\\ComponentInfo" + current.ComponentName + ".jpg";
					try
					{
						bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
					}
					catch (Exception)
					{
						// The image copy is optional; the printer text does not depend on it.
					}
				}
			}
			return Finish();
		}

		public string GetText()
		{
			System.Drawing.Size realSize = designPageInfo.PrintingPageInfo.GetRealSize();
			int num = (int)System.Math.Ceiling((double)((float)realSize.Height * coefficientY));
			if (num < MaxHeight)
			{
				MaxHeight = num;
			}
			Init();
			int num2 = (int)System.Math.Ceiling((double)((float)realSize.Width * coefficientX));
			int num3 = num;
			System.Drawing.SizeF dpiFactor = new System.Drawing.SizeF(coefficientX, coefficientY);
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(num2, num3))
			{
				bitmap.SetResolution(DpiX, DpiY);
				System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
				graphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
				graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.AssumeLinear;
				graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.Half;
				graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

				graphics.SetClip(new System.Drawing.RectangleF(0, 0, (float)num2, (float)num3));
				graphics.Clear(System.Drawing.Color.White);
				foreach (TransformationPanelInfo transformationPanelInfo in designPageInfo.Panels)
				{
					System.Drawing.Rectangle bounds = transformationPanelInfo.Bounds;
					float width = (float)bounds.Width * coefficientX;
					float height = (float)bounds.Height * coefficientY;
					int num4 = (int)System.Math.Ceiling((double)((float)bounds.X * coefficientX));
					int num5 = (int)System.Math.Ceiling((double)((float)bounds.Y * coefficientY));
					Glyph glyph = transformationPanelInfo.GlyphInfo.Glyph;
					if (transformationPanelInfo.RotationAngle != 0f)
					{
						System.Drawing.RectangleF r = new System.Drawing.RectangleF(num4, num5, glyph.Size.Width * coefficientX, glyph.Size.Height * coefficientY);
						transformationPanelInfo.RestoreMatrix(r);
						graphics.Transform = transformationPanelInfo.Matrix;
					}
					// Under the default prepend order, this offset applies inside any rotation
					// matrix set just above, so the glyph draws in panel-local coordinates. The
					// clip that follows is given in those coordinates, so it limits drawing to the
					// panel's pixel size.
					graphics.TranslateTransform(num4, num5);					
					graphics.SetClip(new System.Drawing.RectangleF(0, 0, width, height));
					glyph.Render(graphics, dpiFactor);
					// The offset is undone so that the next panel starts from the untranslated
					// transform.
					graphics.TranslateTransform(-num4, -num5);
					if (transformationPanelInfo.RotationAngle != 0f)
					{
						graphics.ResetTransform();
					}
				}
				graphics.Dispose();
				int num6;
				int num7;
				byte[] bitmapArray = GetBitmapArray(bitmap, out num6, out num7, true);
				// A single paint at the origin covers the whole page, because right-only trimming
				// keeps row 0 and column 0.
				Paint(0, 0, bitmapArray, num6, num7);

				string filename = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(PrintAsImageBase).Assembly.Location), "ComponentInfo.jpg");
				try
				{
					bitmap.Save(filename, System.Drawing.Imaging.ImageFormat.Jpeg);
				}
				catch (Exception)
				{
					// The image copy is optional; the printer text does not depend on it.
				}
			}
			return Finish();
		}
	}
}
