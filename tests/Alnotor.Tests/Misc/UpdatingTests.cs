using System;
using System.IO;
using Alnotor.Infrastructure.Forms;
using Alnotor.Requirements.GUI;
using Xunit;

namespace Alnotor.Tests.Misc
{
    /// <summary>031: version descriptions from the update server stand-in, declined updates, the info-bar command; 031/038 resources.</summary>
    public class UpdatingTests
    {
        [Fact]
        public void VersionDescriptionComesFromTheUpdateServer()
        {
            string folder = ProgramRunner.TempDir();
            Directory.CreateDirectory(Path.Combine(folder, "ZalvaVik"));
            File.WriteAllText(Path.Combine(folder, "ZalvaVik", "version.json"),
                "{\"ProductName\":\"ZalvaVik\",\"Version\":\"5.2.1.7\",\"FilePath\":\"ZalvaVik 5.2.msi\",\"Description\":\"Fixed:\\r\\nprinting\"}");
            using (var server = new StubServer("UpdateServer", "\"" + folder + "\""))
            {
                var requestor = new UpdateRequestor { ServerUrl = "http://127.0.0.1:" + server.Port + "/" };
                var offered = requestor.GetVersionDescription("ZalvaVik", false);
                Assert.Equal(new Version(5, 2, 1, 7), offered.Version);
                Assert.Equal("Fixed:\r\nprinting", offered.Description);
                Assert.Equal("http://127.0.0.1:" + server.Port + "/ZalvaVik/ZalvaVik 5.2.msi", offered.FilePath);

                Assert.Null(requestor.GetVersionDescription("Unknown", true));
                Assert.Null(new UpdateRequestor { ServerUrl = "http://127.0.0.1:1/" }.GetVersionDescription("ZalvaVik", true));
            }
        }

        [Fact]
        public void DeclinedInstanceUpdateIsNotOfferedAgain()
        {
            string id = Guid.NewGuid().ToString();
            Assert.False(UpdateRequestor.Instance.IsAppInstanceUpdateDisabled(id, "2.0.0.0"));
            UpdateRequestor.Instance.DisableAppInstanceUpdate(id, "2.0.0.0");
            Assert.True(UpdateRequestor.Instance.IsAppInstanceUpdateDisabled(id, "2.0.0.0"));
            Assert.False(UpdateRequestor.Instance.IsAppInstanceUpdateDisabled(id, "2.0.0.1"));
        }

        [Fact]
        public void DisabledCommandDoesNotRun()
        {
            int runs = 0, changes = 0;
            var command = new Command(arg => runs++);
            command.CanExecuteChanged += (s, e) => changes++;
            command.Execute(null);
            command.Disable();
            Assert.False(command.CanExecute(null));
            command.Execute(null);
            command.Enable();
            command.Execute(null);
            Assert.Equal(2, runs);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void ResourceDesignersFindTheirTexts()
        {
            Assert.Equal("Подробнее об обновлении", Alnotor.Updating.Properties.Resources.Подробнее_об_обновлении);
            Assert.Equal("Вам доступна версия платформы ", ZalvaVikUpdater.Properties.Resources.Вам_доступна_версия_платформы_);
            Assert.Equal("Обновления ZalvaVik опубликованы на рабочем столе...", ZalvaVikUpdater.Multilang.MultiLang._AVPHeA_49);
        }
    }
}
