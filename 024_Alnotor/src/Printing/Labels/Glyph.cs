/*
 * Base class for label elements. It holds position, size, font, binding and visibility values, and
 * declares the binding, cloning and rendering members that each glyph type supplies. CloneBase
 * combines a subclass Clone with copies of these base values. FormatData applies BindingFormat to
 * a bound value before a subclass shows it. GetPanelRectangle scales a panel's bounds by a DPI
 * factor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Alnotor.Printing.Labels
{
    public abstract class Glyph
    {
        Font font;
        string bindingName;
        Point location;
        Size size;
        Rectangle bounds;
        float rotationAngle;
        string componentName;

        public abstract void SetBindingName(DataBinding dataBinding);

        public abstract void Bind(Dictionary<string, object> data);
        public abstract void Bind(Glyph glyph);
        public abstract Glyph Clone();
        public abstract void Render(Graphics g, SizeF dpiFactor);
        public abstract bool OverwriteGraphics { get; }

        public Glyph() { }
        public bool FixedSize { get; }

        public Point Location
        {
            get { return location; }
            set { location = value; }
        }
        public Size Size
        {
            get { return size; }
            set { size = value; }
        }
        public Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; }
        }
        public Font Font
        {
            get { return font; }
            set { font = value; }
        }
        public string BindingName
        {
            get { return bindingName; }
            set { bindingName = value; }
        }
        public float RotationAngle
        {
            get { return rotationAngle; }
            set { rotationAngle = value; }
        }
        public string ComponentName
        {
            get { return componentName; }
            set { componentName = value; }
        }
        /// <summary>
        /// A subclass Clone copies only its own settings, so the base values are copied here
        /// afterwards; Font is assigned by reference.
        /// </summary>
        public Glyph CloneBase()
        {
            Glyph result = Clone();
            result.BindingName = BindingName;
            result.BindingFormat = BindingFormat;
            result.Bounds = Bounds;
            result.ComponentName = ComponentName;
            result.Font = Font;
            result.Location = Location;
            result.RotationAngle = RotationAngle;
            result.Size = Size;
            result.Visible = this.Visible;
            return result;
        }
        /// <summary>
        /// Uses the invariant culture so a font string means the same thing on every machine, for
        /// example a decimal point in the size. Input that is not a string is passed on as null.
        /// </summary>
        public static Font ParseFont(object obj)
        {
            return TypeDescriptor.GetConverter(typeof(Font)).ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, obj as string) as Font;
        }
        public virtual void Render(IPrintingGraphics g) { }

        public bool Visible { get; set; }
        public string GlyphVisible { get; set; }

        public string BindingFormat { get; set; }

        /// <summary>
        /// Dates get a new DateTimeFormatInfo and the listed numeric types a new NumberFormatInfo;
        /// both are culture-independent when created this way. Every other type uses
        /// InvariantCulture.
        /// </summary>
        protected virtual IFormatProvider GetFormatProvider(object data)
        {
            if (data is DateTime)
            {
                return new System.Globalization.DateTimeFormatInfo();
            }
            if (data is float || data is Int16 || data is Int32 || data is Int64 || data is double)
            {
                return new System.Globalization.NumberFormatInfo();
            }
            return System.Globalization.CultureInfo.InvariantCulture;
        }
        protected string FormatData(IFormattable data, string format)
        {
            return data.ToString(format, GetFormatProvider(data));
        }
        /// <summary>
        /// IFormattable values use BindingFormat as a format string, so 3.5 with "0.00" gives
        /// "3.50"; any exception during formatting leaves the original value. Other values go
        /// through string.Format, so BindingFormat must then be a composite format such as "Item
        /// {0}". Null data, or a null or empty format, returns data unchanged.
        /// </summary>
        public virtual object FormatData(object data)
        {
            if (data != null && BindingFormat != null && BindingFormat != string.Empty)
            {
                if (data is IFormattable)
                {
                    try
                    {
                        data = FormatData(data as IFormattable, BindingFormat);
                    }
                    catch { }
                }
                else
                {
                    data = string.Format(BindingFormat, data);
                }
            }
            return data;
        }

        /// <summary>
        /// Scales the panel bounds by the factor and rounds each value up. The local named y
        /// receives the scaled X and x receives the scaled Y, and the Rectangle is built from y
        /// first, so X stays X. Example: (10, 20, 50, 30) with factor 2 gives (20, 40, 100, 60).
        /// </summary>
        public Rectangle GetPanelRectangle(TransformationPanelInfo panel, SizeF dpiFactor)
        {
            Rectangle rectanglePanel = panel.Bounds;
            var coefficientX = dpiFactor.Width;
            var coefficientY = dpiFactor.Height;

            int width = (int)Math.Ceiling(rectanglePanel.Width * coefficientX);
            int height = (int)Math.Ceiling(rectanglePanel.Height * coefficientY);

            int x = 0;
            int y = (int)Math.Ceiling(rectanglePanel.X * coefficientX);
            x = (int)Math.Ceiling(rectanglePanel.Y * coefficientY);
            Rectangle rect = new Rectangle(y, x, width, height);
            return rect;
        }
    }
}
