/*
 * Holds packed integer codes for image pixel formats. Each code joins a format index in the low
 * byte, the bits per pixel in the second byte, and single-bit property flags above them. Reading a
 * code's bytes therefore gives both its depth and its properties.
 */
using Alnotor.Warehouse.Compact;
using System.Windows.Forms;

namespace Alnotor.Compact.Core.Urovo.V5.Camera
{
    public static class Consts
    {
       
        // Constants
        const int PixelFormatIndexed = 65536;
        const int PixelFormatGDI = 131072;
        const int PixelFormatAlpha = 262144;
        const int PixelFormatPAlpha = 524288;
        const int PixelFormatExtended = 1048576;
        const int PixelFormatCanonical = 2097152;

        /// <summary>
        /// Worked value: PixelFormat24bppRGB = 8 | (24 &lt;&lt; 8) | 131072 = 8 + 6144 + 131072 =
        /// 137224. Shifting that right by 8 and masking one byte gives back 24.
        /// </summary>
        public const int PixelFormat1bppIndexed = (1 | (1 << 8) | PixelFormatIndexed | PixelFormatGDI);
        public const int PixelFormat4bppIndexed = (2 | (4 << 8) | PixelFormatIndexed | PixelFormatGDI);
        public const int PixelFormat8bppIndexed = (3 | (8 << 8) | PixelFormatIndexed | PixelFormatGDI);
        public const int PixelFormat16bppRGB555 = (5 | (16 << 8) | PixelFormatGDI);
        public const int PixelFormat16bppRGB565 = (6 | (16 << 8) | PixelFormatGDI);
        public const int PixelFormat16bppARGB1555 = (7 | (16 << 8) | PixelFormatAlpha | PixelFormatGDI);
        public const int PixelFormat24bppRGB = (8 | (24 << 8) | PixelFormatGDI);
        public const int PixelFormat32bppRGB = (9 | (32 << 8) | PixelFormatGDI);
        public const int PixelFormat32bppARGB = (10 | (32 << 8) | PixelFormatAlpha | PixelFormatGDI | PixelFormatCanonical);
        public const int PixelFormat32bppPARGB = (11 | (32 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatGDI);
        public const int PixelFormat48bppRGB = (12 | (48 << 8) | PixelFormatExtended);
        public const int PixelFormat64bppARGB = (13 | (64 << 8) | PixelFormatAlpha | PixelFormatCanonical | PixelFormatExtended);
        public const int PixelFormat64bppPARGB = (14 | (64 << 8) | PixelFormatAlpha | PixelFormatPAlpha | PixelFormatExtended);
    }
}
