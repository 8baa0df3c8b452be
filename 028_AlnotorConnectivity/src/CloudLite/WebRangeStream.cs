using System;
using System.IO;
using System.Net;

namespace Alnotor.Connectivity.CloudLite
{
    /// <summary>
    /// Чтение ответа на GET по диапазонам (заголовок Range): при обрыве соединения чтение продолжается
    /// новым запросом с места остановки. Сервер без поддержки диапазонов отдаёт весь ответ сразу.
    /// </summary>
    public class WebRangeStream : Stream
    {
        private const int RETRY_COUNT = 3;
        private readonly HttpWebRequest _request;
        private Stream _stream;
        private WebResponse _response;
        private long _position;
        private long _length = -1;

        public WebRangeStream(HttpWebRequest request)
        {
            _request = request;
            Open(request);
        }

        private void Open(HttpWebRequest request)
        {
            if (_position > 0)
                request.AddRange(_position);
            _response = request.GetResponse();
            var http = _response as HttpWebResponse;
            if (_position > 0 && (http == null || http.StatusCode != HttpStatusCode.PartialContent))
                throw new IOException("Сервер не продолжил передачу с позиции " + _position);
            if (_length < 0 && _response.ContentLength >= 0)
                _length = _position + _response.ContentLength;
            _stream = _response.GetResponseStream();
        }

        private void Reopen()
        {
            CloseResponse();
            var request = (HttpWebRequest)WebRequest.Create(_request.RequestUri);
            request.Method = "GET";
            request.Accept = _request.Accept;
            request.Timeout = _request.Timeout;
            foreach (string name in _request.Headers.AllKeys)
            {
                if (!WebHeaderCollection.IsRestricted(name))
                    request.Headers[name] = _request.Headers[name];
            }
            Open(request);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    int read = _stream.Read(buffer, offset, count);
                    if (read == 0 && _length >= 0 && _position < _length)
                        throw new IOException("Соединение закрыто до конца ответа");
                    _position += read;
                    return read;
                }
                catch (IOException)
                {
                    if (attempt >= RETRY_COUNT)
                        throw;
                    Reopen();
                }
            }
        }

        private void CloseResponse()
        {
            if (_stream != null)
                _stream.Dispose();
            if (_response != null)
                _response.Close();
            _stream = null;
            _response = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                CloseResponse();
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { if (_length < 0) throw new NotSupportedException(); return _length; } }
        public override long Position { get { return _position; } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
