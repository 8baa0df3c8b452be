using System.IO;
using System.Security.Cryptography;

namespace Alnotor.Connectivity.Security
{
    /// <summary>
    /// Чтение шифрованного zip без полной его остановки, для чтения двойных вложенных потоков
    /// </summary>
    public class CryptoStreamWithoutDisposeFlushing : CryptoStream
    {
        private bool _alreadyDisposed = false;

        /// <inheritdoc />
        public CryptoStreamWithoutDisposeFlushing(Stream stream, ICryptoTransform transform, CryptoStreamMode mode) : base(stream, transform, mode)
        {
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (!_alreadyDisposed)
            {
                ReadTail();
            }

            _alreadyDisposed = true;
            base.Dispose(disposing);
        }

        private void ReadTail()
        {
            // Дочитывание оставшихся байт потока (дополнение блоков)
            // необходимо для чтения двойных вложенных потоков
            byte[] buffer = new byte[1024];
            while (Read(buffer, 0, buffer.Length) > 0)
            {
            }
        }
    }
}
