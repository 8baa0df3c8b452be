// Stand-in for the Internet exchange relay service of 028 (CloudLite): the router (/air), registered servers and
// devices, tokens, public keys, content to and from devices, backups of deleted device content, register data and
// temporary uids, all kept in memory. Usage: CloudRelay.exe <port>; listens on http://127.0.0.1:<port>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudRelay
{
    class Server
    {
        public string ClientToken, ServerToken, ServerLogin, RegData;
        public JObject AppInfo;
        public readonly Dictionary<string, JObject> Devices = new Dictionary<string, JObject>();
        public readonly Dictionary<string, byte[]> PublicKeys = new Dictionary<string, byte[]>();
        // "ToDevice/<id>" or "FromDevice/<id>" -> file name -> content
        public readonly Dictionary<string, SortedDictionary<string, byte[]>> Content = new Dictionary<string, SortedDictionary<string, byte[]>>();
        public readonly List<JObject> Backups = new List<JObject>();
        public readonly List<JObject> DeviceInfos = new List<JObject>();
    }

    static class Program
    {
        static readonly object Lock = new object();
        static readonly List<Server> Servers = new List<Server>();
        static readonly Dictionary<string, string> RegisterData = new Dictionary<string, string>();
        static readonly Random Random = new Random();
        static string _root;

        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            _root = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(_root);
            listener.Start();
            Console.WriteLine("listening");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    lock (Lock)
                        Handle(context);
                }
                catch (Exception ex)
                {
                    try
                    {
                        Reply(context, 500, ex.Message, "text/plain");
                    }
                    catch (Exception)
                    {
                        // the answer was already sent or the client has gone
                    }
                }
            }
        }

        static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        static void Reply(HttpListenerContext context, int status, object body = null, string contentType = "application/json")
        {
            byte[] data = body == null ? new byte[0] : body as byte[] ?? Encoding.UTF8.GetBytes(body is string && contentType != "application/json" ? (string)body : JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        // The parts of a multipart/form-data body by name.
        static Dictionary<string, byte[]> ReadParts(HttpListenerRequest request, byte[] body)
        {
            var parts = new Dictionary<string, byte[]>();
            string boundary = "--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim();
            byte[] b = Encoding.UTF8.GetBytes(boundary);
            int pos = IndexOf(body, b, 0);
            while (pos >= 0)
            {
                int headStart = pos + b.Length;
                if (headStart + 2 <= body.Length && body[headStart] == '-' && body[headStart + 1] == '-')
                    break;
                int headEnd = IndexOf(body, Encoding.UTF8.GetBytes("\r\n\r\n"), headStart);
                string head = Encoding.UTF8.GetString(body, headStart, headEnd - headStart);
                int next = IndexOf(body, Encoding.UTF8.GetBytes("\r\n" + boundary), headEnd + 4);
                string name = head.Split(new[] { "name=\"" }, StringSplitOptions.None)[1].Split('"')[0];
                parts[name] = body.Skip(headEnd + 4).Take(next - headEnd - 4).ToArray();
                pos = next + 2;
            }
            return parts;
        }

        static int IndexOf(byte[] data, byte[] pattern, int start)
        {
            for (int i = start; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        // Token header "client[@server]": the server it belongs to; admin calls need the server token too.
        static Server Authorize(HttpListenerRequest request)
        {
            string token = request.Headers["Token"];
            if (string.IsNullOrEmpty(token))
                return null;
            string[] t = token.Split('@');
            return Servers.FirstOrDefault(s => s.ClientToken == t[0] && (t.Length == 1 || s.ServerToken == t[1]));
        }

        static SortedDictionary<string, byte[]> Folder(Server server, string folder, string deviceId)
        {
            string key = folder + "/" + deviceId;
            SortedDictionary<string, byte[]> files;
            if (!server.Content.TryGetValue(key, out files))
                server.Content[key] = files = new SortedDictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            return files;
        }

        static void SendFile(HttpListenerContext context, byte[] content)
        {
            string range = context.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                long from = long.Parse(range.Substring(6).Split('-')[0]);
                context.Response.AddHeader("Content-Range", "bytes " + from + "-" + (content.Length - 1) + "/" + content.Length);
                Reply(context, 206, content.Skip((int)from).ToArray(), "application/octet-stream");
                return;
            }
            Reply(context, 200, content, "application/octet-stream");
        }

        // Content-Range "bytes a-b/total": parts are appended in order.
        static void StoreFile(HttpListenerRequest request, SortedDictionary<string, byte[]> files, string name, byte[] data)
        {
            string range = request.Headers["Content-Range"];
            byte[] old;
            if (range != null && !range.StartsWith("bytes 0-") && files.TryGetValue(name, out old))
                data = old.Concat(data).ToArray();
            files[name] = data;
        }

        static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string method = request.HttpMethod;
            string[] p = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();

            if (p[0] == "air")
            {
                Reply(context, 200, new { Url = _root + "api" });
                return;
            }
            if (p[0] != "api" || p.Length < 2)
            {
                Reply(context, 404);
                return;
            }
            p = p.Skip(1).ToArray();
            byte[] body = ReadBody(request);
            string route = p[0];

            if (route == "Register" && p.Length == 2 && p[1] == "server" && method == "POST")
            {
                var reg = JObject.Parse(Encoding.UTF8.GetString(body));
                string regData = (string)reg["RegData"];
                var server = Servers.FirstOrDefault(s => s.RegData == regData && regData != null);
                if (server == null)
                {
                    server = new Server { RegData = regData, ClientToken = NewToken(), ServerLogin = "srv" + (Servers.Count + 1) };
                    Servers.Add(server);
                }
                server.ServerToken = NewToken();
                server.AppInfo = reg["AppInfo"] as JObject;
                Reply(context, 200, new { server.ClientToken, server.ServerToken, server.ServerLogin });
                return;
            }
            if (route == "tempuid" && method == "GET")
            {
                Reply(context, 200, new string(Enumerable.Range(0, 12).Select(i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Next(32)]).ToArray()));
                return;
            }

            var srv = Authorize(request);
            if (srv == null)
            {
                Reply(context, 401, "Unauthorized", "text/plain");
                return;
            }

            switch (route)
            {
                case "ping":
                    Reply(context, 200, new { Version = "1.0", RecommendedDelayMilliseconds = 5000 });
                    return;
                case "Register":
                    if (p[1] == "server")
                    {
                        Reply(context, 200, srv.AppInfo);
                        return;
                    }
                    if (p.Length == 2 && method == "GET")
                    {
                        Reply(context, 200, srv.Devices.Values.Where(d => (string)d["Status"] != "Registered").ToList());
                        return;
                    }
                    if (p.Length == 2 && method == "POST" || p.Length == 3 && p[2] == "" && method == "POST")
                    {
                        var device = JObject.Parse(Encoding.UTF8.GetString(body));
                        device["Status"] = "PartiallyRegistered";
                        srv.Devices[(string)device["DeviceId"]] = device;
                        Reply(context, 200, "");
                        return;
                    }
                    if (p.Length == 4 && p[3] == "confirm")
                    {
                        JObject device;
                        if (!srv.Devices.TryGetValue(p[2], out device))
                            srv.Devices[p[2]] = device = new JObject { ["DeviceId"] = p[2] };
                        device["Status"] = "Registered";
                        Folder(srv, "ToDevice", p[2])["common.key.zip.enc"] = ReadParts(request, body)["file"];
                        Reply(context, 200, "");
                        return;
                    }
                    if (method == "GET")
                    {
                        JObject device;
                        if (srv.Devices.TryGetValue(p[2], out device))
                            Reply(context, 200, device);
                        else
                            Reply(context, 404);
                        return;
                    }
                    if (method == "DELETE")
                    {
                        srv.Devices.Remove(p[2]);
                        srv.PublicKeys.Remove(p[2]);
                        Reply(context, 200, "");
                        return;
                    }
                    break;
                case "DelayedConfirmation":
                    Reply(context, 200, new JObject());
                    return;
                case "PublicKey":
                    if (method == "POST")
                        srv.PublicKeys[p[1]] = ReadParts(request, body)["file"];
                    else if (method == "DELETE")
                        srv.PublicKeys.Remove(p[1]);
                    else if (srv.PublicKeys.ContainsKey(p[1]))
                    {
                        SendFile(context, srv.PublicKeys[p[1]]);
                        return;
                    }
                    else
                    {
                        Reply(context, 404);
                        return;
                    }
                    Reply(context, 200, "");
                    return;
                case "BarcodeRegisterData":
                    if (method == "PUT")
                        RegisterData[p[1]] = (string)JObject.Parse(Encoding.UTF8.GetString(body))["Data"];
                    string data;
                    Reply(context, 200, method == "PUT" ? (object)true : RegisterData.TryGetValue(p[1], out data) ? data : "");
                    return;
                case "ServerInfo":
                    Reply(context, 200, "Relay");
                    return;
                case "DeviceInfo":
                    if (method == "POST")
                    {
                        var info = JObject.Parse(Encoding.UTF8.GetString(body));
                        srv.DeviceInfos.RemoveAll(d => (string)d["DeviceId"] == (string)info["DeviceId"]);
                        srv.DeviceInfos.Add(info);
                        Reply(context, 200, "");
                    }
                    else if (srv.DeviceInfos.Count == 0)
                        Reply(context, 204);
                    else
                        Reply(context, 200, srv.DeviceInfos);
                    return;
                case "Backup":
                    if (p[1] == "restore")
                    {
                        var ids = JArray.Parse(Encoding.UTF8.GetString(body)).Select(x => (string)x).ToList();
                        foreach (var backup in srv.Backups.Where(b => ids.Contains((string)b["id"])).ToList())
                        {
                            Folder(srv, "FromDevice", (string)backup["deviceId"])[(string)backup["fileName"]] = backup["content"].ToObject<byte[]>();
                            srv.Backups.Remove(backup);
                        }
                        Reply(context, 200, "");
                        return;
                    }
                    var req = JObject.Parse(Encoding.UTF8.GetString(body));
                    var list = srv.Backups.Where(b => (req["From"] == null || req["From"].Type == JTokenType.Null || (DateTime)b["backupTime"] >= (DateTime)req["From"])
                        && (req["To"] == null || req["To"].Type == JTokenType.Null || (DateTime)b["backupTime"] <= (DateTime)req["To"])).ToList();
                    int offset = req["Offset"] != null && req["Offset"].Type != JTokenType.Null ? (int)req["Offset"] : 0;
                    int count = req["Count"] != null && req["Count"].Type != JTokenType.Null ? (int)req["Count"] : list.Count;
                    Reply(context, 200, new
                    {
                        backups = list.Skip(offset).Take(count).Select(b => new JObject(b.Properties().Where(x => x.Name != "content"))).ToList(),
                        totalBackupMatched = list.Count
                    });
                    return;
                case "ToDevice":
                case "FromDevice":
                    if (p.Length == 1)
                    {
                        // devices that have content for the server
                        Reply(context, 200, srv.Content.Where(c => c.Key.StartsWith(route + "/") && c.Value.Count > 0)
                            .Select(c => new { DeviceId = c.Key.Substring(route.Length + 1) }).ToList());
                        return;
                    }
                    if (p[1] == "DeleteTables")
                    {
                        foreach (var folder in srv.Content.Where(c => c.Key.StartsWith("ToDevice/")))
                            foreach (var name in folder.Value.Keys.Where(n => n.StartsWith("tables.")).ToList())
                                folder.Value.Remove(name);
                        Reply(context, 200, "");
                        return;
                    }
                    var files = Folder(srv, route, p[1]);
                    if (p.Length == 2)
                    {
                        Reply(context, 200, files.Keys.Select(n => new { FileName = n, DownloadPath = n }).ToList());
                        return;
                    }
                    string file = string.Join("/", p.Skip(2));
                    if (file == "file_operations")
                    {
                        Reply(context, 200, files.Keys.ToList());
                        return;
                    }
                    if (method == "POST")
                    {
                        StoreFile(request, files, file, ReadParts(request, body)["file"]);
                        Reply(context, 200, "");
                        return;
                    }
                    byte[] content;
                    if (!files.TryGetValue(file, out content))
                    {
                        Reply(context, 404);
                        return;
                    }
                    if (method == "DELETE")
                    {
                        files.Remove(file);
                        if (route == "FromDevice")
                            srv.Backups.Add(new JObject { ["id"] = Guid.NewGuid(), ["fileName"] = file, ["token"] = srv.ClientToken, ["deviceId"] = p[1],
                                ["type"] = file.StartsWith("license") ? "License" : "Document", ["hash"] = Convert.ToBase64String(System.Security.Cryptography.SHA256.Create().ComputeHash(content)),
                                ["backupTime"] = DateTime.Now, ["content"] = content });
                        Reply(context, 200, "");
                        return;
                    }
                    SendFile(context, content);
                    return;
            }
            Reply(context, 404);
        }
    }
}
