using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// A stored picture: the image's bytes (PNG when made from a bitmap).
    /// </summary>
    public class Picture
    {
        byte[] bytes;

        public Picture(Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                bytes = stream.ToArray();
            }
        }

        public byte[] GetBytes()
        {
            return bytes;
        }
    }
}
