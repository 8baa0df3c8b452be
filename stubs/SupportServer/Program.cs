// Stand-in for the vendor's support upload server that 023's QServerHelper sends a ticket's files to:
// listens on http://127.0.0.1:<port>/api/Support/Upload/ and keeps each upload in <folder>/<id>/.
//   GET  .../Upload/                           opens an upload, answers its id (the ticket number)
//   POST .../Upload/<id>/Parts/<part>?fileName= stores the body as the next part of that file (413 above [maxPart] bytes)
//   POST .../Upload/<id>/Commit                 joins each file's parts into <folder>/<id>/<fileName>, writes "committed"
//   POST .../Upload/<id>/Cancel                 drops the parts, writes "cancelled"
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace SupportServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SupportServer.exe <port> <folder> [maxPartBytes]");
                return 1;
            }
            string root = Path.GetFullPath(args[1]);
            long maxPart = args.Length > 2 ? long.Parse(args[2]) : long.MaxValue;
            Directory.CreateDirectory(root);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/api/Support/Upload/");
            listener.Start();
            Console.WriteLine("listening");
            int lastId = 100000;
            int partNo = 0;
            while (true)
            {
                var ctx = listener.GetContext();
                var req = ctx.Request;
                string[] path = req.Url.AbsolutePath.Substring("/api/Support/Upload/".Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                int status = 404;
                string answer = "";
                string dir = path.Length > 0 ? Path.Combine(root, path[0]) : null;
                if (req.HttpMethod == "GET" && path.Length == 0)
                {
                    answer = (++lastId).ToString();
                    Directory.CreateDirectory(Path.Combine(root, answer, "parts"));
                    status = 200;
                }
                else if (req.HttpMethod == "POST" && dir != null && Directory.Exists(Path.Combine(dir, "parts")))
                {
                    if (path.Length == 3 && path[1] == "Parts")
                    {
                        string fileName = Path.GetFileName(req.QueryString["fileName"] ?? "");
                        byte[] body;
                        using (var ms = new MemoryStream())
                        {
                            req.InputStream.CopyTo(ms);
                            body = ms.ToArray();
                        }
                        if (fileName.Length == 0)
                            status = 400;
                        else if (body.Length > maxPart)
                            status = 413;
                        else
                        {
                            string fileParts = Directory.CreateDirectory(Path.Combine(dir, "parts", fileName)).FullName;
                            File.WriteAllBytes(Path.Combine(fileParts, (++partNo).ToString("D8") + "-" + path[2]), body);
                            status = 200;
                        }
                    }
                    else if (path.Length == 2 && path[1] == "Commit")
                    {
                        foreach (string fileParts in Directory.GetDirectories(Path.Combine(dir, "parts")))
                        {
                            using (var output = File.Create(Path.Combine(dir, Path.GetFileName(fileParts))))
                            {
                                foreach (string part in Directory.GetFiles(fileParts).OrderBy(f => f, StringComparer.Ordinal))
                                {
                                    byte[] bytes = File.ReadAllBytes(part);
                                    output.Write(bytes, 0, bytes.Length);
                                }
                            }
                        }
                        Directory.Delete(Path.Combine(dir, "parts"), true);
                        File.WriteAllText(Path.Combine(dir, "committed"), "");
                        status = 200;
                    }
                    else if (path.Length == 2 && path[1] == "Cancel")
                    {
                        Directory.Delete(Path.Combine(dir, "parts"), true);
                        File.WriteAllText(Path.Combine(dir, "cancelled"), "");
                        status = 200;
                    }
                }
                Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + " " + status);
                ctx.Response.StatusCode = status;
                byte[] data = Encoding.UTF8.GetBytes(answer);
                ctx.Response.OutputStream.Write(data, 0, data.Length);
                ctx.Response.Close();
            }
        }
    }
}
