using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Alnotor.Warehouse.Plugins;
using Alnotor.Warehouse.Plugins.APIExtender;
using Xunit;

namespace Alnotor.Tests.DataServer
{
    /// <summary>The data server program on a database folder made for the run, on 127.0.0.1.</summary>
    public class DataServerFixture : IDisposable
    {
        readonly Process _server;
        public readonly string Folder = ProgramRunner.TempDir();
        public readonly string Root;

        public DataServerFixture()
        {
            File.WriteAllText(Path.Combine(Folder, "users.json"),
                "{\"Users\":[{\"Id\":\"u1\",\"Name\":\"admin\",\"Password\":\"secret\",\"GroupName\":\"Admins\"}," +
                "{\"Id\":\"u2\",\"Name\":\"viewer\",\"Password\":\"pw\",\"GroupName\":\"Viewers\"}," +
                "{\"Id\":\"u3\",\"Name\":\"super\",\"Password\":\"sp\",\"GroupName\":\"Supers\"}]," +
                "\"Groups\":[{\"Id\":\"g1\",\"Name\":\"Admins\",\"Role\":\"Administrators\"},{\"Id\":\"g2\",\"Name\":\"Viewers\",\"Role\":\"HttpFullUser\"}," +
                "{\"Id\":\"g3\",\"Name\":\"Supers\",\"Role\":\"SuperVisors\"}]}");
            File.WriteAllText(Path.Combine(Folder, "environment.json"),
                "{\"Tables\":[{\"Name\":\"Clients\",\"Uni\":\"clients\",\"IsSQLTable\":true}]," +
                "\"DocumentTypes\":[{\"Uni\":\"order\",\"Name\":\"Order\"}]," +
                "\"Operations\":[{\"Uni\":\"greet\",\"Name\":\"Greet\",\"ServerHosted\":true,\"Shared\":true,\"Parameters\":[{\"FieldName\":\"name\"}]," +
                "\"Returns\":[{\"FieldName\":\"text\",\"ValueTemplate\":\"'Hello, ' + name\"}]}],\"Warehouses\":[{\"Id\":\"w1\",\"Name\":\"Main\"}]}");
            // This assembly's NotesApiPlugin is a plug-in of the database
            Directory.CreateDirectory(Path.Combine(Folder, "Plugins"));
            File.Copy(typeof(NotesApiPlugin).Assembly.Location, Path.Combine(Folder, "Plugins", "Notes.dll"));
            int port = 18000 + new Random().Next(1000);
            Root = "http://127.0.0.1:" + port + "/api/v1/";
            string exe = Path.Combine(ProgramRunner.Dir, "Alnotor.DataServer.exe");
            _server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + Folder + "\" " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = ProgramRunner.Dir
            });
            var started = _server.StandardOutput.ReadLineAsync();
            Assert.True(started.Wait(60000) && started.Result != null && started.Result.StartsWith("Serving"), "data server did not start");
        }

        public (HttpStatusCode Code, string Body) Send(string user, HttpMethod method, string path, string json = null)
        {
            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(method, Root + path);
                if (user != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user)));
                if (method != HttpMethod.Get)
                    request.Content = new StringContent(json ?? "", Encoding.UTF8, "application/json");
                var response = client.SendAsync(request).Result;
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
            }
        }

        public void Dispose()
        {
            _server.Kill();
            _server.WaitForExit(10000);
        }
    }

    /// <summary>The data server's API over HTTP: each answer is computed from the database folder.</summary>
    public class DataServerHttpTests : IClassFixture<DataServerFixture>
    {
        const string Admin = "admin:secret", Viewer = "viewer:pw", Super = "super:sp";
        readonly DataServerFixture _server;

        public DataServerHttpTests(DataServerFixture server)
        {
            _server = server;
        }

        string Ok(string user, HttpMethod method, string path, string json = null)
        {
            var r = _server.Send(user, method, path, json);
            Assert.True((int)r.Code < 300, method + " " + path + ": " + r.Code + " " + r.Body);
            return r.Body;
        }

        [Fact] // A shared server operation computes its returns from the parameters; without them it fails
        public void Operation_is_invoked()
        {
            Assert.Contains("Hello, Ann", Ok(Admin, HttpMethod.Post, "Operations/greet", "{\"name\":\"Ann\"}"));
            Assert.Equal(HttpStatusCode.BadRequest, _server.Send(Admin, HttpMethod.Post, "Operations/greet", "{}").Code);
        }

        [Fact] // The model holds the database's document types and tables
        public void Metadata_and_document_types_come_from_the_database()
        {
            string metadata = Ok(null, HttpMethod.Get, "$metadata");
            Assert.Contains("EntitySet Name=\"Docs/order\"", metadata);
            Assert.Contains("EntitySet Name=\"Tables/clients\"", metadata);
            Assert.Contains("\"uni\":\"order\"", Ok(Super, HttpMethod.Get, "DocTypes"));
        }

        [Fact]
        public void Base_info_gives_the_configuration_version()
        {
            Assert.Contains("\"configurationVersion\":", Ok(Admin, HttpMethod.Get, "BaseInfo"));
        }

        [Fact] // Create, read by type, change, add lines and a table, delete
        public void Documents_are_created_read_changed_and_deleted()
        {
            Ok(Viewer, HttpMethod.Put, "Docs('d1')", "{\"id\":\"d1\",\"name\":\"Order 1\",\"documentTypeName\":\"Order\",\"qty\":5}");
            Assert.Contains("\"qty\":5", Ok(Viewer, HttpMethod.Get, "Docs/order('d1')"));
            Ok(Viewer, new HttpMethod("PATCH"), "Docs('d1')", "{\"name\":\"Order X\"}");
            Ok(Viewer, HttpMethod.Post, "Docs('d1')/DeclaredItems", "{\"uid\":\"i1\",\"product\":\"p1\"}");
            Ok(Viewer, HttpMethod.Put, "Docs('d1')/Tables", "{\"name\":\"T1\"}");
            Ok(Viewer, HttpMethod.Post, "Docs('d1')/EndUpdate");
            string stored = File.ReadAllText(Path.Combine(_server.Folder, "Documents", "d1.json"));
            Assert.Contains("Order X", stored);
            Assert.Contains("\"i1\"", stored);
            Assert.Contains("\"T1\"", stored);
            Assert.Contains("Order X", Ok(Viewer, HttpMethod.Get, "Docs/order?$top=1"));
            Ok(Viewer, HttpMethod.Delete, "Docs('d1')");
            Assert.False(File.Exists(Path.Combine(_server.Folder, "Documents", "d1.json")));
        }

        [Fact]
        public void Documents_are_blocked_and_unblocked()
        {
            Ok(Viewer, HttpMethod.Put, "Docs('d5')", "{\"id\":\"d5\",\"name\":\"B\"}");
            Ok(Viewer, HttpMethod.Post, "Docs('d5')/Block", "{\"timeout\":100}");
            Ok(Viewer, HttpMethod.Post, "Docs('d5')/Unblock");
        }

        [Fact] // No licence for the document's device, so an exchange read (exchtype, connectiontoken) gets it trimmed as demo
        public void Documents_of_an_unlicensed_device_are_trimmed_to_three_lines()
        {
            Ok(Viewer, HttpMethod.Put, "Docs('d6')", "{\"id\":\"d6\",\"name\":\"D6\",\"deviceId\":\"dev-6\"}");
            for (int i = 1; i <= 5; i++)
                Ok(Viewer, HttpMethod.Post, "Docs('d6')/DeclaredItems", "{\"uid\":\"line" + i + "\",\"product\":\"p1\"}");
            Ok(Viewer, HttpMethod.Post, "Docs('d6')/EndUpdate");
            Assert.Contains("line5", Ok(Viewer, HttpMethod.Get, "Docs('d6')?$expand=DeclaredItems"));

            using (var client = new HttpClient())
            {
                var request = new HttpRequestMessage(HttpMethod.Get, _server.Root + "Docs('d6')?$expand=DeclaredItems");
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Viewer)));
                request.Headers.Add("exchtype", "1C");
                request.Headers.Add("connectiontoken", "2026-01-01");
                string served = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
                Assert.Contains("line3", served);
                Assert.DoesNotContain("line4", served);
                Assert.Contains("\"LicenseStatus\":\"Demo\"", served);
            }
            string stored = File.ReadAllText(Path.Combine(_server.Folder, "Documents", "d6.json"));
            Assert.DoesNotContain("line4", stored);
            Assert.Contains("line5", string.Concat(Directory.GetFiles(Path.Combine(_server.Folder, "Backup"), "*before_trimming*").Select(File.ReadAllText)));
        }

        [Fact] // Products by batch and by column schema (a barcode column fills the packing's barcodes), the product schema
        public void Products_are_uploaded()
        {
            Ok(Super, HttpMethod.Post, "Products", "{\"id\":\"p1\",\"name\":\"Pen\",\"packings\":[{\"id\":\"pc\",\"name\":\"pc\",\"unitsQuantity\":1,\"barcodes\":[\"123\"]}]}");
            Ok(Super, HttpMethod.Post, "Products/EndUpdate");
            Assert.Contains("\"123\"", Ok(Super, HttpMethod.Get, "Products('p1')"));
            Ok(Super, HttpMethod.Post, "Products/BeginUploadProducts",
                "{\"lschema\":[\"Product.Id\",\"Product.Name\",\"Packing.Id\",\"Packing.Name\",\"Packing.UnitsQuantity\",\"Packing.Barcode\"],\"rewriteProductsBook\":false,\"useFullTextSearch\":false}");
            Ok(Super, HttpMethod.Post, "Products/AddProductToUpload", "{\"values\":[\"p2\",\"Paper\",\"box\",\"Box\",\"10\",\"4600000000005\"]}");
            Ok(Super, HttpMethod.Post, "Products/EndUploadProducts");
            string paper = Ok(Super, HttpMethod.Get, "Products('p2')");
            Assert.Contains("\"basePackingId\":\"box\"", paper);
            Assert.Contains("\"barcodes\":[\"4600000000005\"]", paper);
            Assert.Contains("\"oDataKey\":\"ProductSchema\"", Ok(Super, HttpMethod.Get, "ProductSchema"));
        }

        [Fact] // Rows of a reference table; a new table definition
        public void Table_rows_and_definitions_are_changed()
        {
            Ok(Admin, HttpMethod.Post, "Tables/clients", "{\"uid\":\"r1\",\"code\":\"C1\"}");
            Ok(Admin, HttpMethod.Post, "Tables/clients", "{\"uid\":\"r2\",\"code\":\"C2\"}");
            Ok(Admin, HttpMethod.Post, "Tables/clients/EndUpdate");
            string filtered = Ok(Admin, HttpMethod.Get, "Tables/clients?$filter=code eq 'C2'");
            Assert.Contains("\"r2\"", filtered);
            Assert.DoesNotContain("\"r1\"", filtered);
            Ok(Admin, new HttpMethod("PATCH"), "Tables/clients('r1')", "{\"name\":\"First\"}");
            Ok(Admin, HttpMethod.Post, "Tables/clients/EndUpdate");
            string row = Ok(Admin, HttpMethod.Get, "Tables/clients('r1')");
            Assert.Contains("\"code\":\"C1\"", row);
            Assert.Contains("\"name\":\"First\"", row);
            Ok(Admin, HttpMethod.Delete, "Tables/clients('r1')");
            Assert.DoesNotContain("r1", Ok(Admin, HttpMethod.Get, "Tables/clients"));
            Ok(Admin, HttpMethod.Post, "TablesInfo", "{\"name\":\"Goods\",\"uni\":\"goods\"}");
            Assert.Contains("EntitySet Name=\"Tables/goods\"", Ok(null, HttpMethod.Get, "$metadata"));
        }

        [Fact]
        public void Warehouses_and_cells_are_stored()
        {
            Ok(Super, HttpMethod.Post, "Warehouses", "{\"id\":\"w2\",\"name\":\"Second\"}");
            Ok(Admin, HttpMethod.Post, "Cells", "{\"id\":\"c1\",\"warehouseId\":\"w2\",\"barcode\":\"C-1\"}");
            Ok(Admin, HttpMethod.Post, "Cells/EndUpdate", "{\"warehouseId\":\"w2\"}");
            Assert.Contains("\"barcode\":\"C-1\"", Ok(Admin, HttpMethod.Get, "Cells"));
            Assert.Contains("C-1", File.ReadAllText(Path.Combine(_server.Folder, "environment.json")));
        }

        [Fact] // Users, and the principals: a new user of a group gets in, others get 401
        public void Users_join_groups_and_roles_are_checked()
        {
            Ok(Admin, HttpMethod.Post, "Users", "{\"id\":\"u9\",\"name\":\"bob\",\"password\":\"b\",\"groupName\":\"Viewers\"}");
            Assert.Contains("\"bob\"", Ok(Admin, HttpMethod.Get, "UserGroups('g2')/Users"));
            Ok("bob:b", HttpMethod.Get, "Docs");
            Assert.Equal(HttpStatusCode.Unauthorized, _server.Send("bob:wrong", HttpMethod.Get, "Docs").Code);
            Assert.Equal(HttpStatusCode.Unauthorized, _server.Send(Viewer, HttpMethod.Get, "Users").Code);
            Assert.Equal(HttpStatusCode.Unauthorized, _server.Send(null, HttpMethod.Get, "Docs").Code);
        }

        [Fact] // A patched device is persisted
        public void Devices_are_registered_and_patched()
        {
            Ok(Admin, HttpMethod.Post, "Devices", "{\"deviceId\":\"dev1\",\"name\":\"Term 1\"}");
            Ok(Admin, new HttpMethod("PATCH"), "Devices('dev1')", "{\"name\":\"Term One\"}");
            Assert.Contains("Term One", File.ReadAllText(Path.Combine(_server.Folder, "devices.json")));
        }

        [Fact]
        public void Plugin_groups_are_served()
        {
            Assert.Contains("\"notes\"", Ok(Admin, HttpMethod.Get, "Plugins"));
            Ok(Admin, HttpMethod.Post, "Plugins/notes", "{\"id\":\"n1\",\"text\":\"hi\",\"author\":\"" + Guid.Empty + "\",\"tags@odata.type\":\"#Collection(String)\",\"tags\":[\"a\",\"b\"]}");
            string note = Ok(Admin, HttpMethod.Get, "Plugins/notes('n1')");
            Assert.Contains("\"hi\"", note);
            Assert.Contains(Guid.Empty.ToString(), note);
            Assert.Contains("[\"a\",\"b\"]", note.Replace(" ", "").Replace("\r", "").Replace("\n", ""));
        }

        [Fact]
        public void Licences_messages_and_settings_are_listed()
        {
            Ok(Super, HttpMethod.Get, "Licenses");
            Ok(Admin, HttpMethod.Post, "Messages", "{\"text\":\"Hello\"}");
            Assert.Contains("\"Hello\"", Ok(Admin, HttpMethod.Get, "Messages"));
            Ok(Super, HttpMethod.Get, "CustomSettings");
        }
    }

    /// <summary>A plug-in that adds the group "notes" to the API (Plugins/notes).</summary>
    public class NotesApiPlugin : IApiExtenderPlugin
    {
        public IEnumerable<IApiGroup> ApiGroup { get; } = new IApiGroup[] { new Notes() };

        public class Note
        {
            public string Id { get; set; }
            public string Text { get; set; }
            public Guid Author { get; set; }
            public List<string> Tags { get; set; } = new List<string>();
        }

        class Notes : IApiGroup
        {
            readonly Dictionary<string, Note> _notes = new Dictionary<string, Note>();
            public string Id => "notes";
            public IEnumerable<object> GetList() => _notes.Values;
            public object Get(string id) => _notes.TryGetValue(id, out var note) ? note : null;
            public object Post(object entity) => _notes[((Note)entity).Id] = (Note)entity;
            public object Put(string id, object entity) => _notes[id] = (Note)entity;
            public void Delete(string id) => _notes.Remove(id);
            public object CreateNewEntity() => new Note();
            public string GetEntityIdFieldName() => "Id";
        }
    }
}
