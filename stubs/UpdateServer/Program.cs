// Stand-in for the update server that 031's UpdateRequestor and DownloadProgressForm use: serves the files of a
// folder on http://127.0.0.1:<port>/ (each product's <product>/version.json and the installer it names).
using System;
using System.IO;
using System.Net;

namespace UpdateServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UpdateServer.exe <port> <folder>");
                return 1;
            }
            string root = Path.GetFullPath(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                var ctx = listener.GetContext();
                string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/')));
                if (ctx.Request.HttpMethod != "GET" || !path.StartsWith(root + Path.DirectorySeparatorChar) || !File.Exists(path))
                {
                    ctx.Response.StatusCode = 404;
                }
                else
                {
                    ctx.Response.ContentLength64 = new FileInfo(path).Length;
                    using (var file = File.OpenRead(path))
                        file.CopyTo(ctx.Response.OutputStream);
                }
                ctx.Response.Close();
            }
        }
    }
}
