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
    /// <summary>013: the printer setup wizard adds a stationary label printer to a database made for the run.</summary>
    public class PrinterSetupTests
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Private).GetValue(o);

        [Fact] // 013-1..5, 013-7
        public void WizardAddsAStationaryPrinterToTheDatabase()
        {
            string root = ProgramRunner.TempDir();
            Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, Path.Combine(root, "platform"));
            try
            {
                var manager = new AppsManager();
                manager.GetAppInstances(true);
                var instance = new AppInstance { Name = "Shop", Folder = Path.Combine(root, "shop") };
                manager.AddInstance(instance);
                instance.SaveSettings(new AppInstanceSettings { Mode = AppInstanceMode.Server });
                Directory.CreateDirectory(Path.Combine(instance.Folders.LabelTemplatesFolder, "Zebra ZPL 203 dpi"));
                File.WriteAllText(Path.Combine(instance.Folders.LabelTemplatesFolder, "Zebra ZPL 203 dpi", "price.lbl"), "<Alnotor/>");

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
                printers.Items.Add("Label printer");   // a printer installed in the system
                printers.SelectedIndex = printers.Items.Count - 1;
                wizard.buttonNext.PerformClick();

                var models = Field<ListBox>(form, "printerModelsListBox");
                Assert.Equal(new[] { "Zebra ZPL 203 dpi", "My model is not in the list" }, models.Items.Cast<string>());
                models.SelectedIndex = 0;
                Assert.Equal(new[] { "price.lbl" }, Field<ListBox>(form, "labelsListBox").Items.Cast<string>());
                wizard.buttonNext.PerformClick();

                var grid = Field<PropertyGrid>(form, "propertyGrid1");
                Assert.True(grid.Visible);
                Assert.Equal("Label printer", grid.SelectedObject.GetType().GetProperty("ConnString").GetValue(grid.SelectedObject));
                grid.SelectedObject.GetType().GetProperty("Name").SetValue(grid.SelectedObject, "Price labels");
                // the driver's settings dialog (Windows) returns the printer's DEVMODE
                GridItem top = grid.SelectedGridItem;
                while (top.Parent != null) top = top.Parent;
                GridItem settings = top.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).Single(i => i.Label == "Printer settings");
                settings.PropertyDescriptor.SetValue(grid.SelectedObject, new byte[] { 1, 2, 3 });
                typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", Private).Invoke(grid, new object[] { new PropertyValueChangedEventArgs(settings, null) });
                Assert.True(wizard.buttonCancel.Enabled);
                wizard.buttonCancel.PerformClick();   // Finish

                var saved = new StorageConnector(instance.Id).GetPrintersBook().Printers.Single();
                Assert.Equal(("Price labels", "Label printer", "Zebra ZPL 203 dpi"), (saved.PrinterName, saved.ConnectionString, saved.PrinterModel));
                Assert.False(string.IsNullOrEmpty(saved.Id));
                Assert.Equal(new byte[] { 1, 2, 3 }, saved.DevModeData);
            }
            finally
            {
                Environment.SetEnvironmentVariable(FolderInfo.PLATFORM_DIR_VARIABLE, null);
            }
        }
    }
}
