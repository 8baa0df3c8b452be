/*
 * Turns label drawing calls into CPCL text commands on the shared writer. BeginPage records the
 * settings and, for gap or black-mark stock, writes the page header at once through BeginPrint.
 * For continuous stock the header waits until DrawImage knows the image height. Drawing methods
 * then add LINE, BOX and EG commands in dot coordinates, and EndPage ends the form and flushes.
 * Every size in the header is converted from millimetres to dots with the DPI in the settings.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Alnotor.Printing.Labels;

namespace Alnotor.Printing.Labels
{
    public class CPCLPrinterLanguage : PrinterLanguage
    {
        public CPCLPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings) : base(stream, printLabelSettings)
        {
        }
        
        /// <summary>
        /// The contrast level goes into CONTRAST unchanged, and TONE 0 is always written just
        /// before it.
        /// </summary>
        private void SetContrast(int contrast)
        {
            int cpcl = contrast;
            writer.WriteLine("TONE 0");
            writer.WriteLine(string.Format("CONTRAST {0}", cpcl)); // "CONTRAST {0}"
        }
        /// <summary>
        /// Returns the trailing feed in dots, or 0 unless this page ends a run and a feed is set;
        /// for example 10 mm at 203 dpi gives ceil(79.9) = 80 dots.
        /// </summary>
        private int GetFeedInDots()
        {
            int resultFeeding = 0;
            if (IsEndContinuousLabel() && (continuousModeFeeding > 0))
            {
                resultFeeding = (int)System.Math.Ceiling((double)(printLabelSettings.Dpi.DpiY * continuousModeFeeding / MmInInch));
            }
            return resultFeeding;
        }
        private void BeginPrint(int heightLabel)
        {

            // Label size is in millimetres; a 40 mm label at 203 dpi becomes ceil(319.7) = 320
            // dots.
            double height = Math.Ceiling(printLabelSettings.Dpi.DpiY * printLabelSettings.SizeLabel.Value.Height / MmInInch);
            double width = Math.Ceiling(printLabelSettings.Dpi.DpiX * printLabelSettings.SizeLabel.Value.Width / MmInInch);

            int feedingInDots = GetFeedInDots();
            DpiScale dpi = printLabelSettings.Dpi;
            if (isContinuousLabel)
            {
                height += feedingInDots;
            }
            // A height passed from DrawImage is already in dots and replaces the label size, while
            // still keeping room for the trailing feed.
            if (heightLabel > 0)
            {
                height = heightLabel + feedingInDots;
            }
            // Header line: offset 0, horizontal and vertical resolution, page height in dots and
            // the copy count.
            string text = string.Format("! 0 {0} {1} {2} {3}\r\n", new object[4] { dpi.DpiX, dpi.DpiY, height, printLabelSettings.Count });
            writer.Write(text);

            // IN-DOTS makes every later coordinate, PW included, count in dots.
            writer.WriteLine("IN-DOTS");
            writer.WriteLine(string.Format("PW {0}", width));

            if (printLabelSettings.Contrast.HasValue)
            {
                int value = printLabelSettings.Contrast.Value;
                SetContrast(value);
            }

            if (printLabelSettings.Speed.HasValue)
            {
                text = string.Format("SPEED {0}", printLabelSettings.Speed.Value);
                writer.WriteLine(text);
            }

            // Non-continuous stock picks the sensor: gap sensing by default, bar sensing for
            // black-mark media.
            if (isContinuousLabel == false)
            {
                if (printLabelSettings.IsBlackMark == false)
                {
                    writer.WriteLine("GAP-SENSE");
                }
                else
                {
                    writer.WriteLine("BAR-SENSE");
                }
            }
            else
            {
                // Continuous stock runs in journal mode with no pacing and no post-feed; ON-FEED
                // changes from IGNORE to FEED only when a trailing feed applies to this page.
                text = "ON-FEED IGNORE\r\nNO-PACE\r\nPOSTFEED 0\r\nJOURNAL";
                if (IsEndContinuousLabel() && (continuousModeFeeding > 0))
                {
                    text = "ON-FEED FEED\r\nNO-PACE\r\nPOSTFEED 0\r\nJOURNAL";
                }
                writer.WriteLine(text);
            }

        }

        public override void BeginPage(PrintLabelSettings printLabelSettings)
        {
            base.BeginPage(printLabelSettings);
            this.printLabelSettings = printLabelSettings;
            // For continuous stock the header is deferred to DrawImage, which knows the printed
            // height.
            if (CanBeginWithHeight == false)
            {
                BeginPrint(0);
            }
        }

        public override void EndPage()
        {

            // FORM is only sent for gap or black-mark stock; continuous pages end with PRINT
            // alone.
            string endCommand = "FORM\r\nPRINT\r\n";
            if (isContinuousLabel)
            {
                endCommand = "PRINT\r\n";
            }
            writer.Write(endCommand);
            writer.Flush();
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            string text = string.Format("LINE {0} {1} {2} {3} {4}",
                new object[5] {
                    start.X, start.Y, end.X, end.Y, thickness
            });
            writer.WriteLine(text);
        }

        public override void DrawRectangle(int thickness, Rectangle rect)
        {

            // BOX takes two corner points, so Right and Bottom are passed rather than width and
            // height.
            string text = string.Format("BOX {0} {1} {2} {3} {4}",
                    new object[5]
                    {
                    rect.X, rect.Y, rect.Right, rect.Bottom, thickness});
            writer.WriteLine(text);
        }

        private PrintLabelSettings printLabelSettings;

        /// <summary>
        /// strideWidth is the number of bytes in one image row, and data holds height such rows.
        /// </summary>
        public override void DrawImage(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            // CheckRect moves the image down by the label-top offset, so the deferred header below
            // is sized to the shifted bottom edge, height + rect.Y.
            CheckRect(ref rect);

            if (CanBeginWithHeight)
            {
                BeginPrint(height + rect.Y);
            }
                                           
            // EG is followed by each byte as two hex digits, so the image doubles in size on the
            // wire.
            writer.Write(string.Format("EG {0} {1} {2} {3} ", strideWidth, height, rect.X, rect.Y));
            foreach (byte b in data)
            {
                writer.Write(b.ToString("X2"));
            }
            writer.WriteLine();
        }

        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }
    }
}
