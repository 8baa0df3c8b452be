using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;
using Xunit;
using Environment = System.Environment;

namespace Alnotor.Tests.Label
{
    /// <summary>013: the printer setup wizard adds a stationary label printer to a server-mode database made for the run;
    /// its test print goes through the database's data server (started by the server manager, 020) to an image and to
    /// ZPL and CPCL bytes written in place of the printer's port; a printer of no listed model prints through PrintDocument.</summary>
    public class PrinterSetupTests
    {
        const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, InstanceMembers).GetValue(o);

        static void Edit(PropertyGrid grid, string label, object value)
        {
            GridItem top = grid.SelectedGridItem;
            while (top.Parent != null) top = top.Parent;
            GridItem item = top.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == label);
            item.PropertyDescriptor.SetValue(grid.SelectedObject, value);
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", InstanceMembers).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(item, null) });
        }

        [Fact]
        public void WizardAddsAStationaryPrinterAndPrintsATestLabel()
        {
            string root = ProgramRunner.TempDir();
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(root, "platform"));
            System.Diagnostics.Process server = null;
            try
            {
                var manager = new AppsManager();
                manager.GetAppInstances(true);
                var instance = new AppInstance { Name = "Shop", Folder = Path.Combine(root, "shop") };
                manager.AddInstance(instance);
                var ports = Server.ServerManagerFixture.FreePorts(3);
                var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings() };
                settings.ServerSettings.DataService.Enabled = true;
                settings.ServerSettings.DataService.Port = (ushort)ports[1];
                settings.ServerSettings.PrintService.Port = (ushort)ports[2];
                instance.SaveSettings(settings);
                new AppDescription().SaveToFolder(instance.Folder);
                File.WriteAllText(Path.Combine(root, "platform", AppsManager.SERVER_SETTINGS_FILE_NAME), "{\"HttpPort\": " + ports[0] + "}");
                Directory.CreateDirectory(Path.Combine(root, "printers", "Office"));   // a queue of the CUPS stand-in
                Environment.SetEnvironmentVariable("CUPS_STANDIN_DIR", Path.Combine(root, "printers"));
                Environment.SetEnvironmentVariable(Alnotor.WindowsPrintingLblLabels.ImagePrintController.FolderVariable, Path.Combine(root, "out"));
                server = Server.ServerManagerFixture.Start(Server.ServerManagerFixture.CopyServer(root), Path.Combine(root, "platform"));
                string url = instance.CreateAppInstanceInfo(true, false).DataServerUrl;
                Assert.True(ProgramRunner.WaitFor(() =>
                {
                    try { using (var storage = new Alnotor.DataStorage { Url = url }) return storage.CheckConnection(""); }
                    catch (Exception) { return false; }
                }, 60000));
                string templates = instance.Folders.LabelTemplatesFolder;
                Directory.CreateDirectory(Path.Combine(templates, "Zebra ZPL 203 dpi"));
                Directory.CreateDirectory(Path.Combine(templates, "Zebra CPCL 203 dpi"));
                File.WriteAllText(Path.Combine(templates, "Zebra ZPL 203 dpi", "price.lbl"), LabelLayout.Xml());
                File.WriteAllText(Path.Combine(templates, "test.lbl"), LabelLayout.Xml());
                string port = Path.Combine(root, "port");

                // the wizard as Program.Main shows it: the only database is taken
                var wizardType = Type.GetType("InstallWizard.SampleWizard.SampleWizard, PrinterSetup");
                var form = (Form)wizardType.GetField("Instance").GetValue(null);
                var wizard = Field<InstallWizard.Controls.Wizard>(form, "wizardSample");
                form.Show();
                Application.DoEvents();

                Field<RadioButton>(form, "radioStationaryLabelPrinter").Checked = true;
                wizard.buttonNext.PerformClick();
                var printers = Field<ListBox>(form, "printersList");
                Assert.True(printers.Visible);
                printers.Items.Add(port);   // a printer installed in the system, its port a file
                printers.SelectedIndex = printers.Items.Count - 1;
                wizard.buttonNext.PerformClick();

                var models = Field<ListBox>(form, "printerModelsListBox");
                Assert.Equal(new[] { "Zebra CPCL 203 dpi", "Zebra ZPL 203 dpi", "My model is not in the list" }, models.Items.Cast<string>());
                models.SelectedIndex = 1;
                Assert.Equal(new[] { "price.lbl" }, Field<ListBox>(form, "labelsListBox").Items.Cast<string>());
                wizard.buttonNext.PerformClick();

                var grid = Field<PropertyGrid>(form, "propertyGrid1");
                Assert.True(grid.Visible);
                Assert.Equal(port, grid.SelectedObject.GetType().GetProperty("ConnString").GetValue(grid.SelectedObject));
                grid.SelectedObject.GetType().GetProperty("Name").SetValue(grid.SelectedObject, "Price labels");
                // the driver's settings dialog (Windows) returns the printer's DEVMODE
                Edit(grid, "Printer settings", new byte[] { 1, 2, 3 });

                var print = Field<Button>(form, "printButton");
                print.PerformClick();
                string zpl = File.ReadAllText(port);
                Assert.Contains("^XA", zpl);
                Assert.Contains("^XZ", zpl);
                Assert.True(new FileInfo(port + ".jpg").Length > 1000);
                Edit(grid, "Printer model", "Zebra CPCL 203 dpi");
                Edit(grid, "Printer settings", new byte[] { 1, 2, 3 });
                print.PerformClick();
                Assert.StartsWith("! 0 203 203", File.ReadAllText(port));
                Assert.Empty(new StorageConnector(instance.Id).GetPrintersBook().Printers);   // the test print's printer is taken out again

                Assert.True(wizard.buttonCancel.Enabled);
                wizard.buttonCancel.PerformClick();   // Finish

                var saved = new StorageConnector(instance.Id).GetPrintersBook().Printers.Single();
                Assert.Equal(("Price labels", port, "Zebra CPCL 203 dpi"), (saved.PrinterName, saved.ConnectionString, saved.PrinterModel));
                Assert.False(string.IsNullOrEmpty(saved.Id));
                Assert.Equal(new byte[] { 1, 2, 3 }, saved.DevModeData);

                // a mobile printer: the wizard skips the system's printers, lists the models and ends on the connection help
                var mobile = (Form)Activator.CreateInstance(wizardType, new object[] { new string[0] });
                wizardType.GetProperty("Printer").SetValue(mobile, new Printer());
                mobile.Show();
                Field<RadioButton>(mobile, "radioMobileLabelPrinter").Checked = true;
                wizard = Field<InstallWizard.Controls.Wizard>(mobile, "wizardSample");
                wizard.buttonNext.PerformClick();
                Field<ListBox>(mobile, "printerModelsListBox").SelectedIndex = 1;
                wizard.buttonNext.PerformClick();
                Assert.Equal("Mobile Printer Connection", Field<InstallWizard.Controls.WizardPage>(mobile, "pageFinish").Title);
                Assert.False(Field<Button>(mobile, "printButton").Visible);
                wizard.buttonCancel.PerformClick();   // Finish: the device prints itself, nothing is saved
                Assert.Single(new StorageConnector(instance.Id).GetPrintersBook().Printers);

                // A printer whose model is not in the list prints through its Windows driver (here: the page as an image)
                var book = new StorageConnector(instance.Id).GetPrintersBook();
                book.Printers.Add(new Printer { Id = "office", PrinterName = "Office", ConnectionString = "Office", PrinterModel = "Other" });
                new StorageConnector(instance.Id).SetPrintersBook(book);
                using (var storage = new Alnotor.DataStorage { Url = url })
                    Assert.True(storage.PrintLabelTemplate("office", LabelLayout.Xml(), LabelLayout.Keys, new object[] { "Green tea", "01234567890", true }, 1));
                using (var page = new System.Drawing.Bitmap(Path.Combine(root, "out", "Office-1.png")))
                    Assert.True(LabelLayout.Dark(page, new System.Drawing.Rectangle(300, 540, 160, 60)) > 800);   // the bars
                using (var image = new System.Drawing.Bitmap(Path.Combine(root, "Install", "Server", "Office.jpg")))   // the server's image of the label
                    Assert.True(LabelLayout.Dark(image, new System.Drawing.Rectangle(40, 186, 240, 7)) > 50);   // the digits under the bars
                // each print has its own data: a refused print (letters in the code), then one without data as the wizard's Test print
                using (var storage = new Alnotor.DataStorage { Url = url })
                {
                    Assert.False(storage.PrintLabelTemplate("office", LabelLayout.Xml(), LabelLayout.Keys, new object[] { "Oat milk", "O1234567890", true }, 1));
                    Assert.True(storage.PrintLabelTemplate("office", LabelLayout.Xml(), new string[0], new object[0], 1));
                }
                using (var image = new System.Drawing.Bitmap(Path.Combine(root, "Install", "Server", "Office.jpg")))
                    Assert.Equal(0, LabelLayout.Dark(image, new System.Drawing.Rectangle(40, 82, 280, 111)));   // the bars and digits: the layout has no code of its own
            }
            finally
            {
                if (server != null) Server.ServerManagerFixture.Stop(server);
                Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);
                Environment.SetEnvironmentVariable("CUPS_STANDIN_DIR", null);
                Environment.SetEnvironmentVariable(Alnotor.WindowsPrintingLblLabels.ImagePrintController.FolderVariable, null);
                Directory.Delete(root, true);
            }
        }
    }
}
