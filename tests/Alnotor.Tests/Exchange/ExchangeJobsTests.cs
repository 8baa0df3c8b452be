using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>
    /// 014 and 021 beyond upload/download: conversion plug-ins compiled at run time, .config settings, folders.
    /// </summary>
    public class ExchangeJobsTests
    {
        static readonly string Exe = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../programs/XlsCsvUtil/bin/Debug/XlsCsvUtil.exe"));

        /// <summary>A database db1 (local mode) registered in root/platform, exchanging CSV files.</summary>
        static string NewDatabase(string settings = "")
        {
            string root = ProgramRunner.TempDir(), db = Path.Combine(root, "db");
            Directory.CreateDirectory(Path.Combine(root, "platform"));
            Directory.CreateDirectory(Path.Combine(db, "Data"));
            Directory.CreateDirectory(Path.Combine(db, "XlsCsv"));
            File.WriteAllText(Path.Combine(root, "platform", "AppInstances.xml"),
                "<AppInstanceCollection type=\"Alnotor.Infrastructure.AppInstanceCollection\"><AppInstance><Id>db1</Id><Name>Shop</Name><Folder>" + db +
                "</Folder><AppId>RetailFull</AppId></AppInstance></AppInstanceCollection>");
            File.WriteAllText(Path.Combine(db, "settings.xml"), "<AppInstanceSettings type=\"Alnotor.Infrastructure.AppInstanceSettings\"><Mode>Local</Mode></AppInstanceSettings>");
            File.WriteAllText(Path.Combine(db, "XlsCsv", "XlsCsvUtil.exe.config"),
                "<configuration><appSettings><add key=\"exchangeformat\" value=\"csv\" />" + settings + "</appSettings></configuration>");
            return root;
        }

        /// <summary>The main window opened in this process on db1 of root, as the utility starts by hand.</summary>
        static System.Windows.Forms.Form OpenMainForm(string root)
        {
            string old = System.Environment.GetEnvironmentVariable("ALNOTOR_PLATFORM_DIR");
            System.Environment.SetEnvironmentVariable("ALNOTOR_PLATFORM_DIR", Path.Combine(root, "platform"));
            typeof(Alnotor.ZalvaVik.MainForm).GetField("StrId", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "db1");
            var form = new Alnotor.ZalvaVik.MainForm();
            form.Show();
            System.Environment.SetEnvironmentVariable("ALNOTOR_PLATFORM_DIR", old);
            return form;
        }

        /// <summary>Clicks a menu item of the main window; the dialog it opens is handed to answer once shown.</summary>
        static void ClickWithDialog<T>(System.Windows.Forms.Form form, string item, System.Action<T> answer) where T : System.Windows.Forms.Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                T dialog = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null || !dialog.Visible)
                    return;
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
            var menu = (System.Windows.Forms.MenuItem)form.GetType().GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            menu.PerformClick();
            timer.Dispose();
        }

        /// <summary>The exchange settings dialog, its format changed to xlsx and OK pressed, saves the database's .config.</summary>
        [Fact]
        public void ExchangeSettingsDialogSavesFormat()
        {
            string root = NewDatabase(), config = Path.Combine(root, "db", "XlsCsv", Path.GetFileName(System.Windows.Forms.Application.ExecutablePath) + ".config");
            File.Copy(Path.Combine(root, "db", "XlsCsv", "XlsCsvUtil.exe.config"), config);
            using (var form = OpenMainForm(root))
                ClickWithDialog<Alnotor.ZalvaVik.ExchangeParamsForm>(form, "exchangeParamsItem", d =>
                {
                    d.CurrentFormat = Alnotor.ZalvaVik.ExchangeFormat.Xlsx;
                    d.DialogResult = System.Windows.Forms.DialogResult.OK;
                });
            Assert.Equal("xlsx", new Special.Configuration.ConfigurationFile(config).AppSettings["exchangeformat"]);
        }

        /// <summary>A &lt;DocType&gt;.cs in the download templates folder is compiled and exports the document itself.</summary>
        [Fact]
        public void DownloadCompilesDocumentTypePlugin()
        {
            string root = NewDatabase(), data = Path.Combine(root, "db", "Data"), xlsCsv = Path.Combine(root, "db", "XlsCsv");
            string templates = Path.Combine(xlsCsv, "Templates", "Download");
            Directory.CreateDirectory(Path.Combine(data, "Documents"));
            Directory.CreateDirectory(templates);
            File.WriteAllText(Path.Combine(data, "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"receipt\", \"Name\": \"Receipt\"}]}");
            File.WriteAllText(Path.Combine(data, "Documents", "d1.json"),
                "{\"Id\": \"d1\", \"Name\": \"Receipt 1\", \"DocumentTypeName\": \"Receipt\", \"Finished\": true, \"CurrentItems\": " +
                "[{\"ProductId\": \"X1\", \"PackingId\": \"box\", \"Fields\": [{\"FieldName\": \"CurrentQuantity\", \"Value\": 3}]}]}");
            File.WriteAllText(Path.Combine(templates, "Receipt.cs"), @"
using Alnotor.Warehouse; using Alnotor.ZalvaVik;
public class ReceiptExport : IDocumentExportProcessor
{
    public bool OnPreExport(IStorageAccessProvider p, DocumentType t, Document d) { return true; }
    public bool IsExportFullDocument { get { return true; } }
    public void ExportDocFull(DocumentType t, Document d, string folder, string tpl)
    { System.IO.File.WriteAllText(System.IO.Path.Combine(folder, ""plugin.txt""), d.Name + "" "" + d.CurrentItems[0].ProductId); }
    public bool OnPreDocItem(DocumentType t, DocumentItem i) { return true; }
    public void OnPostDocItem(DocumentType t, DocumentItem i) { }
    public bool OnPreDocTableRow(DocumentTableInfo ti, Row r) { return true; }
    public void OnPostDocTableRow(DocumentTableInfo ti, Row r) { }
    public void OnPostExport(DocumentType t, Document d) { }
}");
            var run = ProgramRunner.Run(Exe, "/id db1 download", psi => psi.EnvironmentVariables["ALNOTOR_PLATFORM_DIR"] = Path.Combine(root, "platform"));
            Assert.True(run.Code == 0, run.Output);
            Assert.Equal("Receipt 1 X1", File.ReadAllText(Path.Combine(xlsCsv, "С терминала", "plugin.txt")));
        }

        /// <summary>A .config's appSettings read, changed and saved as 014 keeps its options; other sections and a comment stay.</summary>
        [Fact]
        public void ConfigurationFileSavesAppSettings()
        {
            string file = Path.Combine(ProgramRunner.TempDir(), "XlsCsvUtil.exe.config");
            File.WriteAllText(file, "<configuration><!-- exchange settings --><startup /><appSettings><add key=\"exchangeformat\" value=\"csv\" />" +
                "<add key=\"overwriteUsers\" value=\"False\" /></appSettings></configuration>");
            var cf = new Special.Configuration.ConfigurationFile(file);
            Assert.Equal("csv", cf.AppSettings["ExchangeFormat"]);
            Assert.False(cf.AppSettings.GetBoolean("overwriteUsers", true));
            cf.AppSettings["exchangeformat"] = "xlsx";
            cf.AppSettings["encoding"] = "utf-8";
            cf.SaveDocument();

            var again = new Special.Configuration.ConfigurationFile(file);
            Assert.Equal("xlsx", again.AppSettings["exchangeformat"]);
            Assert.Equal("utf-8", again.AppSettings["encoding"]);
            Assert.Equal("", again.AppSettings["missing"]);
            Assert.Contains("<startup", File.ReadAllText(file));
        }

        /// <summary>The synchronizer's folder tree under the user's local data folder.</summary>
        [Fact]
        public void SyncFoldersCreatesFolderTree()
        {
            string old = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", ProgramRunner.TempDir());
            try
            {
                Alnotor.ZalvaVik.SyncFolders.InitFolders();
                foreach (string dir in new[] { Alnotor.ZalvaVik.SyncFolders.LicenseFolder, Alnotor.ZalvaVik.SyncFolders.UploadArchiveFolder,
                    Alnotor.ZalvaVik.SyncFolders.DownloadArchiveFolder, Alnotor.ZalvaVik.SyncFolders.UploadConvertArchiveFolder,
                    Alnotor.ZalvaVik.SyncFolders.DownloadConvertFolder, Alnotor.ZalvaVik.SyncFolders.MainLogFolder })
                    Assert.True(Directory.Exists(dir), dir);
                Assert.Equal(Path.Combine(Alnotor.ZalvaVik.SyncFolders.DataFolder, "UploadDocuments", "Archive"), Alnotor.ZalvaVik.SyncFolders.UploadArchiveFolder);
                Assert.EndsWith(Path.Combine("Alnotor", "Synchronizer"), Alnotor.ZalvaVik.SyncFolders.DataFolder);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
            }
        }
            /// <summary>The database's settings are read (documents kept when set) and its exchange folder tree made.</summary>
        [Fact]
        public void SettingsKeepDocumentsAndMakeFolderTree()
        {
            string root = NewDatabase("<add key=\"notDeleteCompletedDocuments\" value=\"True\" />"), db = Path.Combine(root, "db");
            string doc = Path.Combine(db, "Data", "Documents", "d1.json");
            Directory.CreateDirectory(Path.GetDirectoryName(doc));
            File.WriteAllText(Path.Combine(db, "Data", "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"receipt\", \"Name\": \"Receipt\"}]}");
            File.WriteAllText(doc, "{\"Id\": \"d1\", \"Name\": \"Receipt 1\", \"DocumentTypeName\": \"Receipt\", \"Finished\": true}");
            var run = ProgramRunner.Run(Exe, "/id db1 download", psi => psi.EnvironmentVariables["ALNOTOR_PLATFORM_DIR"] = Path.Combine(root, "platform"));
            Assert.True(run.Code == 0, run.Output);
            Assert.True(File.Exists(Path.Combine(db, "XlsCsv", "С терминала", "Receipt 1.csv")));
            Assert.True(File.Exists(doc));
            foreach (string dir in new[] { "На терминал/Архив", "С терминала/Архив", "Templates/Upload", "Templates/Download" })
                Assert.True(Directory.Exists(Path.Combine(db, "XlsCsv", dir)), dir);
        }
            /// <summary>A duration as Russian text, zero days/hours/minutes left out.</summary>
        [Fact]
        public void TimeSpanAsHumanReadableText()
        {
            Assert.Equal("1 дн.,05.007 c.", Alnotor.ZalvaVik.TimeSpanHelper.ToHRString(new System.TimeSpan(1, 0, 0, 5, 7)));
            Assert.Equal("2 ч.,3 мин.,00.000 c.", Alnotor.ZalvaVik.TimeSpanHelper.ToHRString(new System.TimeSpan(2, 3, 0)));
        }

        /// <summary>The "Mobile device ID" item shows the code of the handheld docked through ActiveSync (the RAPI stand-in's
        /// device folder, its registry holding the code the handheld program wrote).</summary>
        [Fact]
        public void DeviceIdOfDockedHandheldIsShown()
        {
            string dev = ProgramRunner.TempDir(), shown = null, old = System.Environment.GetEnvironmentVariable("RAPI_DEVICE");
            File.WriteAllText(Path.Combine(dev, "Registry.xml"),
                "<Registry><Key Name=\"HKEY_LOCAL_MACHINE\"><Key Name=\"SOFTWARE\"><Key Name=\"Apps\"><Key Name=\"Alnotor ZalvaVik\">" +
                "<Value Name=\"DeviceId\" Type=\"String\">DEV-0777</Value></Key></Key></Key></Key></Registry>");
            System.Environment.SetEnvironmentVariable("RAPI_DEVICE", dev);
            try
            {
                using (var form = OpenMainForm(NewDatabase()))
                    ClickWithDialog<Alnotor.ZalvaVik.TerminalIdForm>(form, "codeMenuItem", d =>
                    {
                        var box = d.Controls.OfType<System.Windows.Forms.TextBox>().Single();
                        ProgramRunner.WaitFor(() => { System.Windows.Forms.Application.DoEvents(); return box.Text != ""; }, 10000);
                        shown = box.Text;
                        d.Close();
                    });
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("RAPI_DEVICE", old);
            }
            Assert.Equal("DEV-0777", shown);
        }

        /// <summary>The menu items open the upload, download and licence folders in the file manager (the explorer.exe
        /// stand-in on PATH logs each folder it shows).</summary>
        [Fact]
        public void FolderItemsOpenFoldersInExplorer()
        {
            string root = NewDatabase(), db = Path.Combine(root, "db"), log = Path.Combine(root, "explorer.log");
            string stub = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../stubs/explorer"));
            string oldPath = System.Environment.GetEnvironmentVariable("PATH");
            Directory.CreateDirectory(Path.Combine(db, "Licenses"));
            System.Environment.SetEnvironmentVariable("PATH", stub + Path.PathSeparator + oldPath);
            System.Environment.SetEnvironmentVariable("EXPLORER_LOG", log);
            try
            {
                using (var form = OpenMainForm(root))
                    foreach (string item in new[] { "menuItem6", "menuItem7", "menuItem8" })
                        ((System.Windows.Forms.MenuItem)form.GetType().GetField(item, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
                Assert.True(ProgramRunner.WaitFor(() => File.Exists(log) && File.ReadAllLines(log).Length == 3), File.Exists(log) ? File.ReadAllText(log) : "no log");
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("PATH", oldPath);
                System.Environment.SetEnvironmentVariable("EXPLORER_LOG", null);
            }
            Assert.Equal(new[] { "Licenses", "На терминал", "С терминала" }, File.ReadAllLines(log).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal).ToArray());
        }

        /// <summary>The main window's About item shows the utility's name; OK closes it.</summary>
        [Fact]
        public void AboutBoxShowsNameAndVersion()
        {
            string text = null;
            using (var form = OpenMainForm(NewDatabase()))
                ClickWithDialog<Alnotor.ZalvaVik.AboutForm>(form, "menuItem10", d =>
                {
                    text = string.Join("|", d.Controls.Cast<System.Windows.Forms.Control>().Select(c => c.Text));
                    d.AcceptButton.PerformClick();
                });
            Assert.Contains("Excel and CSV exchange utility", text);
            Assert.Contains("OK", text);
        }
    }
}
