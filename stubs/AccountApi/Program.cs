// Stand-in for the personal account's LocalBases API (022's DatabasesManagementService): listens on
// http://127.0.0.1:<port>/api/LocalBases/ and keeps each signed-in user's database records in memory.
// POST info/ adds or changes a record (keyed by serverId + databaseId), POST deleted/ removes one,
// GET info/ lists the caller's records. Every call needs "Authorization: Bearer <token>"; the token names the user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AccountApi
{
    static class Program
    {
        static readonly Dictionary<string, Dictionary<string, JObject>> Records = new Dictionary<string, Dictionary<string, JObject>>();

        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: AccountApi.exe <port>");
                return 1;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/api/LocalBases/");
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                var ctx = listener.GetContext();
                int status;
                string body = "";
                try { status = Handle(ctx.Request, out body); }
                catch (JsonException) { status = 400; }
                ctx.Response.StatusCode = status;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.ContentType = "application/json";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + status);
            }
        }

        static int Handle(HttpListenerRequest req, out string body)
        {
            body = "";
            string auth = req.Headers["Authorization"] ?? "";
            string token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
            if (token.Length == 0) return 401;
            if (!Records.TryGetValue(token, out var mine)) Records[token] = mine = new Dictionary<string, JObject>();
            string endpoint = req.Url.AbsolutePath.Substring("/api/LocalBases/".Length).Trim('/');

            if (req.HttpMethod == "GET" && endpoint == "info")
            {
                body = new JArray(mine.Values).ToString(Formatting.None);
                return 200;
            }
            if (req.HttpMethod != "POST") return 405;
            JObject record;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) record = JObject.Parse(reader.ReadToEnd());
            string databaseId = (string)record["databaseId"];
            if (string.IsNullOrEmpty(databaseId)) return 400;
            string key = (string)record["serverId"] + "/" + databaseId;
            switch (endpoint)
            {
                case "info":
                    mine[key] = record;
                    return 200;
                case "deleted":
                    return mine.Remove(key) ? 200 : 404;
                default:
                    return 404;
            }
        }
    }
}
