// Stand-in for the statistics server that 009's PeriodicSender uploads to: listens on 127.0.0.1:<port>,
// takes each gzipped POST to /statistics, unpacks it and saves it as upload-N.stat in the given folder.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace StatisticsServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: StatisticsServer.exe <port> <folder>");
                return 1;
            }
            Directory.CreateDirectory(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("listening");
            int n = 0;
            while (true)
            {
                var ctx = listener.GetContext();
                var req = ctx.Request;
                if (req.HttpMethod != "POST" || req.Url.AbsolutePath.TrimEnd('/') != "/statistics")
                {
                    ctx.Response.StatusCode = 404;
                    ctx.Response.Close();
                    continue;
                }
                try
                {
                    string file = Path.Combine(args[1], "upload-" + (++n) + ".stat");
                    using (var gz = new GZipStream(req.InputStream, CompressionMode.Decompress))
                    using (var output = File.Create(file))
                        gz.CopyTo(output);
                    Console.WriteLine("stored " + file);
                    ctx.Response.StatusCode = 200;
                }
                catch (InvalidDataException)
                {
                    ctx.Response.StatusCode = 400;
                }
                ctx.Response.Close();
            }
        }
    }
}
