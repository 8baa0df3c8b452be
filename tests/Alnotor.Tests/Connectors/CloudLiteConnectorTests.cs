using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnotor.Connectivity.CloudLite;
using Alnotor.Connectivity.CloudLite.Models;
using Alnotor.Connectivity.Security;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Tests.Misc;
using Alnotor.Warehouse;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnotor.Tests.Connectors
{
    /// <summary>The Internet exchange connector of a database, started by the data server's plug-in manager, against the relay stand-in.</summary>
    public class CloudLiteConnectorTests
    {
        // A database folder whose connectors.json starts the connector on the relay; its data server on port 8700 of localhost.
        static string CreateDatabase(string air)
        {
            string dir = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(dir, "environment.json"),
                "{\"Version\":3,\"Tables\":[{\"Name\":\"Clients\"}],\"DocumentTypes\":[{\"Uni\":\"order\",\"Name\":\"Order\"}]}");
            var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings() };
            settings.ServerSettings.DataService.Enabled = true;
            settings.ServerSettings.DataService.Port = 8700;
            AppInstanceSettings.SaveSettings(settings, dir, false);
            AppsManager.SaveObjectToFile(new AppDescription(), Path.Combine(dir, AppDescription.FILE_NAME));
            File.WriteAllText(Path.Combine(dir, "connectors.json"), "[{\"Type\":\"" + typeof(CloudLiteConnector).FullName +
                "\",\"Properties\":{\"ConnectionUrl\":\"" + air + "\",\"Enabled\":\"true\"}}]");
            return dir;
        }

        static object Invoke(object connector, string method, params object[] args)
        {
            var invokeArgs = new InvokeArgs();
            for (int i = 0; i < args.Length; i += 2)
                invokeArgs[(string)args[i]] = args[i + 1];
            var result = (InvokeResult)((CloudLiteConnector)connector).InvokeMethod(method, new object[] { invokeArgs });
            Assert.Null(result.Results["Error"]);
            return result.Result;
        }

        // The data server opens the database as the server manager has it do (the connector registers it with the relay),
        // then a device registers through the host scripts' calls.
        // Returns the device's relay client (with the common key) and the server's public key.
        static CloudService OpenWithDevice(string air, string dir, out string serverPublic)
        {
            new ZalvaVik.DataService.DataStorage().InitializeService(new AppInstance { Name = "Shop", Folder = dir }.Serialize());
            var connector = BaseRuntimeContext.Current.PluginManager.Connectors.Single();
            Assert.True(connector.Initialized);
            string settingsFile = Path.Combine(dir, "CloudLite.json");
            Assert.True(ProgramRunner.WaitFor(() => File.Exists(settingsFile) && JObject.Parse(File.ReadAllText(settingsFile))["Token"]?.Type == JTokenType.String));
            Assert.DoesNotContain("PRIVATE", File.ReadAllText(settingsFile));

            string check = (string)Invoke(connector, "ПроверитьСоединение");
            string token = check.Split('@')[0];
            serverPublic = check.Substring(token.Length + 1);
            Assert.Contains("BEGIN PUBLIC KEY", serverPublic);

            string deviceKey = SecurityHelper.ECCGenKey(256);
            var device = new CloudService { AirUrl = air, Token = token, PrivateKey = deviceKey };
            device.RegisterNewClient(new Connectivity.CloudLite.Models.DeviceInfo { DeviceId = "dev1" });
            device.SendPublicKey("dev1", new KeyInfo { PublicKey = SecurityHelper.ExportPublic(deviceKey), SessionKey = "session" }, serverPublic);
            Assert.Contains("dev1@", (string)Invoke(connector, "СписокУстройство", "SessionKey", ""));
            Assert.Equal(true, Invoke(connector, "ЗарегистрироватьУстройство", "DeviceId", "dev1"));
            Assert.NotNull(DeviceStorage.Devices.FindByDeviceId("dev1"));
            device.CommonKey = device.GetToDeviceCommonKey("dev1", serverPublic);
            Assert.Contains("PRIVATE", device.CommonKey);
            return device;
        }

        static List<string> Received(CloudService device, string deviceId, string serverPublic, string name)
        {
            string folder = ProgramRunner.TempDir();
            device.GetToDeviceContentFile(deviceId, name, serverPublic, folder, new List<string>());
            return Directory.GetFiles(folder).ToList();
        }

        [Fact] // Register and ping, device registration calls, configuration, products, tables and books to all devices
        public void Database_registers_and_publishes_its_data_to_registered_devices()
        {
            using (var relay = new StubServer("CloudRelay"))
            {
                string air = "http://127.0.0.1:" + relay.Port;
                string dir = CreateDatabase(air);
                // settings brought from another PC, whose keys this one cannot decrypt, are set aside
                File.WriteAllText(Path.Combine(dir, "CloudLite.json"), "{\"DataBaseID\":\"other\",\"ServerToken\":\"AAAA\"}");
                string serverPublic;
                var device = OpenWithDevice(air, dir, out serverPublic);
                var connector = BaseRuntimeContext.Current.PluginManager.Connectors.Single();
                try
                {
                    var context = BaseRuntimeContext.Current;
                    context.ProductsExchange.BeginUpload("", true, false, false, false);
                    context.ProductsExchange.Upload("", new ProductCollection { new Product { Id = "p1", Name = "Milk" } });
                    context.ProductsExchange.EndUpload("", true, false);
                    context.TablesManager.BeginUpload("Clients", true, false, false, false);
                    var row = new Row();
                    row.SetField("Name", "Client 1");
                    context.TablesManager.Upload("Clients", new RowCollection { row });
                    context.TablesManager.EndUpload("Clients", true, false);
                    Directory.CreateDirectory(Path.Combine(dir, "Labels"));
                    File.WriteAllText(Path.Combine(dir, "Labels", "label1.lbl"), "label");
                    File.WriteAllText(PathConfiguration.PalletsBookPath, "<PalletsBook />");
                    File.WriteAllText(PathConfiguration.CashRegistersBookPath, "<CashRegistersBook />");
                    File.WriteAllText(PathConfiguration.CellsBookPath, "<CellsBook />");

                    var expected = new[] { "cashRegistersBook.zip.sym", "cellsBook.zip.sym", "env.zip.sym", "labels.zip.sym", "palletsBook.zip.sym", "product.zip.sym" };
                    List<string> shared = null;
                    Assert.True(ProgramRunner.WaitFor(() => expected.All((shared = device.GetToDeviceContentList("SHARE").Select(f => f.FileName).ToList()).Contains)
                        && shared.Any(n => n.StartsWith("tables.") && n.Contains(".base.")), 40000), string.Join(",", shared));

                    // a zip goes as it is: the device unpacks its entries
                    Assert.Equal(new[] { "AppDescription.xml", "environment.json" }, Received(device, "SHARE", serverPublic, "env.zip.sym").Select(Path.GetFileName).OrderBy(n => n));
                    Assert.Contains("Client 1", File.ReadAllText(Received(device, "SHARE", serverPublic, shared.First(n => n.StartsWith("tables."))).Single()));
                    Assert.Contains("Milk", File.ReadAllText(Received(device, "SHARE", serverPublic, "product.zip.sym").Single()));
                }
                finally
                {
                    connector.Deinitialize();
                }
            }
        }

        [Fact] // A saved document to its device, a licence added through the data server to its device, a device's document imported,
               // deleted documents and unregistering, the database's connection barcodes
        public void Documents_and_licences_go_both_ways_with_the_device()
        {
            using (var relay = new StubServer("CloudRelay"))
            {
                string air = "http://127.0.0.1:" + relay.Port;
                string dir = CreateDatabase(air);
                string serverPublic;
                var device = OpenWithDevice(air, dir, out serverPublic);
                var connector = BaseRuntimeContext.Current.PluginManager.Connectors.Single();
                try
                {
                    StorageManager.Instance.DocumentStorage.SetDocumentsInternal(new[] {
                        new Document { Id = "d1", Name = "Order 1", DocumentTypeName = "Order", Appointment = "dev1" } }, false, null);
                    string licence = "<License><Device Id=\"dev1\" /></License>";
                    new ZalvaVik.DataService.DataStorage().AddLicense("license_dev1.xml", System.Text.Encoding.UTF8.GetBytes(licence));
                    Assert.True(ProgramRunner.WaitFor(() => device.GetToDeviceContentList("dev1").Count(f => f.FileName == "Order_d1.zip.enc" || f.FileName == "license_dev1.zip.enc") == 2));
                    var sent = (Document)new XmlSerializer().DeserializeFile(Received(device, "dev1", serverPublic, "Order_d1.zip.enc").Single());
                    Assert.Equal("Order 1", sent.Name);
                    Assert.True(DocumentStorage.Documents.FindById("d1").InProcess);
                    Assert.Equal(licence, File.ReadAllText(Received(device, "dev1", serverPublic, "license_dev1.zip.enc").Single()));

                    string outgoing = ProgramRunner.TempDir();
                    var done = new Document { Id = "d2", Name = "Order 2", DocumentTypeName = "Order", UserId = "u1" };
                    done.States.Add(new DocumentState { UserId = "u1" });
                    done.States.Add(new DocumentState());
                    new XmlSerializer().Serialize(done, Path.Combine(outgoing, "Order_d2.xml"));
                    File.WriteAllText(Path.Combine(outgoing, "license_from_dev1.xml"), "<License />");
                    device.PostFromDeviceContentFolder("dev1", outgoing, serverPublic);
                    Assert.True(ProgramRunner.WaitFor(() => DocumentStorage.Documents.FindById("d2") != null));
                    var imported = DocumentStorage.Documents.FindById("d2");
                    Assert.Equal("dev1", imported.DeviceId);
                    Assert.Equal(new[] { "u1" }, imported.States.Select(s => s.UserId));
                    Assert.True(File.Exists(Path.Combine(Main.AppInstance.Folders.LicenseFolder, "license_from_dev1.xml")));

                    var deleted = (RowCollection)Invoke(connector, "ПолучитьАрхДокументы");
                    Assert.Equal("dev1", deleted.Single().GetField("deviceId"));
                    Assert.Equal(true, Invoke(connector, "ВосстановитьДокументы", "FilesInfo", new[] { (Guid)deleted.Single().GetField("id") }));

                    var barcode = Main.AppInstance.ConnectionBarcode; // as BaseInfo gives them
                    var converted = MSConnectionString.Parse(barcode.GetQRConnectionString(true));
                    Assert.Equal(air, converted.GateUrl);
                    Assert.Equal(64, converted.GateConnectionId.Length);
                    Assert.Contains("?tempuid=", barcode.GetAllConnectionStrings().Last());

                    Assert.Equal(true, Invoke(connector, "УдалитьУстройство", "DeviceId", "dev1"));
                    Assert.Null(DeviceStorage.Devices.FindByDeviceId("dev1"));
                }
                finally
                {
                    connector.Deinitialize();
                }
            }
        }

        [Fact] // The crypto helpers: each side's key agreement opens what the other encrypted
        public void Files_encrypted_for_a_device_open_with_its_key_only()
        {
            string server = SecurityHelper.ECCGenKey(256), device = SecurityHelper.ECCGenKey(256), stranger = SecurityHelper.ECCGenKey(256);
            string dir = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "secret");
            SecurityHelper.EncryptFile(Path.Combine(dir, "a.txt"), Path.Combine(dir, "a.enc"),
                SecurityHelper.ECCAgreementFromText(SecurityHelper.ExportPublic(device), server));
            SecurityHelper.DecryptFile(Path.Combine(dir, "a.enc"), Path.Combine(dir, "b.txt"),
                SecurityHelper.ECCAgreementFromText(SecurityHelper.ExportPublic(server), device));
            Assert.Equal("secret", File.ReadAllText(Path.Combine(dir, "b.txt")));
            Assert.NotEqual(SecurityHelper.ECCAgreementFromText(SecurityHelper.ExportPublic(server), device),
                SecurityHelper.ECCAgreementFromText(SecurityHelper.ExportPublic(server), stranger));
        }
    }
}
