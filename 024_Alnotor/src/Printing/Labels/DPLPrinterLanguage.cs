/*
 * Turns one monochrome bitmap per label into a DPL command stream. BeginPage records the settings
 * and copy count and, unless CanBeginWithHeight holds, sends the configuration at once with zero
 * length; otherwise DrawImage sends it once the image height is known. DrawImage then uploads the
 * bitmap as a 1-bit BMP under the name ALNOTOR. EndPage writes the format record that places that
 * name at the stored offsets, sets the quantity and flushes. Line, rectangle and ellipse drawing
 * throw NotSupportedException.
 */
namespace Alnotor.Printing.Labels
{
    using System;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Text;
    using Alnotor.Parsing;

    public class DPLPrinterLanguage : PrinterLanguage
    {
        /// <summary>
        /// Framing bytes: most setup commands go out as STX, ASCII text, CR through the
        /// three-argument Write overload, and SOH opens one command in DrawImage.
        /// </summary>
        private static byte SOH = 0x01;
        private static byte STX = 0x02;
        private static byte CR = 0x0D;

        /// <summary>
        /// Target of every Write overload; only the BeginPage override assigns it, so nothing can
        /// be written before that override runs.
        /// </summary>
        private Stream bw;
        private int copies;
        /// <summary>
        /// Offsets in the units of the EndPage record, ten per unit of LabelLeft or LabelTop; they
        /// stay 0 when the setting is null, and Y also stays 0 unless UseShiftLabelTop is set.
        /// </summary>
        private int xOffset;
        private int yOffset;
        /// <summary>
        /// Set by BeginPage, not by the constructor; WriteConfig reads it, so BeginPage has to come
        /// first.
        /// </summary>
        private PrintLabelSettings printLabelSettings;
        private Point _location;

        public DPLPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
            : base(stream, printLabelSettings)
        {
            base.BeginPage(printLabelSettings);
            this.stream = stream;
            if (printLabelSettings.LabelLeft != null)
            {
                // The cast applies before the multiply: LabelLeft 3 gives an X offset of 30, which
                // EndPage writes as 0030.
                this.xOffset = (int)printLabelSettings.LabelLeft * 10;
            }

            if (this.UseShiftLabelTop)
            {
                if (printLabelSettings.LabelTop != null)
                {
                    this.yOffset = (int)printLabelSettings.LabelTop * 10;
                }
            }
        }

        /// <summary>
        /// Writes the printer setup: one command, then a record of semicolon-separated settings,
        /// then the length command from BeginPrint, and for non-continuous stock either the
        /// black-mark or the gap-sensor command. The width and contrast parts are added only when
        /// those settings are present.
        /// </summary>
        private void WriteConfig(string continuousPaperLength)
        {
            this.Write(STX, "m", CR);
            StringBuilder stringBuilder = new StringBuilder("KcEM0;");
            if (this.printLabelSettings.SizeLabel != null)
            {
                // Width times ten in four digits, so a width of 50 gives LW0500;.
                stringBuilder.Append("LW").AppendFormat("{0:0000};", this.printLabelSettings.SizeLabel.Value.Width * 10);
            }

            if (this.printLabelSettings.Contrast != null)
            {
                int contrast = (int)this.printLabelSettings.Contrast;
                // Integer arithmetic: contrast 3 gives 64, contrast 2 gives 42, contrast 1 gives
                // 21.
                int pcValue = (64 * contrast) / 3;
                stringBuilder.AppendFormat("PC{0};", pcValue);
            }

            this.Write(STX, stringBuilder.ToString(), CR);
            this.Write(STX, continuousPaperLength, CR);

            if (!this.isContinuousLabel)
            {
                if (printLabelSettings.IsBlackMark)
                {
                    this.Write(STX, "r", CR); // set black mark
                }
                else
                {
                    this.Write(STX, "e", CR); // set gap sensor
                }
            }
        }

