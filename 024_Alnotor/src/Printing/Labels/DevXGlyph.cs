using System;
using System.Collections.Generic;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
	/// <summary>
	/// A glyph whose settings come from the stored component description (GlyphInfo.ComponentInfo):
	/// Load gets its values by name, as strings or nested dictionaries.
	/// </summary>
	public abstract class DevXGlyph : Glyph
	{
		public abstract void Load(Dictionary<string, object> dict);

		public BorderSide Borders { get; set; }
		public float BorderWidth { get; set; }
		public Color BorderColor { get; set; }

		/// <summary>
		/// Calls setter with the value stored under key, if there is one.
		/// </summary>
		protected void SetValue(Dictionary<string, object> dict, string key, Action<object> setter)
		{
			object value;
			if (dict != null && dict.TryGetValue(key, out value) && value != null)
			{
				setter(value);
			}
		}

		/// <summary>
		/// "Bounds" is stored as "x,y,width,height"; the glyph takes its size from it.
		/// </summary>
		protected void SetSize(object obj)
		{
			var text = obj as string;
			if (string.IsNullOrEmpty(text))
				return;
			var parts = text.Split(',');
			if (parts.Length != 4)
				return;
			var inv = System.Globalization.CultureInfo.InvariantCulture;
			float width = float.Parse(parts[2].Trim(), inv);
			float height = float.Parse(parts[3].Trim(), inv);
			Size = new Size((int)Math.Ceiling(width), (int)Math.Ceiling(height));
		}

		/// <summary>
		/// The part of bounds left inside the drawn borders.
		/// </summary>
		public static RectangleF ClientRectangleOf(RectangleF bounds, BorderSide borders, float borderWidth)
		{
			if ((borders & BorderSide.Left) != 0)
			{
				bounds.X += borderWidth;
				bounds.Width -= borderWidth;
			}
			if ((borders & BorderSide.Top) != 0)
			{
				bounds.Y += borderWidth;
				bounds.Height -= borderWidth;
			}
			if ((borders & BorderSide.Right) != 0)
				bounds.Width -= borderWidth;
			if ((borders & BorderSide.Bottom) != 0)
				bounds.Height -= borderWidth;
			if (bounds.Width < 0) bounds.Width = 0;
			if (bounds.Height < 0) bounds.Height = 0;
			return bounds;
		}
	}
}
