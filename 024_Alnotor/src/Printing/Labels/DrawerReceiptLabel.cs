/*
 * Renders a receipt layout into a series of white bitmaps and hands each finished bitmap to a
 * print callback. Each bitmap is capped at a pixel budget. The constructor turns every repeating
 * panel into a ReceiptSection, sorted top to bottom. Print draws single-part sections once and
 * repeating sections row by row. Whenever the current bitmap fills, CreateGraphics sizes the next
 * bitmap from the rows still to draw, and SaveImage flushes the previous one. Because
 * ReceiptSection.Next decrements Count, the sizing sees only the remaining rows. PrintToImage
 * draws only the first bitmap and returns it instead of printing it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Alnotor.Printing.Labels
{
	public class DrawerReceiptLabel
	{
		private DesignPageInfo designPageInfo;
		private List<ReceiptSection> sections;
		private int width;
		/// <summary>
		/// множитель для пересчета размеров и координат из мм в пиксели
		/// </summary>
		private SizeF dpiFactor;
		private int posInSections = 0;
		/// <summary>
		/// Pixel budget for one bitmap. The default is 8 * 256 * 1024 - 8000 = 2,089,152 pixels.
		/// </summary>
		private int maxPixels = 8 * 256 * 1024-8000;
		const int MaxPixels = 8 * 256 * 1024-8000;

		/// <summary>
		/// Next free pixel row in the current bitmap; a new bitmap is started once this reaches
		/// maxHeight.
		/// </summary>
		private int positionY = 0;
		private int maxHeight = 0;
		private Bitmap img;
		private Graphics graphics;
		private Action<Bitmap, Boolean> printBitmap;
		/// <summary>
		/// Set by CreateGraphics when the new bitmap will hold everything left to draw; passed to
		/// the callback so it can tell the final bitmap.
		/// </summary>
		private Boolean isLastReceiptImage = false;
		private int imgNumber=0;

		public DrawerReceiptLabel(DesignPageInfo designPageInfo, SizeF dpiFactor, Dictionary<string, object> dict, Action<Bitmap,Boolean> printBitmap)
		{
			this.printBitmap = printBitmap;
			this.dpiFactor = dpiFactor;
			var res = designPageInfo.PrintingPageInfo.GetRealSize();
			this.width = (int)(res.Width * dpiFactor.Width);
			this.designPageInfo = designPageInfo;
			this.sections = new List<ReceiptSection>();

			foreach (var o in designPageInfo.RepetitivePartPanels)
			{
				this.sections.Add(new ReceiptSection(o, dpiFactor, width, dict));
			}
			sections.Sort(ReceiptSection.Comparer);
		}

		public DrawerReceiptLabel(DesignPageInfo designPageInfo, SizeF dpiFactor, Dictionary<string, object> dict, Action<Bitmap,Boolean> printBitmap, int bufferSize)
			: this(designPageInfo, dpiFactor, dict, printBitmap)
		{
			// Subtracts 1000 from the buffer size and multiplies by eight, so a buffer size of
			// 10000 allows 72000 pixels.
			this.maxPixels = (bufferSize - 1000) * 8;
		}


		/// <summary>
		/// Passes the current bitmap to the callback, then disposes it and its Graphics. On failure
		/// it logs the bitmap's pixel count, disposes both and rethrows. Does nothing before the
		/// first bitmap exists.
		/// </summary>
		private void SaveImage()
		{
			if (this.img != null)
			{
				try
				{
					printBitmap(img, isLastReceiptImage);
				}
				catch (Exception ex)
				{
					Log.Write(String.Format("Print buffer {0} size {1} maxPixels {2}", imgNumber, img.Width*img.Height, maxPixels), ex);
					graphics.Dispose();
					img.Dispose();
					throw;
				}
				graphics.Dispose();
				img.Dispose();
				imgNumber += 1;
			}
		}

		private void CreateGraphics(int size)
		{
			// Flushes the previous bitmap first, so each new buffer prints the one before it.
			SaveImage();

			// Callers pass multiples of width, so this yields a whole number of rows.
			this.maxHeight = size / width;
			this.positionY = 0;

			img = new Bitmap(width, this.maxHeight);
			img.SetResolution(dpiFactor.Width * 100f, dpiFactor.Height * 100f);
			graphics = Graphics.FromImage(img);
			graphics.PageUnit = GraphicsUnit.Pixel;
			graphics.CompositingQuality = CompositingQuality.AssumeLinear;
			graphics.PixelOffsetMode = PixelOffsetMode.Half;
			graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;

			graphics.Clear(Color.White);
		}

		/// <summary>
		/// Sizes the next bitmap by summing height * width * Count over the remaining sections.
		/// Example: width 576, a 40-row section with 100 rows left gives 2,304,000 pixels, which is
		/// over the default budget. (2,089,152 / 23,040) = 90 rows fit, so the bitmap is 3600
		/// pixels high. Returns false when nothing is left to draw.
		/// </summary>
		private bool CreateGraphics()
		{
			int pixels = 0;
			for (int i = posInSections; i < sections.Count; i++)
			{
				var s = sections[i];
				var sectionSize = s.Height * width;
				var size = sectionSize * s.Count;
				// Sections with no remaining rows add nothing and are skipped.
				if (s.Count == 0) continue;
				if (pixels + size > maxPixels)
				{
					int partCount = 0;
					if (s.Count > 1)
					{
						partCount = (maxPixels - pixels) / sectionSize;
					}

					if (partCount > 0)
					{
						CreateGraphics(partCount * sectionSize + pixels);
					}
					else if (pixels > 0)
					{
						CreateGraphics(pixels);
					}
					else
					{
						CreateGraphics(sectionSize);
						if (s.Count == 1)
						{
							posInSections = i + 1;
						}
						if (posInSections == sections.Count)
						{
							isLastReceiptImage = true;
						}
					}
					// Sections before i are fully covered by this bitmap, so later sizing starts
					// from i.
					if (posInSections < i) posInSections = i;
					return true;
				}
				else
				{
					pixels += size;
				}
			}
			if (pixels == 0) return false;
			// Everything remaining fits, so this bitmap is the last one.
			CreateGraphics(pixels);
			posInSections = sections.Count;
			isLastReceiptImage = true;
			return true;
		}

		/// <summary>
		/// Draws into successive bitmaps until all sections are done. The last bitmap is flushed
		/// either when CreateGraphics finds nothing left or after the loop.
		/// </summary>
		public void Print()
		{
			this.posInSections = 0;
			for (int i = posInSections; i < sections.Count; i++)
			{
				if (graphics == null || positionY >= maxHeight)
				{
					if (!CreateGraphics())
					{
						SaveImage();
						return;
					}
				}
				var s = sections[i];
				if (s.IsOnePart)
				{
					s.DrawSection(graphics, positionY);
					positionY += s.Height;
				}
				else
				{
					// Next advances to the next row and binds its data; the rows drawn are
					// subtracted from Count before the next bitmap is sized.
					while (s.Next())
					{
						s.DrawSection(graphics, positionY);
						positionY += s.Height;
						if (positionY >= maxHeight)
						{
							if (!CreateGraphics())
							{
								SaveImage();
								return;
							}
						}
					}
				}
			}
			SaveImage();
		}

		/// <summary>
		/// дорисовывает до размера
		/// </summary>
		public Bitmap PrintToImage()
		{
			// Returns the single bitmap sized by CreateGraphics, without calling the print
			// callback, or null when there is nothing to draw. The caller owns the returned
			// bitmap.
			posInSections = 0;
			if (!CreateGraphics()) return null;
			for (int i = 0; i < sections.Count; i++)
			{
				if (positionY >= maxHeight)
				{
					graphics.Dispose();
					return img;
				}
				var s = sections[i];
				if (s.IsOnePart)
				{
					s.DrawSection(graphics, positionY);
					positionY += s.Height;
				}
				else
				{
					while (s.Next())
					{
						s.DrawSection(graphics, positionY);
						positionY += s.Height;
						if (positionY >= maxHeight)
						{
							graphics.Dispose();
							return img;
						}
					}
				}
			}
			graphics.Dispose();
			return img;
		}
	}
}