        /// <summary>
        /// Converts the height from dots to tenths of a millimetre (254 per inch), rounds up, and
        /// passes it to WriteConfig as c plus four digits. Example: 800 dots at DpiY 203 is 203200
        /// / 203 ≈ 1000.99, so c1001. Height 0, as BeginPage sends it, gives c0000 and skips the
        /// feed.
        /// </summary>
        private void BeginPrint(int heightLabel)
        {
            var inch = (int)Math.Ceiling(heightLabel * 254f / printDpi.DpiY);
            if (heightLabel > 0)
            {
                if (this.IsEndContinuousLabel())
                {
                    // At the end of a continuous label the feed is added, times ten to match the
                    // tenths unit.
                    inch += this.continuousModeFeeding * 10;
                }
            }

            string continuousPaperLength = string.Format("c{0:0000}", inch);
            this.WriteConfig(continuousPaperLength);
        }

        public override void BeginPage(PrintLabelSettings printLabelSettings)
        {
            this.printLabelSettings = printLabelSettings;
            this.copies = printLabelSettings.Count;
            Stream stream = this.stream;
            this.bw = stream;
            // When the height can only come from the image, configuration waits for DrawImage;
            // otherwise it is sent now with zero length.
            if (!this.CanBeginWithHeight)
            {
                this.BeginPrint(0);
            }
        }

        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds the 62-byte header of a 1-bit BMP: a 14-byte file header, a 40-byte info header
        /// and a two-entry palette, white then black. BmpBufferSize is the pixel data size, and the
        /// file size field adds the 62 header bytes to it.
        /// </summary>
        private static byte[] GetHeaderBitmap(int strideWidth, int height, int BmpBufferSize)
        {
            var result = new byte[62];
            result[0] = 0x42;
            result[1] = 0x4d;

            Array.Copy(BitConverter.GetBytes((int)BmpBufferSize + 62), 0, result, 2, 4);
            Array.Copy(BitConverter.GetBytes((int)0), 0, result, 6, 2);
            Array.Copy(BitConverter.GetBytes((int)0), 0, result, 8, 2);
            Array.Copy(BitConverter.GetBytes((int)62), 0, result, 10, 4);
            Array.Copy(BitConverter.GetBytes((int)40), 0, result, 14, 4);
            Array.Copy(BitConverter.GetBytes((int)strideWidth), 0, result, 18, 4);
            Array.Copy(BitConverter.GetBytes((int)height), 0, result, 22, 4);
            Array.Copy(BitConverter.GetBytes((int)1), 0, result, 26, 2);
            Array.Copy(BitConverter.GetBytes((int)1), 0, result, 28, 2);
            Array.Copy(BitConverter.GetBytes((int)0), 0, result, 30, 4);
            Array.Copy(BitConverter.GetBytes((int)0), 0, result, 34, 4);
            Array.Copy(BitConverter.GetBytes((int)3780), 0, result, 38, 4);
            Array.Copy(BitConverter.GetBytes((int)3780), 0, result, 42, 4);
            Array.Copy(BitConverter.GetBytes((int)2), 0, result, 46, 4);
            Array.Copy(BitConverter.GetBytes((int)2), 0, result, 50, 4);
            result[54] = 0xff;
            result[55] = 0xff;
            result[56] = 0xff;
            result[57] = 0xff;
            result[58] = 0x00;
            result[59] = 0x00;
            result[60] = 0x00;
            result[61] = 0x00;
            return result;
        }

        /// <summary>
        /// Copies bufferLengt bytes of one source row from index into buffer in reverse order and
        /// reverses the bits of each byte with the 64-bit multiply, mask and mod 1023 trick, so the
        /// row comes out mirrored. Only the first bufferLengt entries are written, so any padding
        /// bytes after them stay zero.
        /// </summary>
        private void FillBuffer(byte[] data, int index, byte[] buffer, int bufferLengt)
        {
            var v = bufferLengt - 1;
            for (int i = 0; i < bufferLengt; i++)
            {
                buffer[v] = (byte)(((data[index] * 0x0202020202UL) & 0x010884422010UL) % 0x3ff);
                v--;
                index++;
            }
        }

