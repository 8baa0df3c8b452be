using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alnotor.BS;
using Alnotor.Warehouse.Compact;
using MainForm = Alnotor.BS.MainForm;
using Symbol.Barcode;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>016: the scanner settings tool lists, edits and saves decoder settings and applies them at start.</summary>
    [Collection("Handheld device")]
    public class ScannerSettingsTests
    {
        static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        static readonly string file = Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "barcodesettings.xml");

        [Fact]
        public void ListEditSave_ThenAppliedAtNextStart()
        {
            File.Delete(file);
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    var list = Field<ListBox>(form, "decodersList");
                    var names = list.Items.Cast<Alnotor.BS.Decoder>().Select(d => d.Name).ToList();
                    Assert.Equal("UPC/EAN", names[0]);
                    Assert.Contains("Code 39", names);
                    Assert.DoesNotContain("Data Matrix", names); // not supported by this reader
                    Assert.False(Field<Button>(form, "saveButton").Enabled);

                    list.SelectedIndex = names.IndexOf("Code 39");
                    var timer = new Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        var dialog = Application.OpenForms.OfType<EditDecoderForm>().FirstOrDefault();
                        if (dialog == null) return;
                        timer.Stop();
                        var panel = Field<Panel>(dialog, "editPanel");
                        foreach (Control c in panel.Controls)
                        {
                            var pi = c.Tag as PropertyInfo;
                            if (pi?.Name == "MinimumLength") ((NumericUpDown)c).Value = 4;
                            if (pi?.Name == "FullAscii") ((CheckBox)c).Checked = true;
                        }
                        Field<Button>(dialog, "okButton").PerformClick();
                    };
                    timer.Start();
                    Field<Button>(form, "editButton").PerformClick();

                    var reader = Field<Reader>(form, "reader");
                    Assert.Equal(4, reader.Decoders.CODE39.MinimumLength);
                    Field<Button>(form, "saveButton").PerformClick();
                    Assert.False(Field<Button>(form, "saveButton").Enabled);
                    form.Close();
                }
                Assert.Contains("MinimumLength", File.ReadAllText(file));

                using (var form = new MainForm())
                {
                    form.Show();
                    var reader = Field<Reader>(form, "reader");
                    Assert.Equal(4, reader.Decoders.CODE39.MinimumLength);
                    Assert.True(reader.Decoders.CODE39.FullAscii);
                    form.Close();
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Start_DisabledDecoderKeepsItsFields_UnknownSkipped_ReaderPropertiesApplied()
        {
            var settings = new BarcodeSettings();
            var code39 = new BarcodeEncoding { Name = "code39", Enabled = false };
            code39.SetField("MinimumLength", 9);
            var upcean = new BarcodeEncoding { Name = "UPCEAN", Enabled = true };
            upcean.SetField("Bookland", true);
            settings.Encodings.AddRange(new[] { new BarcodeEncoding { Name = "NOPE" }, code39, upcean });
            var serializer = new Alnotor.DataCollection.Xml.XmlSerializer();
            serializer.TypeProvider.AddAssembly(typeof(BarcodeSettings).Assembly);
            serializer.Serialize(settings, file);
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    var reader = Field<Reader>(form, "reader");
                    Assert.False(reader.Decoders.CODE39.Enabled);
                    Assert.Equal(2, reader.Decoders.CODE39.MinimumLength);
                    Assert.True(reader.UPCEAN.Bookland);
                    Assert.False(reader.Present("ABC", DecoderTypes.CODE39));
                    form.Close();
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}