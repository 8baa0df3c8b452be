using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Linq;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;

namespace Alnotor.Tests.Server
{
    /// <summary>
    /// The server manager as its README starts it (Alnotor.ZalvaVik.Server.exe) on 127.0.0.1, in a copy of the built
    /// server folder, over a platform folder with two server-mode databases made for the run, each with a document type
    /// of its own, a user, an administrator and a SQL table sliced by region.
    /// </summary>
    public sealed class ServerManagerFixture : IDisposable
    {
        readonly Process _process;
        readonly string _root;
        public int Port { get; }
        public AppInstance Db1 { get; }
        public AppInstance Db2 { get; }
        public string ServerDir { get; }

        public ServerManagerFixture()
        {
            string root = _root = ProgramRunner.TempDir();
            ServerDir = CopyServer(root);
            string dataService = Path.Combine(ServerDir, "DataService");
            Directory.CreateDirectory(Path.Combine(dataService, "www"));
            File.WriteAllText(Path.Combine(dataService, "www", "hello.txt"), "hello from the data server");

            string platform = Path.Combine(root, "platform");
            Directory.CreateDirectory(platform);
            var ports = FreePorts(5);
            Port = ports[0];
            File.WriteAllText(Path.Combine(platform, AppsManager.SERVER_SETTINGS_FILE_NAME), "{\"HttpPort\": " + Port + "}");
            Db1 = MakeDatabase(root, "First", ports[1], ports[2]);
            Db2 = MakeDatabase(root, "Second", ports[3], ports[4]);
            AppsManager.SaveObjectToFile(new AppInstanceCollection { Db1, Db2 }, Path.Combine(platform, AppsManager.APP_INSTANCES_FILE_NAME));

            _process = Start(ServerDir, platform);
        }

        /// <summary>A copy of the built server folder in root/Install/Server.</summary>
        public static string CopyServer(string root)
        {
            string built = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../programs/Alnotor.ZalvaVik.Server/bin/Debug/Server"));
            string serverDir = Path.Combine(root, "Install", "Server");
            Directory.CreateDirectory(Path.GetDirectoryName(serverDir));
            Process.Start("cp", "-r \"" + built + "\" \"" + serverDir + "\"").WaitForExit();
            return serverDir;
        }

        /// <summary>Starts the server manager of serverDir over the platform folder; returns once it serves.</summary>
        public static Process Start(string serverDir, string platform)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(serverDir, "Alnotor.ZalvaVik.Server.exe") + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = serverDir
            };
            psi.EnvironmentVariables[FolderInfo.PLATFORM_DIR_VARIABLE] = platform;
            var process = Process.Start(psi);
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("ZalvaVik server:")) { }
            if (line == null) throw new InvalidOperationException("the server manager did not start");
            return process;
        }

        /// <summary>Enter stops the server manager.</summary>
        public static void Stop(Process process)
        {
            try
            {
                process.StandardInput.WriteLine();
                if (!process.WaitForExit(30000)) process.Kill();
            }
            catch (InvalidOperationException)
            {
            }
        }

        static AppInstance MakeDatabase(string root, string name, int dataPort, int printPort)
        {
            var inst = new AppInstance { Name = name, AppId = "Warehouse", AppName = "Warehouse", Folder = Path.Combine(root, "bases", name) };
            var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings() };
            settings.ServerSettings.DataService.Port = (ushort)dataPort;
            settings.ServerSettings.PrintService.Port = (ushort)printPort;
            inst.SaveSettings(settings);
            new AppDescription().SaveToFolder(inst.Folder);
            File.WriteAllText(Path.Combine(inst.Folder, "environment.json"), "{\"DocumentTypes\":[{\"Uni\":\"t\",\"Name\":\"" + name + " order\"}]," +
                "\"Tables\":[{\"Name\":\"Clients\",\"Uni\":\"clients\",\"IsSQLTable\":true,\"Fields\":[{\"FieldName\":\"region\"}]}]}");
            // the table slicer gives each device the rows of its region (Item.DeviceId), a device of no region all rows
            File.WriteAllText(Path.Combine(inst.Folder, "connectors.json"), "[{\"Type\":\"Alnotor.Connectivity.TableSlicerConnector.TableSlicerConnector\",\"Properties\":" +
                "{\"Id\":\"slicer\",\"Enabled\":\"true\",\"TableName\":\"Clients\",\"TableColumn\":\"region\",\"SliceExpression\":\"Item.DeviceId\",\"OnErrorBehaviour\":\"FullTable\"}}]");
            File.WriteAllText(Path.Combine(inst.Folder, "users.json"),
                "{\"Users\":[{\"Id\":\"u1\",\"Name\":\"viewer\",\"Password\":\"pw\",\"GroupName\":\"V\"},{\"Id\":\"u2\",\"Name\":\"admin\",\"Password\":\"secret\",\"GroupName\":\"A\"}],"
                + "\"Groups\":[{\"Id\":\"g1\",\"Name\":\"V\",\"Role\":\"HttpFullUser\"},{\"Id\":\"g2\",\"Name\":\"A\",\"Role\":\"Administrators\"}]}");
            return inst;
        }

        public static int[] FreePorts(int count)
        {
            var listeners = Enumerable.Range(0, count).Select(i => new TcpListener(IPAddress.Loopback, 0)).ToList();
            listeners.ForEach(l => l.Start());
            var ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
            listeners.ForEach(l => l.Stop());
            return ports;
        }

        /// <summary>One SOAP call of ManagerService.asmx; returns the text of its result (null when it has none).</summary>
        public string Call(string method, string id = null)
        {
            XNamespace ns = "http://warehouse.example/EasyWarehouse", soap = "http://schemas.xmlsoap.org/soap/envelope/";
            var body = new XElement(ns + method);
            if (id != null) body.Add(new XElement(ns + "id", id));
            var envelope = new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body", body)));
            using (var web = new WebClient())
            {
                web.Headers["Content-Type"] = "text/xml; charset=utf-8";
                web.Headers["SOAPAction"] = "\"" + ns.NamespaceName + "/" + method + "\"";
                var answer = XDocument.Parse(web.UploadString("http://127.0.0.1:" + Port + "/ManagerService.asmx", envelope.ToString()));
                return answer.Descendants(ns + (method + "Result")).Select(e => e.Value).FirstOrDefault();
            }
        }

        public WebServerStatus Status(string method, string id)
        {
            return (WebServerStatus)new XmlSerializer().Deserialize(Call(method, id));
        }

        public void Dispose()
        {
            Stop(_process);
            Directory.Delete(_root, true);
        }
    }
}
