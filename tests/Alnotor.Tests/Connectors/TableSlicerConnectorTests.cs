using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Alnotor.Connectivity.TableSlicerConnector;
using Alnotor.Warehouse;
using Alnotor.Warehouse.SQLite;
using Xunit;
using Environment = Alnotor.Warehouse.Environment;

namespace Alnotor.Tests.Connectors
{
    public class TableSlicerConnectorTests
    {
        /// <summary>A database whose table Clients is sliced by its column region.</summary>
        static string MakeDatabase(string sliceExpression)
        {
            string dir = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(dir, "users.json"),
                "{\"Users\":[{\"Id\":\"u1\",\"Name\":\"admin\",\"Password\":\"secret\",\"GroupName\":\"Admins\"}]," +
                "\"Groups\":[{\"Id\":\"g1\",\"Name\":\"Admins\",\"Role\":\"Administrators\"}]}");
            File.WriteAllText(Path.Combine(dir, "environment.json"), "{\"Tables\":[{\"Name\":\"Clients\",\"Uni\":\"clients\",\"IsSQLTable\":true," +
                "\"Fields\":[{\"FieldName\":\"code\"},{\"FieldName\":\"region\"}]}]}");
            File.WriteAllText(Path.Combine(dir, "connectors.json"), "[{\"Type\":\"" + typeof(TableSlicerConnector).FullName + "\",\"Properties\":" +
                "{\"Id\":\"slicer\",\"Enabled\":\"true\",\"TableName\":\"Clients\",\"TableColumn\":\"region\",\"SliceExpression\":\"" + sliceExpression + "\"}}]");
            return dir;
        }

        static long Version(string file)
        {
            using (var table = new SQLiteTableFile(file, SQLiteFile.OpenType.ReadOnly, new DocumentTableInfo { Name = "Clients" }))
                return table.EnvironmentTable.Version;
        }

        static bool Sliced(string dir)
        {
            string versionFile = Path.Combine(dir, "Tables", "Clients", "version.txt");
            return File.Exists(versionFile) && File.ReadAllText(versionFile) == Version(Path.Combine(dir, "Tables", "env_Clients.db")).ToString();
        }

        static void Upload(params string[] regions)
        {
            var manager = BaseRuntimeContext.Current.TablesManager;
            manager.BeginUpload("Clients", true, false, false, false);
            var rows = new RowCollection();
            for (int i = 0; i < regions.Length; i++)
            {
                var row = new Row { Uid = "r" + i };
                row.SetField("region", regions[i]);
                rows.Add(row);
            }
            manager.Upload("Clients", rows);
            manager.EndUpload("Clients", true, false);
        }

