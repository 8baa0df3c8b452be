using System;
using System.IO;
using System.Linq;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Xunit;

namespace Alnotor.Tests.Core
{
    /// <summary>The shared instance model: the instance list and each database's settings.xml under a platform folder made for the run
    /// (the folder is set for the process: tests run one at a time, as build.sh runs them).</summary>
    public class InstanceModelTests : IDisposable
    {
        readonly string _platform = ProgramRunner.TempDir();
        readonly string _previous = Environment.GetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE);

        public InstanceModelTests()
        {
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, _platform);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, _previous);
        }

        [Fact]
        public void InstancesAndSettingsSurviveSaveAndLoad()
        {
            var inst = new AppInstance { Name = "Shop", AppId = "RetailFull", AppName = "Retail Full", Folder = Path.Combine(_platform, "shop") };
            var settings = AppInstanceSettings.CreateNewForLocalDB(new AppDescription { ServerModeSupported = true, DefaultServerPort = 9100 });
            settings.ExchangeFolders.Add(new ExchangeFolderSettings { Folder = @"C:\exchange", MachineName = "PC1" });
            settings.SetValue("Marking", "on");
            inst.SaveSettings(settings);
            new AppsManager().AddInstance(inst);

            Assert.StartsWith(_platform, new AppsManager().GetAppInstancesListPath());
            AppInstance loaded = new AppsManager().FindById(inst.Id);
            Assert.Equal("Shop", loaded.Name);
            Assert.Equal(inst.Folder, loaded.Folder);
            Assert.Equal("Retail Full", loaded.App.Name);

            AppInstanceSettings s = loaded.GetSettings();
            Assert.True(s.LocalServerMode);
            Assert.True(s.ServerSettings.DataService.Port >= 9100);
            Assert.NotEqual(s.ServerSettings.DataService.Port, s.ServerSettings.PrintService.Port);
            Assert.Equal("PC1", s.ExchangeFolders.Single().MachineName);
            Assert.Equal("on", s.GetValue("marking"));
            Assert.Equal("http://localhost:" + s.ServerSettings.DataService.Port, s.GetDataServerAddress());
        }

        [Fact]
        public void RemovingAnInstanceKeepsItsFolderAndNamesStayUnique()
        {
            var manager = new AppsManager();
            var a = new AppInstance { Name = manager.GenerateUniqueAppInstanceName("Base"), Folder = Path.Combine(_platform, "a") };
            manager.AddInstance(a);
            var b = new AppInstance { Name = manager.GenerateUniqueAppInstanceName("Base"), Folder = Path.Combine(_platform, "b") };
            manager.AddInstance(b);
            Assert.Equal("Base (2)", b.Name);
            Assert.Throws<InvalidOperationException>(() => manager.AddInstance(a));

            a.SaveSettings(new AppInstanceSettings { Mode = AppInstanceMode.Direct });
            manager.RemoveInstanceAsync(a).Wait();

            Assert.Null(new AppsManager().FindById(a.Id));
            Assert.NotNull(new AppsManager().FindById(b.Id));
            Assert.True(File.Exists(Path.Combine(a.Folder, "settings.xml")));
            Assert.Equal(b.Id, new AppsManager().GetAppInstances(true).FindByFolder(Path.Combine(b.Folder, "Data"), true).Id);
        }

        [Fact]
        public void MonitorReportsAChangedInstanceListOnceAfterTheDelay()
        {
            var manager = new AppsManager();
            manager.SaveAppInstances();
            int calls = 0;
            string changed = null;
            using (var monitor = new AppsFilesMonitor(manager.GetAppInstancesListPath(), "settings.xml", 300))
            {
                monitor.SetOnChanged((file, type) => { changed = file; System.Threading.Interlocked.Increment(ref calls); });
                monitor.UpdateWatchers(manager.GetAppInstances(true));
                manager.AddInstance(new AppInstance { Name = "One", Folder = Path.Combine(_platform, "one") });
                manager.AddInstance(new AppInstance { Name = "Two", Folder = Path.Combine(_platform, "two") });
                Assert.True(ProgramRunner.WaitFor(() => calls > 0, 10000));
                System.Threading.Thread.Sleep(700);
            }
            Assert.Equal(1, calls);
            Assert.Equal(manager.GetAppInstancesListPath(), changed);
        }

        [Fact]
        public void MainServerSettingsUndoReturnsToTheSavedValues()
        {
            var s = MainServerSettings.LoadFrom(AppsManager.GetServerSettingsPath());
            s.HttpPort = 8181;
            s.Save();
            s.HttpPort = 9999;
            s.IsHttps = true;
            s.Undo();

            Assert.Equal(8181, s.Port);
            Assert.True(AppsManager.HasMainServerSettingsFile);
            Assert.Equal(8181, MainServerSettings.LoadFrom(AppsManager.GetServerSettingsPath()).HttpPort);
        }

        [Fact]
        public void SerializerRefusesUnknownTypesAndKeepsDerivedItems()
        {
            var ser = new XmlSerializer();
            Assert.Throws<SerializationTypeException>(() => ser.Deserialize("<Nothing type=\"No.Such.Type\" />"));

            var list = new AppInstanceInfoList { new AppInstanceInfo { Id = "1", AppMode = AppInstanceMode.RemoteServer, AppDescription = new AppDescription { AppVersion = new Version(1, 2) } } };
            var back = (AppInstanceInfoList)ser.Deserialize(AppsManager.SaveObjectToString(list));
            Assert.Equal(AppInstanceMode.RemoteServer, back.FindById("1").AppMode);
            Assert.Equal(new Version(1, 2), back[0].AppDescription.AppVersion);
        }
    }
}
