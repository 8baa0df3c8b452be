/*
 * Turns one repeating panel of the layout into a drawable band measured in pixels. A single-part
 * band has a Count of 1 and binds from the shared dictionary. A repeating band evaluates
 * SourcePath to get its items; each Next call binds the next item's values into that dictionary
 * and re-evaluates panel visibility. DrawSection then clears the band and renders every visible
 * child at a given pixel row. The comparer orders bands by their design-space top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	public class ReceiptSection
	{
		/// <summary>
		/// Design-space top of the panel, left unscaled. The comparer and the child offsets use it.
		/// </summary>
		int positionY = 0;
		/// <summary>
		/// Rows still to draw; Next decrements it.
		/// </summary>
		int count = 0;
		int height = 0;
		int width = 0;
		RepetitivePartGlyph repetitivePartGlyph;
		List<ReceiptGlyphPanel> panels;
		SizeF dpiFactor;
		object current;
		private IEnumerator enumerator;
		private Dictionary<string, object> dict;
		private object sourceValue;
		private GlyphVisibleEvaluator evaluator;


		public bool IsOnePart
		{
			get { return repetitivePartGlyph.IsOnePart; }
		}


		private void CalcCount(GlyphVisibleEvaluator evaluator)
		{
			try
			{
				this.sourceValue = evaluator.EvaluateExpression(repetitivePartGlyph.SourcePath);
			}
			catch (Exception ex)
			{
				Log.Write($"Error eval SourcePath '{repetitivePartGlyph.SourcePath}'", ex);
				throw;
			}

			// An ICollection gives its count directly. Any other IEnumerable is enumerated once to
			// count it, and a fresh enumerator is then taken for drawing. Anything else throws.
			if (this.sourceValue is ICollection)
			{
				var coll = this.sourceValue as ICollection;
				count = coll.Count;
				enumerator = coll.GetEnumerator();
				return;
			}
			var ie = this.sourceValue as IEnumerable;
			if (ie == null)
			{
				throw new Exception($"'{repetitivePartGlyph.SourcePath}' is not IEnumerable");
			}
			this.count = 0;
			var sourceEnumerator = ie.GetEnumerator();
			while (sourceEnumerator.MoveNext())
			{
				this.count++;
			}
			enumerator = ie.GetEnumerator();
		}

		private void AddPanels()
		{
			this.panels = new List<ReceiptGlyphPanel>();
			foreach (TransformationPanelInfo panel in repetitivePartGlyph.Childs)
			{
				panels.Add(new ReceiptGlyphPanel(positionY, panel, dpiFactor));
			}
		}
		
		/// <summary>
		/// Advances to the next item, binds it and lowers count. At the end it returns false and
		/// leaves count unchanged. Only valid for repeating bands, since single-part bands have no
		/// enumerator or evaluator.
		/// </summary>
		public bool Next()
		{
			if (!enumerator.MoveNext()) return false;
			this.count--;
			current = enumerator.Current;
			BindMultyPart();
			return true;
		}

		public bool IsNoEmpty()
		{
			return this.count > 0;
		}

		public ReceiptSection(TransformationPanelInfo panel, SizeF dpiFactor, int pageWidth, Dictionary<string, object> dict)
		{
			this.dict = dict;
			width = pageWidth;
			this.repetitivePartGlyph = panel.Component as RepetitivePartGlyph;
			var bounds = panel.Bounds;
			// Height is rounded up to whole pixels, matching the rounding of the child offsets.
			this.height = (int)Math.Ceiling(bounds.Height * dpiFactor.Height);
			this.positionY = panel.Location.Y;
			this.dpiFactor = dpiFactor;
			if (repetitivePartGlyph.IsOnePart)
			{
				count = 1;
			}
			else
			{
				this.evaluator = new GlyphVisibleEvaluator(dict, repetitivePartGlyph.VariableName);
				CalcCount(evaluator);
			}
			AddPanels();
		}

		public int Count => count;

        public int Height => height;

        public void DrawSection(Graphics g, int positionY)
		{
			// Clips to this band and clears it to white, so nothing drawn earlier in the band
			// remains.
			g.SetClip(new Rectangle(0, positionY, width, height));
			g.Clear(Color.White);
			foreach (var p in panels)
			{
				int x = p.Location.X;
				int y = p.Location.Y + positionY;
				var component = p.Component;
				if (!component.Visible) continue;
				var panel = p.GlyphPanel;
				var size = new RectangleF(x, y, component.Size.Width * dpiFactor.Width,
					 component.Size.Height * dpiFactor.Height);

				// For rotated panels the rotation is applied before the translation. Both are
				// undone in reverse order afterwards, which restores the transform for the next
				// panel.
				if (panel.RotationAngle != 0)
				{
					var box = new RectangleF(x, y, size.Width, size.Height);
					panel.RestoreMatrixAlways(box);
					g.MultiplyTransform(panel.Matrix);
				}

				g.TranslateTransform(x, y);
				// Clips to the component's pixel size in translated coordinates, so the component
				// draws relative to its own origin.
				g.SetClip(new RectangleF(0, 0, size.Width, size.Height));
				component.Render(g, dpiFactor);
				g.TranslateTransform(-x, -y);
				if (panel.RotationAngle != 0)
				{
					g.MultiplyTransform(panel.InvertedMatrix);
				}
			}
		}

		/// <summary>
		/// The first pass writes every panel's evaluated binding into the shared dictionary, so all
		/// values for the current item are present before any panel binds. The dictionary is shared
		/// across sections, so the values stay in it afterwards.
		/// </summary>
		public void BindMultyPart()
		{
			this.evaluator.SetValue(this.repetitivePartGlyph.VariableName, current);
			foreach (var p in this.panels)
			{
				try
				{
					if (!string.IsNullOrEmpty(p.BindingName))
					{
						this.dict[p.BindingName] = evaluator.EvaluateExpression(p.BindingName);
					}
				}
				catch (Exception ex)
				{
					Log.Write($"Error eval item current = '{current}' BindName='{p.BindingName}' source = '{this.sourceValue}'", ex);
					throw;
				}
			}

			foreach (var p in this.panels)
			{
				p.Bind(this.dict);
				var subg = p.Component;
				// Visibility is re-evaluated for each item, and DrawSection skips hidden
				// components.
				subg.Visible = evaluator.EvalVisible(subg.GlyphVisible);
			}
		}

		/// <summary>
		/// Only single-part bands bind here; repeating bands bind per row in BindMultyPart.
		/// </summary>
		public void Bind(Dictionary<string,object> dict)
		{
			if (repetitivePartGlyph.IsOnePart)
			{
				foreach (var p in this.panels)
				{
					p.Bind(dict);
				}
			}
		}

		private class ReceiptSectionComparer : IComparer<ReceiptSection>
		{
			#region IComparer<ReceiptSection> Members

			public int Compare(ReceiptSection x, ReceiptSection y)
			{
				// A null on either side compares as equal.
				if (x == null || y == null) return 0;
				return x.positionY.CompareTo(y.positionY);
			}

			#endregion
		}
		static IComparer<ReceiptSection> comparer;

		public static IComparer<ReceiptSection> Comparer
		{
			get
			{
				if (comparer == null)
				{
					comparer = new ReceiptSectionComparer();
				}
				return comparer;
			}
		}
	}
}
