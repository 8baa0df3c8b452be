/*
 * Emits TSPL commands for one label page. BeginPage saves the settings and writes the setup block
 * through BeginPrint straight away, unless the stock is continuous, in which case DrawImage writes
 * it using the image height. Drawing calls add BOX, ELLIPSE and BITMAP commands, and bitmaps over
 * maxImageSize are sent in strips. EndPage issues PRINT with the copy count and flushes. Label
 * sizes are written in millimetres.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Alnotor.Printing.Labels
{
    public class TSPLPrinterLanguage : PrinterLanguage
    {        
        public TSPLPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings) : base(stream, printLabelSettings)            
        {
        }

        /// <summary>
        /// Maps levels 0 to 3 onto DENSITY 0, 5, 10 and 15; any other value leaves -50 in place and
        /// nothing is written.
        /// </summary>
        private void SetContrast(int contrast)
        {
            int tspl = -50;
            switch (contrast)
            {
                case 0:// убрана темность  
                    tspl = 0;
                    break;                                    
                case 1:// выше темности а ниже чем TSPL_CONTRAST_MIDDLE  
                    tspl = 5;
                    break;
                case 2:// выше темности а выше чем TSPL_CONTRAST_MIDDLE, но ниже чем TSPL_CONTRAST_HIGHEST
                    tspl = 10;
                    break;
                case 3:// максимальная темность      
                    tspl = 15;
                    break;
            }
            if (tspl != -50)
            {
                writer.WriteLine(string.Format("DENSITY {0}", tspl));
            }
        }

        /// <summary>
        /// Writes the setup block (size, media handling, speed, density) and ends with CLS to clear
        /// the image buffer, so drawing commands must come after it.
        /// </summary>
        public void BeginPrint(int heightLabel)
        {
            Size sizeLabel = printLabelSettings.SizeLabel.Value;
            copies = printLabelSettings.Count;
            int height = sizeLabel.Height;
            if (heightLabel != 0)
            {
                // A height from DrawImage is in dots and is turned into millimetres; 400 dots at
                // 203 dpi gives 51 mm.
                height = (int)Math.Ceiling(heightLabel * MmInInch / printLabelSettings.Dpi.DpiY);
            }

            // The trailing feed in millimetres, less one, is added whenever this page ends a run,
            // which includes every non-receipt label; a 40 mm label with no feed gives a 39 mm
            // SIZE height.
            if (IsEndContinuousLabel())
            {
                height = height + continuousModeFeeding - 1;
            }

            writer.WriteLine("SIZE {0} mm,{1} mm", sizeLabel.Width, height);

            // Continuous stock has no gap; the final piece is set up for tearing with all cutters
            // off, while earlier receipt pieces only turn the cutter off.
            if (isContinuousLabel)
            {
                writer.WriteLine("SET RIBBON OFF");
                writer.WriteLine("GAP 0 mm, 0 mm");
                if (IsEndContinuousLabel())
                {
                    writer.WriteLine(string.Format("OFFSET 0 mm"));
                    writer.WriteLine("SET PEEL OFF");
                    writer.WriteLine("SET CUTTER OFF");
                    writer.WriteLine("SET PARTIAL_CUTTER OFF");
                    writer.WriteLine("SET TEAR ON");
                }
                else
                {
                    writer.WriteLine("SET CUTTER OFF");
                }
            }
            else
            {
                // Non-continuous stock gets a GAP command only for a positive gap length.
                if (printLabelSettings.GapLength > 0)
                {
                    writer.WriteLine(string.Format("GAP {0} mm,0 mm", printLabelSettings.GapLength)); // from printLabelSettings
                }
            }

            if (isContinuousLabel == false)
            {
                writer.WriteLine("SET TEAR ON");
            }

            if (printLabelSettings.Speed.HasValue)
            {
                writer.WriteLine(string.Format("SPEED {0}", printLabelSettings.Speed.Value));
            }
            
            if (printLabelSettings.Contrast.HasValue)
            {
                SetContrast(printLabelSettings.Contrast.Value);
            }
            
            writer.WriteLine("CLS");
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
            // PRINT 1,n prints one set with n copies of this page.
            string endCommand = string.Format("PRINT 1,{0}", copies);
            writer.WriteLine(endCommand);

            writer.Flush();
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// BOX takes two corners, so the width and height are added to the origin.
        /// </summary>
        public override void DrawRectangle(int thickness, Rectangle rect)
        {
            string text = string.Format("BOX {0},{1},{2},{3},{4}", 
                rect.X, rect.Y, rect.Width+rect.X, rect.Height+rect.Y, thickness);
            writer.WriteLine(text);
        }

        private PrintLabelSettings printLabelSettings;
        private int copies; 

        private void FeedContinuousMode()
        {
            if (continuousModeFeeding == 0)
            {
                return;
            }

            int heightCommand = (int)Math.Ceiling(printDpi.DpiY * continuousModeFeeding / MmInInch);
            writer.WriteLine("FEED {0}", heightCommand);

            writer.WriteLine("CUT");
        }

        /// <summary>
        /// No label-top shift is applied here, and a continuous header is sized from the image
        /// height alone.
        /// </summary>
        public override void DrawImage(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {            
            if (CanBeginWithHeight)
            {
                BeginPrint(height);
            }
            // A maxImageSize of 0 disables splitting; otherwise anything larger goes through
            // DrawImagePartial in strips of whole rows.
            if ((maxImageSize == 0) || (maxImageSize >= data.Length))
            {
                DrawImageInt(rect, data, strideWidth, height, overwriteGraphics);
            }
            else
            {
                DrawImagePartial(rect, data, strideWidth, height, overwriteGraphics, DrawImageInt);
            }
        }

        /// <summary>
        /// Writes one BITMAP command, with mode 0 when overwriteGraphics is set and 1 otherwise,
        /// followed by the raw row bytes.
        /// </summary>
        private void DrawImageInt(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            string strMod = (overwriteGraphics == true) ? "0" : "1";
            writer.Write(string.Format("BITMAP {0},{1},{2},{3},{4},", rect.X, rect.Y, strideWidth, height, strMod));
            // Flush so the text header reaches the stream before the bytes written directly to
            // BaseStream.
            writer.Flush();
            for (int i = 0; i < data.Length; i++)
            {
                // Every byte is inverted in place, so the caller's array holds inverted data after
                // the call.
                data[i] = (byte)~data[i];

            }
            writer.BaseStream.Write(data, 0, data.Length);
            // A line break ends the command after the binary data.
            writer.WriteLine("");
        }

        /// <summary>
        /// ELLIPSE takes width and height here, not a second corner.
        /// </summary>
        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            string text = string.Format("ELLIPSE {0},{1},{2},{3},{4}", 
                rect.X, rect.Y, rect.Width, rect.Height, thickness);
            writer.WriteLine(text);
        }
    }
}
