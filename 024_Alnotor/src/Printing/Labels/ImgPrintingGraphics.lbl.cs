/*
 * Turns a rendered label page bitmap into command bytes for one of several label printer
 * languages. The static factory scales the source page size by the ratio of printer DPI to source
 * DPI, caps the width at the configured maximum, and picks a subclass by language type, falling
 * back to ZPL. Each subclass only supplies the matching PrinterLanguage writer through
 * GetPrinterLanguage. FinishAndRenderPage rotates the current page when an angle is set, converts
 * it to a byte array, and writes the commands into a memory buffer. It then copies that buffer to
 * the caller's stream and disposes any rotated copy, even if the copy fails.
 */
using System;
using System.Drawing;
using System.IO;

namespace Alnotor.Printing.Labels
{
    public abstract class ImgPrintingGraphicsCommon : ImgPrintingGraphics
    {
        int copies = 0;

        /// <summary>
        /// FinishAndRenderPage calls this once per page with a fresh scratch MemoryStream, and
        /// afterwards copies whatever the writer put into that stream to the real output.
        /// </summary>
        public abstract PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings);

        public ImgPrintingGraphicsCommon(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {            
        }        

        public override void BeginPage ()
        {
            base.BeginPage();
        }

        /// <summary>
        /// The angle is truncated to int, and only 90, 180 and 270 are recognised, so 89.9 becomes
        /// 89 and is not rotated. For any unrecognised angle the source bitmap itself is returned,
        /// not a copy. For a recognised angle the caller receives a new bitmap that it owns and
        /// must dispose.
        /// </summary>
        public static Bitmap RotateBitmap(Bitmap source, float angle)
        {
            Bitmap newbitmap = (Bitmap)source.Clone();

            int intAngle = (int)angle;

            RotateFlipType rotateFlipType = RotateFlipType.RotateNoneFlipNone;

            switch (intAngle)
            {
                case 90: rotateFlipType = RotateFlipType.Rotate90FlipNone; break;
                case 180: rotateFlipType = RotateFlipType.Rotate180FlipNone; break;
                case 270: rotateFlipType = RotateFlipType.Rotate270FlipNone; break;
            }

            // The clone was made before the angle was checked, so it is released here; returning
            // source keeps the "same object means no copy" rule that CheckCurrentPage relies on.
            if (rotateFlipType == RotateFlipType.RotateNoneFlipNone) { newbitmap.Dispose(); return source; }

            newbitmap.RotateFlip(rotateFlipType);

            return newbitmap;
        }

        /// <summary>
        /// Disposes the bitmap only when it is a rotated copy, so _currentPage itself is never
        /// disposed here.
        /// </summary>
        void CheckCurrentPage(Bitmap drawPage)
        {
            if (drawPage != _currentPage && drawPage != null)
            {
                drawPage.Dispose();
            }
        }

        public override void FinishAndRenderPage(System.IO.Stream stream)
        {
            // With no output stream, nothing is converted or written.
            if (stream == null) return;

            // Commands go to memory first, so the output stream is written in a single copy only
            // after the whole page has been encoded.
            MemoryStream scratchStream = new MemoryStream();
            var printerLanguage = GetPrinterLanguage(scratchStream, PrintLabelSettings);
            printerLanguage.UseShiftLabelTop = this._checkTopShift;     

            printerLanguage.BeginPage(PrintLabelSettings);
            int width = 0, height = 0;            

            int labelLeft = 0;
            if (this.PrintLabelSettings.LabelLeft.HasValue)
            {
                // Converts the millimetre offset to dots and rounds up. For example, 5 mm at 300
                // dpi gives 5 * 300 / 25.4 = 59.06, which becomes 60 dots.
                labelLeft = (int)System.Math.Ceiling(this.PrintLabelSettings.LabelLeft.Value * this.PrintLabelSettings.Dpi.DpiX / 25.4f);
            }

            var angle = this.PrintLabelSettings.Angle;

            Bitmap drawPage = _currentPage;
            // RotateBitmap can still hand back _currentPage unchanged, for example for an angle of
            // 45.
            if (angle.HasValue && angle.Value != 0) drawPage = RotateBitmap(_currentPage, angle.Value);

            // width and height come from the converted bitmap, so after a 90 or 270 rotation they
            // are the page's swapped dimensions.
            var data = ConverterBitMapToByteArray.GetBitmapArray(drawPage, out width, out height, true);

            // The image is placed at the left offset in dots; its vertical position is always 0.
            printerLanguage.DrawImage(new Point(labelLeft, 0), data, width, height, true);
            printerLanguage.EndPage();

            // Rewinding is required because CopyTo starts at the current position, which is at the
            // end after writing; without it nothing would be copied.
            scratchStream.Position = 0;
            // A copy failure is held back so the rotated bitmap can be disposed before the
            // exception is rethrown.
            Exception endStreamException = null;
            try
            {
                scratchStream.CopyTo(stream);
            } catch (Exception ex)
            {
                endStreamException = ex;
            }
            CheckCurrentPage(drawPage);

            if (endStreamException != null) throw endStreamException;
        }

        /// <summary>
        /// Converts the pixel width back to millimetres, treating source units as hundredths of an
        /// inch. When that exceeds MaxWidthMM, the width is recomputed from the limit and rounded
        /// down to a multiple of 8. Example at coefficientX 3 with a 48 mm limit: 600 px gives
        /// ceil(600 * 25.4 / 300) = 51 mm, which is over 48, so the width becomes ceil(48 * 300 /
        /// 25.4) = 567, then 560.
        /// </summary>
        static void ChekWidthInPixel(ref int widthInPx, ref int heightInPx, PrintLabelSettings printLabelSettings, float coefficientX)
        {
            if (!printLabelSettings.MaxWidthMM.HasValue) return;

            if ((int)System.Math.Ceiling(widthInPx * 25.4f / (100 * coefficientX)) > printLabelSettings.MaxWidthMM.Value)
            {
                int width = (int)System.Math.Ceiling(printLabelSettings.MaxWidthMM.Value * 100 * coefficientX / 25.4f);
                width = (width / 8) * 8;
                widthInPx = width;
            }
        }

        /// <summary>
        /// The coefficients are printer DPI divided by source DPI. For example, 300 / 100 gives 3,
        /// so a 400 x 300 source size becomes 1200 x 900 pixels, with fractions truncated. The
        /// width is then capped by MaxWidthMM before the language-specific object is created.
        /// </summary>
        public static ImgPrintingGraphicsCommon FromSizeInSourcePoints(Size sizeInPoints, PrintLabelSettings printLabelSettings, DpiScale sourceDpi, PrinterLanguageType printerLanguageType)
        {
            var toPrinterDpi = printLabelSettings.Dpi;
            float coefficientX = (float)toPrinterDpi.DpiX / sourceDpi.DpiX;
            float coefficientY = (float)toPrinterDpi.DpiY / sourceDpi.DpiY;
            int width = (int)((float)(sizeInPoints.Width * coefficientX));
            int height = (int)(sizeInPoints.Height * coefficientY);

            ChekWidthInPixel(ref width, ref height, printLabelSettings, coefficientX);

            var s = new Size(width, height);

            ImgPrintingGraphicsCommon result = null;

            switch (printerLanguageType)
            {
                case PrinterLanguageType.CPCL:
                    result = new ImgPrintingGraphicsCPCL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                case PrinterLanguageType.ZPL:
                    result = new ImgPrintingGraphicsZPL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                case PrinterLanguageType.TSPL:
                    result = new ImgPrintingGraphicsTSPL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                case PrinterLanguageType.EscPos:
                    result = new ImgPrintingGraphicsEscPos(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                case PrinterLanguageType.EZPL:
                    result = new ImgPrintingGraphicsEZPL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                case PrinterLanguageType.TPCL:
                    result = new ImgPrintingGraphicsTPCL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                case PrinterLanguageType.DPL:
                    result = new ImgPrintingGraphicsDPL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
                // Any language type not listed above is rendered as ZPL.
                default:
                    result = new ImgPrintingGraphicsZPL(s, printLabelSettings, coefficientX, coefficientY);
                    break;
            }

            // The source DPI is recorded on the new instance after construction, because the
            // constructors receive only the coefficients.
            result.SetSourceDpi(sourceDpi);

            return result;
        }

    }

    /// <summary>
    /// The language subclasses differ only in which PrinterLanguage writer they create over the
    /// given stream.
    /// </summary>
    public class ImgPrintingGraphicsCPCL : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsCPCL(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new CPCLPrinterLanguage(stream, printLabelSettings);
        }
    }

    public class ImgPrintingGraphicsZPL : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsZPL(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new ZPLPrinterLanguage(stream, printLabelSettings);
        }
    }

    public class ImgPrintingGraphicsTSPL : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsTSPL(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new TSPLPrinterLanguage(stream, printLabelSettings);
        }
    }

    public class ImgPrintingGraphicsEZPL : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsEZPL(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new EZPLPrinterLanguage(stream, printLabelSettings);
        }
    }

    public class ImgPrintingGraphicsEscPos : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsEscPos(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new EscPosPrinterLanguage(stream, printLabelSettings);
        }
    }

    public class ImgPrintingGraphicsTPCL : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsTPCL(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new TPCLPrinterLanguage(stream, printLabelSettings);
        }
    }

    public class ImgPrintingGraphicsDPL : ImgPrintingGraphicsCommon
    {
        public ImgPrintingGraphicsDPL(Size sizeInPoints, PrintLabelSettings printLabelSettings, float coefficientX, float coefficientY) : base(sizeInPoints, printLabelSettings, coefficientX, coefficientY)
        {
        }

        public override PrinterLanguage GetPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
        {
            return new DPLPrinterLanguage(stream, printLabelSettings);
        }
    }
}
