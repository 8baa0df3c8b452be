/*
 * Sends label bitmaps as TPCL commands, where each ESC command ends with LF and NUL. BeginPage
 * creates a new ASCII MyBinaryWriter over the stream. For ordinary labels it writes the mode and
 * label size at once; receipt labels wait for DrawImage so the length can follow the image height.
 * DrawImage either hands the data to TOPIXCompress, which calls WriteLabelTopix for each chunk as
 * topixRect moves down, or writes the raw bitmap in one SG command. EndPage writes the closing
 * sequence for the active path and flushes.
 */
namespace Alnotor.Printing.Labels
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Text;
    using Alnotor.Parsing;

    public class TPCLPrinterLanguage : PrinterLanguage
    {
        private MyBinaryWriter bw;
        private int copies;
        private PrintLabelSettings printLabelSettings;
        /// <summary>
        /// Position of the next compressed chunk in dots; WriteLabelTopix moves its Y down after
        /// each non-final chunk.
        /// </summary>
        private Point topixRect;
        /// <summary>
        /// Height of the last raw image; FeedEndContinuousLabel starts its feed at this Y.
        /// </summary>
        private int heighInDots;

        /// <summary>
        /// Selects the compressed or raw path for the mode, size, image and EndPage commands.
        /// </summary>
        private bool useTopix = true;

        public TPCLPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
            : base(stream, printLabelSettings)
        {
            base.BeginPage(printLabelSettings);
            this.stream = stream;
        }

        /// <summary>
        /// Characters go through the writer's encoding, ASCII here, so a non-ASCII character is
        /// sent as '?'.
        /// </summary>
        private void WtiteString(BinaryWriter tempBw, string str)
        {
            tempBw.Write(str.ToCharArray());
        }

        private void SetTPCLMode()
        {
            if (!useTopix)
            {
                this.WriteCommandESC("M;1");
            }
            else
            {
                this.WriteCommandESC("M;A");
            }
        }

        /// <summary>
        /// ESC, the text, then LF NUL; WriteCommandGS adds no terminator.
        /// </summary>
        private void WriteCommandESC(string command)
        {
            bw.Write((byte)0x1B);
            this.WtiteString(bw, command);
            bw.Write(new byte[] { 0x0A, 0x00 });
        }

        private void WriteCommandGS(string command)
        {
            bw.Write((byte)0x1D);
            this.WtiteString(bw, command);
        }

        /// <summary>
        /// In the compressed path it sends ESC D with the pitch L, the width and the height in
        /// tenths of a millimetre, four digits each: a 50 × 30 label with gap 3 and no feed gives
        /// 0330,0500,0300. With heightLabel above 0 the height comes from the image, rounded up to
        /// whole millimetres, and the pitch adds the end feed and 3: 40 mm with feed 5 gives 0480
        /// and 0400. The other path sends W with a three-digit width from GetWidthInDots.
        /// </summary>
        private void WrieLabelSize(int heightLabel)
        {
            var stringBuilder = new StringBuilder();
            var size = this.printLabelSettings.SizeLabel.Value;
            var width = GetWidthInDots(this.printLabelSettings);
            // The feed counts toward the default pitch only for continuous labels.
            var cf = (this.isContinuousLabel) ? this.continuousModeFeeding : 0;
            int L = (size.Height + cf + this.printLabelSettings.GapLength) * 10;
            int sHeight = size.Height;

            if (heightLabel > 0)
            {
                sHeight = (int)Math.Ceiling(heightLabel * MmInInch / this.printLabelSettings.Dpi.DpiY);
                var endHeight = sHeight;
                if (this.isContinuousLabel && this.IsEndContinuousLabel())
                {
                    endHeight += this.continuousModeFeeding;
                }

                endHeight += 3;

                L = endHeight * 10;
            }

            if (useTopix)
            {
                stringBuilder.Append(L.ToString("D4")).Append(",");
                stringBuilder.Append((size.Width * 10).ToString("D4")).Append(",");
                stringBuilder.Append((sHeight * 10).ToString("D4"));
                bw.Write(new byte[] { 0x1B, 0x44 });
                this.WtiteString(bw, stringBuilder.ToString());
                bw.Write(new byte[] { 0x0A, 0x00 });

                // Character resizing
                bw.Write((byte)0x1B);
                this.WtiteString(bw, "AX;+000,-000,+00");
                bw.Write(new byte[] { 0x0A, 0x00 });
            }
            else
            {
                this.WriteCommandESC(string.Format("W{0:000}", width));
            }
        }

        /// <summary>
        /// The mode command is sent before the size command, and the size is skipped when SizeLabel
        /// is null.
        /// </summary>
        private void BeginPrint(int heightLabel)
        {
            this.SetTPCLMode();

            if (this.printLabelSettings.SizeLabel != null)
            {
                this.WrieLabelSize(heightLabel);
            }

            if (useTopix)
            {
                bw.Write(new byte[] { 0x1B, (byte)'C', 0x0A, 0x00 });
            }
        }

        /// <summary>
        /// printDpi must be set here because the image methods convert positions with it. Receipt
        /// labels skip BeginPrint at this point and get it from DrawImage with each image's height.
        /// </summary>
        public override void BeginPage(PrintLabelSettings printLabelSettings)
        {
            this.copies = printLabelSettings.Count;
            Stream stream = this.stream;
            this.bw = new MyBinaryWriter(stream, Encoding.ASCII);
            this.printDpi = printLabelSettings.Dpi;
            this.printLabelSettings = printLabelSettings;
            if (!this.isReceiptLbl)
            {
                this.BeginPrint(0);
            }
        }

        /// <summary>
        /// Callback for TOPIXCompress. It converts topixRect from dots to tenths of a millimetre,
        /// rounding up, and writes ESC SG; with x, y and the width in dots. Then come count as two
        /// bytes, high byte first, the count data bytes, and LF NUL; a count above 65535 loses its
        /// high bits. A non-final chunk moves Y down by count / width, so 960 bytes at width 48
        /// moves it 20.
        /// </summary>
        private void WriteLabelTopix(byte[] buffer, int count, int width, bool isEnd)
        {
            int x = (int)Math.Ceiling(this.topixRect.X * MmInInch * 10 / this.printDpi.DpiX);
            int y = (int)Math.Ceiling(this.topixRect.Y * MmInInch * 10 / this.printDpi.DpiY);
            int byteCnt = width * 8;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(x.ToString("D4")).Append(",");
            stringBuilder.Append(y.ToString("D4")).Append(",");
            stringBuilder.Append(byteCnt.ToString("D4")).Append(",");
            stringBuilder.Append("0300,3,");
            bw.Write(new byte[] { 0x1B });
            this.WtiteString(bw, "SG;");
            this.WtiteString(bw, stringBuilder.ToString());

            var counter1 = (byte)(count >> 8);
            var counter2 = (byte)(count);
            bw.Write((byte)counter1);
            bw.Write((byte)counter2);

            bw.Write(buffer, 0, count);
            bw.Write(new byte[] { 0x0A, 0x00 });
            bw.Flush();

            if (!isEnd)
            {
                this.topixRect.Y = this.topixRect.Y + (count / width);
            }
        }

        /// <summary>
        /// Same framing as WriteLabelTopix, but with 2 in place of x,y and followed by GS /2; a
        /// non-final chunk adds ESC 3 0, LF and the two mode commands.
        /// </summary>
        private void WriteReceiptTopix(byte[] buffer, int count, int width, bool isEnd)
        {
            int byteCnt = width * 8;
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("2").Append(",");
            stringBuilder.Append(byteCnt.ToString("D4")).Append(",");
            stringBuilder.Append("0300,3,");
            bw.Write(new byte[] { 0x1B });
            this.WtiteString(bw, "SG;");
            this.WtiteString(bw, stringBuilder.ToString());

            var counter1 = (byte)(count >> 8);
            var counter2 = (byte)(count);
            bw.Write((byte)counter1);
            bw.Write((byte)counter2);

            bw.Write(buffer, 0, count);
            bw.Write(new byte[] { 0x0A, 0x00 });

            // Auto cut enabled
            this.WriteCommandGS("/" + 2);

            if (!isEnd)
            {
                // Continuous cut
                bw.Write(new byte[] { 0x1B, (byte)'3', 0x00 });
                bw.Write((byte)0x0A);

                // Auto offset enabled
                this.WriteCommandESC("M;A");
                this.WriteCommandESC("M;1");
            }

            bw.Flush();
        }

        public override void DrawImage(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            this.CheckRect(ref rect);
            // Receipt labels send BeginPrint with every image so the length follows that image's
            // height.
            if (isReceiptLbl)
            {
                this.BeginPrint(height);
            }

            if (useTopix)
            {
                this.topixRect = rect;
                var compress = new TOPIXCompress(strideWidth, data, this.WriteLabelTopix);
                compress.Compress();
            }
            else
            {
                // Raw path: non-continuous labels send x,y and a last field of 1 with
                // overwriteGraphics or 5 without it. Continuous labels send 2 instead of a
                // position and are followed by GS /2. strideWidth 48 with height 300 gives
                // 0384,0300,.
                string cmdg = "5,";

                if (overwriteGraphics)
                {
                    cmdg = "1,";
                }

                int x = (int)Math.Ceiling(rect.X * MmInInch * 10 / this.printDpi.DpiX);
                int y = (int)Math.Ceiling(rect.Y * MmInInch * 10 / this.printDpi.DpiY);
                int byteCnt = strideWidth * 8;

                StringBuilder stringBuilder = new StringBuilder();

                if (!isContinuousLabel)
                {
                    stringBuilder.Append(x.ToString("D4")).Append(",");
                    stringBuilder.Append(y.ToString("D4")).Append(",");
                }
                else
                {
                    stringBuilder.Append("2").Append(",");
                }

                stringBuilder.Append(byteCnt.ToString("D4")).Append(",");
                stringBuilder.Append(height.ToString("D4")).Append(",");

                if (!isContinuousLabel)
                {
                    stringBuilder.Append(cmdg);
                }

                bw.Write(new byte[] { 0x1B });
                this.WtiteString(bw, "SG;");
                this.WtiteString(bw, stringBuilder.ToString());

                bw.Write(data);
                bw.Write(new byte[] { 0x0A, 0x00 });

                if (isContinuousLabel)
                {
                    this.WriteCommandGS("/" + 2);
                }

                bw.Flush();
                this.heighInDots = height;
            }
        }

        /// <summary>
        /// Feeds the paper by drawing a blank one-byte-wide image of ceil(DpiY × feed / MmInInch)
        /// rows at Y heighInDots; a feed of 0 does nothing.
        /// </summary>
        private void FeedEndContinuousLabel()
        {
            if (this.continuousModeFeeding == 0)
            {
                return;
            }

            var pos = new Point(0, this.heighInDots);
            var feedBanding = (int)Math.Ceiling((this.printDpi.DpiY * this.continuousModeFeeding) / MmInInch);
            byte[] empty = new byte[feedBanding];
            this.DrawImage(pos, empty, 1, feedBanding, false); // feed
        }

        /// <summary>
        /// ESC '3' with a dot count; the byte cast wraps values above 255.
        /// </summary>
        private void SetLFHeight(byte feedInDots)
        {
            bw.Write(new byte[] { 0x1b, (byte)'3', feedInDots });
        }

        /// <summary>
        /// Compressed path: line-feed height 0, then XS with the copy count in four digits, so 3
        /// copies give XS;I,0003,0000C1010. Raw path: at the end of a continuous label, one line
        /// feed of the converted feed length; otherwise a plain line feed. Both leave the height at
        /// 0 and then send M;A.
        /// </summary>
        public override void EndPage()
        {
            if (this.useTopix)
            {
                this.SetLFHeight(0);

                // Cut the label with serial number
                bw.Write((byte)0x1B);
                this.WtiteString(bw, "XS;I,");
                this.WtiteString(bw, this.copies.ToString("D4") + ",");
                this.WtiteString(bw, "0000C1010");
                bw.Write(new byte[] { 0x0A, 0x00 });
            }
            else
            {
                if (this.IsEndContinuousLabel())
                {
                    var lineFeedDots = (byte)Math.Ceiling((this.printDpi.DpiY * this.continuousModeFeeding) / MmInInch);

                    // Feed to avoid cut, adjusting to the layout of the printer
                    this.SetLFHeight(lineFeedDots);
                    bw.Write((byte)0x0A);
                    this.SetLFHeight(0);
                }
                else
                {
                    this.SetLFHeight(0);
                    bw.Write((byte)0x0A);
                }

                this.WriteCommandESC("M;A");
            }

            bw.Flush();
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            throw new NotSupportedException();
        }

        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }

        public override void DrawRectangle(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }
    }
}
