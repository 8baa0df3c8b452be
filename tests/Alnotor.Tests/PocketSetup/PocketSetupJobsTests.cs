using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Alnotor.Infrastructure;
using Alnotor.PocketSetup;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Win32;
using Xunit;

namespace Alnotor.Tests.PocketSetup
{
    /// <summary>
    /// The 033 installer as its user runs it: the window in a program folder of its own (TestHost copied there,
    /// as Application.StartupPath comes from the command line), the user's clicks, and every message box answered
    /// Yes/OK and written out. Docked terminal: RAPI_DEVICE folder; Android terminal: ADB_DEVICE folder.
    /// </summary>
    public class PocketSetupJobsTests
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        // ---- run inside TestHost (the installer's process) ----

        /// <summary>args: mode, path, then the user's actions: "addins", "switch" (to the advanced settings and back), "setup", "adb".</summary>
        public static int Drive(string[] args)
        {
            Log.Initialize(Path.Combine(Path.GetTempPath(), "Alnotor.PocketSetup.log"));
            var form = new MainFormAdb(args[1], (Mode)Enum.Parse(typeof(Mode), args[0]));
            T Get<T>(string name) => (T)typeof(MainFormAdb).GetField(name, Private).GetValue(form);
            var answer = new System.Windows.Forms.Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList())
                {
                    Console.WriteLine("DIALOG " + f.GetType().Name + ": " + (f.GetType().GetField("msgbox_text", Private)?.GetValue(f) ?? Texts(f)));
                    var buttons = (f.GetType().GetField("buttons", Private)?.GetValue(f) as Button[])?.Where(b => b != null).ToList();
                    var yes = buttons?.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes" || b.Text.Replace("&", "") == "OK");
                    if (yes != null)
                        yes.PerformClick();
                    else
                        f.DialogResult = DialogResult.OK;
                }
            };
            answer.Start();
            form.Shown += (s, e) => typeof(Form).GetMethod("OnActivated", Private).Invoke(form, new object[] { EventArgs.Empty });
            form.Show();
            Pump(() => Get<System.Windows.Forms.Timer>("timer1").Enabled, 30000);
            // A configuration from a data server arrives later: the list is disabled until then.
            Pump(() => Get<ComboBox>("chooseConfigComboBox").Enabled, 30000);
            // A mouse click reaches what lies on top at the spot in the window, if that is the control.
            void Click(string name) => (Hit(form, Get<Control>(name)) as Button)?.PerformClick();
            Console.WriteLine("REACHABLE " + string.Join(" ", new[] { "setupButton", "exitButton", "deviceCodeTextBox", "getDeviceCodeButton", "copyToBufferButton" }
                .Where(name => Hit(form, Get<Control>(name)) == Get<Control>(name))));
            foreach (string action in args.Skip(2))
            {
                if (action == "addins")
                    Click("addinsButton");
                else if (action == "switch")
                {
                    Click("advOpsButton");
                    string shown = Get<Panel>("advPropsPanel").Visible ? "advanced" : "basic";
                    Click("advOpsButton");
                    Console.WriteLine("SWITCH " + shown + " " + (Get<Panel>("simplePropsPanel").Visible ? "basic" : "advanced"));
                }
                else if (action == "setup")
                    Click("setupButton");
                else if (action == "adb")
                {
                    Pump(() => Get<Panel>("androidPanel").Visible, 20000);
                    Click("buttonInstallAdb");
                    Pump(() => !Get<Button>("buttonInstallAdb").Enabled, 5000);
                    Pump(() => Get<Button>("buttonInstallAdb").Enabled, 90000);
                    // Device polling goes on after the install.
                    Console.WriteLine("POLLING " + Pump(() => Get<System.Windows.Forms.Timer>("timer1").Enabled, 6000));
                }
                Pump(() => false, 1000);
            }
            Console.WriteLine("PRESET " + Get<ComboBox>("presetsBox").SelectedItem);
            Console.WriteLine("DOCS " + string.Join("|", Get<ComboBox>("whdocsBox").Items.Cast<object>()));
            Console.WriteLine("CONFIG " + Get<System.Windows.Forms.Label>("configAuthorLabel").Text + "/" + Get<System.Windows.Forms.Label>("configDescrLabel").Text);
            Console.WriteLine("CODE " + Get<TextBox>("deviceCodeTextBox").Text);
            answer.Stop();
            form.Dispose();
            return 0;
        }

        /// <summary>The topmost visible control at the centre of c, inside the form and every panel on the way; null outside the form.</summary>
        static Control Hit(Form form, Control c)
        {
            var screen = c.PointToScreen(new System.Drawing.Point(c.Width / 2, c.Height / 2));
            if (!form.ClientRectangle.Contains(form.PointToClient(screen)))
                return null;
            Control at = form;
            for (Control child; (child = at.GetChildAtPoint(at.PointToClient(screen), GetChildAtPointSkip.Invisible)) != null; )
                at = child;
            return at;
        }

        static string Texts(Control c) => c.Text + " " + string.Join(" ", c.Controls.Cast<Control>().Select(Texts))
            + (c is ListBox l ? string.Join(",", l.Items.Cast<object>()) : "");

        static bool Pump(Func<bool> done, int timeoutMs)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < timeoutMs)
            {
                Application.DoEvents();
                if (done()) return true;
                Thread.Sleep(50);
            }
            return done();
        }

        // ---- the tests ----

        static string Run(string platform, string device, string android, string platformData, params string[] args)
        {
            // The installer folder holds the adb tools beside the program.
            foreach (var f in new[] { "TestHost.exe", "adb.exe", "aapt.exe" })
                File.Copy(Path.Combine(ProgramRunner.Dir, f), Path.Combine(platform, f), true);
            string temp = ProgramRunner.TempDir();
            // Setup step: ActiveSync registers its application manager under App Paths.
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\CEAPPMGR.EXE"))
                key.SetValue("", Path.Combine(ProgramRunner.Dir, "CEAPPMGR.exe"));
            var (code, output) = ProgramRunner.Run(Path.Combine(platform, "TestHost.exe"),
                "\"" + typeof(PocketSetupJobsTests).Assembly.Location + "\" " + typeof(PocketSetupJobsTests).FullName + " Drive " + string.Join(" ", args.Select(a => "\"" + a + "\"")),
                psi =>
                {
                    psi.EnvironmentVariables["MONO_PATH"] = ProgramRunner.Dir;
                    psi.EnvironmentVariables["RAPI_DEVICE"] = device ?? "";
                    psi.EnvironmentVariables["ADB_DEVICE"] = android ?? "";
                    psi.EnvironmentVariables["ALNOTOR_PLATFORM_DIR"] = platformData ?? ProgramRunner.TempDir();
                    psi.EnvironmentVariables["TMPDIR"] = temp;
                }, 180000);
            Assert.True(code == 0, output);
            string log = Path.Combine(temp, "Alnotor.PocketSetup.log");
            return output + (File.Exists(log) ? File.ReadAllText(log) : "");
        }

        /// <summary>Installer folder: the preset of the CK3 terminal, the client CAB and its .ini, an add-in.</summary>
        static string Platform()
        {
            string dir = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(dir, "ZalvaVik.exe.config"), "<configuration><appSettings><add key=\"culture\" value=\"ru-RU\" /></appSettings></configuration>");
            Directory.CreateDirectory(Path.Combine(dir, "Presets"));
            File.WriteAllText(Path.Combine(dir, "Presets", "CK3.config"), "<configuration><appSettings><add key=\"screenMode\" value=\"VGA\" /></appSettings></configuration>");
            File.WriteAllText(Path.Combine(dir, "Presets", "CK3.xml"), "<config installNETResources=\"false\"><modelKeys><key path=\"HKEY_LOCAL_MACHINE\\Ident\" valueName=\"Name\" value=\"CK3\" /></modelKeys>"
                + "<documentStorage><path selected=\"true\">\\Flash File Store\\Docs</path></documentStorage>"
                + "<files><file from=\"Fonts\\tahoma.ttf\" to=\"%targetdir%\\tahoma.ttf\" /></files></config>");
            Directory.CreateDirectory(Path.Combine(dir, "Addins"));
            File.WriteAllText(Path.Combine(dir, "Addins", "Scanner.xml"), "<config><registry><key key=\"HKEY_LOCAL_MACHINE\\Software\\Scanner\"><value name=\"Beep\" value=\"on\" /></key></registry></config>");
            // The client CAB as the vendor builds it: wceload's _setup.xml and the program file.
            string cab = Path.Combine(dir, "cab");
            Directory.CreateDirectory(cab);
            File.WriteAllText(Path.Combine(cab, "_setup.xml"), "<wap-provisioningdoc><characteristic type=\"Install\"><parm name=\"AppName\" value=\"Alnotor ZalvaVik\" />"
                + "<parm name=\"InstallDir\" value=\"%CE1%\\ZalvaVik\" /></characteristic><characteristic type=\"FileOperation\"><characteristic type=\"%InstallDir%\">"
                + "<characteristic type=\"MakeDir\" /><characteristic type=\"ZalvaVik.exe\"><characteristic type=\"Extract\"><parm name=\"Source\" value=\"ZALVAV~1.001\" />"
                + "</characteristic></characteristic></characteristic></characteristic></wap-provisioningdoc>");
            File.WriteAllText(Path.Combine(cab, "ZALVAV~1.001"), "client");
            new CabInfo(Path.Combine(dir, "ZalvaVik.cab")).PackFiles(cab, new[] { "_setup.xml", "ZALVAV~1.001" }, new[] { "_setup.xml", "ZALVAV~1.001" }, Microsoft.Deployment.Compression.CompressionLevel.None, null);
            File.WriteAllText(Path.Combine(dir, "install20.ini"), "[CEAppManager]\nVersion=1.0\nComponent=ZalvaVik\n[ZalvaVik]\nCabFiles=ZalvaVik.cab\n");
            return dir;
        }

        static string Device()
        {
            string dev = ProgramRunner.TempDir();
            Directory.CreateDirectory(Path.Combine(dev, "Files", "Flash File Store"));
            File.WriteAllText(Path.Combine(dev, "Registry.xml"),
                "<Registry><Key Name=\"HKEY_LOCAL_MACHINE\"><Key Name=\"Ident\"><Value Name=\"Name\" Type=\"String\">CK3</Value></Key></Key></Registry>");
            return dev;
        }

        /// <summary>A database folder with its configuration (environment and users) and a data file.</summary>
        static string Database()
        {
            string db = ProgramRunner.TempDir();
            var env = new Alnotor.Warehouse.Environment { OwnerUserName = "Anna", Comment = "Shop floor" };
            MainFormAdb.Serializer.Serialize(env, Path.Combine(db, "Alnotor.Warehouse.Environment.xml"));
            MainFormAdb.Serializer.Serialize(new Alnotor.Warehouse.Authorization(), Path.Combine(db, "Alnotor.Warehouse.Authorization.xml"));
            File.WriteAllText(Path.Combine(db, "Products.xml"), "<Products />");
            return db;
        }

        [Fact]
        public void ClientIsInstalledOnTheDockedTerminalWithTheFolderConfiguration()
        {
            string dir = Platform(), dev = Device(), db = Database();
            // A clean machine: no settings saved by an earlier install (and the preset has no <network>).
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnotor", "ClientInstaller", "ZalvaVik.exe.config"));
            string output = Run(dir, dev, null, null, "Folder", db, "addins", "switch", "setup");

            // Install, Exit and the device code are in sight and on top; the settings switch goes both ways.
            Assert.Contains("REACHABLE setupButton exitButton deviceCodeTextBox getDeviceCodeButton copyToBufferButton\n", output);
            Assert.Contains("SWITCH advanced basic", output);

            // Model and preset: CK3 detected, its settings and document paths applied.
            Assert.Contains("PRESET CK3", output);
            Assert.Contains("DOCS \\Flash File Store\\Docs", output);
            // Configuration loaded from the database folder.
            Assert.Contains("CONFIG Anna/Shop floor", output);
            // Add-ins listed.
            Assert.Contains("DIALOG AddinsForm", output);
            Assert.Contains("Scanner", output);
            // Client installed through CEAPPMGR, settings file, preset, configuration and add-in on the device, then started.
            Assert.Contains("Installation completed successfully.", output);
            string app = Path.Combine(dev, "Files", "Program Files", "ZalvaVik");
            Assert.True(File.Exists(Path.Combine(app, "ZalvaVik.exe")), output);
            string settings = File.ReadAllText(Path.Combine(app, "ZalvaVik.exe.config"));
            Assert.Contains("key=\"screenMode\" value=\"VGA\"", settings);
            Assert.Contains("key=\"documentsPath\" value=\"\\Flash File Store\\Docs\"", settings);
            Assert.Contains("key=\"checkConnectionInterval\" value=\"7\"", settings);
            Assert.Equal("CK3", File.ReadAllText(Path.Combine(app, "ZalvaVik.preset")).Trim());
            Assert.Contains("Anna", File.ReadAllText(Directory.GetFiles(dev, "Alnotor.Warehouse.Environment.xml", SearchOption.AllDirectories).Single()));
            Assert.True(File.Exists(Path.Combine(dev, "Files", "Flash File Store", "Docs", "Products.xml")));
            string registry = File.ReadAllText(Path.Combine(dev, "Registry.xml"));
            Assert.Contains("Scanner", registry);
            Assert.Contains("ZalvaVik.exe", File.ReadAllText(Path.Combine(dev, "Processes.log")));
            // The font the preset names is missing from the installer folder: reported once, the install goes on.
            Assert.Single(output.Split('\n').Where(l => l.Contains("tahoma.ttf") && l.Contains("does not exist")));
        }

        [Fact] // LocalServer mode: the configuration of a server-mode database comes from its data server (020's server manager)
        public void ClientIsInstalledWithTheConfigurationOfTheDataServer()
        {
            using (var server = new Alnotor.Tests.Server.ServerManagerFixture())
            {
                var db = server.Db1;
                Assert.True(ProgramRunner.WaitFor(() => server.Status("GetDataServerStatus", db.Id).Code == WebServerStatus.StatusCode.ConnectionAvailable, 60000));
                string url = "http://127.0.0.1:" + db.GetSettings().ServerSettings.DataService.Port + "/ZalvaVik/DataStorage.asmx";
                string dev = Device();
                string output = Run(Platform(), dev, null, null, "LocalServer", url, "setup");

                Assert.Contains("CONFIG /no description", output);
                Assert.Contains("Installation completed successfully.", output);
                Assert.Contains("First order", File.ReadAllText(Directory.GetFiles(dev, "Alnotor.Warehouse.Environment.xml", SearchOption.AllDirectories).Single()));
                Assert.Single(Directory.GetFiles(dev, "Alnotor.Warehouse.Authorization.xml", SearchOption.AllDirectories));
            }
        }

        [Fact]
        public void TerminalWithoutWindowsFolderIsRebootedThroughItsUtilsAtItsRoot()
        {
            string dir = Platform(), dev = Device();
            File.WriteAllText(Path.Combine(dir, "Presets", "CK3.xml"), "<config installNETResources=\"false\" reboot=\"true\"><modelKeys>"
                + "<key path=\"HKEY_LOCAL_MACHINE\\Ident\" valueName=\"Name\" value=\"CK3\" /></modelKeys></config>");
            // Setup step: the device utilities the installer ships beside itself (a vendor binary, not in the repo).
            File.WriteAllText(Path.Combine(ProgramRunner.Dir, "itsutils.dl_"), "itsutils");
            string output = Run(dir, dev, null, null, "Folder", Database(), "setup");
            Assert.Contains("To complete the installation, reboot the mobile device.", output);
            // The device has no \Windows\ItsUtils.dll: the utilities go to the root and are called there.
            Assert.Contains("invoke\t\\ItsUtils.dll\tITReboot", File.ReadAllText(Path.Combine(dev, "Processes.log")));
        }

        [Fact]
        public void AndroidClientIsInstalledOverAdbAndPollingGoesOn()
        {
            // The database, with the Android client in its update folder.
            string platformData = ProgramRunner.TempDir();
            string dbFolder = Path.Combine(platformData, "db");
            var inst = new AppInstance { Id = Guid.NewGuid().ToString(), Name = "Shop", Folder = dbFolder };
            inst.SaveSettings(new AppInstanceSettings());
            AppsManager.SaveObjectToFile(new AppInstanceCollection { inst }, Path.Combine(platformData, AppsManager.APP_INSTANCES_FILE_NAME));
            string update = Path.Combine(dbFolder, "Update", "Android");
            Directory.CreateDirectory(update);
            File.WriteAllText(Path.Combine(update, "version.json"), "{\"Version\":\"3.1.0.0\",\"FilePath\":\"client.apk\"}");
            using (var zip = ZipFile.Open(Path.Combine(update, "client.apk"), ZipArchiveMode.Create))
            using (var w = new StreamWriter(zip.CreateEntry("AndroidManifest.xml").Open()))
                w.Write("<manifest xmlns:android=\"http://schemas.android.com/apk/res/android\" package=\"com.alnotor.android.ZalvaVik.v3\" android:versionCode=\"31\" android:versionName=\"3.1\" />");
            string data = inst.Folders.MainDataFolder;
            Directory.CreateDirectory(data);
            MainFormAdb.Serializer.Serialize(new Alnotor.Warehouse.Environment { OwnerUserName = "Boris" }, Path.Combine(data, "Alnotor.Warehouse.Environment.xml"));
            MainFormAdb.Serializer.Serialize(new Alnotor.Warehouse.Authorization(), Path.Combine(data, "Alnotor.Warehouse.Authorization.xml"));

            string android = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(android, "device.properties"), "ro.build.version.sdk=29\nEXTERNAL_STORAGE=/sdcard\n");
            Directory.CreateDirectory(Path.Combine(android, "fs", "sdcard", "ZalvaVikv3"));

            string output = Run(ProgramRunner.TempDir(), null, android, platformData, "AppId", inst.Id, "adb");

            Assert.Contains("com.alnotor.android.ZalvaVik.v3", File.ReadAllText(Path.Combine(android, "packages.txt")));
            Assert.Contains("The database sent to the device!", output);
            Assert.Contains("Boris", File.ReadAllText(Directory.GetFiles(Path.Combine(android, "fs", "sdcard", "ZalvaVikv3"), "Alnotor.Warehouse.Environment.xml", SearchOption.AllDirectories).Single()));
            Assert.Contains("POLLING True", output);
        }
    }
}
