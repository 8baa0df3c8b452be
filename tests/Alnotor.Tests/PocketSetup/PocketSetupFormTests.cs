using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Alnotor.Tests.PocketSetup
{
    /// <summary>
    /// The 033 installer driven through the form's own methods (MainFormAdb, Common mode) against a docked
    /// stand-in terminal (RAPI_DEVICE).
    /// </summary>
    public class PocketSetupFormTests
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        static readonly Type FormType = Type.GetType("Alnotor.PocketSetup.MainFormAdb, Alnotor");

        static Form NewForm(string device)
        {
            Environment.SetEnvironmentVariable("RAPI_DEVICE", device);
            var mode = Enum.Parse(Type.GetType("Alnotor.PocketSetup.Mode, Alnotor"), "Common");
            return (Form)Activator.CreateInstance(FormType, "", mode);
        }

        static object Call(Form f, string name, params object[] args) => FormType.GetMethod(name, Private).Invoke(f, args);
        static T Control<T>(Form f, string name) => (T)FormType.GetField(name, Private).GetValue(f);

        static string Device(string deviceId)
        {
            string dev = ProgramRunner.TempDir();
            Directory.CreateDirectory(Path.Combine(dev, "Files"));
            File.WriteAllText(Path.Combine(dev, "Registry.xml"),
                "<Registry><Key Name=\"HKEY_LOCAL_MACHINE\"><Key Name=\"SOFTWARE\"><Key Name=\"Apps\"><Key Name=\"Alnotor ZalvaVik\">" +
                "<Value Name=\"DeviceId\" Type=\"String\">" + deviceId + "</Value></Key></Key></Key></Key></Registry>");
            return dev;
        }

        [Fact]
        public void DeviceCodeIsReadFromTheTerminal()
        {
            using (var form = NewForm(Device("DEV-0042")))
            {
                Call(form, "UpdateDeviceCode", true);
                Assert.Equal("DEV-0042", Control<TextBox>(form, "deviceCodeTextBox").Text);
                Call(form, "copyToBufferButton_Click", null, EventArgs.Empty);
                Assert.Equal("DEV-0042", Clipboard.GetText());
            }
        }

        [Fact]
        public void AndroidTerminalOnAdbIsTakenWhenNoneIsDocked()
        {
            string android = ProgramRunner.TempDir();
            File.WriteAllText(Path.Combine(android, "device.properties"), "ro.build.version.sdk=30\nEXTERNAL_STORAGE=/sdcard\n");
            Environment.SetEnvironmentVariable("ADB_DEVICE", android);
            try
            {
                using (var form = NewForm(null))
                    Assert.Equal("Android", Call(form, "TerminalAvailable").ToString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADB_DEVICE", null);
            }
        }

        [Fact]
        public void DeviceSettingsFileTakesTheFormsValues()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnotor", "ClientInstaller");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "ZalvaVik.exe.config");
            File.WriteAllText(file, "<configuration><appSettings><add key=\"documentsPath\" value=\"\\SD Card\\Docs\" /></appSettings></configuration>");
            string dev = Device("X");
            Directory.CreateDirectory(Path.Combine(dev, "Files", "SD Card"));
            using (var form = NewForm(dev))
            {
                Call(form, "FillConfigs");
                Control<ComboBox>(form, "whdocsBox").Items.Add("\\SD Card\\Docs"); // as a preset's <documentStorage> lists it
                Call(form, "LoadAppSettings", file, true);
                Control<ComboBox>(form, "webServiceUrlTextBox").Text = "127.0.0.1:8080";
                Control<TextBox>(form, "checkConnectionBox").Text = "30";
                Control<CheckBox>(form, "kioskBox").Checked = true;
                using (var manager = new System.Devices.RemoteDeviceManager())
                    Assert.True((bool)Call(form, "SaveAppSettings", manager.Devices.FirstConnectedDevice));
            }
            string saved = File.ReadAllText(file);
            Assert.Contains("http://127.0.0.1:8080/ZalvaVik/DataStorage.asmx", saved);
            Assert.Matches("key=\"kiosk\" value=\"(true|True|1)\"", saved);
            Assert.Contains("key=\"documentsPath\" value=\"\\SD Card\\Docs\"", saved); // the loaded path is kept
        }
    }
}
