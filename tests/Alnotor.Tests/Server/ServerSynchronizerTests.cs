using System;
using System.IO;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Alnotor.ZalvaVik;
using Alnotor.ZalvaVik.Synchronizers;
using Xunit;

namespace Alnotor.Tests.Server
{
    /// <summary>021's ServerSynchronizer against the data server that 020 starts for a server-mode database.</summary>
    public class ServerSynchronizerTests : IClassFixture<ServerManagerFixture>
    {
        readonly ServerManagerFixture _server;

        public ServerSynchronizerTests(ServerManagerFixture server)
        {
            _server = server;
        }

        [Fact] // Pushes a device document and a licence to the server, pulls the database into a device folder
        public void DeviceFolderPushesToAndPullsFromTheDataServer()
        {
            var db = _server.Db1;
            Assert.True(ProgramRunner.WaitFor(() => _server.Status("GetDataServerStatus", db.Id).Code == WebServerStatus.StatusCode.ConnectionAvailable, 60000));
            string root = Path.GetFullPath(Path.Combine(db.Folder, "..", ".."));
            File.WriteAllText(Path.Combine(db.Folder, "products.json"), "[{\"Id\":\"p1\",\"Name\":\"Nut M6\"}]");
            System.Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(root, "platform"));
            try
            {
                var sync = new Synchronizer { DownloadFolder = Path.Combine(root, "fromDevice") };
                AppInstance app = sync.SelectApp(db.Id);
                StorageConnector sc = sync.Connector;
                string device = Path.Combine(root, "device");
                Directory.CreateDirectory(device);

                Assert.Null(ServerSynchronizer.GetUploaderDoc(sc, app, device, sync)); // no exchange package from the device yet
                string package = Path.Combine(sync.DownloadFolder, "Documents", db.Id);
                Directory.CreateDirectory(package);
                var exchange = new Alnotor.Warehouse.Compact.ExchangeInfo { AppId = db.Id, Device = new DeviceInfo { DeviceId = "dev1", UserId = "u1" } };
                File.WriteAllText(Path.Combine(package, "ExchangeInfo.xml"), sc.ToXml(exchange));
                IServerUploader uploader = ServerSynchronizer.GetUploaderDoc(sc, app, device, sync);
                string docFile = Path.Combine(root, "d1.xml");
                File.WriteAllText(docFile, sc.ToXml(new Document { Id = "d1", Name = "Counted on dev1", DocumentTypeName = "First order" }));
                Assert.True(uploader.SendDocument(docFile));
                string licence = "<License><Device Id=\"dev1\" /></License>";
                Assert.True(uploader.AddLicense("dev1.lic", licence));
                Assert.Equal(licence, File.ReadAllText(Path.Combine(app.Folders.LicenseFolder, "dev1.lic")));

                string userId;
                Directory.Delete(device, true); // a first download makes its folder
                AppInstanceInfo info = ServerSynchronizer.Download(sc, app, device, sync, out userId);
                Assert.Equal("u1", userId);
                Assert.Equal(db.Id, info.Id);
                Assert.Equal("localhost:" + MainServerSettings.Current.Port, info.MSServerAddress); // this machine's main server
                Assert.Contains("First order", File.ReadAllText(Path.Combine(device, "Alnotor.Warehouse.Environment.xml")));
                Assert.Equal(licence, File.ReadAllText(Path.Combine(device, "dev1.lic")));
                Assert.Contains("Nut M6", File.ReadAllText(Path.Combine(device, "products.json")));
                Assert.Contains("Counted on dev1", File.ReadAllText(Path.Combine(device, "d1.xml")));
                Assert.True(File.Exists(Path.Combine(device, "Alnotor.Warehouse.PalletsBook.xml")));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);
            }
        }
    }
}
