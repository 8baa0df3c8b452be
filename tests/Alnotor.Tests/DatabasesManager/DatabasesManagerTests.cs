using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Alnotor.Common.AppSettings;
using Alnotor.Connectivity.CloudLite;
using Alnotor.Infrastructure;
using Alnotor.Infrastructure.Forms;
using Alnotor.LK;
using Alnotor.Tests.Misc;
using Alnotor.Warehouse;
using Environment = System.Environment;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Alnotor.Tests.DatabasesManager
{
    /// <summary>019 databases manager below its windows (instance model, templates, command line, account,
    /// weekend check, device upload) and 031's platform update offer, on a platform folder made for each test.</summary>
    public class DatabasesManagerTests : IDisposable
    {
        const string AppId = "7E1C0A55-0000-4000-8000-000000000019";
        readonly string _root = ProgramRunner.TempDir();
        readonly AppsManager _manager = new AppsManager();

        public DatabasesManagerTests()
        {
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(_root, "platform"));
            _manager.GetAppInstances(true);
        }

        public void Dispose() => Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);

        /// <summary>A .mstmpl: AppDescription.xml, a data file and, if given, the new database's settings.xml.</summary>
        string Template(string version, AppInstanceSettings settings = null, string data = "goods v")
        {
            string src = Path.Combine(_root, "tmpl-src-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(src, "Tables"));
            new AppDescription { AppId = AppId, AppName = "Store", AppVersion = new Version(version), UpdateId = "store" }.SaveToFolder(src);
            File.WriteAllText(Path.Combine(src, "Tables", "goods.txt"), data + version);
            settings?.SaveSettings(Path.Combine(src, AppInstanceSettings.SETTINGS_FILE_NAME));
            Directory.CreateDirectory(_manager.GetTemplatesPath());
            string path = Path.Combine(_manager.GetTemplatesPath(), "store_" + version + ".mstmpl");
            ZipFile.CreateFromDirectory(src, path);
            return path;
        }

        AppInstance AddFromTemplate(AppDescriptionTemplateReference template, out AppInstanceSettings settings)
        {
            var instance = AppInstance.CreateFromTemplate(_manager, template, out settings);
            Assert.True(template.InstallByTemplate(instance, settings, p => { }, out var callbacks));
            _manager.AddInstance(instance);
            instance.SaveSettings(settings);
            callbacks.OnAfterInstall(instance, settings, false);
            return instance;
        }

        [Fact]
        public void DatabaseIsAddedFromATemplateWithItsSettings()
        {
            var template = new AppDescriptionTemplateReference(Template("1.0", new AppInstanceSettings { Mode = AppInstanceMode.Direct }));
            var progress = new List<int>();
            var instance = AppInstance.CreateFromTemplate(_manager, template, out var settings);
            Assert.True(template.InstallByTemplate(instance, settings, progress.Add, out var callbacks));
            _manager.AddInstance(instance);
            instance.SaveSettings(settings);
            callbacks.OnAfterInstall(instance, settings, false);

            var listed = new AppsManager().GetAppInstances(true).Single();
            Assert.Equal(("Store", AppId), (listed.Name, listed.AppId));
            Assert.Equal(AppInstanceMode.Direct, listed.GetSettings().Mode);
            Assert.Equal("goods v1.0", File.ReadAllText(Path.Combine(listed.Folder, "Tables", "goods.txt")));
            Assert.Equal(100, progress.Last());
            Assert.Contains("Store 1.0", File.ReadAllText(Path.Combine(listed.Folders.MainLogFolder, "install.log")));
            // a second database of the template gets a name of its own; a template without settings gives a local server
            var second = AppInstance.CreateFromTemplate(_manager, new AppDescriptionTemplateReference(Template("1.1")), out var secondSettings);
            Assert.Equal("Store (2)", second.Name);
            Assert.Equal(AppInstanceMode.Server, secondSettings.Mode);
        }

        [Fact]
        public void ExistingFolderIsAddedThroughTheTemplateOfItsVersion()
        {
            Template("1.0");
            string folder = Path.Combine(_root, "shop");
            Directory.CreateDirectory(Path.Combine(folder, "Tables"));
            new AppDescription { AppId = AppId, AppName = "Store", AppVersion = new Version("1.0") }.SaveToFolder(folder);
            File.WriteAllText(Path.Combine(folder, "Tables", "goods.txt"), "own data");

            // AddNewWindow.CheckTemplateRules / MainWindow.AttachBase: the template of the folder's app and version
            var descr = AppDescription.LoadFromFolder(folder);
            AppInstance.CheckRequirements(descr);
            var instance = new AppInstance { AppId = descr.AppId, Name = new DirectoryInfo(folder).Name, Folder = folder };
            var template = _manager.GetAppTemplateList().Single(t => t.AppDescription.AppId == instance.AppId && t.AppDescription.AppVersion == descr.AppVersion);
            Assert.True(AppInstance.InstallByFolder(instance, AppInstanceSettings.CreateNewForLocalDB(descr), template));
            instance.SaveSettings(AppInstanceSettings.CreateNewForLocalDB(descr));
            _manager.AddInstance(instance);

            Assert.Equal("shop", _manager.FindById(instance.Id).Name);
            Assert.Equal("own data", File.ReadAllText(Path.Combine(folder, "Tables", "goods.txt")));
            Assert.Throws<InvalidOperationException>(() => _manager.AddInstance(instance));

            // the template refuses a folder that holds another application's database
            string other = Path.Combine(_root, "other");
            new AppDescription { AppId = "another", AppName = "Other" }.SaveToFolder(Directory.CreateDirectory(other).FullName);
            Assert.False(AppInstance.InstallByFolder(new AppInstance { Folder = other }, null, template));
            Assert.Throws<NotSupportedException>(() => AppInstance.CheckRequirements(new AppDescription { MinPlatformVersion = new Version(999, 0) }));
        }

        [Fact]
        public void DatabaseIsUpdatedFromATemplateWithABackupAfterTheWeekendCheck()
        {
            var instance = AddFromTemplate(new AppDescriptionTemplateReference(Template("1.0", new AppInstanceSettings { Mode = AppInstanceMode.StandAlone })), out _);
            File.WriteAllText(Path.Combine(instance.Folder, "Tables", "goods.txt"), "edited");

            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
                var checker = new WeekEndChecker(WeekEndChecker.GetHolyDayResource(typeof(UpdateHelper), new DateTime(2026, 6, 1)));
                Assert.False(checker.CanUpdate(new DateTime(2026, 6, 10)));   // Russia Day, Friday June 12, is two days on
                Assert.True(checker.CanUpdate(new DateTime(2026, 6, 16)));
                Assert.False(checker.CanUpdate(new DateTime(2026, 6, 20)));   // Saturday
            }
            finally { CultureInfo.CurrentUICulture = culture; }

            var update = new AppDescriptionTemplateReference(Template("2.0"));
            Assert.Same(null, UpdateHelper.GetSameInstalledTemplate(AppId, "store", new Version(3, 0), _manager));
            Assert.Equal(update.TemplateFileName, UpdateHelper.GetSameInstalledTemplate(AppId, "store", new Version(2, 0), _manager).TemplateFileName);
            Assert.True(update.UpdateByTemplate(instance, true, true, null, out string log));

            Assert.Equal(new Version(2, 0), instance.GetAppDescription().AppVersion);
            Assert.Equal("goods v2.0", File.ReadAllText(Path.Combine(instance.Folder, "Tables", "goods.txt")));
            Assert.Equal(AppInstanceMode.StandAlone, instance.GetSettings().Mode);
            string backup = Directory.GetFiles(instance.Folders.MainBackupFolder).Single();
            Assert.Contains(backup, log);
            using (var zip = ZipFile.OpenRead(backup))
                Assert.Equal("edited", new StreamReader(zip.GetEntry("Tables/goods.txt").Open()).ReadToEnd());
        }

        [Fact]
        public void EditedLocalServerDatabaseIsSentToTheAccountAndDisconnectingKeepsItsFolder()
        {
            var instance = AddFromTemplate(new AppDescriptionTemplateReference(Template("1.0")), out var settings);
            string lk = LKConnectionSettings.AuthorizationFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lk)));
            string saved = File.Exists(lk) ? File.ReadAllText(lk) : null;
            using (var server = new StubServer("AccountApi"))
            {
                try
                {
                    LKConnectionSettings.SaveAlnotorUserInfoFile(new AlnotorUserInfo { UserCode = "u1", UserToken = "tok" });
                    // MainWindow.Edit_Click: the edited clone is saved, then its record goes to the account
                    var cloned = instance.Clone();
                    cloned.Name = "Main store";
                    settings.SetValue("Marking", "MS-X");
                    instance.SaveSettings(settings);
                    instance.Name = cloned.Name;
                    _manager.GetAppInstances(false).FindById(instance.Id).Name = cloned.Name;
                    _manager.SaveAppInstances();
                    string config = Path.Combine(_root, "common.config");
                    File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"LKAddress\" value=\"http://127.0.0.1:" + server.Port + "/api/LocalBases/\"/></appSettings></configuration>");
                    var service = new DatabasesManagementService(new LKApiOptions(new CommonConfig(config)));
                    service.CreateOrChangeDatabase(DatabaseManagementServiceHelper.FillDatabaseDTO(cloned)).Wait();

                    using (var client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "tok");
                        var record = (JObject)JArray.Parse(client.GetStringAsync("http://127.0.0.1:" + server.Port + "/api/LocalBases/info/").Result).Single();
                        Assert.Equal(instance.Id, (string)record["databaseId"]);
                        Assert.Equal("Main store", (string)record["databaseName"]);
                        Assert.Equal("MS-X", (string)record["marking"]);
                        Assert.Equal("u1", (string)record["clientId"]);
                        Assert.Equal(settings.GetDataServerAddress(), (string)record["urls"][0]);
                    }
                }
                finally
                {
                    LKConnectionSettings.DeleteAuthorizationFile();
                    if (saved != null) File.WriteAllText(lk, saved);
                }
            }
            Assert.Equal("Main store", new AppsManager().FindById(instance.Id).Name);

            // MainWindow.DeleteSelectedDB / DetachBaseById: off the list, the folder stays
            _manager.RemoveInstanceAsync(instance).Wait();
            Assert.Empty(new AppsManager().GetAppInstances(true));
            Assert.True(File.Exists(Path.Combine(instance.Folder, AppDescription.FILE_NAME)));
        }

        [Fact]
        public void PlatformUpdateIsOfferedOnlyAboveTheInstalledVersion()
        {
            var instance = AddFromTemplate(new AppDescriptionTemplateReference(Template("1.0")), out _);
            string folder = Path.Combine(_root, "updates");
            Directory.CreateDirectory(Path.Combine(folder, "ZalvaVik"));
            File.WriteAllText(Path.Combine(folder, "ZalvaVik", "version.json"), "{\"ProductName\":\"ZalvaVik\",\"Version\":\"999.0\",\"FilePath\":\"setup.exe\",\"Description\":\"new\"}");
            using (var server = new StubServer("UpdateServer", "\"" + folder + "\""))
            {
                string saved = UpdateRequestor.Instance.ServerUrl;
                UpdateRequestor.Instance.ServerUrl = "http://127.0.0.1:" + server.Port + "/";
                try
                {
                    // UpdatesInfoBarFactory.Create: the platform bar shows when the offered version is above the installed one
                    var platform = UpdateRequestor.Instance.GetPlatformUpdate(false);
                    Assert.True(platform.CanUpgrade);
                    Assert.EndsWith("/ZalvaVik/setup.exe", ((UpdateInfo)platform).UpdDescr.FilePath);
                    File.WriteAllText(Path.Combine(folder, "ZalvaVik", "version.json"), "{\"ProductName\":\"ZalvaVik\",\"Version\":\"" + PlatformComponents.GetMsiPlatformVersion(false) + "\",\"FilePath\":\"setup.exe\"}");
                    Assert.False(UpdateRequestor.Instance.GetPlatformUpdate(false).CanUpgrade);

                    // MainWindow.InstallInstanceUpdate: the installer of a database's app is run with its parameters
                    Assert.Equal(" -App " + (int)AppCode.MoblieFuul + " -id 7", UpdateHelper.CreateParams(new AppInstance { Id = "7", AppId = Apps.RetailBase.Id, Folder = instance.Folder }).Replace(" -silent", ""));
                }
                finally { UpdateRequestor.Instance.ServerUrl = saved; }
            }
        }

        [Fact]
        public void SignInFileChangeIsReported()
        {
            string lk = LKConnectionSettings.AuthorizationFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(lk)));
            string saved = File.Exists(lk) ? File.ReadAllText(lk) : null;
            int raised = 0;
            Action handler = () => Interlocked.Increment(ref raised);
            LKAuthorizationFileMonitor.AuthorizationFileChanged += handler;
            try
            {
                LKConnectionSettings.SaveAlnotorUserInfoFile(new AlnotorUserInfo { UserCode = "u2", UserToken = "t2" });
                Assert.True(ProgramRunner.WaitFor(() => raised > 0, 10000));
            }
            finally
            {
                LKAuthorizationFileMonitor.AuthorizationFileChanged -= handler;
                LKConnectionSettings.DeleteAuthorizationFile();
                if (saved != null) File.WriteAllText(lk, saved);
            }
        }

        [Fact]
        public void DatabaseIsUploadedToTheDeviceExchangeFolders()
        {
            var instance = AddFromTemplate(new AppDescriptionTemplateReference(Template("1.0")), out var settings);
            string exchange = Path.Combine(_root, "exchange");
            settings.ExchangeFolders.Add(new ExchangeFolderSettings { Folder = exchange });
            instance.SaveSettings(settings);
            var connector = new StorageConnector();
            connector.SelectCurrentApp(instance.Id);
            connector.UploadBase();
            Assert.Equal("goods v1.0", File.ReadAllText(Path.Combine(exchange, "goods.txt")));

            settings.ExchangeFolders.Clear();
            instance.SaveSettings(settings);
            connector.SelectCurrentApp(instance.Id);
            Assert.Throws<InvalidOperationException>(() => connector.UploadBase());
        }

        [Fact] // The launchers start the tools the build lays out in Infrastructure/ of the manager's install folder
        public void RelatedToolsStartFromTheInstallFolderWithTheDatabaseId()
        {
            Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../programs/Alnotor.DatabasesManager/bin/Debug")));
            try
            {
                var instance = AddFromTemplate(new AppDescriptionTemplateReference(Template("1.0", new AppInstanceSettings())), out _);
                Assert.False(PlatformComponents.RunWinClient(instance)); // not part of this code
                Assert.True(File.Exists(FolderInfo.GetPlatformServerAdminExe()));   // the Server Admin button's program
                Assert.True(PlatformComponents.RunXlsCsvUtility(instance));
                // the exchange utility opens the database: its settings are copied into the database's exchange folder
                Assert.True(ProgramRunner.WaitFor(() => File.Exists(Path.Combine(instance.Folder, "XlsCsv", "XlsCsvUtil.exe.config")), 60000));
                // its window stays open: the process whose command line names the database is closed
                string pid = Directory.GetDirectories("/proc").Select(Path.GetFileName).First(d => d.All(char.IsDigit)
                    && File.Exists("/proc/" + d + "/cmdline") && File.ReadAllText("/proc/" + d + "/cmdline").Contains("XlsCsvUtil.exe\0/id\0" + instance.Id));
                System.Diagnostics.Process.GetProcessById(int.Parse(pid)).Kill();
            }
            finally { Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, null); }
        }

        [Fact]
        public void SystemReportIsWrittenToTheManagerLog()
        {
            string log = FolderInfo.GetLogFilePath(FolderInfo.LevelType.Platform, FolderInfo.LogFunction.Manager, "", null);
            Alnotor.Infrastructure.Helpers.Config.SystemInfo.SaveSystemInfoFromSC(log, null);
            Assert.Contains("OS: " + Environment.OSVersion, File.ReadAllText(log));
            Assert.StartsWith(Path.Combine(_root, "platform"), log);
            Assert.NotEmpty(VersionNetFWFromRegistry.GetVersionFromRegistry());
        }

        [Fact] // The connection strings from the data server program on its own (api/v1 on 127.0.0.1, the database's users)
        public void ConnectionStringsComeFromTheDatabaseServer()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start(); int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings() };
            settings.ServerSettings.DataService.Port = (ushort)port;
            var instance = AddFromTemplate(new AppDescriptionTemplateReference(Template("1.0", settings)), out _);
            Assert.Equal("http://localhost:" + port, instance.ConnectionString);
            File.WriteAllText(Path.Combine(instance.Folder, "users.json"), "{\"Users\":[{\"Id\":\"u1\",\"Name\":\"admin\",\"Password\":\"secret\",\"GroupName\":\"A\"}],"
                + "\"Groups\":[{\"Id\":\"g1\",\"Name\":\"A\",\"Role\":\"Administrators\"}]}");
            var server = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + Path.Combine(ProgramRunner.Dir, "Alnotor.DataServer.exe") + "\" \"" + instance.Folder + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                Assert.StartsWith("Serving", server.StandardOutput.ReadLine());
                var display = new InstanceDisplay(instance);
                Assert.True(display.IsServer);
                Assert.Equal(instance.ConnectionBarcode.GetAllConnectionStrings(), display.ConnectionStrings);
                Assert.StartsWith(display.ConnectionString + "?id=", display.QRConnectionString);
            }
            finally { server.Kill(); server.WaitForExit(); }

            // a remote database: the main server and the database id on it, which StorageConnector also accepts
            var remote = AppInstance.CreateRemoteConnection(_manager, new Uri("http://srv:8080/db-7"), out var remoteSettings, true, true);
            _manager.AddInstance(remote);
            Assert.Equal(("db-7", "http://srv:8080/db-7"), (remoteSettings.ServerAppInstanceId, remote.ConnectionString));
            var connector = new StorageConnector();
            connector.SelectCurrentApp(remote.ConnectionString);
            Assert.Equal(remote.Id, connector.CurrentAppId);
        }

        [Fact]
        public void RemoteServersAndTheirDatabasesAreFoundThroughTheManagerService()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start(); int port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            string address = "http://127.0.0.1:" + port;
            var descr = Path.Combine(_root, "descr");
            new AppDescription { AppId = AppId, AppName = "Store", AppVersion = new Version(3, 1) }.SaveToFolder(Directory.CreateDirectory(descr).FullName);
            var results = new Dictionary<string, string>
            {
                { "Ping", "" },
                { "GetServerAppInstanceInfos", AppsManager.SaveObjectToString(new AppInstanceInfoList { new AppInstanceInfo { Id = "db-7", Name = "North", MSServerAddress = address } }) },
                { "GetServerAppDescriptionFileById", Convert.ToBase64String(File.ReadAllBytes(Path.Combine(descr, AppDescription.FILE_NAME))) },
            };
            // a loopback stand-in of the main server's ManagerService.asmx (SOAP 1.1)
            var server = new System.Net.HttpListener();
            server.Prefixes.Add(address + "/");
            server.Start();
            var requests = new List<string>();
            Task.Run(() =>
            {
                while (server.IsListening)
                {
                    var ctx = server.GetContext();
                    string request = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    requests.Add(ctx.Request.Url.AbsolutePath + " " + request);
                    string method = results.Keys.First(m => request.Contains("<" + m + " "));
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                        + method + "Response xmlns=\"http://warehouse.example/EasyWarehouse\"><" + method + "Result>" + System.Security.SecurityElement.Escape(results[method])
                        + "</" + method + "Result></" + method + "Response></soap:Body></soap:Envelope>");
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                // a database already connected to that server makes it a candidate of the network search
                var known = AppInstance.CreateRemoteConnection(_manager, new Uri(address + "/db-1"), out _, true, true);
                _manager.AddInstance(known);
                Assert.Contains(_manager.GetRemoteMSServers(), s => s.Address == address);
                var found = _manager.GetRemoteAppInstanceInfos(address).Single();
                Assert.Equal(("db-7", "North"), (found.Id, found.Name));

                var remote = AppInstance.CreateRemoteConnection(_manager, new Uri(address + "/" + found.Id), out var settings, true, true);
                AppInstance.TemplateProcessingForRemoteConnection(remote, settings, false);
                Assert.Equal((AppId, new Version(3, 1)), (remote.AppId, remote.GetAppDescription().AppVersion));
                Assert.Contains(requests, r => r.StartsWith("/ManagerService.asmx ") && r.Contains("<id>db-7</id>"));
            }
            finally { server.Close(); }
        }
    }
}
