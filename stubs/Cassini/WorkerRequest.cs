// Stand-in for Cassini's request (part of Cassini.Server, not shipped): one HttpListener request as ASP.NET's
// HttpWorkerRequest; the answer is gathered and written to the listener's response at the end of the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;

namespace Cassini
{
    internal class WorkerRequest : HttpWorkerRequest
    {
        private readonly HttpListenerContext _context;
        private readonly string _virtualPath;
        private readonly string _physicalPath;
        private readonly string _filePath;
        private readonly string _pathInfo;
        private readonly byte[] _body;
        private readonly MemoryStream _output = new MemoryStream();
        private readonly ManualResetEvent _ended = new ManualResetEvent(false);
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private int _status = 200;
        private string _statusDescription = "OK";

        public WorkerRequest(HttpListenerContext context, string virtualPath, string physicalPath)
        {
            _context = context;
            _virtualPath = virtualPath;
            _physicalPath = physicalPath;

            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            // path info follows the first segment that names a file (Service.asmx/Method)
            _filePath = path;
            _pathInfo = "";
            int from = 0;
            while (true)
            {
                int slash = path.IndexOf('/', from + 1);
                if (slash < 0)
                    break;
                string part = path.Substring(0, slash);
                if (File.Exists(MapPath(part)))
                {
                    _filePath = part;
                    _pathInfo = path.Substring(slash);
                    break;
                }
                from = slash;
            }

            using (var body = new MemoryStream())
            {
                if (context.Request.HasEntityBody)
                    context.Request.InputStream.CopyTo(body);
                _body = body.ToArray();
            }
        }

        public void WaitForEnd()
        {
            _ended.WaitOne();
            var response = _context.Response;
            response.StatusCode = _status;
            response.StatusDescription = _statusDescription;
            foreach (var header in _headers)
            {
                switch (header.Key.ToLowerInvariant())
                {
                    case "content-type":
                        response.ContentType = header.Value;
                        break;
                    case "content-length":
                    case "transfer-encoding":
                    case "connection":
                    case "keep-alive":
                        break;
                    default:
                        response.AppendHeader(header.Key, header.Value);
                        break;
                }
            }
            response.ContentLength64 = _output.Length;
            _output.Position = 0;
            _output.CopyTo(response.OutputStream);
        }

        public override string GetUriPath() { return _filePath + _pathInfo; }
        public override string GetFilePath() { return _filePath; }
        public override string GetPathInfo() { return _pathInfo; }
        public override string GetFilePathTranslated() { return MapPath(_filePath); }
        public override string GetAppPath() { return _virtualPath.Length == 0 ? "/" : _virtualPath; }
        public override string GetAppPathTranslated() { return _physicalPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar; }

        public override string MapPath(string virtualPath)
        {
            string relative = virtualPath;
            if (_virtualPath.Length > 0 && relative.StartsWith(_virtualPath, StringComparison.OrdinalIgnoreCase))
                relative = relative.Substring(_virtualPath.Length);
            return Path.Combine(_physicalPath, relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
        }

        public override string GetQueryString()
        {
            string query = _context.Request.Url.Query;
            return query.Length > 0 ? query.Substring(1) : "";
        }

        public override string GetRawUrl() { return _context.Request.RawUrl; }
        public override string GetHttpVerbName() { return _context.Request.HttpMethod; }
        public override string GetHttpVersion() { return "HTTP/" + _context.Request.ProtocolVersion; }
        public override string GetProtocol() { return _context.Request.IsSecureConnection ? "https" : "http"; }
        public override bool IsSecure() { return _context.Request.IsSecureConnection; }
        public override string GetRemoteAddress() { return _context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return _context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return _context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return _context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return _context.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderContentLength)
                return _body.Length.ToString();
            return _context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return _context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var result = new List<string[]>();
            foreach (string name in _context.Request.Headers.AllKeys)
            {
                if (GetKnownRequestHeaderIndex(name) < 0)
                    result.Add(new[] { name, _context.Request.Headers[name] });
            }
            return result.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return _body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int GetTotalEntityBodyLength() { return _body.Length; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            _status = statusCode;
            _statusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value));
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            _output.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
                SendFrom(file, offset, length);
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
                SendFrom(file, offset, length);
        }

        private void SendFrom(Stream file, long offset, long length)
        {
            if (length < 0)
                length = file.Length - offset;
            file.Position = offset;
            byte[] buffer = new byte[length];
            int read = file.Read(buffer, 0, buffer.Length);
            _output.Write(buffer, 0, read);
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            _ended.Set();
        }
    }
}
