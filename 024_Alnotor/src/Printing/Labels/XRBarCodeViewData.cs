/*
 * Carries the settings for drawing one barcode: bar pattern, module and padding sizes, brush,
 * font, display and final text, alignment, orientation and per-axis scale factors. It only stores
 * values. It neither creates nor disposes the brush, font or string format it holds, so those stay
 * owned by whoever set them.
 */
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;

namespace Alnotor.Printing.Labels
{
	public class XRBarCodeViewData
	{
		#region private fields

		float module;
		float padding;
		bool showText;
		Brush foreColorBrush;
		ArrayList pattern;
		TextAlignment alignment;
		StringFormat stringFormat;
		string displayText;
		string finalText;
		XRBarCodeOrientation orientation;
		Font font;
		object textValue = null;

		#endregion

		#region protected fields

		protected object fTag;
		/// <summary>
		/// The text, bookmark and link fields start as empty strings and the bounds as
		/// Rectangle.Empty, so none of them starts null.
		/// </summary>
		protected string fText = string.Empty;
		protected string fBookmark = string.Empty;
		protected string fNavigateUrl = string.Empty;
		protected Rectangle fBounds = Rectangle.Empty;

		#endregion

		#region public fields

		/// <summary>
		/// The X and Y scale factors are plain public fields rather than properties, and nothing in
		/// this class sets them.
		/// </summary>
		public float coefficientX;
		public float coefficientY;

		#endregion

		#region public properties

		public float Module
		{
			get {return module;}
			set{module = value;}
		}
		
		public float Padding
		{
			get {return padding;}
			set{padding = value;}
		}

		public bool ShowText
		{
			get {return showText;}
			set{showText = value;}
		}

		public Brush Brush
		{
			get{return foreColorBrush;}
			set{foreColorBrush = value;}
		}

		public ArrayList Pattern
		{
			get {return pattern;}
			set{pattern = value;}
		}

		public string DisplayText
		{
			get {return displayText;}
			set{displayText = value;}
		}

		public string FinalText
		{
			get {return finalText;}
			set{finalText = value;}
		}

		public TextAlignment Alignment
		{
			get {return alignment;}
			set{alignment = value;}
		}

		public XRBarCodeOrientation Orientation
		{
			get {return orientation;}
			set{orientation = value;}
		}

		public StringFormat StringFormat
		{
			get {return stringFormat;}
			set{stringFormat = value;}
		}

		public Font Font
		{
			get {return font;}
			set{font = value;}
		}
		#endregion
	}
}
