using System;
using System.IO;
using System.Linq;
using Alnotor.Common;
using Alnotor.Infrastructure;
using Alnotor.Tests.Server;
using Alnotor.ZalvaVik;
using Alnotor.ZalvaVik.ServerAdmin;
using Alnotor.ZalvaVik.ServerAdmin.ServerTree;
using Xunit;

namespace Alnotor.Tests.ServerAdmin
{
    /// <summary>003 Server Admin below its windows, on the platform folder of the server manager started by the fixture
    /// (as App.OnStartup: MainServerSettings.Current.Load()); the install folder (Server/DataService) is made here.</summary>
    public class ServerAdminTests : IClassFixture<ServerManagerFixture>, IDisposable
    {
        readonly ServerManagerFixture _server;
        readonly string _install = ProgramRunner.TempDir();

        public ServerAdminTests(ServerManagerFixture server)
        {
            _server = server;
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(server.Db1.Folder)), "platform"));
            Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, _install);
            Environment.SetEnvironmentVariable("NETFW_RULES_FILE", Path.Combine(_install, "firewall.txt"));
            Directory.CreateDirectory(FolderInfo.GetPlatformDataServiceDir());
            File.WriteAllText(Path.Combine(FolderInfo.GetPlatformDataServiceDir(), "Web.config"), "<configuration />");
            MainServerSettings.Current.Load();
            // the tree nodes' manager client is made once a process (App starts once): pointed at this fixture's main server
            ((LocalServerManager)typeof(ServerAppTreeNode).GetField("_srvManager", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).UpteWebServiceReference();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);
            Environment.SetEnvironmentVariable(FolderInfo.INSTALL_DIR_VARIABLE, null);
            Environment.SetEnvironmentVariable("NETFW_RULES_FILE", null);
            MainServerSettings.Current.Load();
        }

        AppInstance NewServerDatabase(ushort dataPort)
        {
            var inst = new AppInstance { Name = "Third", AppId = "Warehouse", Folder = Path.Combine(ProgramRunner.TempDir(), "Third") };
            var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings() };
            settings.ServerSettings.DataService.Port = dataPort;
            inst.SaveSettings(settings);
            return inst;
        }

        // MainWindow's tree (GetServerApps) and a node's status through WebServiceCheckConnectionHelper and the SOAP client
        [Fact]
        public void TreeListsTheServerDatabasesAndTheirStatusTurnsGreen()
        {
            var manager = new LocalServerManager(false);
            Assert.Equal(LocalServerStatus.NotInstalled, manager.WinServiceStatus);   // no service control manager under Mono
            manager.UpdateMainServiceStatus();
            Assert.True(manager.MainServiceStarted);

            var apps = manager.GetServerApps();
            Assert.Equal(new[] { "First", "Second" }, apps.Cast<AppInstance>().Select(a => a.Name).OrderBy(n => n));

            var node = new ServerAppTreeNode(apps.FindById(_server.Db1.Id));
            var poll = new WaitingPoll(TimeSpan.FromMilliseconds(500), () => { node.ForceServersStatusUpdate(); return node.DataServerStatus.IsGreenStatus; });
            Assert.False(poll.IsTimeout(TimeSpan.FromSeconds(60)), node.DataServerStatus.ErrDescription);
            Assert.Equal("http://localhost:" + _server.Db1.GetSettings().ServerSettings.DataService.Port, node.DataServerAddress);

            // 023's MakeArchiveSupportPage stops a local server database's servers through the client of its MSServerAddress, which is empty
            Assert.Null(_server.Db1.GetSettings().MSServerAddress);
            ManagerService.CreateManagerService(_server.Db1.GetSettings().MSServerAddress).Ping();
        }

        // MainServerEditor.OpenMainLog_Click opens the newest mainserver*.log of the platform's log folder
        [Fact]
        public void MainServerLogIsWhereTheAdminOpensIt()
        {
            _server.Call("Ping");
            Assert.NotEmpty(Directory.GetFiles(FolderInfo.GetPlatformLogsDir(), "mainserver*.log"));
        }

        // MainServerEditor's apply: the settings file, the main server's firewall rule, the SOAP client pointed at the new port
        [Fact]
        public void MainServerSettingsApplyOpensThePortAndRepointsTheClient()
        {
            var manager = new LocalServerManager(false);
            int free = new Random().Next(20000, 30000);
            try
            {
                MainServerSettings.Current.HttpPort = free;
                MainServerSettings.Current.Save();
                FirewallHelper.AllowForMainServer(MainServerSettings.Current.Port.ToString());
                manager.UpteWebServiceReference();

                Assert.Equal(free, MainServerSettings.LoadFrom(AppsManager.GetServerSettingsPath()).HttpPort);
                Assert.Contains("ZalvaVik_Main\t6\t" + free, File.ReadAllText(Path.Combine(_install, "firewall.txt")));
                manager.UpdateMainServiceStatus();
                Assert.False(manager.MainServiceStarted);
            }
            finally
            {
                MainServerSettings.Current.HttpPort = _server.Port;
                MainServerSettings.Current.Save();
            }
        }

        // AppInstanceEditor edits a port, the log level and a request-log filter; apply saves them, undo drops unsaved ones
        [Fact]
        public void DatabaseServerSettingsAreSavedAndUndone()
        {
            var inst = NewServerDatabase(9300);
            var node = new ServerAppTreeNode(inst);
            node.DataServerPort = 9400;
            node.DataConfig.Config.LogLevel = Log.LogType.Debug;
            node.DataConfig.Config.LoggerDebugSettings.FilterExclude.Add(new LoggerFilterSettings { FilterType = LoggerFilterType.ApiAction, RegEx = "^GetLicense" });
            node.SettingsChanged = true;
            node.SaveSettings();
            SettingsToFirewallRuleHelper.SyncRules(node.Instance, node.Settings);

            Assert.Equal(9400, new AppInstance { Folder = inst.Folder }.GetSettings().ServerSettings.DataService.Port);
            var saved = new AppInstanceDataServiceConfig(inst.AppId, inst.Folders.DataServicePath, FolderInfo.GetPlatformDataServiceDir()).Config;
            Assert.Equal(Log.LogType.Debug, saved.LogLevel);
            Assert.Equal("^GetLicense", saved.LoggerDebugSettings.FilterExclude.Single().RegEx);
            Assert.Contains("ZalvaVik_Data_Third_" + inst.Id + "\t6\t9400", File.ReadAllText(Path.Combine(_install, "firewall.txt")));

            node.DataConfig.Config.LogLevel = Log.LogType.Error;
            node.Undo();
            Assert.Equal(Log.LogType.Debug, node.DataConfig.Config.LogLevel);
            Assert.False(node.SettingsChanged);
        }

        // Bind the data server to the database folder (a copy of the installed one) and unbind it
        [Fact]
        public void DataServerIsBoundToTheDatabaseFolderAndUnbound()
        {
            var inst = NewServerDatabase(9301);
            Assert.Equal("main (from ZalvaVik installation)", new ServerAppTreeNode(inst).DataServicePlacement);

            inst.BindDataServiceToDBFolder();
            Assert.True(File.Exists(Path.Combine(inst.Folder, "DataService", "Web.config")));
            Assert.Equal("from ZalvaVik database folder", new ServerAppTreeNode(inst).DataServicePlacement);

            inst.UnbindDataServiceFromDBFolder();
            Assert.Equal(FolderInfo.GetPlatformDataServiceDir(), inst.Folders.DataServicePath);
        }
    }
}
