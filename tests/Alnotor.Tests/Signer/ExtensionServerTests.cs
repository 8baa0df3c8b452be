using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using Alnotor.ExtensionServer;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnotor.Tests.Signer
{
    /// <summary>007: the signing server started with `debug` on 127.0.0.1, with a certificate made for the run in Mono's store.</summary>
    public class ExtensionServerTests : IClassFixture<ExtensionServerTests.Server>
    {
        public class Server : IDisposable
        {
            public readonly string Dir, Url, Thumb;
            readonly Process process;

            public Server()
            {
                Dir = PrepareDir("OnRequest", out Url);
                Thumb = MakeCertificate(Dir);
                process = Start(Dir, "debug");
                Assert.True(ProgramRunner.WaitFor(() => Answers(Url)), File.ReadAllText(Path.Combine(Dir, "Alnotor.ExtensionServer.log")));
            }

            public void Dispose()
            {
                process.StandardInput.WriteLine();
                if (!process.WaitForExit(30000)) process.Kill();
                Directory.Delete(Dir, true);
            }
        }

        readonly Server server;
        static readonly HttpClient http = new HttpClient();

        public ExtensionServerTests(Server server) { this.server = server; }

        /// <summary>A copy of the program whose App.config listens on a free loopback port with the given task lifetime; HOME is its own.</summary>
        static string PrepareDir(string taskLifetime, out string url)
        {
            string dir = ProgramRunner.TempDir();
            foreach (var f in Directory.GetFiles(ProgramRunner.Dir).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            var config = XDocument.Load(Path.Combine(ProgramRunner.Dir, "Alnotor.ExtensionServer.exe.config"));
            var settings = config.Root.Element("appSettings").Elements("add");
            settings.Single(e => (string)e.Attribute("key") == "serviceUrl").SetAttributeValue("value", url);
            settings.Single(e => (string)e.Attribute("key") == "taskLifetime").SetAttributeValue("value", taskLifetime);
            config.Save(Path.Combine(dir, "Alnotor.ExtensionServer.exe.config"));
            Directory.CreateDirectory(Path.Combine(dir, "home"));
            return dir;
        }

        static void SetHome(ProcessStartInfo psi, string dir)
        {
            psi.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(dir, "home", ".config");
        }

        /// <summary>A self-signed RSA certificate with its key in CurrentUser\My of the copy's HOME (Mono's makecert and certmgr).</summary>
        static string MakeCertificate(string dir)
        {
            string pfx = Path.Combine(dir, "home", "signer.pfx");
            foreach (var cmd in new[] { "makecert -r -n \"CN=Alnotor signer test\" -a sha256 -p12 \"" + pfx + "\" pw",
                                        "certmgr -add -c -p pw My \"" + pfx + "\"", "certmgr -importKey -c -p pw My \"" + pfx + "\"" })
            {
                var psi = new ProcessStartInfo("/bin/sh", "-c '" + cmd + "'") { UseShellExecute = false, RedirectStandardOutput = true };
                SetHome(psi, dir);
                using (var p = Process.Start(psi)) { p.StandardOutput.ReadToEnd(); p.WaitForExit(); Assert.Equal(0, p.ExitCode); }
            }
            return new X509Certificate2(pfx, "pw").Thumbprint;
        }

        static Process Start(string dir, string command, string args = "")
        {
            var psi = new ProcessStartInfo(command == "mono-service" ? "mono-service" : "mono",
                                           (command == "mono-service" ? "--no-daemon -l:service.lock " : "") + "Alnotor.ExtensionServer.exe " + args + (command == "debug" ? "debug" : ""))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = dir };
            SetHome(psi, dir);
            return Process.Start(psi);
        }

        static bool Answers(string url)
        {
            try { return http.GetAsync(url + "api/v1/Task/none").Result.StatusCode == HttpStatusCode.OK; }
            catch (AggregateException) { return false; }
        }

        static JObject Post(string url, string controller, string thumb, string dataInBase64)
        {
            var body = new JObject { ["CertificateThumb"] = thumb, ["DataInBase64"] = dataInBase64, ["Name"] = "test" };
            var response = http.PostAsync(url + "api/v1/" + controller, new StringContent(body.ToString(), Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        static JToken Get(string url, string id) => JToken.Parse(http.GetStringAsync(url + "api/v1/Task/" + id).Result);

        static readonly byte[] Data = Encoding.UTF8.GetBytes("документ для подписи");

        [Theory]
        [InlineData("SignAttached", false)]
        [InlineData("SignDetached", true)]
        public void SignTaskGivesAValidCmsSignatureOfTheData(string controller, bool detached)
        {
            var task = Post(server.Url, controller, server.Thumb.ToLower(), Convert.ToBase64String(Data));

            Assert.Equal(controller, (string)task["TaskType"]);
            Assert.True((string)task["State"] == "Ready", task.ToString());
            var cms = detached ? new SignedCms(new ContentInfo(Data), true) : new SignedCms();
            cms.Decode(Convert.FromBase64String((string)task["Response"]));
            cms.CheckSignature(true);
            Assert.Equal(detached, cms.Detached);
            Assert.Equal(Data, cms.ContentInfo.Content);
            Assert.Equal(server.Thumb, cms.SignerInfos[0].Certificate.Thumbprint);
            if (detached)
            {
                var other = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes("другой документ")), true);
                other.Decode(Convert.FromBase64String((string)task["Response"]));
                Assert.ThrowsAny<Exception>(() => other.CheckSignature(true));
            }
        }

        [Fact]
        public void TaskIsReturnedUntilDeleted()
        {
            // A POST without a body (no Content-Length) gets its error answer; the server goes on serving.
            using (var client = new TcpClient("127.0.0.1", new Uri(server.Url).Port))
            {
                var request = Encoding.ASCII.GetBytes("POST /api/v1/SignAttached HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n");
                client.GetStream().Write(request, 0, request.Length);
                Assert.StartsWith("HTTP/1.1 411", new StreamReader(client.GetStream()).ReadLine());
            }
            string id = (string)Post(server.Url, "SignAttached", server.Thumb, Convert.ToBase64String(Data))["Id"];

            var task = Get(server.Url, id);
            Assert.Equal(id, (string)task["Id"]);
            Assert.Equal("Ready", (string)task["State"]);
            Assert.Equal(id, (string)Get(server.Url, id)["Id"]);

            Assert.Equal(HttpStatusCode.NoContent, http.DeleteAsync(server.Url + "api/v1/Task/" + id).Result.StatusCode);
            Assert.Equal(JTokenType.Null, Get(server.Url, id).Type);
            Assert.Equal(HttpStatusCode.NotFound, http.DeleteAsync(server.Url + "api/v1/Task/" + id).Result.StatusCode);
        }

        [Theory]
        [InlineData("0000000000000000000000000000000000000000", "AQID", 3)]
        [InlineData(null, "", 2)]
        public void TaskCarriesTheError(string thumb, string data, int code)
        {
            var task = Post(server.Url, "SignDetached", thumb ?? server.Thumb, data);

            Assert.Equal("Error", (string)task["State"]);
            Assert.Equal(code, (int)task["Error"]["Code"]);
            Assert.Equal(JTokenType.Null, task["Response"].Type);
            if (code == 3) Assert.Contains(thumb, (string)task["Error"]["Description"]);
        }

        /// <summary>No arguments = the Windows service; mono-service is its host. taskLifetime=BeforeGetCompleteResult from App.config.</summary>
        [Fact]
        public void WithoutArgumentsRunsAsServiceThatForgetsATaskOnceItsResultIsRead()
        {
            string dir = PrepareDir("BeforeGetCompleteResult", out string url);
            var service = Start(dir, "mono-service");
            try
            {
                Assert.True(ProgramRunner.WaitFor(() => Answers(url)), File.ReadAllText(Path.Combine(dir, "Alnotor.ExtensionServer.log")));
                string id = (string)Post(url, "SignAttached", "00", "AQID")["Id"];

                Assert.Equal("Error", (string)Get(url, id)["State"]);
                Assert.Equal(JTokenType.Null, Get(url, id).Type);
            }
            finally
            {
                Process.Start("kill", service.Id.ToString()).WaitForExit();
                if (!service.WaitForExit(30000)) service.Kill();
            }
            Assert.Contains("ExtensionServer Disposed.", File.ReadAllText(Path.Combine(dir, "Alnotor.ExtensionServer.log")));
            Directory.Delete(dir, true);
        }

        /// <summary>The service commands go to the service manager (Windows' SCM; Mono's ServiceController has none).</summary>
        [Theory]
        [InlineData("install", "WinServiceInstaller.InstallService")]
        [InlineData("/uninstall", "WinServiceInstaller.UninstallService")]
        [InlineData("START", "WinServiceManager.StartService")]
        [InlineData("/stop", "WinServiceManager.StopService")]
        [InlineData("savestatetoregistry", "WinServiceManager.CheckRunning")]
        [InlineData("x debug", "Unknown args")]
        public void CommandsGoToTheServiceManager(string args, string logged)
        {
            string dir = ProgramRunner.TempDir();
            var result = ProgramRunner.Run(Path.Combine(ProgramRunner.Dir, "Alnotor.ExtensionServer.exe"), args, psi => psi.WorkingDirectory = dir);

            Assert.Equal(0, result.Code);

            string log = File.ReadAllText(Path.Combine(dir, "Alnotor.ExtensionServer.log"));
            Assert.Contains(logged, log);
            Assert.DoesNotContain("ExtensionServer Starting", log);
        }

        [Fact]
        public void RegistryKeepsTheLastServiceState()
        {
            var registry = new ExtensionServiceStateRegistry { SessionLogger = new Logger() };

            registry.SaveLastStateRun();
            Assert.True(registry.IsLastStateRun());
            registry.SaveLastStateStopped();
            Assert.False(registry.IsLastStateRun());
        }
    }
}
