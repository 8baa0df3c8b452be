/*
 * Converts label bitmaps into ESC/POS byte sequences. BeginPage chooses where output goes: with
 * templates off and more than one copy it goes to a MemoryStream that EndPage replays once per
 * copy; otherwise it goes through a BufferedStream over the base stream. In template mode the page
 * is enclosed in GS : pairs, and EndPage runs it copies times with GS ^. DrawImage first prints
 * blank raster rows to reach the Y offset. It then sends the bitmap either as one GS v 0 raster
 * block or, when IsColumnFormat is set, as 24-dot ESC * column bands.
 */
namespace Alnotor.Printing.Labels
{
    using System;
    using System.Drawing;
    using System.IO;

    public class EscPosPrinterLanguage : PrinterLanguage
    {
        public static class Images
        {
            public static readonly byte ImageCmdParen = 0x28;  // '('
            public static readonly byte ImageCmdLegacy = 0x76;  // legacy GS v
            public static readonly byte ImageCmd8 = 0x38;  // '8'
            public static readonly byte ImageCmdL = 0x4C;  // 'L'
        }

        public static class Cmd
        {
            public static readonly byte ESC = 0x1B; // 27 '\x1B'
            public static readonly byte GS = 0x1D; // 29 '\x1D'
        }

        /// <summary>
        /// MyBinaryWriter does not close its stream on dispose, so EndPage's Flush is what pushes
        /// buffered bytes out.
        /// </summary>
        private MyBinaryWriter bw;
        /// <summary>
        /// Assigned only in the replay case chosen by BeginPage: no template and more than one
        /// copy.
        /// </summary>
        private MemoryStream bufStream;
        private int copies;
        private bool isColumnFormat;
        private bool useTemplate = true;

        public EscPosPrinterLanguage(Stream stream, PrintLabelSettings printLabelSettings)
            : base(stream, printLabelSettings)
        {
            base.BeginPage(printLabelSettings);
            this.stream = stream;
        }

        /// <summary>
        /// Speed 1, 2 and 3 map to 0x20, 0x10 and 0x00; any other value sends 0x30. The byte is
        /// sent after GS E.
        /// </summary>
        private void SetSpeed(int speed)
        {
            var speedByte = (byte)0x30;

            switch (speed)
            {
                case 1:
                    speedByte = 0x20;
                    break;
                case 2:
                    speedByte = 0x10;
                    break;
                case 3:
                    speedByte = 0x00;
                    break;
            }

            // GS 'E'
            bw.Write(new byte[] { Cmd.GS, 0x45, speedByte });
        }

        /// <summary>
        /// Must run before any drawing, because it creates bw. The direct path starts with ESC @ to
        /// initialize the printer. Template mode opens a macro definition with GS :, which the GS :
        /// in EndPage closes.
        /// </summary>
        public override void BeginPage(PrintLabelSettings printLabelSettings)
        {
            copies = printLabelSettings.Count;
            useTemplate = printLabelSettings.UseTemplate;
            if (!useTemplate && copies > 1)
            {
                this.bufStream = new MemoryStream();
                this.bw = new MyBinaryWriter(this.bufStream);
            }
            else
            {
                var stream = new BufferedStream(this.stream);
                this.bw = new MyBinaryWriter(stream);
            }

            if (this.useTemplate)
            {
                bw.Write(new byte[] { 0x1d, 0x3a }); // 29 ':'
            }
            else
            {
                bw.Write(new byte[] { Cmd.ESC, 0x40 });
            }

            // The paper mode bytes and the speed are sent only when UseSpeedAndContinuousLabel is
            // set.
            if (printLabelSettings.UseSpeedAndContinuousLabel)
            {
                if (this.isContinuousLabel)
                {
                    // set the continuous mode for odd supported printers
                    // 08x LcmdR(76*)(82letter R)
                    bw.Write(new byte[] { 0x08, 0x4C, 0x52 });
                }
                else
                {
                    this.isContinuousLabel = false;

                    // 08x LcmdR(76*)(76letter L)
                    bw.Write(new byte[] { 0x08, 0x4C, 0x4C });
                }

                if (printLabelSettings.Speed != null)
                {
                    this.SetSpeed((int)printLabelSettings.Speed);
                }
            }

            // DrawImage reads this to choose column bands or raster output.
            this.isColumnFormat = printLabelSettings.IsColumnFormat;
        }

