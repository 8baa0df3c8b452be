/*
 * Builds ZPL formats for label pages, optionally compressing bitmaps. BeginPage stores the
 * settings and opens the format through BeginPrint unless the stock is continuous, where DrawImage
 * opens it sized to the image bottom. Bitmaps go as hex, binary or Z64-compressed fields, or, with
 * UseImageFile, as a stored graphic: DrawImage closes the open format and downloads the graphic,
 * and EndPage opens another format that recalls it, prints the copies and deletes it. At the end
 * of a continuous run EndPage also adds a blank feed format, then flushes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Alnotor.Printing.Labels
{
    public class ZPLPrinterLanguage : PrinterLanguage
    {
        private PrintLabelSettings printLabelSettings;

        public ZPLPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings) : base(stream, printLabelSettings)
        {
            // Kept from construction as well as by BeginPage, so BeginPrint and EndPage always
            // have settings to read.
            this.printLabelSettings = printLabelSettings;
        }

        /// <summary>
        /// Maps levels 0 to 3 onto ^MD -30, -10, 10 and 30 with integer arithmetic.
        /// </summary>
        private void SetContrast(int contrast)
        {
            int zpl = 60 * contrast / 3 - 30;
            writer.Write(string.Format("^MD{0}", zpl)); // ^MD{0}
        }

        private bool isHexBitmapPrint;

        /// <summary>
        /// Opens the format and writes width, length, label top, darkness, speed, media sensing and
        /// orientation.
        /// </summary>
        private void BeginPrint(int heightLabel)
        {
            isHexBitmapPrint = printLabelSettings.IsHexBitmapPrint;

            // Label size is in millimetres; 50 mm at 203 dpi gives ceil(399.6) = 400 dots.
            double width = Math.Ceiling(printLabelSettings.SizeLabel.Value.Width * printLabelSettings.Dpi.DpiX / MmInInch);
            double height = Math.Ceiling(printLabelSettings.SizeLabel.Value.Height * printLabelSettings.Dpi.DpiY / MmInInch);

            // A positive heightLabel comes from DrawImage, is in dots, already includes the
            // image's Y position, and replaces the label length.
            if (heightLabel > 0)
            {
                height = heightLabel;
            }

            if (printLabelSettings.UseImageFile)
            {
                writer.WriteLine("^MN");
                writer.Write("^XA");

                writer.Write("^MCY^PMN");
                writer.WriteLine("^JZY");
            }
            else
            {
                writer.Write("^MN^XA");
            }

            // The label-top offset goes into ^LT only for a page opened from BeginPage; on
            // continuous pages CheckRect has already moved the image down instead.
            double labelTop = 0;
            if ((heightLabel == 0) && UseShiftLabelTop)
            {
                if (printLabelSettings.LabelTop.HasValue == true)
                {
                    if (printLabelSettings.LabelTop.Value != 0)
                    {
                        labelTop = Math.Ceiling((double)(printLabelSettings.LabelTop.Value * printLabelSettings.Dpi.DpiY / MmInInch));
                    }
                }
            }

            // ^LS0 and ^LH0,0 put the label home at the origin with no shift, so field coordinates
            // match the dot positions passed in.
            writer.Write(string.Format("^PW{1}^LL{2}^LS0^LH0,0", printLabelSettings.Count, width, height));

            if (labelTop != 0)
            {
                writer.Write(string.Format("^LT{0}", labelTop));
            }
            else
            {
                writer.Write(string.Format("^LT0"));
            }

            if (printLabelSettings.Contrast.HasValue)
            {
                int contrast = printLabelSettings.Contrast.Value;
                SetContrast(contrast);
            }

            // На принтерах ZD500 параметр ^PR не работает
            if (printLabelSettings.Speed.HasValue)
            {
                double speed = printLabelSettings.Speed.Value;
                // The same speed is given for print, slew and backfeed.
                writer.Write(string.Format("^PR{0},{0},{0}", speed));
            }

            string commandSensor = "";

            // Continuous stock uses non-tracking media (^MNN); otherwise the settings choose
            // black-mark (^MNM) or gap (^MNW) sensing.
            if (isContinuousLabel)
            {
                string strCalibrationSeriysPrinterCommand = "~TA000";
                string strCalibrationSeriysPrinterAction = "~JSO";
                
                writer.Write(strCalibrationSeriysPrinterCommand);
                writer.Write(strCalibrationSeriysPrinterAction);

                writer.Write("^XB"); // oneTImeConversion command
                writer.Write("^MMT"); // work in Transmissive mode (Gap). If we need to use in Reflective mode to sense the blakc mark than user ^MMR and ^MNM
                commandSensor = "^MNN";

            }
            else if (printLabelSettings.IsBlackMark == true)
            {
                commandSensor = "^MNM";
            }
            else
            {
                commandSensor = "^MNW";
            }
            if (string.IsNullOrEmpty(commandSensor) == false)
            {
                writer.Write(commandSensor);
            }

            // ^POI rotates the whole label 180 degrees when InvertLabel is set; ^PON keeps normal
            // orientation.
            if (printLabelSettings.InvertLabel)
            {
                writer.Write("^POI");
            }
            else
            {
                writer.Write("^PON");
            }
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
            // The graphic stored by SendImageFileToPrinter is placed at the origin of a fresh
            // format.
            if (printLabelSettings.UseImageFile)
            {
                writer.Write("^XA");
                writer.Write("^FO0,0");
                writer.Write("^XGR:SSGFX000.GRF,1,1^FS");
            }

            // ^PQ sets the copy count, and ^XZ ends the format.
            string resultCommand = string.Format("^PQ{0},0,0,Y^XZ", printLabelSettings.Count);
            writer.WriteLine(resultCommand);

            if (isContinuousLabel && IsEndContinuousLabel() && (continuousModeFeeding > 0))
            {
                FeedContinuousMode();
            }

            // After printing, the stored graphic is deleted from R: so the next page does not
            // reuse it.
            if (printLabelSettings.UseImageFile)
            {
                writer.Write("^XA");
                writer.WriteLine("^IDR:SSGFX000.GRF^XZ");
            }

            writer.Flush();
            
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            // Horizontal and vertical lines become boxes with zero on one side; other lines become
            // ^GD diagonals anchored at the upper end.
            bool diagonal = start.X != end.X && start.Y != end.Y;
            writer.Write(string.Format("^FO{0},{1},", start.X, diagonal ? Math.Min(start.Y, end.Y) : start.Y));
            if (start.X == end.X)
            {
                writer.Write(string.Format("^GB{0},{1},{2}", 0, end.Y - start.Y, thickness));
            }

            else if (start.Y == end.Y)
            {
                writer.Write(string.Format("^GB{1},{0},{2}", 0, end.X - start.X, thickness));
            }
            
            else
            {
                // R is used when the line rises from left to right; for (10,50) to (60,20) with
                // thickness t the output is ^FO10,20,^GD50,30,t,,R.
                string direction = "L";
                if (start.Y > end.Y)
                {
                    direction = "R";
                }
                // GD - Graphic Diagonal Line
                // Width, Height, Thickness, Color, Oriented?
                string text = string.Format("^GD{0},{1},{2},,{3}",
                    end.X - start.X, Math.Abs(end.Y - start.Y), thickness, direction);
                writer.Write(text);
            }
            writer.Write("^FS");
        }

        public override void DrawRectangle(int thickness, Rectangle rect)
        {
            // ^GB takes width and height measured from the origin set by ^FO.
            string text = string.Format("^FO{0},{1}^GB{2},{3},{4}^FS",
                    rect.X, rect.Y, rect.Width, rect.Height, thickness);
            writer.Write(text);
        }

        /// <summary>
        /// Sends a separate blank format whose length equals the trailing feed, printed once with a
        /// white box so the media advances by that amount; 10 mm at 203 dpi gives an 80-dot length.
        /// </summary>
        private void FeedContinuousMode()
        {
            if (continuousModeFeeding == 0)
            {
                return;
            }

            writer.Write("^XA");
            int height = (int)Math.Ceiling(printDpi.DpiY * continuousModeFeeding / MmInInch);
            writer.Write(string.Format("^LL{0}", height));

            string strCalibrationSeriysPrinterCommand = "~TA000";
            string strCalibrationSeriysPrinterAction = "~JSO";
            writer.Write(strCalibrationSeriysPrinterCommand);
            writer.Write(strCalibrationSeriysPrinterAction);
            writer.Write("^XB"); // oneTImeConversion command
            writer.Write("^MMT"); // work in Transmissive mode (Gap). If we need to use in Reflective mode to sense the blakc mark than user ^MMR and ^MNM
            writer.Write("^MNN");
            writer.Write("^GB0,{0},1,W^FS", height);
            writer.WriteLine("^PQ" + 1 + ",0,0,Y^XZ");
        }

        /// <summary>
        /// Chooses the bitmap encoding, in this order of precedence: stored graphic file,
        /// Z64-compressed field, hex ^GFA, or binary ^GFB.
        /// </summary>
        private void DrawImageInt(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            if (printLabelSettings.UseImageFile)
            {
                SendImageFileToPrinter(data, strideWidth);
            }
            else if (printLabelSettings.ZipBitmap)
            {
                SendDataVeryFast(rect, data, strideWidth);
            }
            else
            {
                if (isHexBitmapPrint == true)
                {
                    // ^GF gets the byte count twice, as total and field size, and the row width in
                    // bytes; in hex each byte becomes two characters.
                    writer.Write(string.Format("^FO{0},{1}^GFA,{2},{2},{3},", rect.X, rect.Y, data.Length, strideWidth));
                    foreach (byte b in data)
                    {
                        writer.Write(string.Format("{0}", b.ToString("X2"))); // при печати в base64 выдает ошибку
                    }
                }
                else
                {
                    writer.Write(string.Format("^FO{0},{1}^GFB,{2},{2},{3},", rect.X, rect.Y, data.Length, strideWidth));
                    // Flush so the text header precedes the binary bytes written straight to
                    // BaseStream.
                    writer.Flush();
                    writer.BaseStream.Write(data, 0, data.Length);
                }
            }

        }

        /// <summary>
        /// CheckRect applies the label-top shift first, so a continuous format is sized to reach
        /// the image's shifted bottom edge.
        /// </summary>
        public override void DrawImage(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            CheckRect(ref rect);
            if (CanBeginWithHeight)
            {
                BeginPrint(height + rect.Y);
                // может уже быть верхний отступ для этикеток
                if (printLabelSettings.TopShiftBufferInDots > rect.Y)
                    rect.Y = printLabelSettings.TopShiftBufferInDots;
            }
            DrawImageInt(rect, data, strideWidth, height, overwriteGraphics);
        }

        /// <summary>
        /// Z64 field: the compressed data as Base64, then a CRC-16/XMODEM of that Base64 text as
        /// four hex digits.
        /// </summary>
        private void SendDataVeryFast(Point rect, byte[] data, int strideWidth)
        {
            string image64 = GetZ64Image(data);
            byte[] crcData = System.Text.Encoding.ASCII.GetBytes(image64);
            UInt16 crc = Alnotor.Compact.Common.CRC16.GetCRC16_XMODEM(crcData, 0, crcData.Length);
            string sendingString =
                string.Format("^FO{0},{1}^GFA,{2},{2},{3},:Z64:\n{4}:{5}", rect.X, rect.Y, data.Length, strideWidth, image64, crc.ToString("X4"));
            writer.WriteLine(sendingString);

            writer.Flush();
        }

        /// <summary>
        /// Ends the open format with ^XZ before the ~DG download, then stores the image on R: as
        /// SSGFX000.GRF with the same Z64 and CRC layout as SendDataVeryFast; EndPage recalls and
        /// deletes it.
        /// </summary>
        private void SendImageFileToPrinter(Byte[] data, int strideWidth)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (strideWidth < 0)
            {
                throw new ArgumentOutOfRangeException("strideWidth");
            }

            writer.WriteLine("^XZ");

            string image64 = GetZ64Image(data);
            byte[] crcData = System.Text.Encoding.ASCII.GetBytes(image64);
            UInt16 crc = Alnotor.Compact.Common.CRC16.GetCRC16_XMODEM(crcData, 0, crcData.Length);
            string imageCommand = string.Format("~DGR:SSGFX000.GRF,{0},{1},:Z64:{2}:{3}", data.Length, strideWidth,
                image64, crc.ToString("X4"));
            writer.WriteLine(imageCommand);

            writer.Flush();
        }

        /// <summary>
        /// Compresses with raw deflate at best speed, puts two zlib header bytes in front by hand,
        /// and returns the result as Base64.
        /// </summary>
        private string GetZ64Image(byte[] data)
        {
            MemoryStream imageStream = new MemoryStream(data.Length + 2);
            MemoryStream dataStream = new MemoryStream(data);
            Deflater deflater = new Deflater(Deflater.BEST_SPEED, true); // noWrap = true - без заголовка и crc для zlib - 0x78 0x9C 
            // Disposing the deflater stream finishes compression and closes imageStream, and
            // ToArray still works on a closed MemoryStream.
            using (DeflaterOutputStream outputStream = new DeflaterOutputStream(imageStream, deflater))
            {
               // Both bytes are written before any data is copied, so they come ahead of the
               // compressed output.
               imageStream.WriteByte(0x78); // Header zlib - для нормальной компресии
               imageStream.WriteByte(0x9C);
               dataStream.CopyTo(outputStream);
            }
            return Convert.ToBase64String(imageStream.ToArray());
        }

        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            // B draws the outline in black, with thickness as the border width.
            writer.Write(string.Format("^FO{0},{1}^GE{2},{3},{4},B^FS", 
                rect.X, rect.Y, rect.Width, rect.Height, thickness)); //Thickness
        }
    }
}
