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
    /// <summary>013: the printer setup wizard adds a stationary label printer to a database made for the run; its
    /// test print goes through the data server's print call (stand-in stubs/DataStoragePrint) to an image and to
    /// ZPL and CPCL bytes written in place of the printer's port.</summary>
    public class PrinterSetupTests
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Private).GetValue(o);

        static void Edit(PropertyGrid grid, string label, object value)
        {
            GridItem top = grid.SelectedGridItem;
            while (top.Parent != null) top = top.Parent;
            GridItem item = top.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == label);
            item.PropertyDescriptor.SetValue(grid.SelectedObject, value);
            typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", Private).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(item, null) });
        }

        [Fact] // 013-1..7
        public void WizardAddsAStationaryPrinterAndPrintsATestLabel()
        {
            string root = ProgramRunner.TempDir();
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(root, "platform"));
            Misc.StubServer server = null;
            try
            {
                var manager = new AppsManager();
                manager.GetAppInstances(true);
                var instance = new AppInstance { Name = "Shop", Folder = Path.Combine(root, "shop") };
                manager.AddInstance(instance);
                server = new Misc.StubServer("DataStoragePrint", instance.Id);
                var settings = new AppInstanceSettings { Mode = AppInstanceMode.Server, ServerSettings = new AppInstanceServerSettings() };
                settings.ServerSettings.DataService.Enabled = true;
                settings.ServerSettings.DataService.Port = (ushort)server.Port;
                instance.SaveSettings(settings);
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
            }
            finally
            {
                server?.Dispose();
                Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);
            }
        }
    }
}
