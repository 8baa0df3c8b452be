using System;
using System.Collections.Generic;
using System.IO;
using Alnotor.Mivanix.PassthroughDriver;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>
    /// 018: the host's part, as a host program drives the add-in (COM and the host are not here): it creates the
    /// driver, learns the property and method numbers by name, and moves a table of rows to the database
    /// (BeginAdd / SetRecord / EndAdd) and a finished document back (BeginReport / GetRecord). The driver proxies the
    /// third-party driver (stubs/PDX45Driver, loaded through stubs/kernel32) and emulates it because a handheld with
    /// the client is attached (the adb stand-in's device); rows go through 014's converter onto the database.
    /// </summary>
    public class PassthroughHostExample
    {
        readonly string _root = ProgramRunner.TempDir();

        [Fact]
        public void HostMovesRowsToTheDatabaseAndBack()
        {
            string db = Path.Combine(_root, "db"), data = Path.Combine(db, "Data");
            Directory.CreateDirectory(Path.Combine(_root, "platform"));
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            // the converter's template folder is DOSTUP\Templates\Upload, one folder name with a backslash here
            string templates = Path.Combine(db, "DOSTUP\\Templates", "Upload");
            Directory.CreateDirectory(templates);
            File.WriteAllText(Path.Combine(_root, "platform", "AppInstances.xml"),
                "<AppInstanceCollection type=\"Alnotor.Infrastructure.AppInstanceCollection\"><AppInstance><Id>db1</Id><Name>Shop</Name><Folder>" + db +
                "</Folder><AppId>RetailFull</AppId></AppInstance></AppInstanceCollection>");
            File.WriteAllText(Path.Combine(db, "settings.xml"), "<AppInstanceSettings type=\"Alnotor.Infrastructure.AppInstanceSettings\"><Mode>Local</Mode></AppInstanceSettings>");
            File.WriteAllText(Path.Combine(data, "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"scan\", \"Name\": \"СборШК\"}]}");
            File.WriteAllText(Path.Combine(data, "Documents", "d1.json"),
                "{\"Id\": \"d1\", \"Name\": \"Scan 1\", \"DocumentTypeName\": \"СборШК\", \"Finished\": true, \"CurrentItems\": " +
                "[{\"ProductId\": \"P1\", \"PackingId\": \"pcs\", \"Fields\": [{\"FieldName\": \"ProductBarcode\", \"Value\": \"4600000000011\"}, " +
                "{\"FieldName\": \"CurrentQuantity\", \"Value\": 4}, {\"FieldName\": \"ИмяТовара\", \"Value\": \"Milk\"}, " +
                "{\"FieldName\": \"Цена\", \"Value\": 55}, {\"FieldName\": \"Серия\", \"Value\": \"S1\"}]}]}");
            // the attached handheld with the client's folder (adb stand-in)
            string device = Path.Combine(_root, "device");
            Directory.CreateDirectory(Path.Combine(device, "fs", "sdcard", "ZalvaVikv3"));
            File.WriteAllText(Path.Combine(device, "device.properties"), "EXTERNAL_STORAGE=/sdcard\nro.build.version.sdk=29\n");
            // the driver's settings: the proxied driver and the database of the emulated mode
            string settingsFile = Path.Combine(Settings.AlnotorFolder, "Common", "DOSTUPSettings.xml");
            string savedSettings = File.Exists(settingsFile) ? File.ReadAllText(settingsFile) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));
            new Settings
            {
                FileName = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../stubs/PDX45Driver/bin/libpdx45.so")),
                AppId = "db1"
            }.Save(settingsFile);
            var env = new Dictionary<string, string> { ["ALNOTOR_PLATFORM_DIR"] = Path.Combine(_root, "platform"), ["ADB_DEVICE"] = device };
            var saved = new Dictionary<string, string>();
            foreach (var kv in env)
            {
                saved[kv.Key] = System.Environment.GetEnvironmentVariable(kv.Key);
                System.Environment.SetEnvironmentVariable(kv.Key, kv.Value);
            }
            try
            {
                var driver = new PassthroughDriver();
                driver.Init(new object());
                var props = new Dictionary<string, int>();
                var methods = new Dictionary<string, int>();
                int n = 0;
                driver.GetNProps(ref n);
                for (int i = 0; i < n; i++)
                {
                    string name = null;
                    driver.GetPropName(i, 0, ref name);
                    props[name] = i;
                }
                driver.GetNMethods(ref n);
                for (int i = 0; i < n; i++)
                {
                    string name = null;
                    driver.GetMethodName(i, 0, ref name);
                    methods[name] = i;
                }
                Action<string, object> set = (name, value) => driver.SetPropVal(props[name], ref value);
                Func<string, object> get = name => { object v = null; driver.GetPropVal(props[name], ref v); return v; };
                Func<string, object> call = name => { object ret = null; Array args = new object[0]; driver.CallAsFunc(methods[name], ref ret, ref args); return get("ResultCode"); };

                // host table -> database products; the database's documents -> host rows
                Func<object> upload = () =>
                {
                    set("FormNumber", 0);
                    Assert.Equal(0, call("BeginAdd"));
                    foreach (var row in new[] { new[] { "P1", "Milk", "pcs" }, new[] { "P2", "Bread", "pcs" } })
                    {
                        for (int j = 0; j < row.Length; j++)
                        {
                            set("ReportFieldIndex", j);
                            set("ReportField", row[j]);
                        }
                        call("SetRecord");
                    }
                    return call("EndAdd");
                };
                Action report = () =>
                {
                    Assert.Equal(0, call("BeginReport"));
                    int records = Convert.ToInt32(get("ReportRecordCount"));
                    var lines = new List<string>();
                    for (int r = 0; r < records; r++)
                    {
                        call("GetRecord");
                        var fields = new List<string>();
                        int count = Convert.ToInt32(get("ReportFieldCount"));
                        for (int f = 0; f < count; f++)
                        {
                            set("ReportFieldIndex", f);
                            fields.Add(Convert.ToString(get("ReportField")));
                        }
                        lines.Add(string.Join(";", fields));
                    }
                    Assert.Equal(new[] { "4600000000011;4;Milk;55;S1" }, lines);
                };

                // a report before any upload reads each field by its index (it read column 0 for every field)
                report();
                // without the product columns template the upload fails; the report after it still answers
                Assert.Equal(1, upload());
                Assert.Equal("System.InvalidOperationException: В состоянии прерывания", get("ResultDescription"));
                report();
                File.WriteAllText(Path.Combine(templates, "Номенклатура.csv"), "Product.Id;Product.Name;Packing.Id");
                Assert.Equal(0, upload());
                string products = File.ReadAllText(Path.Combine(data, "products.json"));
                Assert.Contains("\"Milk\"", products);
                Assert.Contains("\"Bread\"", products);
                report();
            }
            finally
            {
                foreach (var kv in saved)
                    System.Environment.SetEnvironmentVariable(kv.Key, kv.Value);
                if (savedSettings != null)
                    File.WriteAllText(settingsFile, savedSettings);
                else
                    File.Delete(settingsFile);
            }
        }
    }
}
