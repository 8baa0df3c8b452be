/*
 * Base for the printer command generators: it holds the text writer over the output stream and the
 * per-page state that BeginPage copies from the settings. Callers run BeginPage, then drawing
 * calls, then EndPage. Subclasses emit their page header from BeginPage, or, when
 * CanBeginWithHeight is true, from DrawImage once the image height is known. Helpers convert
 * millimetres to dots, shift images by the label-top offset, scale contrast and split large
 * bitmaps into strips of whole rows.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;


namespace Alnotor.Printing.Labels
{
    public abstract class PrinterLanguage
    {
        protected DpiScale printDpi;
        protected Stream stream;
        protected Encoding encoding;
        /// <summary>
        /// Label-top offset in dots, set by BeginPage and added to image Y by CheckRect.
        /// </summary>
        protected int labelTopInDots = 0;
        /// <summary>
        /// Trailing feed in millimetres taken from the settings; each subclass converts it to its
        /// own units where its command needs that.
        /// </summary>
        protected int continuousModeFeeding = 0;
        protected bool isContinuousLabel = false;
        protected StreamWriter writer;
        protected bool isLastReceiptImage = false;
        protected bool isReceiptLbl = false;

        public const int GapLengthDefault = 3; // мм

        /// <summary>
        /// Top of the shared 0..3 contrast scale, used as the divisor in CalcContrast.
        /// </summary>
        private const int RangeContrastCPCL = 3;
        
        public const float MmInInch = 25.4f;

        public abstract void EndPage();
        public abstract void DrawLine(int thickness, Point start, Point end);
        public abstract void DrawEllipse(int thickness, Rectangle rect);
        public abstract void DrawRectangle(int thickness, Rectangle rect);
        public abstract void DrawImage(Point location, byte[] data, int strideWidth, int height, bool overwriteGraphics);

        /// <summary>
        /// True only for continuous stock, where the page header must wait for the image height.
        /// </summary>
        public bool CanBeginWithHeight { get { return isContinuousLabel; } }

        public virtual void BeginPage(PrintLabelSettings printLabelSettings)
        {
            printDpi = printLabelSettings.Dpi;
            labelTopInDots = 0;
            if (printLabelSettings.LabelTop.HasValue == true)
            {
                if (printLabelSettings.LabelTop.Value != 0)
                {
                    // LabelTop is in millimetres; 5 mm at 203 dpi gives ceil(39.96) = 40 dots.
                    labelTopInDots = (int)Math.Ceiling((double)(printLabelSettings.LabelTop.Value * printLabelSettings.Dpi.DpiY / MmInInch));
                }
            }
            isReceiptLbl = printLabelSettings.IsReceiptLbl;
            isLastReceiptImage = printLabelSettings.IsLastReceiptImage;
            continuousModeFeeding = printLabelSettings.ContinuousModeFeeding;
            // A receipt label forces continuous stock and writes this back into the caller's
            // settings object, so it must happen before the flag is read below.
            if (isReceiptLbl)
            {
                printLabelSettings.IsContinuousLabel = true;
            }
            
            isContinuousLabel = printLabelSettings.IsContinuousLabel;
        }

        /// <summary>
        /// Largest byte count of one image piece; TSPL splits larger images with DrawImagePartial,
        /// and a value of 0 turns that splitting off.
        /// </summary>
        protected int maxImageSize = 8000; //Errors if this number is too large
        private bool useShiftLabelTop = true;
        public bool RenderGlyphAsImage { get; set; }

        public PrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            // UTF-8 without a byte-order mark means no extra bytes precede the first command, and
            // leaveOpen leaves the caller in charge of the stream.
            writer = new StreamWriter(stream, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false), bufferSize: 4 * 1024, leaveOpen: true);
        }

        /// <summary>
        /// Scales a level on the 0..3 scale onto 0..rangeContrast with integer division; 2 on a
        /// range of 19 gives 38 / 3 = 12.
        /// </summary>
        public int CalcContrast(int contrastCPCL, int rangeContrast)
        {
            return rangeContrast * contrastCPCL / RangeContrastCPCL;
        }

        public void CheckRect(ref Point rect)
        {
            if ((labelTopInDots > 0) && (UseShiftLabelTop))
            {
                rect.Y += labelTopInDots;
            }
        }

        /// <summary>
        /// True for ordinary labels and for the last image of a receipt, which is when a page ends
        /// with the trailing feed.
        /// </summary>
        protected bool IsEndContinuousLabel()
        {
            return (isReceiptLbl == false) || isLastReceiptImage;
        }

        public bool UseShiftLabelTop
        {
            get
            {
                return useShiftLabelTop;
            }
            set
            {
                useShiftLabelTop = value;
            }
        }

        public void SetZeroLabelTopInDots()
        {
            labelTopInDots = 0;
        }
        /// <summary>
        /// True for ordinary labels; for receipts only on the last image with label-top shifting
        /// on.
        /// </summary>
        protected bool IsOneBuffer()
        {
            if (isReceiptLbl == false)
            {
                return true;
            }
            
            return (UseShiftLabelTop && isLastReceiptImage);
        }

        protected int GetWidthInDots(PrintLabelSettings printLabelSettings)
        {
            int realWidth = 0;
            if (printLabelSettings.SizeLabel.HasValue)
            {
                realWidth = printLabelSettings.SizeLabel.Value.Width;
            }
            else
            {
                realWidth = 0;
            }
            // SizeLabel is in millimetres and printDpi comes from BeginPage, which must run first;
            // a missing size yields 0.
            int width = (int)Math.Ceiling((double)(realWidth * printDpi.DpiX / MmInInch));
            return width;
        }

        protected int GetHeightInDots(PrintLabelSettings printLabelSettings)
        {
            int realHeight = 0;
            if (printLabelSettings.SizeLabel.HasValue)
            {
                realHeight = printLabelSettings.SizeLabel.Value.Height;
            }
            else
            {
                realHeight = 0;
            }
            int height = (int)Math.Ceiling((double)(realHeight * printDpi.DpiY / MmInInch));
            return height;
        }

        protected delegate void DrawImageDelegate(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics);

        /// <summary>
        /// Splits a bitmap into strips of whole rows of at most maxImageSize bytes and hands each
        /// to drawImage, moving down by the rows already sent. With 8000 bytes and a 100-byte
        /// stride, 20000 bytes go as 80, 80 and 40 rows at Y offsets 0, 80 and 160.
        /// </summary>
        protected void DrawImagePartial(Point rect, byte[] data, int strideWidth, int heightData, bool overwriteGraphics, DrawImageDelegate drawImage)
        {
            int maxStrideCount = maxImageSize / strideWidth;
            // A row wider than maxImageSize still goes as one row per strip.
            if (maxStrideCount == 0)
            {
                maxStrideCount = 1;
            }
            int partWidth = maxStrideCount * strideWidth;

            int currentHeight = 0;
            int startPos = 0;
            int currentLenght = data.Length;
            while (startPos < data.Length)
            {

                int currentWidth = partWidth > currentLenght ? currentLenght : partWidth;

                byte[] partData = new byte[currentWidth];
                Array.Copy(data, startPos, partData, 0, currentWidth);
                Point parRect = new Point(rect.X, rect.Y + currentHeight);
                int partHeight = currentWidth / strideWidth;
                drawImage(parRect, partData, strideWidth, partHeight, overwriteGraphics);
                startPos += currentWidth;
                currentLenght -= currentWidth;

                currentHeight += partHeight;
            }
        }
    }
}
