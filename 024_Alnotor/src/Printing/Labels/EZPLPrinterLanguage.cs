/*
 * Writes EZPL commands for a label page. BeginPage stores the settings and, unless the stock is
 * continuous, sends the setup block from BeginPrint at once; with continuous stock DrawImage sends
 * it using the image height. DrawImage and DrawRectangle add content, and EndPage ends the label
 * and flushes. Heights here stay in millimetres, the unit of the label size, rather than dots.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Alnotor.Printing.Labels;

namespace Alnotor.Printing.Labels
{
    public class EZPLPrinterLanguage : PrinterLanguage
    {
        public EZPLPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings) : base(stream, printLabelSettings)
        {
        }

        /// <summary>
        /// Builds the page setup in order: copies, label length and gap, speed, darkness and width,
        /// then ^L, after which drawing commands may follow.
        /// </summary>
        public void BeginPrint(int heightLabel)
        {
            Size sizeLabel = printLabelSettings.SizeLabel.Value;
            copies = printLabelSettings.Count;
            int height = sizeLabel.Height;
            // A height from DrawImage is in dots and is turned into millimetres; 400 dots at 203
            // dpi gives ceil(50.05) = 51 mm.
            if (heightLabel != 0)
            {
                height = (int)Math.Ceiling(heightLabel * MmInInch / printLabelSettings.Dpi.DpiY);
            }


            string strSizePrinter = string.Format("^C{0}", copies);
            writer.WriteLine(strSizePrinter);

            if (isContinuousLabel)
            {
                // The trailing feed, in millimetres, lengthens only the final piece of a
                // continuous run.
                if (IsEndContinuousLabel() && (continuousModeFeeding > 0))
                {
                    height = height + continuousModeFeeding;
                }
                writer.WriteLine(string.Format("^Q{0},0", height));     // for continuous label
            }
            else
            {
                // The gap falls back to GapLengthDefault, 3 mm, when the settings give zero or a
                // negative value.
                int gapLength = GapLengthDefault;
                if (printLabelSettings.GapLength > 0)
                {
                    gapLength = printLabelSettings.GapLength;
                }
                if (printLabelSettings.IsBlackMark == false)
                {
                    writer.WriteLine(string.Format("^Q{0},{1}", height, gapLength));     // for gap label
                }
                else
                {
                    // For black-mark stock the mark length is added to the label length and the
                    // mark is given as one less; a 40 mm label with a 3 mm gap gives ^Q43,3,2+.
                    int offset = gapLength;
                    int heightEx = height + offset;
                    int blackLine = offset - 1;
                    writer.WriteLine(string.Format("^Q{0},{1},{2}+", heightEx, offset, blackLine));     // for black mark label
                }
            }

            if (printLabelSettings.Speed.HasValue)
            {
                writer.WriteLine(string.Format("^S{0}", printLabelSettings.Speed.Value));
            }

            if (printLabelSettings.Contrast.HasValue)
            {
                int contrast = printLabelSettings.Contrast.Value;
                // Contrast levels 0 to 3 are scaled onto 0 to 19 with integer division, so level 2
                // becomes 12.
                int ezplContrast = CalcContrast(contrast, 19);
                writer.WriteLine(string.Format("^H{0}", ezplContrast));
            }

            writer.WriteLine(string.Format("^W{0}", sizeLabel.Width));

            strSizePrinter = "^P1\r\n" + "^AD\r\n" + "^R0\r\n" + "~Q+0\r\n" + "^O0\r\n" + "^D0\r\n" + "^E0";

            writer.WriteLine(strSizePrinter);

            writer.WriteLine("^L");
        }

        public override void BeginPage(PrintLabelSettings printLabelSettings)
        {
            this.printLabelSettings = printLabelSettings;
            base.BeginPage(printLabelSettings);

            if (CanBeginWithHeight == false)
            {
                BeginPrint(0);
            }
        }

        public override void EndPage()
        {
            string endCommand = string.Format("E", copies);
            writer.WriteLine(endCommand);

            writer.Flush();
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            throw new NotSupportedException();
        }

        public override void DrawRectangle(int thickness, Rectangle rect)
        {
            string text = string.Format("R{0},{1},{2},{3},{4},{4}",
                rect.X, rect.Y, rect.Width + rect.X, rect.Height + rect.Y, thickness);
            writer.WriteLine(text);
        }

        private PrintLabelSettings printLabelSettings;
        private int copies;
        /// <summary>
        /// Unlike the CPCL and ZPL versions, no label-top shift is applied to the position here.
        /// </summary>
        public override void DrawImage(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            if (CanBeginWithHeight)
            {
                BeginPrint(height);
            }

            // The Q header is text, so the writer is flushed before the raw bitmap bytes go
            // straight to the base stream; without the flush the bytes would land ahead of the
            // header.
            writer.Write(string.Format("Q{0},{1},{2},{3}\n", rect.X, rect.Y, strideWidth, height));
            writer.Flush();
            writer.BaseStream.Write(data, 0, data.Length);
        }

        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }
    }
}
