/*
 * Renders a label panel's glyph onto a white bitmap at print resolution and turns it into a packed
 * one-bit byte array cropped to its inked area. Convert draws the glyph and passes the bitmap to
 * GetBitmapArray. That method converts the bitmap to 1bpp and copies its scan lines into a managed
 * buffer. It then marks each row's padding bits as blank, finds the crop edges with the edge
 * scanners, and copies the cropped bytes inverted. All scanners work in byte columns, not pixel
 * columns, and treat a byte of 0xFF as eight blank pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;

namespace Alnotor.Printing.Labels
{
    public class ConverterBitMapToByteArray
    {
        /// <summary>
        /// Sets to 1 the bits of each row's last used byte that lie past the image width, so the
        /// scanners see them as blank. Example: Width 10 gives requiredWidthSize 2, bitMissing 6
        /// and bitMask 0x3F, which covers the six low-order bits of byte 1 in every row. When Width
        /// is a multiple of 8, nothing changes.
        /// </summary>
        private static void SetNotUseBit(byte[] rgbValues, int Height, int Stride, int Width, int requiredWidthSize)
        {
            int bitMissing = requiredWidthSize * 8 - Width;
            if (bitMissing > 0)
            {
                int bitOffset = requiredWidthSize - 1;
                int bitMask = 0;
                for (int ie = 0; ie < bitMissing; ie++)
                {
                    bitMask <<= 1;
                    bitMask |= 1;
                }

                for (int row = 0; row < Height; row++)
                {
                    // In a 1bpp row the low-order bits are the rightmost pixels, so OR-ing the
                    // mask touches only pixels beyond Width.
                    rgbValues[row * Stride + bitOffset] = (byte)(rgbValues[row * Stride + bitOffset] | bitMask);
                }
            }
        }

        /// <summary>
        /// Walks leftwards from the given byte column while that column is 0xFF in every row.
        /// Returns the rightmost column holding any other byte, or -1 when the whole image is
        /// blank.
        /// </summary>
        private static int GetRightField(byte[] rgbValues, int Height, int Stride, int rightField)
        {
            bool check = true;
            while (check && rightField >= 0)
            {
                for (int rowBit = 0; rowBit < Height; rowBit++)
                {
                    if (rgbValues[rowBit * Stride + rightField] != 0xFF)
                    {
                        check = false;
                        break;
                    }
                }
                if (check)
                {
                    rightField--;
                }
            }
            return rightField;
        }

        /// <summary>
        /// Walks rightwards from column 0 while the column is 0xFF in every row, going no further
        /// than rightField. Returns the first inked column, or rightField + 1 when none has ink.
        /// </summary>
        private static int GetLeftField(byte[] rgbValues, int Height, int Stride, int rightField)
        {
            int leftField = 0;
            bool check = true;
            while (check && leftField <= rightField)
            {
                for (int rowBit = 0; rowBit < Height; rowBit++)
                {
                    if (rgbValues[rowBit * Stride + leftField] != 0xFF)
                    {
                        check = false;
                        break;
                    }
                }
                if (check)
                {
                    leftField++;
                }
            }

            return leftField;
        }

        /// <summary>
        /// Scans the buffer byte by byte over columns 0 to rightField and counts a row as blank on
        /// reaching its byte at rightField. The first byte other than 0xFF stops the scan, so the
        /// count equals the index of the first inked row. Bytes past rightField, including stride
        /// padding, are ignored.
        /// </summary>
        private static int GetTopField(byte[] rgbValues, int Height, int Stride, int rightField)
        {
            int topField = 0;
            for (int index = 0; index < rgbValues.Length; index++)
            {
                if (index % Stride <= rightField)
                {
                    if (rgbValues[index] != 0xFF)
                    {
                        break;
                    }
                    else if (index % Stride == rightField)
                    {
                        topField++;
                    }
                }
            }
            return topField;
        }

        /// <summary>
        /// Mirrors GetTopField from the buffer's end. It starts at Height - 1 and decrements each
        /// time it passes column 0 of an all-blank row, giving the index of the last inked row.
        /// </summary>
        private static int GetBottomField(byte[] rgbValues, int Height, int Stride, int rightField)
        {
            int bottomField = Height - 1;
            for (int index = rgbValues.Length - 1; index >= 0; index--)
            {
                if (index % Stride <= rightField)
                {
                    if (rgbValues[index] != 0xFF)
                    {
                        break;
                    }
                    else if (index % Stride == 0)
                    {
                        bottomField--;
                    }
                }
            }
            return bottomField;
        }

        /// <summary>
        /// The right edge is always trimmed first, because the other scans are limited to columns
        /// up to the trimmed rightField. With rightClippingOnly, the crop keeps column 0 and rows 0
        /// to Height - 1.
        /// </summary>
        private static void GetExtremeField(byte[] rgbValues, int Height, int Stride, ref int rightField, out int leftField, out int topField, out int bottomField, bool rightClippingOnly)
        {
            rightField = GetRightField(rgbValues, Height, Stride, rightField);

            if (rightClippingOnly)
            {
                leftField = 0;
                topField = 0;
                bottomField = Height - 1;
            }
            else
            {
                leftField = GetLeftField(rgbValues, Height, Stride, rightField);
                topField = GetTopField(rgbValues, Height, Stride, rightField);
                bottomField = GetBottomField(rgbValues, Height, Stride, rightField);
            }
        }
        /// <summary>
        /// Returns the cropped rows top to bottom, each width bytes long, with bits inverted so
        /// blank becomes 0 and ink becomes 1. The out width counts bytes per row, not pixels. bmp
        /// is replaced by the monochrome bitmap before locking, and that bitmap is the one
        /// unlocked.
        /// </summary>
        public static byte[] GetBitmapArray(Bitmap bmp, out int width, out int height, bool rightClippingOnly = true)
        {
            #region SetSizes
            width = 0;
            height = 0;
            bmp = MonochromeBitmap.Of(bmp);
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite,
                                                    PixelFormat.Format1bppIndexed);
            IntPtr ptr = bmpData.Scan0;

            // Bytes a row actually uses: the pixel width divided by 8 and rounded up. Stride can
            // be larger because bitmap rows are padded to a multiple of 4 bytes.
            int requiredWidthSize = bmp.Width % 8 == 0 ? bmp.Width / 8 : bmp.Width / 8 + 1;
            int rightField = requiredWidthSize - 1;
            int leftField = 0;
            int topField = 0;
            // Placeholder only: height is still 0 here, and GetExtremeField overwrites all the
            // edges.
            int bottomField = height - 1;
            #endregion

            int Stride = bmpData.Stride;
            int bytes = bmpData.Stride * bmp.Height;
            byte[] rgbValues = new byte[bytes];

            // Later edits affect only this managed copy; nothing is copied back into the bitmap.
            System.Runtime.InteropServices.Marshal.Copy(ptr, rgbValues, 0, bytes);

            SetNotUseBit(rgbValues, bmp.Height, Stride, bmp.Width, requiredWidthSize);
            GetExtremeField(rgbValues, bmp.Height, Stride, ref rightField, out leftField, out topField, out bottomField, rightClippingOnly);

            // Example: a 100 x 50 image gives requiredWidthSize 13. If ink ends in byte column 10
            // and only right clipping applies, width is 11, height is 50, and the result holds 550
            // bytes.
            height = bottomField - topField + 1;
            width = rightField - leftField + 1;
            byte[] trimedrgbValues = new byte[height * width];
            int bytesOriginal = 0;
            int bytesNew = 0;
            #region Write trimedrgbValue
            bytesOriginal = topField * Stride;

            // Visits every byte of rows topField to bottomField, padding included, and keeps only
            // columns leftField to rightField.
            while (bytesOriginal < (bottomField + 1) * Stride)
            {
                int check = bytesOriginal % Stride;
                if (check >= leftField && check <= rightField)
                {
                    trimedrgbValues[bytesNew++] = (byte)~rgbValues[bytesOriginal];
                }
                bytesOriginal++;
            }
            #endregion
            bmp.UnlockBits(bmpData);
            return trimedrgbValues;
        }

        public static byte[] Convert(TransformationPanelInfo panel, DpiScale printDpi, out int strideWidth, out int heightImage)
        {
            // Bounds are scaled by dpi / 100 and rounded up; for example, at 300 dpi a bounds
            // width of 150 gives 450 pixels.
            var source_dpi = new PointF(printDpi.DpiX / 100f, printDpi.DpiY / 100f);
            var d = panel.Bounds;
            var scaledWidth = (int)Math.Ceiling(d.Width * source_dpi.X);
            var scaledHeight = (int)Math.Ceiling(d.Height * source_dpi.Y);
            var glyph = panel.GlyphInfo.Glyph;

            using (var bitmap = new Bitmap(scaledWidth, scaledHeight))
            {
                bitmap.SetResolution(printDpi.DpiX, printDpi.DpiY);
                var graphics = Graphics.FromImage(bitmap);
                graphics.PageUnit = GraphicsUnit.Pixel;
                graphics.CompositingQuality = CompositingQuality.AssumeLinear;
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                // Draws text without anti-aliasing, matching the one-bit output.
                graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                graphics.Clear(Color.White);

                // For a rotated panel, the panel matrix is rebuilt from the glyph size scaled to
                // print pixels and then used as the drawing transform.
                if (panel.RotationAngle != 0)
                {
                    var scaled_size = new SizeF(glyph.Size.Width * source_dpi.X, glyph.Size.Height * source_dpi.Y);
                    panel.RestoreMatrix(scaled_size);
                    graphics.Transform = panel.Matrix;
                }
                panel.GlyphInfo.Glyph.Render(graphics, new SizeF(source_dpi.X, source_dpi.Y));
                if (panel.RotationAngle != 0)
                    graphics.ResetTransform();
                graphics.Dispose();

                // Uses the default right-only clipping, so only the right margin is trimmed and
                // heightImage is the converted bitmap's full height; strideWidth is in bytes.
                return GetBitmapArray(bitmap, out strideWidth, out heightImage);
            }
        }
    }
}
