using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Licensing;
using Alnotor.Licensing.LM;
using Alnotor.Warehouse;
using Environment = System.Environment;
using Xunit;

namespace Alnotor.Tests.LM
{
    /// <summary>
    /// 037: the licence manager on a database made for the run (platform folder and docked device set by
    /// ALNOTOR_PLATFORM_DIR and RAPI_DEVICE). Licence files are refused unless signed by the vendor.
    /// </summary>
    public class LicenseManagerTests : IDisposable
    {
        const string DeviceCode = "ABCD-1234-EF";
        readonly string _root = ProgramRunner.TempDir();
        readonly Dictionary<string, string> _env = new Dictionary<string, string>();
        readonly string _instId, _dbFolder;

        public LicenseManagerTests()
        {
            SetEnv(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(_root, "platform"));
            SetEnv("RAPI_DEVICE", Path.Combine(_root, "device"));
            Directory.CreateDirectory(Path.Combine(_root, "device"));
            using (var device = new System.Devices.RemoteDeviceManager().Devices.FirstConnectedDevice)
            using (var key = device.DeviceRegistryLocalMachine.CreateSubKey("SOFTWARE\\Apps\\Alnotor ZalvaVik"))
                key.SetValue("DeviceId", DeviceCode);

            var inst = new AppInstance { Name = "Shop", AppId = "RetailFull", AppName = "Retail Full", Folder = Path.Combine(_root, "db") };
            inst.SaveSettings(new AppInstanceSettings { Mode = AppInstanceMode.Direct });
            new AppsManager().AddInstance(inst);
            _instId = inst.Id;
            _dbFolder = inst.Folder;
            var devices = new DeviceInfoCollection { new DeviceInfo { DeviceId = DeviceCode, Licensed = true }, new DeviceInfo { DeviceId = "STORE-ONLY" } };
            new XmlSerializer().Serialize(devices, DevicesPath);
            File.WriteAllText(Path.Combine(FolderInfo.GetPlatformLicenseDir(), "unsigned.xml"), LicenseXml("FILE-0001"));
        }

        void SetEnv(string name, string value)
        {
            _env[name] = Environment.GetEnvironmentVariable(name);
            Environment.SetEnvironmentVariable(name, value);
        }

        public void Dispose()
        {
            foreach (var kv in _env)
                Environment.SetEnvironmentVariable(kv.Key, kv.Value);
        }

        // No fields of the library's types: the regasm stand-in loads this assembly's public classes.
        AppInstance Inst => new AppsManager().FindById(_instId);
        string DevicesPath => Path.Combine(Inst.Folders.MainDataFolder, StorageConnector.DEVICES_FILE_NAME);

        static string LicenseXml(string deviceId) =>
            "<License Uid=\"u-" + deviceId + "\" Date=\"2026-01-01\" Application=\"RetailFull\"><App Id=\"RetailFull\" Name=\"Retail Full\" />" +
            "<Device Id=\"" + deviceId + "\" EndDate=\"2099-01-01\"><Field Name=\"rfidEnabled\" Value=\"true\" /></Device></License>";

        static Type ProgramType => typeof(MainForm).Assembly.GetType("Alnotor.Licensing.LM.Program");

        static object Call(Type type, object target, string method, params object[] args) =>
            type.GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

        static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

