/*
 * Draws a text label glyph. Load fills its settings from a dictionary of strings. Render(Graphics,
 * SizeF) scales the size by the DPI factor, fits the font to the padded client area, then paints
 * the background, the text and the borders. Render(IPrintingGraphics) passes the same settings to
 * a printing surface instead. Font fitting happens during Render: CheckFontSize may first size the
 * font to a target height from MeasureStringData, then shrink it per unbroken word and shrink or
 * grow it for the whole text, in half-point steps bounded by MinSizeFont and MaxSizeFont. Render
 * clones Font into oldFont first and restores it at the end, so fitting lasts for one draw only.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Alnotor.Printing.Labels
{
    public class DevXLabelGlyph : DevXGlyph, INativeDraw
    {
        Color BackColor;
        Color ForeColor;
        /// <summary>
        /// oldFont holds the font as it was before Render fitted it; CheckMeasureStringData starts
        /// from its size and Render restores Font from it when done.
        /// </summary>
        [NonSerialized]
        Font oldFont;
        [NonSerialized]
        TextAlignment textAlign;
        [NonSerialized]
        bool wordWrap;
        [NonSerialized]
        string text;

        bool multiLine;

        /// <summary>
        /// Per-axis DPI factors stored by the last Render call and read by the padding, border and
        /// target-height code. They are zero until Render runs, so before that ApplyPadding adds no
        /// padding and DrawBorder draws nothing.
        /// </summary>
        float coefficientX;
        float coefficientY;
        public DevXLabelGlyph()
        {
            WordWrapEntirely = false;
        }
        /// <summary>
        /// Color.FromName does not throw on an unknown name; it gives a color whose ARGB value is
        /// zero.
        /// </summary>
        void SetColor(object obj, ref Color color)
        {
            var colorName = obj as string;
            color = Color.FromName(colorName);
        }
        /// <summary>
        /// Every value arrives as a string, so bool.Parse, int.Parse and Enum.Parse convert it to
        /// the property's type; the Bounds entry goes to SetSize instead.
        /// </summary>
        public override void Load(Dictionary<string, object> dict)
        {
            SetValue(dict, "WordWrap", obj =>
            {
                WordWrap = bool.Parse(obj as string);
            });
            SetValue(dict, "Text", obj =>
            {
                Text = obj as string;
            });
            SetValue(dict, "Style_X_Borders", obj =>
            {
                Borders = (BorderSide)Enum.Parse(typeof(BorderSide), obj as string);
            });
            SetValue(dict, "Style_X_TextAlignment", obj =>
            {
                TextAlignment = (TextAlignment)Enum.Parse(typeof(TextAlignment), obj as string);
            });
            SetValue(dict, "Style_X_BorderWidth", obj =>
            {
                BorderWidth = int.Parse(obj as string);
            });
            SetValue(dict, "Bounds", SetSize);
            SetValue(dict, "Style_X_ForeColor", obj =>
            {
                SetColor(obj, ref ForeColor);
            });
            SetValue(dict, "Style_X_BackColor", obj =>
            {
                BackColor = Color.FromName(obj as string);
            });
            SetValue(dict, "Style_X_BorderColor", obj =>
            {
                BorderColor = Color.FromName(obj as string);
            });
            // The font entry is applied only when no Font is set yet. GlyphInfo.Restore assigns
            // the binary-serialized properties before it calls Load, so a font restored that way
            // is kept.
            if (Font == null)
            {
                SetValue(dict, "Style_X_Font", obj =>
                {
                    Font = Glyph.ParseFont(obj);
                });
            }
        }
        /// <summary>
        /// A BackColor that was never loaded is Color.Empty, which is not equal to
        /// Color.Transparent, so it also reports true here and Render fills with it.
        /// </summary>
        public override bool OverwriteGraphics
        {
            get
            {
                return BackColor != Color.Transparent;
            }
        }
        TextAlignment TextAlignment
        {
            get { return textAlign; }
            set { textAlign = value; }
        }

        /// <summary>
        /// Public way to set the alignment, because the TextAlignment property itself is private.
        /// </summary>
        public void SetTextAlignment(TextAlignment alignment)
        {
            TextAlignment = alignment;
        }
        public bool WordWrap
        {
            get { return wordWrap; }
            set { wordWrap = value; }
        }
        public string Text
        {
            get { return text; }
            set { text = value; }
        }
        public bool Multiline
        {
            get { return multiLine; }
            set { multiLine = value; }
        }

        /// <summary>
        /// Copies only the label's own settings; the Font reference is shared and not cloned.
        /// MinSizeFont and MaxSizeFont pass through their clamping setters again. The base values
        /// such as Bounds, Size and BindingName are copied by Glyph.CloneBase.
        /// </summary>
        public override Glyph Clone()
        {
            return new DevXLabelGlyph() { FitText = FitText, Multiline = Multiline, MinSizeFont = MinSizeFont, MaxSizeFont = MaxSizeFont, Text = Text, TextAlignment = TextAlignment, WordWrap = WordWrap, BackColor = BackColor, ForeColor = ForeColor, Borders = Borders, BorderWidth = BorderWidth, BorderColor = BorderColor, Font = Font, WordWrapEntirely = WordWrapEntirely };
        }
        /// <summary>
        /// Builds the StringFormat used both to measure and to draw, so fitting and drawing agree.
        /// It clones GenericTypographic so the shared instance stays unchanged, clears LineLimit so
        /// a partly fitting last line is still laid out, adds NoWrap when WordWrap is off, and maps
        /// the label alignment to horizontal and vertical alignment. The single tab stop is the
        /// measured width of one "Q" in the given font.
        /// </summary>
        internal StringFormat CreateStringFormat(Graphics g, Font font, SizeF sizeF)
        {
            TextAlignment alignment = TextAlignment;
            StringFormat sf = StringFormat.GenericTypographic.Clone() as StringFormat;
            sf.FormatFlags &= ~StringFormatFlags.LineLimit;
            if (!wordWrap)
            {
                sf.FormatFlags |= StringFormatFlags.NoWrap;
            }
            sf.Alignment = GraphicsUnitConverter.ToHorzStringAlignment(alignment);
            sf.LineAlignment = GraphicsUnitConverter.ToVertStringAlignment(alignment);
            sf.SetTabStops(0, new float[] { g.MeasureString("Q", font, sizeF, sf).Width });
            return sf;
        }
        /// <summary>
        /// Fitting limits in points: 4 and 40 to start. The property setters keep the minimum at 4
        /// or more and the maximum at 40 or less.
        /// </summary>
        int minSizeFont = 4;
        int maxSizeFont = 40;
        /// <summary>
        /// Shrinks the font until the text, wrapped at the area width, is no taller than the area,
        /// and stores the result in Font. If the next step would drop below minSizeFont, Font
        /// becomes a minSizeFont font even though the text still overflows. Example: from 10 pt,
        /// when 9.5 pt fits, the first trial measures within the height and the loop ends there.
        /// Each rejected trial font is disposed before the next one is made.
        /// </summary>
        void DecreaseFont(Graphics g, Font font, SizeF size, string text)
        {
            float fontSize = font.Size;
            Font changeFont = null;
            SizeF sizef;
            StringFormat sf;
            do
            {
                // The size is lowered before the first measurement because the caller has already
                // found the starting size too tall.
                fontSize -= 0.5F;
                if (changeFont != null)
                {
                    changeFont.Dispose();
                }
                if (fontSize < minSizeFont)
                {
                    Font = new Font(font.Name, minSizeFont, font.Style);
                    return;
                }
                changeFont = new Font(font.Name, fontSize, font.Style);
                sf = CreateStringFormat(g, changeFont, size);
                sizef = g.MeasureString(text, changeFont, (int)size.Width, sf);
            }
            while (sizef.Height > size.Height);
            Font = changeFont;
        }
        /// <summary>
        /// Grows the font in 0.5-point steps while the measured height stays below the area height.
        /// An exact height match is taken as is. The first size that is too tall falls back to
        /// cache, the last size that fitted. Passing maxSizeFont sets a maxSizeFont font. Example:
        /// from 8 pt, if 8.5 pt fits and 9 pt is too tall, Font ends at 8.5 pt.
        /// </summary>
        void IncreaseFont(Graphics g, Font font, SizeF size, string text)
        {
            float fontSize = font.Size;
            Font cache = font;
            while (true)
            {
                fontSize += 0.5F;
                if (fontSize > maxSizeFont)
                {
                    Font = new Font(font.Name, maxSizeFont, font.Style);
                    return;
                }
                Font f = new Font(font.Name, fontSize, font.Style);
                StringFormat sf = CreateStringFormat(g, f, size);
                SizeF sizef = g.MeasureString(text, f, (int)size.Width, sf);
                if (sizef.Height == size.Height)
                {
                    Font = f;
                    break;
                }
                else if (sizef.Height > size.Height)
                {
                    Font = cache;
                    break;
                }
                cache = f;
            }
        }
        /// <summary>
        /// Shrinks Font until the single word w fits without breaking. Its wrapped height must not
        /// exceed one line, measured as the height of "Z" with the same format, and either its
        /// unwrapped or its wrapped width must be within the area width. It starts from the current
        /// Font, so apart from the minSizeFont clamp it can only keep or lower the size.
        /// </summary>
        void DecreaseFontForWord(Graphics g, string w, SizeF size)
        {
            Font current = Font;
            float fontSize = current.Size;
            Font newFont = current;
            while (true)
            {
                if (fontSize < minSizeFont)
                {
                    Font = new Font(current.Name, minSizeFont, current.Style);
                    return;
                }
                StringFormat sf = CreateStringFormat(g, newFont, size);
                SizeF wordSize = g.MeasureString(w, newFont);

                float stringHeight = g.MeasureString("Z", newFont, (int)size.Width, sf).Height;
                SizeF s2 = g.MeasureString(w, newFont, (int)size.Width, sf);
                if (s2.Height <= stringHeight &&
                    (wordSize.Width <= size.Width || s2.Width < size.Width))
                {
                    if (Font != newFont)
                    {
                        Font = newFont;
                    }
                    return;
                }
                fontSize -= 0.5F;
                newFont = new Font(current.Name, fontSize, current.Style);
            }
        }
        /// <summary>
        /// Splits the text into units that must each stay unbroken: words when WordWrap is on,
        /// lines when WordWrap is off and Multiline is on, and otherwise the whole text with its
        /// line breaks removed. Because each DecreaseFontForWord call starts from the Font the
        /// previous one left, Font ends at the size needed by the widest unit. Example: "A" keeps
        /// 12 pt, then "Longword" needs 9 pt, so Font ends at 9 pt.
        /// </summary>
        bool CheckWordWrapEntirely(Graphics g, string text, SizeF size)
        {
            bool result = true;
            if (NotMultiLine)
            {
                text = text.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
            }
            string[] words = new string[] { text };
            if (WordWrap)
            {
                words = text.Split(new string[] { " ", "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else if (!NotMultiLine)
            {
                words = text.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }

            foreach (string w in words.Select(s => s.Trim()))
            {
                if (!string.IsNullOrEmpty(w))
                {
                    DecreaseFontForWord(g, w, size);
                }
            }
            return result;
        }
        /// <summary>
        /// Fits Font in stages for one render. Empty text leaves it unchanged. Otherwise a
        /// MeasureStringData target height is applied first, then whole-unit fitting when
        /// WordWrapEntirely is set. Only then, unless FitText is None, is the whole text measured
        /// against the area and shrunk, or grown when FitText is IncreaseAndDecrease.
        /// </summary>
        void CheckFontSize(Graphics g, SizeF size)
        {
            string originalText = Text;
            if (string.IsNullOrEmpty(originalText))
            {
                return;
            }
            CheckMeasureStringData(g);
            float sizeHeight = size.Height;
            bool multiline = true;
            if (WordWrapEntirely)
            {
                CheckWordWrapEntirely(g, originalText, size);
            }
            if (FitText == FitText.None)
            {
                return;
            }
            Font font = Font;
            StringFormat sf = CreateStringFormat(g, font, size);

            SizeF s1 = g.MeasureString(Text, font, (int)size.Width, sf);
            if (s1.Height > sizeHeight)
            {
                DecreaseFont(g, font, size, Text);
            }
            else if (multiline && s1.Height < sizeHeight)
            {
                if (FitText == FitText.IncreaseAndDecrease)
                {
                    IncreaseFont(g, font, size, Text);
                    // Growing the font can make a single word too wide for a line again, so the
                    // per-unit shrink runs a second time.
                    if (WordWrapEntirely)
                    {
                        CheckWordWrapEntirely(g, originalText, size);
                    }
                }
            }
        }
        /// <summary>
        /// Draws each side set in Borders as a line of the scaled border width, moved inward by
        /// half that width so the centred pen stays inside the area. Example: BorderWidth 2 with
        /// factor 2 gives a 4-pixel pen whose top line runs at y = 2. A BorderColor with zero alpha
        /// is drawn in black.
        /// </summary>
        void DrawBorder(Graphics g, SizeF size)
        {
            float borderWidthX = (float)(BorderWidth * coefficientX);
            if (Borders == BorderSide.None || borderWidthX == 0)
            {
                return;
            }
            System.Drawing.Pen pen = new System.Drawing.Pen(BorderColor.A == 0 ? Color.Black : BorderColor, borderWidthX);
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
            if ((Borders & BorderSide.Top) == BorderSide.Top)
            {
                g.DrawLine(pen, 0, borderWidthX / 2, size.Width, borderWidthX / 2);
            }
            if ((Borders & BorderSide.Bottom) == BorderSide.Bottom)
            {
                float y = size.Height - (borderWidthX / 2);
                g.DrawLine(pen, 0, y, size.Width, y);
            }
            if ((Borders & BorderSide.Left) == BorderSide.Left)
            {
                g.DrawLine(pen, borderWidthX / 2, 0, borderWidthX / 2, size.Height);
            }
            if ((Borders & BorderSide.Right) == BorderSide.Right)
            {
                float x = size.Width - (borderWidthX / 2);
                g.DrawLine(pen, x, 0, x, size.Height);
            }
            pen.Dispose();
        }
        /// <summary>
        /// Horizontal padding is 3 design units times coefficientX on each side, and it is dropped
        /// when the rectangle is narrower than five times that. Example: factor 2 gives 6 pixels of
        /// padding, applied only from a width of 30 up. Only the horizontal inset is applied to the
        /// rectangle.
        /// </summary>
        protected RectangleF ApplyPadding(RectangleF rect)
        {
            float paddingLeft = 3f * coefficientX;
            float paddingTop = 3f * coefficientY;
            if (rect.Width < paddingLeft * 5)
            {
                paddingLeft = 0;
            }
            if (rect.Height < paddingTop * 5)
            {
                paddingTop = 0;
            }
            rect.Inflate(-paddingLeft, 0);
            return rect;
        }
        /// <summary>
        /// Computes the same client area as DrawContent, so the font is fitted to exactly the
        /// rectangle the text is later drawn into.
        /// </summary>
        RectangleF CalcNewBounds(RectangleF bounds)
        {
            RectangleF clientRect = ClientRectangleOf(bounds, Borders, (float)(this.BorderWidth * coefficientX));
            return ApplyPadding(clientRect);
        }
        /// <summary>
        /// Returns without drawing when the padded area has zero width or height. Line breaks are
        /// removed when Multiline is off. The justified alignments, TopJustify and later enum
        /// values, are drawn through JustifiedStringPainter.
        /// </summary>
        protected void DrawContent(Graphics gr, RectangleF bounds, StringFormat stringFormat)
        {
            var riha = ClientRectangleOf(bounds, Borders, (float)(this.BorderWidth * coefficientX));
            RectangleF r = ApplyPadding(riha);
            if (r.Width == 0 || r.Height == 0)
            {
                return;
            }

            string text = Text;
            if (NotMultiLine)
            {
                text = text.Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
            }
            System.Drawing.Brush brush = new SolidBrush(ForeColor);
            if (TextAlignment >= TextAlignment.TopJustify)
            {
                JustifiedStringPainter.DrawString(text, gr, Font, brush, r, stringFormat);
            }
            else
            {
                gr.DrawString(text, Font, brush, r, stringFormat);
            }
            brush.Dispose();
        }
        /// <summary>
        /// When set, its Height, scaled by coefficientY, becomes a target text height that is
        /// applied before any other fitting.
        /// </summary>
        public MeasureStringData MeasureStringData { get; set; }

        /// <summary>
        /// Relies on oldFont, which Render sets before it calls CheckFontSize. Starting from that
        /// size, it lowers the font in 0.5-point steps until the text, measured at a fixed width of
        /// 1000, is no taller than the target. Example: Height 20 with factor 2 targets 40 pixels.
        /// </summary>
        void CheckMeasureStringData(Graphics g)
        {
            if (MeasureStringData != null)
            {
                //изменяю размер шрифта для вывода текста заданной высоты
                float inNeedHeight = MeasureStringData.Height * coefficientY;
                Font current = oldFont;
                float fontSize = oldFont.Size;
                while (true)
                {
                    if (fontSize < minSizeFont)
                    {
                        Font = new Font(current.Name, minSizeFont, current.Style);
                        return;
                    }
                    Font newFont = new Font(current.Name, fontSize, current.Style);
                    StringFormat sf = CreateStringFormat(g, current, new SizeF(1000, current.Size));
                    SizeF sizeStringF = g.MeasureString(text, newFont, 1000, sf);
                    if (sizeStringF.Height <= inNeedHeight)
                    {
                        Font = newFont;
                        break;
                    }
                    fontSize -= 0.5F;
                }
            }
        }
        public int Version { get; set; }
        /// <summary>
        /// The order matters. oldFont is cloned before fitting replaces Font. The font is fitted
        /// before the drawing StringFormat is built from it. The background is filled before the
        /// text and borders are drawn on top of it.
        /// </summary>
        public override void Render(Graphics g, SizeF dpiFactor)
        {
            coefficientX = dpiFactor.Width;
            coefficientY = dpiFactor.Height;

            SizeF p = Size;
            // Size is in design units; multiplying by the factor and rounding up gives the pixel
            // area. Example: 50 × 2.03 = 101.5, which becomes 102.
            int width = (int)Math.Ceiling(p.Width * coefficientX);
            int height = (int)Math.Ceiling(p.Height * coefficientY);

            oldFont = (Font)this.Font.Clone();
            RectangleF bounds = new RectangleF(0, 0, width, height);
            RectangleF newbounds = CalcNewBounds(bounds);
            SizeF sizeNewbounds = new SizeF(newbounds.Width, newbounds.Height);
            CheckFontSize(g, sizeNewbounds);
            if (BackColor != Color.Transparent)
            {
                SolidBrush brush = new SolidBrush(BackColor);
                g.FillRectangle(brush, 0, 0, width, height);
                brush.Dispose();
            }
            StringFormat sf = CreateStringFormat(g, Font, new SizeF(newbounds.Width, newbounds.Height));
            DrawContent(g, new RectangleF(0, 0, width, height), sf);
            SizeF bordersSize = new SizeF(width, height);
            DrawBorder(g, bordersSize);
            // Puts the unfitted font back, so the next render fits from the same starting size and
            // not from this render's result.
            if (oldFont != null && Font != oldFont)
            {
                Font = oldFont;
            }
        }
        /// <summary>
        /// Passes the settings to IPrintingGraphics.DrawText without DPI scaling and uses Bounds
        /// for the rectangle; the fitting limits go along as TextFitOptions.
        /// </summary>
        public override void Render(IPrintingGraphics g)
        {
            TextFormatOptions textFormat = new TextFormatOptions
            {
                Multiline = Multiline,
                TextAlignment = TextAlignment,
                WordWrap = WordWrap
            };
            var fitOpt = new TextFitOptions()
            {
                FitText = FitText,
                MinFontSize = MinSizeFont,
                MaxFontSize = MaxSizeFont
            };
            g.DrawText(this, Text, ForeColor, Font, (RectangleF)Bounds, textFormat, fitOpt, BackColor, Borders, new Pen(new SolidBrush(BorderColor), (float)BorderWidth));

        }
        public override void SetBindingName(DataBinding dataBinding)
        {
            BindingName = dataBinding.BindingName;
            BindingFormat = dataBinding.Format;
        }
        /// <summary>
        /// When BindingName is found in data, Text becomes the formatted value, or "" if that value
        /// is null. Text is never left null, so the string Replace calls made while drawing do not
        /// meet a null.
        /// </summary>
        public override void Bind(Dictionary<string, object> data)
        {
            if (!string.IsNullOrEmpty(BindingName) && data.ContainsKey(BindingName))
            {
                object result = FormatData(data[BindingName]);
                if (result != null)
                {
                    this.Text = result.ToString();
                }
                else
                {
                    this.Text = "";
                }
            }
            if (Text == null)
            {
                Text = "";
            }
        }
        /// <summary>
        /// Copies only the text from another label; GlyphInfo.Clone calls this after Restore.
        /// </summary>
        public override void Bind(Glyph glyph)
        {
            DevXLabelGlyph textGlyph = glyph as DevXLabelGlyph;
            if (textGlyph != null)
            {
                Text = textGlyph.Text;
            }
        }

        public FitText FitText { get; set; }
        /// <summary>
        /// Values below 4 are stored as 4.
        /// </summary>
        public int MinSizeFont 
        {
            get { return minSizeFont; }
            set
            {
                if(value < 4)
                {
                    value = 4;
                }
                minSizeFont = value; 
            }
        }
        /// <summary>
        /// Values above 40 are stored as 40.
        /// </summary>
        public int MaxSizeFont 
        {
            get { return maxSizeFont; }
            set 
            {
                if (value > 40)
                {
                    value = 40;
                }
                maxSizeFont = value; 
            }
        }

        /// <summary>
        /// When true, CheckFontSize shrinks the font so that no word, or no line (depending on
        /// WordWrap and Multiline), has to be broken.
        /// </summary>
        public bool WordWrapEntirely { get; set; }
        /// <summary>
        /// Inverse view of Multiline; reading and writing go to the same flag.
        /// </summary>
        public bool NotMultiLine
        {
            get { return !Multiline; }
            set { Multiline = !value; }
        }
    }
}
