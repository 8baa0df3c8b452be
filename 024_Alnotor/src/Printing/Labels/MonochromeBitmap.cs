using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Alnotor.Printing.Labels
{
    /// <summary>
    /// A 1-bit copy of a bitmap (bit 1 = white, as the 1-bit palette has it): what LockBits with
    /// Format1bppIndexed gives on Windows, where libgdiplus (Mono) cannot convert while locking.
    /// A pixel is white when its brightness is at least one half.
    /// </summary>
    public static class MonochromeBitmap
    {
        public static Bitmap Of(Bitmap bmp)
        {
            if (bmp.PixelFormat == PixelFormat.Format1bppIndexed)
                return bmp;

            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData source = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[bmp.Width * bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
                Marshal.Copy(source.Scan0 + y * source.Stride, pixels, y * bmp.Width, bmp.Width);
            bmp.UnlockBits(source);

            var result = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format1bppIndexed);
            result.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);
            BitmapData target = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
            var row = new byte[target.Stride];
            for (int y = 0; y < bmp.Height; y++)
            {
                System.Array.Clear(row, 0, row.Length);
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = Color.FromArgb(pixels[y * bmp.Width + x]);
                    // прозрачный пиксель считается белым
                    if (c.A < 128 || c.GetBrightness() >= 0.5f)
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
                Marshal.Copy(row, 0, target.Scan0 + y * target.Stride, row.Length);
            }
            result.UnlockBits(target);
            return result;
        }
    }
}