        static bool Pump(Func<bool> condition, int timeoutMs = 30000)
        {
            var sw = Stopwatch.StartNew();
            while (!condition() && sw.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void StartsOnTheDatabaseGivenByIdReadsTheDockedDeviceAndUploadsLicences()
        {
            string exe = Path.Combine(ProgramRunner.Dir, "Alnotor.LicenseManager.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" /id " + _instId + " /nowizard") { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            foreach (var kv in _env)
                psi.EnvironmentVariables[kv.Key] = Environment.GetEnvironmentVariable(kv.Key);
            using (var p = Process.Start(psi))
            {
                // Started on the database, read the docked device's code and uploaded the licences: the device has no verified licence.
                bool uploaded = ProgramRunner.WaitFor(() => { try { return !((DeviceInfoCollection)new XmlSerializer().DeserializeFile(DevicesPath)).FindByDeviceId(DeviceCode).Licensed; } catch (XmlException) { return false; } }); // the program may be writing the file
                bool running = !p.HasExited;
                if (running) p.Kill();
                p.WaitForExit();
                Assert.True(uploaded && running, p.StandardError.ReadToEnd() + p.StandardOutput.ReadToEnd());
            }
        }

        [Fact]
        public void ListsDeviceLicencesShowsTheDeviceCodeAndExportsAndCopiesThem()
        {
            ProgramType.GetProperty("CurrentInstance").SetValue(null, Inst);
            using (var form = new MainForm())
            {
                form.Show();
                Call(typeof(MainForm), form, "OnActivated", EventArgs.Empty); // no window manager under Xvfb activates it
                Assert.True(Pump(() => !Field<bool>(form, "dataNotFilled") && Field<DataGridView>(form, "simpleGridView").Rows.Count > 0));
                var grid = Field<DataGridView>(form, "simpleGridView");
                var rows = grid.Rows.Cast<DataGridViewRow>().Select(r => (LicensingView)r.DataBoundItem).ToList();
                Assert.Equal(new[] { "ABCD-1234-EF", "FILE-0001", "STORE-ONLY" }, rows.Select(r => r.DeviceId).OrderBy(x => x));
                var fromFile = rows.Single(r => r.DeviceId == "FILE-0001");
                Assert.True(fromFile.Broken && !fromFile.Licensed, fromFile.DetailStatusString);
                Assert.True(Pump(() => Field<TextBox>(form, "deviceCodeTextBox").Text == DeviceCode));

                string csv = Path.Combine(_root, "licences.csv");
                Call(typeof(MainForm), form, "WriteToCsv", csv, grid);
                string[] lines = File.ReadAllLines(csv);
                Assert.Equal(4, lines.Length);
                Assert.Contains("\"Device code\"", lines[0]);
                Assert.Contains(lines, l => l.Contains("\"STORE-ONLY\""));

                Call(typeof(MainForm), form, "copyToBufferButton_Click", form, EventArgs.Empty);
                Assert.True(Pump(() => Clipboard.GetText() == DeviceCode, 5000));
                form.Close();
            }
        }

        [Fact]
        public void LicenceFilesThatFailVerificationAreRefusedAndNotInstalled()
        {
            ProgramType.GetProperty("CurrentInstance").SetValue(null, Inst);
            Type fileManager = typeof(MainForm).Assembly.GetType("LicenseManagerProgram.FileManager");

            var signed = new XmlDocument { PreserveWhitespace = true };
            signed.LoadXml(LicenseXml(DeviceCode));
            using (var rsa = RSA.Create())
            {
                // signed, but not by the vendor
                var sx = new SignedXml(signed) { SigningKey = rsa };
                var reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                sx.AddReference(reference);
                sx.KeyInfo = new KeyInfo();
                sx.KeyInfo.AddClause(new RSAKeyValue(rsa));
                sx.ComputeSignature();
                signed.DocumentElement.AppendChild(sx.GetXml());
            }
            foreach (string content in new[] { LicenseXml(DeviceCode), signed.OuterXml, "<License><Device Id=\"" })
            {
                string file = Path.Combine(_root, Guid.NewGuid().ToString("N") + ".xml");
                File.WriteAllText(file, content);
                string message = (string)Call(fileManager, null, "AddNewLicense", null, file, "");
                Assert.Contains("is not a ZalvaVik license file", message);
            }
            Assert.False(Directory.Exists(Inst.Folders.LicenseFolder) && Directory.GetFiles(Inst.Folders.LicenseFolder).Any());
            Assert.True(LicenseManager.GetAllDevices(new[] { FolderInfo.GetPlatformLicenseDir() }, LicenseManager.DeviceType.None, true).Single().ParentLicense.BrokenFile);
            Assert.Empty(LicenseManager.GetAllDevices(new[] { FolderInfo.GetPlatformLicenseDir() }, LicenseManager.DeviceType.None, false));
            Assert.Throws<LicensingException>(() => LicenseManager.CheckLicense(new[] { FolderInfo.GetPlatformLicenseDir() }, "FILE-0001", Inst, "", ""));
        }

        [Fact]
        public void PicksADeviceWithoutLicenceAndOpensTheLicenceFolder()
        {
            var list = new List<LicenseManagerProgram.License> { new LicenseManagerProgram.License { terminalId = "T-1", isLicensed = false }, new LicenseManagerProgram.License { terminalId = "T-2", isLicensed = false } };
            using (var picker = new LicenseManagerProgram.terminalWithoutLicense(list))
            {
                picker.Show();
                Field<ListView>(picker, "terminalList").Items[1].Selected = true;
                picker.Close();
                Assert.Equal("T-2", picker.TerminalId);
            }

            // The folder opens in the file manager ("explorer.exe"): a stand-in on PATH records what it was given.
            string bin = Path.Combine(_root, "bin"), seen = Path.Combine(_root, "opened.txt");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "explorer.exe"), "#!/bin/sh\necho \"$@\" > '" + seen + "'\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "explorer.exe") + "\"").WaitForExit();
            SetEnv("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            MainForm.OpenPage(FolderInfo.GetPlatformLicenseDir());
            Assert.True(ProgramRunner.WaitFor(() => File.Exists(seen) && File.ReadAllText(seen).Contains(FolderInfo.GetPlatformLicenseDir())));
        }

        [Fact]
        public void OnlineLicenceRequestsAreRefusedByTheLicensingService()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string server = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../stubs/LicensingServer/bin/Debug/LicensingServer.exe"));
            var psi = new ProcessStartInfo("mono", "\"" + server + "\" " + port) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var p = Process.Start(psi))
            {
                p.StandardOutput.ReadLine();
                Type settings = typeof(AppInstance).Assembly.GetType("Alnotor.Licensing.LM.Properties.Settings");
                var defaults = (System.Configuration.ApplicationSettingsBase)settings.GetProperty("Default").GetValue(null);
                defaults["LicenseManager_licensing_LicenseService"] = "http://127.0.0.1:" + port + "/licensing/licensing.asmx";

                Type helper = typeof(MainForm).Assembly.GetType("Alnotor.Licensing.LM.LicenseHelper");
                string license = (string)Call(helper, null, "TryGetLicense", DeviceCode, "ACT-1", "7700000000", "a@b.c", "+100", "Ivan", "Ivanovich", "", "", null);
                Assert.Equal("", license);
                var error = (Exception)helper.GetField("LastTryGetLicenseException").GetValue(null);
                Assert.Contains("GetLicense refused for '" + DeviceCode + "'", error.Message);
                Assert.Equal("", (string)Call(helper, null, "TryGetExistedLicense", DeviceCode, "ZalvaVik"));
                Assert.Equal(false, Call(helper, null, "CheckOemLicenseCode", "ACT-1"));
                p.StandardInput.Close();
                p.WaitForExit(5000);
            }
        }
    }
}
