/*
 * A BinaryWriter whose Dispose(bool) does nothing, so disposing it neither flushes nor closes the
 * wrapped stream; callers must call Flush themselves.
 */
namespace Alnotor.Printing.Labels
{
    using System.IO;
    using System.Text;

    internal class MyBinaryWriter : BinaryWriter
    {
        public MyBinaryWriter(Stream output)
            : base(output)
        {
        }

        public MyBinaryWriter(Stream output, Encoding encoding)
            : base(output, encoding)
        {
        }

        protected override void Dispose(bool disposing)
        {
        }
    }
}
