using System;
using System.IO;
using System.Net;
using System.Text;

namespace Alnotor.Connectivity.CloudLite
{
    /// <summary>
    /// Отправка файла запросом multipart/form-data (часть "file", затем часть "metadata").
    /// partSize больше 0 - файл уходит частями: по запросу на часть с заголовком Content-Range "bytes начало-конец/размер",
    /// метаданные - с последней частью. WebResponse - ответ на последний запрос.
    /// </summary>
    public class WebRepost
    {
        public WebRepost(HttpWebRequest request, Stream data, byte[] metadata, long partSize)
        {
            long total = data.Length;
            if (partSize <= 0 || partSize >= total)
                partSize = Math.Max(total, 1);
            long start = 0;
            HttpWebRequest current = request;
            do
            {
                long length = Math.Min(partSize, total - start);
                bool last = start + length >= total;
                if (current == null)
                    current = CopyRequest(request);
                if (length < total)
                    current.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", start, start + length - 1, total);
                WebResponse = Send(current, data, length, last ? metadata : null);
                if (!last)
                    WebResponse.Close();
                current = null;
                start += length;
            }
            while (start < total);
        }

        public WebResponse WebResponse { get; private set; }

        private static HttpWebRequest CopyRequest(HttpWebRequest request)
        {
            var copy = (HttpWebRequest)WebRequest.Create(request.RequestUri);
            copy.Method = request.Method;
            copy.Accept = request.Accept;
            copy.KeepAlive = request.KeepAlive;
            copy.Timeout = request.Timeout;
            copy.ReadWriteTimeout = request.ReadWriteTimeout;
            foreach (string name in request.Headers.AllKeys)
            {
                if (!WebHeaderCollection.IsRestricted(name))
                    copy.Headers[name] = request.Headers[name];
            }
            return copy;
        }

        private static WebResponse Send(HttpWebRequest request, Stream data, long length, byte[] metadata)
        {
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] head = Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"file\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] meta = metadata == null ? new byte[0] : Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"metadata\"; filename=\"metadata\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            byte[] tail = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            request.ContentLength = head.Length + length + meta.Length + (metadata == null ? 0 : metadata.Length) + tail.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(head, 0, head.Length);
                var buffer = new byte[81920];
                long left = length;
                while (left > 0)
                {
                    int read = data.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
                    if (read <= 0)
                        throw new EndOfStreamException();
                    stream.Write(buffer, 0, read);
                    left -= read;
                }
                stream.Write(meta, 0, meta.Length);
                if (metadata != null)
                    stream.Write(metadata, 0, metadata.Length);
                stream.Write(tail, 0, tail.Length);
            }
            return request.GetResponse();
        }
    }
}
