/*
 * Turns a Picture's stored bytes into a GDI+ image; it returns null when there are no bytes or
 * they cannot be decoded, and decoding failures are logged rather than thrown.
 */
using System;
using System.IO;
using System.Text;

namespace Alnotor.Warehouse
{
    public static class PictureHelper
    {
        public static System.Drawing.Image GetImage(this Picture picture)
        {
            var bytes = picture.GetBytes();
            if (bytes != null)
            {
                try
                {
                    // The stream is left open because a Bitmap built from a stream reads from it
                    // for the Bitmap's whole lifetime.
                    var stream = new MemoryStream(bytes, writable: false);
                    return new System.Drawing.Bitmap(stream);
                }
                catch (Exception ex)
                {
                    Log.Write(LR.Get("Picture.getImage of bytes"), ex);
                }                
            }            
            return null;
        }
    }
}
