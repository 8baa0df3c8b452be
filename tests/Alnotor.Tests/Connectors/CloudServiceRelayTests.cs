using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnotor.Connectivity.CloudLite;
using Alnotor.Connectivity.CloudLite.Models;
using Alnotor.Connectivity.CloudLite.Models.Request;
using Alnotor.Connectivity.Security;
using Alnotor.Tests.Misc;
using Xunit;

namespace Alnotor.Tests.Connectors
{
    public class CloudServiceRelayTests
    {
        [Fact] // At the relay client: register, ping, a device's content sent in parts, read back by the device with its key; a bad token is refused
        public void Server_registers_and_device_content_goes_encrypted_in_parts()
        {
            using (var relay = new StubServer("CloudRelay"))
            {
                string air = "http://127.0.0.1:" + relay.Port;
                var server = new CloudService { AirUrl = air, PrivateKey = SecurityHelper.ECCGenKey(256) };
                var info = server.RegisterServer(new ServerRegInfo("machine_db1", null, null, new AppInfo { AppId = "A", DatabaseId = "db1" }));
                server.Token = info.ClientToken;
                server.ServerToken = info.ServerToken;
                string version;
                int delay;
                Assert.True(server.Ping(out version, out delay));

                string devicePrivate = SecurityHelper.ECCGenKey(256);
                string folder = ProgramRunner.TempDir();
                string text = string.Concat(Enumerable.Range(0, 200).Select(i => Guid.NewGuid() + "\n"));
                File.WriteAllText(Path.Combine(folder, "doc.xml"), text);
                server.PostToDeviceContentFile("dev1", folder, SecurityHelper.ExportPublic(devicePrivate), "doc1", null, 1000);
                Assert.Equal(new[] { "doc1.zip.enc" }, server.GetToDeviceContentList("dev1").Select(f => f.FileName));

                var device = new CloudService { AirUrl = air, Token = info.ClientToken, PrivateKey = devicePrivate };
                string received = ProgramRunner.TempDir();
                device.GetToDeviceContentFile("dev1", "doc1.zip.enc", SecurityHelper.ExportPublic(server.PrivateKey), received, new List<string>());
                Assert.Equal(text, File.ReadAllText(Path.Combine(received, "doc.xml")));

                var stranger = new CloudService { AirUrl = air, Token = "bad" };
                Assert.Throws<UnauthorizedAccessException>(() => stranger.Ping(out version, out delay));
            }
        }
    }
}
