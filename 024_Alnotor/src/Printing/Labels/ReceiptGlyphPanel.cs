/*
 * Wraps one child panel of a receipt section and converts its design-space position into pixel
 * offsets. The vertical offset is measured from the top of the parent section; binding and
 * component access are delegated to the wrapped panel's glyph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// панель с компонентом с размерами в пикселях
	/// </summary>
	public class ReceiptGlyphPanel
	{
		private Point location;
		private TransformationPanelInfo panel;
		private Glyph component;

		public ReceiptGlyphPanel(int parentLocationY, TransformationPanelInfo panel, SizeF dpiFactor)
		{
			this.panel = panel;
			this.component = panel.Component;
			// Rounds up to whole pixels. Example: panel Y 30, parent Y 20 and a height factor of 8
			// give y = 80.
			var y = (int)Math.Ceiling((panel.Location.Y - parentLocationY) * dpiFactor.Height);
			var x = (int)Math.Ceiling(panel.Location.X * dpiFactor.Width);
			location = new Point(x, y);
		}

		public Glyph Component
		{
			get{ return component; }
		}

		public void Bind(Dictionary<string,object> data)
		{
			component.Bind(data);
		}


		public string BindingName
		{
			get {
				return component.BindingName;
			}
		}

		public Point Location
		{
			get { return location; }
		}

		public TransformationPanelInfo GlyphPanel
		{
			get { return panel; }
		}
	}
}