        /// <summary>
        /// Streams the bitmap as a BMP: the header, then the rows from the last source row to the
        /// first, because BMP stores rows bottom-up. Each row is padded to a multiple of 32 bits.
        /// Example: strideWidth 10 is 80 bits, rounded up to 96, so every row written is 12 bytes
        /// and the last 2 are zero.
        /// </summary>
        private void WriteData(byte[] data, int strideWidth, int heightImage)
        {
            var w = bw;
            var widthSizeinBits = strideWidth * 8;
            var bufferLength = widthSizeinBits;
            if ((bufferLength % 32) != 0)
            {
                bufferLength = (bufferLength / 32 + 1) * 32;
            }

            // Buffer size in bytes
            var byteBufferSize = bufferLength / 8;

            // optional margin between the edge 
            // of the buffer and the bitmap data
            var swap = (bufferLength - widthSizeinBits) / 8;

            byte[] buffer = new byte[byteBufferSize];
            // The header width is in pixels (stride times 8); the image size uses the padded row
            // length.
            byte[] bmpHeader = GetHeaderBitmap(strideWidth * 8, heightImage, byteBufferSize * heightImage);
            w.Write(bmpHeader, 0, bmpHeader.Length);

            var index = (heightImage - 1) * strideWidth;

            for (int i = 0; i < heightImage; i++)
            {
                this.FillBuffer(data, index, buffer, strideWidth);
                w.Write(buffer, 0, buffer.Length);
                index = index - strideWidth;
            }
        }

        private void Write(string str)
        {
            // Encoding.ASCII sends any character outside ASCII as '?'.
            byte[] temp = System.Text.Encoding.ASCII.GetBytes(str);
            this.bw.Write(temp, 0, temp.Length);
        }

        private void Write(params byte[] bt)
        {
            this.bw.Write(bt, 0, bt.Length);
        }

        private void Write(byte b1, string str, byte b2)
        {
            this.Write(new byte[] { b1 });
            byte[] temp = System.Text.Encoding.ASCII.GetBytes(str);
            this.bw.Write(temp, 0, temp.Length);
            this.Write(new byte[] { b2 });
        }

        private void Write(string str, byte b2)
        {
            byte[] temp = System.Text.Encoding.ASCII.GetBytes(str);
            this.bw.Write(temp, 0, temp.Length);
            this.Write(new byte[] { b2 });
        }

        /// <summary>
        /// The three commands carrying the fixed name ALNOTOR must come before the BMP bytes, and
        /// the CR ends the data.
        /// </summary>
        public override void DrawImage(Point location, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            this.CheckRect(ref location);
            this._location = location;
            if (this.CanBeginWithHeight)
            {
                this.BeginPrint(height);
            }

            this.Write(STX, "XG", CR);
            this.Write(SOH, "D", CR);
            this.Write(STX, "IGbALNOTOR", CR);
            this.WriteData(data, strideWidth, height);
            this.Write(CR);
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            throw new NotSupportedException();
        }

        public override void DrawRectangle(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the label format: a start command, D11, one image record, the quantity and the
        /// end command, then flushes. The record is 1Y11, 000, the Y and X offsets in four digits
        /// each, then ALNOTOR. Y 30 and X 0 give 1Y1100000300000ALNOTOR, and 2 copies give Q0002.
        /// </summary>
        public override void EndPage()
        {
            Write(STX, "L", CR);
            Write("D11", CR);
            var stringBuilder1 = new StringBuilder("1Y11");
            stringBuilder1.Append("000");
            stringBuilder1.AppendFormat("{0:0000}", this.yOffset);
            stringBuilder1.AppendFormat("{0:0000}", this.xOffset);
            stringBuilder1.Append("ALNOTOR");
            Write(stringBuilder1.ToString(), CR);
            Write(string.Format("Q{0:0000}", this.copies), CR);
            Write("E", CR);
            this.bw.Flush();
        }
    }
}
