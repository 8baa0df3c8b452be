using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Alnotor.Warehouse.SQLite;
using Alnotor.ZalvaVik;
using Alnotor.ZalvaVik.ServerAdmin;
using Alnotor.ZalvaVik.ServerAdmin.ServerTree;
using Xunit;

namespace Alnotor.Tests.Server
{
    /// <summary>020 server manager (started by its README command) and 003's LocalServerManager through its SOAP client.</summary>
    public class ServerManagerTests : IClassFixture<ServerManagerFixture>
    {
        readonly ServerManagerFixture _server;

        public ServerManagerTests(ServerManagerFixture server)
        {
            _server = server;
        }

        bool WaitStatus(string method, AppInstance db, WebServerStatus.StatusCode code)
        {
            return ProgramRunner.WaitFor(() => _server.Status(method, db.Id).Code == code, 60000);
        }

        [Fact]
        public void ManagerStartsTheDatabasesServersAndListsThem()
        {
            foreach (var db in new[] { _server.Db1, _server.Db2 })
            {
                Assert.True(WaitStatus("GetDataServerStatus", db, WebServerStatus.StatusCode.ConnectionAvailable), _server.Call("GetDataServerStatus", db.Id));
                Assert.True(WaitStatus("GetPrintServerStatus", db, WebServerStatus.StatusCode.ConnectionAvailable), _server.Call("GetPrintServerStatus", db.Id));
            }

            var list = (AppInstanceInfoList)AppsManager.LoadObjectFromString(_server.Call("GetServerAppInstanceInfos"));
            var first = list.Single(i => i.Id == _server.Db1.Id);
            Assert.Equal(2, list.Count);
            Assert.True(first.IsDataServerActive);
            Assert.Equal(_server.Db1.GetSettings().ServerSettings.DataService.Port, first.DataServerPort);
            Assert.Equal("http://127.0.0.1:" + first.DataServerPort + "/ZalvaVik/DataStorage.asmx", first.DataServerUrl);

            var one = (AppInstanceInfo)AppsManager.LoadObjectFromString(_server.Call("GetServerAppInstanceById", _server.Db2.Id));
            Assert.Equal("Second", one.Name);
            Assert.Null(_server.Call("GetServerAppInstanceById", "no-such-id"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(_server.Db1.Folder, "AppDescription.xml")),
                Convert.FromBase64String(_server.Call("GetServerAppDescriptionFileById", _server.Db1.Id)));

            // The statistics of the first timer tick (100 s after the start)
            string stats = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(_server.Db1.Folder)), "platform", "Stats", "Main.stat");
            Assert.True(ProgramRunner.WaitFor(() => File.Exists(stats) && new FileInfo(stats).Length > 0, 150000));
        }

        [Fact] // each data server opens its own database: the project's DataStorage client gets that database's configuration,
               // and its web API (api/v1, registered by Global's Application_Start) serves that database to its users
        public void DataServersAnswerTheirDatabasesThroughTheClient()
        {
            var list = (AppInstanceInfoList)AppsManager.LoadObjectFromString(_server.Call("GetServerAppInstanceInfos"));
            foreach (var db in new[] { _server.Db1, _server.Db2 })
            {
                Assert.True(WaitStatus("GetDataServerStatus", db, WebServerStatus.StatusCode.ConnectionAvailable));
                string url = list.Single(i => i.Id == db.Id).DataServerUrl;
                using (var storage = new Alnotor.DataStorage { Url = url })
                {
                    Assert.True(storage.CheckConnection(""));
                    var env = (Alnotor.Warehouse.Environment)new XmlSerializer().Deserialize(storage.GetEnvironment(null));
                    Assert.Equal(db.Name + " order", env.DocumentTypes.Single().Name);
                    Assert.IsType<Alnotor.Warehouse.Authorization>(new XmlSerializer().Deserialize(storage.GetAuthorization(null)));
                    storage.SetTemporaryLogLevelDebug();
                    storage.ResetTemporaryLogLevelDebug();
                }
                // the databases manager's connection strings and QR text, asked at ZalvaVik/api/v1 as the database's administrator
                Assert.Equal(db.ConnectionBarcode.GetQRConnectionString(true), Alnotor.Infrastructure.Helpers.BaseInfoHelper.GetBaseInfo(db).ConnectionQRCode);
                string api = url.Replace("DataStorage.asmx", "api/v1/");
                using (var web = new WebClient())
                {
                    Assert.Contains("EntitySet Name=\"Docs/t\"", web.DownloadString(api + "$metadata"));
                    var refused = Assert.Throws<WebException>(() => web.DownloadString(api + "Docs"));
                    Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
                    web.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("viewer:pw"));
                    Assert.Contains("\"value\":[]", web.DownloadString(api + "Docs"));
                }
            }
        }

        [Fact] // Rows uploaded to a data server are sliced by region; BeginGetTablesZip gives a device its region's
               // env_Clients.db, a device of no region the whole table's
        public void DeviceGetsItsRegionsSliceOfATable()
        {
            var db = _server.Db1;
            Assert.True(WaitStatus("GetDataServerStatus", db, WebServerStatus.StatusCode.ConnectionAvailable));
            string url = "http://127.0.0.1:" + db.GetSettings().ServerSettings.DataService.Port + "/ZalvaVik/";
            using (var client = new System.Net.Http.HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("admin:secret")));
                foreach (string request in new[] { "{\"uid\":\"r1\",\"region\":\"North\"}", "{\"uid\":\"r2\",\"region\":\"South\"}", "EndUpdate" })
                {
                    var response = client.PostAsync(url + "api/v1/Tables/clients" + (request == "EndUpdate" ? "/EndUpdate" : ""),
                        new System.Net.Http.StringContent(request == "EndUpdate" ? "" : request, System.Text.Encoding.UTF8, "application/json")).Result;
                    Assert.True(response.IsSuccessStatusCode, request + ": " + response.Content.ReadAsStringAsync().Result);
                }
            }
            Assert.True(ProgramRunner.WaitFor(() => File.Exists(Path.Combine(db.Folder, "Tables", "Clients", "version.txt")), 60000), "table not sliced");

            var serializer = new XmlSerializer();
            string versions = serializer.Serialize(new InvokeArgs { ["#Table:Clients"] = "" });
            Func<string, string[]> Regions = device =>
            {
                string file = Path.Combine(db.Folder, device + ".zip");
                using (var storage = new Alnotor.DataStorage { Url = url + "DataStorage.asmx" })
                using (var web = new WebClient())
                    web.DownloadFile(url + storage.BeginGetTablesZip(versions, serializer.Serialize(new DeviceInfo { DeviceId = device })), file);
                using (var zip = ZipFile.OpenRead(file))
                {
                    Assert.Equal("env_Clients.db", zip.Entries.Single().Name);
                    zip.Entries[0].ExtractToFile(file + ".db");
                }
                using (var table = new SQLiteTableFile(file + ".db", SQLiteFile.OpenType.ReadOnly, new DocumentTableInfo { Name = "Clients" }))
                using (var data = new SQLiteTableQueryDataBuilder("Clients", table).MakeQuery(null, null, new DocumentQuery(), 100))
                    return Enumerable.Range(0, data.RowCount).Select(i => (string)data.GetRow(i).First(v => v.FieldName == "region").Value).OrderBy(r => r).ToArray();
            };
            Assert.Equal(new[] { "South" }, Regions("South"));
            Assert.Equal(new[] { "North", "South" }, Regions("West"));
        }

        [Fact] // As ServerAdmin's MainWindow applies a database's settings: stop, save (log level, request log), start
        public void ServerAdminStopsAndStartsOneDatabasesServers()
        {
            int saved = MainServerSettings.Current.HttpPort;
            MainServerSettings.Current.HttpPort = _server.Port;
            System.Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, Path.GetDirectoryName(_server.ServerDir));
            try
            {
                var manager = new LocalServerManager(false);
                manager.UpdateMainServiceStatus();
                Assert.True(manager.MainServiceStarted);

                var db = _server.Db2;
                var node = new ServerAppTreeNode(db);
                node.DataConfig.Config.LogLevel = Log.LogType.Debug;
                node.DataConfig.Config.LoggerDebugSettings.LoggerDebugType = LoggerDebugSettings.DebugType.Custom;
                node.DataConfig.Config.LoggerDebugSettings.FilterExclude.Add(new LoggerFilterSettings { FilterType = LoggerFilterType.ApiAction, RegEx = "^CheckConnection$" });
                Func<string> docs = () =>
                {
                    using (var web = new WebClient())
                    {
                        web.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("viewer:pw"));
                        return web.DownloadString("http://127.0.0.1:" + db.GetSettings().ServerSettings.DataService.Port + "/ZalvaVik/api/v1/Docs");
                    }
                };
                for (int restart = 0; restart < 5; restart++)   // each restart is followed by an OData request, which the restarted server answers
                {
                    Assert.True(ProgramRunner.WaitFor(() => manager.GetDataServerStatus(db).IsAllowStop, 60000));
                    docs();
                    manager.StopDataService(db);
                    Assert.True(ProgramRunner.WaitFor(() => manager.GetDataServerStatus(db).IsAllowStart, 30000));
                    node.SettingsChanged = true;
                    node.SaveSettings();
                    manager.StartDataService(db);
                    Assert.True(ProgramRunner.WaitFor(() => manager.GetDataServerStatus(db).IsGreenStatus, 60000));
                    Assert.Contains("\"value\":", docs());
                }
                var list = (AppInstanceInfoList)AppsManager.LoadObjectFromString(_server.Call("GetServerAppInstanceInfos"));
                using (var storage = new Alnotor.DataStorage { Url = list.Single(i => i.Id == db.Id).DataServerUrl })
                    storage.GetAuthorization(null);
                string log = File.ReadAllText(Path.Combine(db.Folders.MainLogFolder, "dataserver.log"));
                Assert.Contains("/ZalvaVik/DataStorage.asmx 127.0.0.1 GetAuthorization 200", log);
                Assert.DoesNotContain("CheckConnection", log);   // the manager's status checks

                Assert.True(ProgramRunner.WaitFor(() => manager.GetPrintServerStatus(db).IsAllowStop, 60000));
                manager.StopPrintService(db);
                Assert.True(ProgramRunner.WaitFor(() => manager.GetPrintServerStatus(db).IsRedStatus, 30000));
                manager.StartPrintService(db);
                Assert.True(ProgramRunner.WaitFor(() => manager.GetPrintServerStatus(db).IsGreenStatus, 60000));
            }
            finally
            {
                File.Delete(Path.Combine(FolderInfo.GetPlatformDataServiceDir(), _server.Db2.AppId + ".config.xml"));
                System.Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, null);
                MainServerSettings.Current.HttpPort = saved;
            }
        }

        [Fact]
        public void VersionIsTheServerProgramsAndPingAnswers()
        {
            string exe = Path.Combine(_server.ServerDir, "Alnotor.ZalvaVik.Server.exe");
            Assert.Equal(FileVersionInfo.GetVersionInfo(exe).ProductVersion, _server.Call("GetVersion"));
            Assert.Null(_server.Call("Ping"));
        }

        [Fact]
        public void ProxyPassesZalvaVikRequestsToTheDatabasesDataServer()
        {
            Assert.True(WaitStatus("GetDataServerStatus", _server.Db1, WebServerStatus.StatusCode.ConnectionAvailable));
            using (var web = new WebClient())
            {
                string url = "http://127.0.0.1:" + _server.Port + "/zalvavik/" + _server.Db1.Id;
                Assert.Equal("hello from the data server", web.DownloadString(url + "/www/hello.txt"));
                Assert.Contains("CheckConnection", web.DownloadString(url + "/DataStorage.asmx?wsdl"));
                var refused = Assert.Throws<WebException>(() => web.DownloadString(url + "/api/v1/Docs"));   // the data server's 401, for the client to send its credentials
                Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
                var missing = Assert.Throws<WebException>(() => web.DownloadString("http://127.0.0.1:" + _server.Port + "/zalvavik/no-such-id/www/hello.txt"));
                Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
            }
        }

        [Fact]
        public void StatusOfAnUnknownDatabaseTellsWhy()
        {
            var status = _server.Status("GetDataServerStatus", "no-such-id");
            Assert.Contains("no-such-id", status.ErrDescription);
            Assert.False(status.IsAllowStop);
            Assert.Throws<System.Web.Services.Protocols.SoapException>(() =>
                ManagerService.CreateManagerService("http://127.0.0.1:" + _server.Port).StartDataServer("no-such-id"));
        }
    }
}