        /// <summary>
        /// In template mode it closes the definition and runs it copies times; the count is cast to
        /// one byte, so 256 becomes 0. Otherwise, at the end of a continuous label, it feeds blank
        /// rows and cuts. After the flush, a buffered page is copied out once per copy, with the
        /// MemoryStream rewound each time because CopyTo leaves it at the end.
        /// </summary>
        public override void EndPage()
        {
            if (this.useTemplate)
            {
                this.bw.Write(new byte[] { 0x1d, 0x3a, 0x1d, 0x5e, (byte)this.copies, 0x00, 0x00 });
            }
            else
            {
                if (IsEndContinuousLabel())
                {
                    this.FeedContinuousMode();

                    // Full cut
                    // https://reference.epson-biz.com/modules/ref_escpos/index.php?content_id=8
                    bw.Write(new byte[] { (byte)Cmd.GS, 0x56, 0x41, (byte)0x00 });
                }
            }

            bw.Flush();
            if (this.bufStream != null)
            {
                for (int i = 0; i < this.copies; i++)
                {
                    this.bufStream.Position = 0;
                    this.bufStream.CopyTo(this.stream);
                }
            }
        }

        public override void DrawLine(int thickness, Point start, Point end)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Formats an R command from the rectangle corners and thickness and sends it through
        /// writer, not bw. Example: rect (10, 20, 30, 40) with thickness 2 gives R10,20,40,60,2,2.
        /// </summary>
        public override void DrawRectangle(int thickness, Rectangle rect)
        {
            var cmd = string.Format("R{0},{1},{2},{3},{4},{4}", rect.X, rect.Y, rect.Width + rect.X, rect.Height + rect.Y, thickness);
            writer.Write(cmd);
        }

        /// <summary>
        /// Reads bit index of a packed row-major bitmap, most significant bit first: index 10 is
        /// byte 1 with mask 0x20.
        /// </summary>
        private bool GetBit(byte[] data, int index)
        {
            var i = index / 8;
            var bit = 7 - (index % 8);
            int mask = (1 << bit);
            return (data[i] & mask) == mask;
        }

        /// <summary>
        /// Prints in bands of 24 dot rows with ESC * mode 33. Line spacing is set to 24 dots first
        /// so the bands meet, and is set back to 30 at the end. For each band and column it writes
        /// 3 bytes of 8 vertical dots each, top dot in the high bit. The width is sent as the first
        /// two BitConverter bytes, so it must stay below 65536.
        /// </summary>
        public void DrawImageDouble(Point rect, byte[] data, int strideWidth, int height)
        {
            var width = strideWidth * 8;
            var totalLen = width * height;
            var arr = BitConverter.GetBytes(width);
            int arrIndex = 0;

            bw.Write(Cmd.ESC); // 27 '\x1B'
            bw.Write('@');
            bw.Write(Cmd.ESC);
            bw.Write('3');
            bw.Write((byte)24);

            while (arrIndex < height)
            {
                bw.Write(Cmd.ESC);
                bw.Write('*');
                bw.Write((byte)33);
                bw.Write(arr[0]);
                bw.Write(arr[1]);

                for (int x = 0; x < width; x++)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        byte slice = 0;
                        for (int b = 0; b < 8; b++)
                        {
                            // Calc position (reverse) Y 
                            int y = (((arrIndex / 8) + k) * 8) + b;
                            var readIndex = (y * width) + x;
                            var bit = false;
                            if (readIndex < totalLen)
                            {
                                bit = this.GetBit(data, readIndex);
                            }

                            slice |= (byte)(((bit ? 1 : 0)) << (7 - b));
                        }

                        bw.Write(slice);
                    }
                }

                arrIndex += 24;
                bw.Write('\n');
            }

