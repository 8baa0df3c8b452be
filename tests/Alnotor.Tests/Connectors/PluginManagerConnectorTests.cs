using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alnotor.Licensing;
using Alnotor.Warehouse;
using Xunit;
using Environment = Alnotor.Warehouse.Environment;

namespace Alnotor.Tests.Connectors
{
    /// <summary>A connector as the host sees one: settings, event handlers, table exchange.</summary>
    public class RecordingConnector : IConnectivityBase, IEventsProcessor, IConnectorExchanger
    {
        public static readonly List<string> Calls = new List<string>();
        public string Id { get; set; }
        public bool Enabled { get; set; }
        public bool Initialized { get; private set; }
        public string TableName { get; set; }
        public int Limit { get; set; }
        public void Initialize() { Initialized = true; Calls.Add("init " + Id + " " + TableName + " " + Limit); }
        public void Deinitialize() { Initialized = false; }
        public void CheckLicenseLimitations(List<LicenseExternalSystem> supportedSystems) { }

        [DocumentEventProcessor(DocumentType = "Order", EventType = EventType.AfterSaveDocumentOnServer)]
        public object DocumentAdded(DeviceInfo di, string documentTypeName, Document doc) { Calls.Add("saved " + doc.Id); return null; }

        [EventProcessor(EventType = EventType.EnvironmentUpdated)]
        public void EnvironmentUpdated(DeviceInfo di) { Calls.Add("environment"); }

        public void NeedExchangeBooks(InvokeArgs invokeArgs, InvokeResult invokeResult, DeviceInfo deviceInfo) { }

        public bool NeedExchangeTables(DocumentTableInfo tableInfo, DeviceInfo deviceInfo, string strClientVersion,
            ref List<string> forExchange, ref List<string> forExchangeSQL, bool fIsCheck)
        {
            if (tableInfo.Name != TableName) return false;
            forExchangeSQL.Add(deviceInfo.DeviceId + "*" + strClientVersion);
            return true;
        }
    }

    public class PluginManagerConnectorTests
    {
        [Fact] // 002: the database's configured connectors are created, set, initialised and receive the host's events
        public void Configured_connectors_are_started_and_get_events_and_table_exchange()
        {
            RecordingConnector.Calls.Clear();
            string dir = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(dir, "environment.json"),
                "{\"Tables\":[{\"Name\":\"Clients\",\"IsSQLTable\":true}],\"DocumentTypes\":[{\"Uni\":\"order\",\"Name\":\"Order\"}]}");
            File.WriteAllText(Path.Combine(dir, "connectors.json"), "[" +
                "{\"Type\":\"" + typeof(RecordingConnector).AssemblyQualifiedName + "\",\"Properties\":{\"Id\":\"on\",\"Enabled\":\"true\",\"TableName\":\"Clients\",\"Limit\":\"7\"}}," +
                "{\"Type\":\"" + typeof(RecordingConnector).FullName + "\",\"Properties\":{\"Id\":\"off\",\"Enabled\":\"false\"}}," +
                "{\"Type\":\"No.Such.Connector\"}]");
            StorageManager.Open(dir);
            var manager = BaseRuntimeContext.Current.PluginManager;
            Assert.Equal(new[] { "on", "off" }, manager.Connectors.Select(c => c.Id));
            Assert.Equal(new[] { "init on Clients 7" }, RecordingConnector.Calls);

            StorageManager.Instance.DocumentStorage.SetDocumentsInternal(new[] {
                new Document { Id = "d1", DocumentTypeName = "Order" }, new Document { Id = "d2", DocumentTypeName = "Other" } }, false, null);
            Environment.Persist(false);
            Assert.Equal(new[] { "init on Clients 7", "saved d1", "environment" }, RecordingConnector.Calls);

            var sql = new List<string>();
            var device = new DeviceInfo { DeviceId = "dev1" };
            Assert.True(manager.NeedExchangeTables(Environment.Instance.Tables.FindByName("Clients"), device, "3", new List<string>(), sql, false));
            Assert.Equal(new[] { "dev1*3" }, sql);
            manager.Connectors.First().Enabled = false;
            Assert.Null(manager.NeedExchangeTables(Environment.Instance.Tables.FindByName("Clients"), device, "3", new List<string>(), sql, false));
        }
    }
}
