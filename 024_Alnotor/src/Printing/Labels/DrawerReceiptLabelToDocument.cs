/*
 * Paginates the receipt layout onto caller-supplied Graphics pages rather than bitmaps. The
 * constructor builds and sorts the sections and creates a lazy iterator over Print. Each
 * PrintDocument call points the iterator at a fresh page and resumes it. Print yields true when
 * the next section or row would overflow the page, and yields false once all sections are drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Alnotor.Printing.Labels
{
	public class DrawerReceiptLabelToDocument
	{
		private DesignPageInfo designPageInfo;
		private List<ReceiptSection> sections;
		private int width;
		/// <summary>
		/// множитель для пересчета размеров и координат из мм в пиксели
		/// </summary>
		private SizeF dpiFactor;
		private int posInSections = 0;

		private int positionY = 0;
		private int maxHeight = 0;
		private Graphics graphics;
		private IEnumerator<bool> enumerator;

		public DrawerReceiptLabelToDocument(DesignPageInfo designPageInfo, SizeF dpiFactor, Dictionary<string, object> dict)
		{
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
			// Creating the enumerator runs none of Print, so nothing is drawn until the first
			// PrintDocument call.
			enumerator = this.Print().GetEnumerator();
		}

		/// <summary>
		/// These fields must be set before MoveNext, because the iterator reads them when it
		/// resumes. Returns true while more pages are needed, and false after the last page or on
		/// any later call.
		/// </summary>
		public Boolean PrintDocument(Graphics g, int height)
		{
			graphics = g;
			positionY = 0;
			maxHeight = height;
			if (enumerator.MoveNext()) return enumerator.Current;
			return false;
		}

		private IEnumerable<Boolean> Print()
		{
			this.posInSections = 0;
			for (int i = posInSections; i < sections.Count; i++)
			{
				var s = sections[i];
				if (s.IsOnePart)
				{
					// The positionY > 0 check lets a section taller than the page still be drawn
					// clipped on an empty page, instead of yielding empty pages forever.
					if (positionY + s.Height > maxHeight && positionY > 0)
					{
						yield return true;
					}
					s.DrawSection(graphics, positionY);
					positionY += s.Height;
				}
				else
				{
					// IsNoEmpty uses the remaining-row count that Next decrements, so the loop
					// checks for room before advancing and binding a row.
					while (s.IsNoEmpty())
					{
						if (positionY + s.Height > maxHeight && positionY > 0)
						{
							yield return true;
						}
						s.Next();
						s.DrawSection(graphics, positionY);
						positionY += s.Height;
					}
				}
			}
			yield return false;
		}
	}
}