            // Revert back 30
            bw.Write(Cmd.ESC);
            bw.Write('3');
            bw.Write((byte)30);
        }

        /// <summary>
        /// Builds the prefix for a GS graphics function with commandLength parameter bytes. The
        /// length is split into little-endian bytes: three or more bytes select GS 8 L with four
        /// length bytes, otherwise GS ( L with two. Example: 2 gives GS ( L 02 00, and 70000
        /// (0x011170) gives GS 8 L 70 11 01 00.
        /// </summary>
        private byte[] GetImageHeader(int commandLength)
        {
            var param = new byte[4];
            int index = 0;
            while (commandLength > 0)
            {
                var seg = commandLength & 0x000000ff;
                param[index] = (byte)(seg);

                commandLength = commandLength >> 8;
                index++;
            }

            if (index >= 3)
            {
                return new byte[]
                {
                    Cmd.GS,
                    Images.ImageCmd8,
                    Images.ImageCmdL,
                    param[0], // pL
                    param[1], // pH
                    param[2], // pa3
                    param[3], // pb3
                };
            }
            else
            {
                return new byte[]
                {
                    Cmd.GS,
                    Images.ImageCmdParen,
                    Images.ImageCmdL,
                    param[0], // pL
                    param[1], // pH
                };
            }
        }

        /// <summary>
        /// Function 50 prints the graphics data already held in the printer's buffer.
        /// </summary>
        private void WriteImageFromBuffer()
        {
            var print = new byte[]
            {
                    48, // 'm' 0 is default
                    50  // Function 50
            };
            bw.Write(this.GetImageHeader(print.Length));
            bw.Write(print);
        }

        /// <param name="isHiDPI">True if select high DPI is ON.</param>
        private void SetImageDensity(bool isHiDPI)
        {
            byte dot = isHiDPI ? (byte)51 : (byte)50;
            var density = new byte[]
            {
                    48, // 'm' 0 is default
                    49, // Function(49)
                    dot,  // Number of dots in the horizontal direction 50/51
                    dot,  // Number of dots in the vertical direction 50/51
            };

            bw.Write(this.GetImageHeader(density.Length));
            bw.Write(density);
        }

        /// <summary>
        /// Moves down by printing rect.Y rows of a one-byte-wide blank image, then sets Y to 0
        /// through the ref so the real image is not offset a second time. Example: Y 40 sends a 1 ×
        /// 40 blank raster. X is left unchanged.
        /// </summary>
        private void SetPosition(ref Point rect)
        {
            if (rect.Y == 0)
            {
                return;
            }

            var empty = new byte[rect.Y];
            var hei = rect.Y;
            rect.Y = 0;
            DrawImageSingle(rect, empty, 1, hei);
        }

        /// <summary>
        /// Prints ceil(DpiY × continuousModeFeeding / MmInInch) blank one-byte rows to feed the
        /// paper; a feed of 0 sends nothing.
        /// </summary>
        private void FeedContinuousMode()
        {
            if (this.continuousModeFeeding == 0)
            {
                return;
            }

            var pos = new Point(0, 0);
            var feedBanding = (int)Math.Ceiling((this.printDpi.DpiY * this.continuousModeFeeding) / MmInInch);
            byte[] empty = new byte[feedBanding];
            this.DrawImageSingle(pos, empty, 1, feedBanding); // feed
        }

        public override void DrawImage(Point rect, byte[] data, int strideWidth, int height, bool overwriteGraphics)
        {
            CheckRect(ref rect);
            SetPosition(ref rect);
            if (this.isColumnFormat)
            {
                DrawImageDouble(rect, data, strideWidth, height);
            }
            else
            {
                DrawImageSingle(rect, data, strideWidth, height);
            }
        }

        /// <summary>
        /// Sends the bitmap as one GS v 0 raster command in normal mode: width in bytes
        /// (strideWidth) and height in dots, each as a low and a high byte, then the data. Example:
        /// strideWidth 48 and height 300 give 0x30, 0x00, 0x2C, 0x01. Values above 65535 wrap. The
        /// command is assembled in a separate MemoryStream.
        /// </summary>
        public void DrawImageSingle(Point rect, byte[] data, int strideWidth, int height)
        {
            bool use16bit = true;

            var mem = new MemoryStream();
            var w = new BinaryWriter(mem);

            // m 0 is default
            byte m = 0x31; // 49
            var byteCnt = strideWidth * 8;
            var counters = BitConverter.GetBytes(byteCnt);

            var cntLo = (byte)(byteCnt);
            var cntHi = (byte)(byteCnt >> 8);
            var heightLo = (byte)(height);
            var heightHi = (byte)(height >> 8);

            if (use16bit)
            {
                int dots = strideWidth;
                cntLo = (byte)dots;
                cntHi = (byte)(dots >> 8);

                w.Write(new byte[]
                {
                        Cmd.GS, // 29
                        Images.ImageCmdLegacy, // 118 'v'
                        0x30, // 48 '0'
                        0x00, //  0
                        cntLo, // xL
                        cntHi, // xH
                        heightLo, // yL
                        heightHi, // yH
                });
            }
            else
            {
                // GS ( L pL pH m fn a bx by c xL xH yL yH d(k)
                w.Write(new byte[]
                {
                        0x30, // 48 '0' is default
                        0x70, // 112 'p' function
                        0x30, // 48 '0' (a) horizontal and vertical scale by a factor of m.
                        0x01, // 1  (bx) data is specified in dot units
                        0x01, // 1  (by) data is specified in dot units
                        m, // (c)
                        cntLo, // xL
                        cntHi, // xH
                        heightLo, // yL
                        heightHi, // yH
                });
            }

            w.Write(data);
            w.Flush();

            if (!use16bit)
            {
                // Set scale
                SetImageDensity(false);

                var l = (int)mem.Length;
                bw.Write(this.GetImageHeader(l));
            }

            // Write to printer
            bw.Flush();
            mem.Position = 0;
            mem.CopyTo(bw.BaseStream);

            if (!use16bit)
            {
                // Buffer print command
                this.WriteImageFromBuffer();
            }
        }

        public override void DrawEllipse(int thickness, Rectangle rect)
        {
            throw new NotSupportedException();
        }
    }
}