        [Fact] // Rows uploaded to the data server over HTTP are sliced into one file per region, version.txt follows the table
        public void Uploaded_table_is_sliced_per_value()
        {
            string dir = MakeDatabase("Item.DeviceId");
            int port = 19000 + new Random().Next(1000);
            string root = "http://127.0.0.1:" + port + "/api/v1/";
            var server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramRunner.Dir, "Alnotor.DataServer.exe") + "\" \"" + dir + "\" " + port)
            { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = ProgramRunner.Dir });
            try
            {
                Assert.StartsWith("Serving", server.StandardOutput.ReadLine());
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("admin:secret")));
                    foreach (var request in new[] { "{\"uid\":\"r1\",\"code\":\"C1\",\"region\":\"North\"}", "{\"uid\":\"r2\",\"code\":\"C2\",\"region\":\"South\"}",
                        "{\"uid\":\"r3\",\"code\":\"C3\",\"region\":\"North\"}", "EndUpdate" })
                    {
                        bool end = request == "EndUpdate";
                        var response = client.PostAsync(root + (end ? "Tables/clients/EndUpdate" : "Tables/clients"),
                            new StringContent(end ? "" : request, Encoding.UTF8, "application/json")).Result;
                        Assert.True(response.IsSuccessStatusCode, request + ": " + response.Content.ReadAsStringAsync().Result);
                    }
                }
                Assert.True(ProgramRunner.WaitFor(() => Sliced(dir)), "table not sliced");
            }
            finally
            {
                server.Kill();
                server.WaitForExit(10000);
            }
            var info = new DocumentTableInfo { Name = "Clients" };
            string tables = Path.Combine(dir, "Tables", "Clients");
            Assert.Equal(new[] { "North", "South" }, Directory.GetDirectories(tables).Select(Path.GetFileName).OrderBy(n => n));
            using (var north = new SQLiteTableFile(Path.Combine(tables, "North", "env_Clients.db"), SQLiteFile.OpenType.ReadOnly, info))
            using (var data = new SQLiteTableQueryDataBuilder("Clients", north).MakeQuery(null, null, new DocumentQuery(), 100))
                Assert.Equal(new[] { "C1", "C3" }, Enumerable.Range(0, data.RowCount).Select(i => data.GetRow(i).First(v => v.FieldName == "code").Value));
        }

        [Fact] // A device gets the slice its SliceExpression names; a failing expression follows OnErrorBehaviour
        public void Device_gets_its_slice()
        {
            string dir = MakeDatabase("Item.DeviceId");
            StorageManager.Open(dir);
            var connector = BaseRuntimeContext.Current.PluginManager.Connectors.OfType<TableSlicerConnector>().Single();
            try
            {
                Upload("North", "South");
                Assert.True(ProgramRunner.WaitFor(() => Sliced(dir)), "table not sliced");
                Func<string, List<string>, bool?> Need = (version, list) => BaseRuntimeContext.Current.PluginManager.NeedExchangeTables(
                    Environment.Instance.Tables.FindByName("Clients"), new DeviceInfo { DeviceId = "North" }, version, new List<string>(), list, false);
                var sql = new List<string>();
                string north = Path.Combine(dir, "Tables", "Clients", "North", "env_Clients.db");
                Assert.True(true == Need("0", sql));
                Assert.Equal(new[] { north + "*" + Version(north) }, sql);
                Assert.True(true == Need(Version(north).ToString(), sql));
                Assert.Single(sql);

                connector.SliceExpression = "Item.DeviceId +";
                Assert.True(true == Need("0", sql));
                connector.OnErrorBehaviour = "FullTable";
                Assert.True(false == Need("0", sql));
                Assert.Single(sql);
                Assert.Equal(new[] { "Clients" }, BaseRuntimeContext.Current.TablesManager.GetSplitTableNames()); // asked for the devices' common folder
            }
            finally
            {
                connector.Deinitialize(); // the events are static: this database's connector stops here
            }
        }

        [Fact] // A disabled connector leaves uploads alone; enabled again it re-slices the changed table
        public void Disabled_connector_does_not_slice()
        {
            string dir = MakeDatabase("Item.DeviceId");
            StorageManager.Open(dir);
            var connector = BaseRuntimeContext.Current.PluginManager.Connectors.OfType<TableSlicerConnector>().Single();
            connector.Enabled = false;
            Upload("North");
            System.Threading.Thread.Sleep(1000);
            Assert.False(Directory.Exists(Path.Combine(dir, "Tables", "Clients")));
            connector.Enabled = true;
            Assert.True(ProgramRunner.WaitFor(() => Sliced(dir)), "table not sliced");
            connector.Deinitialize();
        }

        [Fact] // The settings grid edits the connector's settings, OnErrorBehaviour through the Panel assembly's converter and editor
        public void Settings_grid_edits_the_connector()
        {
            var r = ProgramRunner.Run(Path.Combine(ProgramRunner.Dir, "Alnotor.TableSlicerSettings.exe"), "TableColumn=region OnErrorBehaviour=fulltable /print");
            Assert.Equal(0, r.Code);
            Assert.Contains("TableColumn=region", r.Output);
            Assert.Contains("OnErrorBehaviour=FullTable (TableErrorEnumBehaviorConverter, TableErrorEnumBehaviorEditor)", r.Output);
        }
    }
}
