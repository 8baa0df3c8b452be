using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>
    /// 014: the exchange utility started as its scheduler does (/id &lt;database&gt; upload|download) on a database made
    /// for the run: its products filled from .csv and .xlsx files, its finished documents written as .xlsx and .csv.
    /// </summary>
    public class XlsCsvUtilTests
    {
        static readonly string Exe = Path.GetFullPath(Path.Combine(ProgramRunner.Dir, "../../../../programs/XlsCsvUtil/bin/Debug/XlsCsvUtil.exe"));

        readonly string _root = ProgramRunner.TempDir();

        string Db => Path.Combine(_root, "db");
        string Data => Path.Combine(Db, "Data");
        string UploadDir => Path.Combine(Db, "XlsCsv", "На терминал");
        string DownloadDir => Path.Combine(Db, "XlsCsv", "С терминала");

        public XlsCsvUtilTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "platform"));
            Directory.CreateDirectory(UploadDir);
            Directory.CreateDirectory(Data);
            File.WriteAllText(Path.Combine(_root, "platform", "AppInstances.xml"),
                "<AppInstanceCollection type=\"Alnotor.Infrastructure.AppInstanceCollection\"><AppInstance><Id>db1</Id><Name>Shop</Name><Folder>" + Db +
                "</Folder><AppId>RetailFull</AppId></AppInstance></AppInstanceCollection>");
            File.WriteAllText(Path.Combine(Db, "settings.xml"), "<AppInstanceSettings type=\"Alnotor.Infrastructure.AppInstanceSettings\"><Mode>Local</Mode></AppInstanceSettings>");
        }

        void Config(string format, string extra = "")
        {
            File.WriteAllText(Path.Combine(Db, "XlsCsv", "XlsCsvUtil.exe.config"),
                "<configuration><appSettings><add key=\"exchangeformat\" value=\"" + format + "\" />" + extra + "</appSettings></configuration>");
        }

        (int Code, string Output) Run(string args) =>
            ProgramRunner.Run(Exe, "/id db1 " + args, psi => psi.EnvironmentVariables["ALNOTOR_PLATFORM_DIR"] = Path.Combine(_root, "platform"));

        string Products => File.ReadAllText(Path.Combine(Data, "products.json"));

        [Fact]
        public void UploadFillsProductsFromCsvThenXlsx()
        {
            Config("csv");
            File.WriteAllText(Path.Combine(UploadDir, "products.csv"), "Product.Id;Product.Name;Packing.Id\nP1;Milk;pcs\nP2;Bread;pcs\n");
            var run = Run("upload");
            Assert.True(run.Code == 0, run.Output);
            Assert.Contains("\"Milk\"", Products);
            Assert.Contains("\"Bread\"", Products);

            Config("xlsx");
            var wb = new XSSFWorkbook();
            ISheet sheet = wb.CreateSheet("Products");
            string[][] rows = { new[] { "Product.Id", "Product.Name", "Packing.Id" }, new[] { "X1", "Tea", "box" } };
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[i].Length; j++)
                    (sheet.GetRow(i) ?? sheet.CreateRow(i)).CreateCell(j).SetCellValue(rows[i][j]);
            using (var f = File.Create(Path.Combine(UploadDir, "products.xlsx")))
                wb.Write(f);
            run = Run("upload");
            Assert.True(run.Code == 0, run.Output);
            Assert.Contains("\"Tea\"", Products);
            Assert.DoesNotContain("\"Milk\"", Products);

            // a row never written (a blank row) does not end the import: the product after it is uploaded, the blank row is reported
            string[] last = { "X2", "Coffee", "box" };
            for (int j = 0; j < last.Length; j++)
                (sheet.GetRow(3) ?? sheet.CreateRow(3)).CreateCell(j).SetCellValue(last[j]);
            using (var f = File.Create(Path.Combine(UploadDir, "products.xlsx")))
                wb.Write(f);
            run = Run("upload closeerr");
            Assert.Contains("1 lines of the source file were not processed", run.Output);
            Assert.Contains("\"Coffee\"", Products);
        }

        /// <summary>Users and the database's only table from .xls files: users keep their fields (raw cells were not converted),
        /// the table file fills the table and is not read as a document too (it was: exit code 1).</summary>
        [Fact]
        public void UploadFillsUsersAndTheOnlyTableFromXls()
        {
            Config("xls");
            File.WriteAllText(Path.Combine(Data, "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"receipt\", \"Name\": \"Receipt\"}], " +
                "\"Tables\": [{\"Name\": \"Prices\", \"Uni\": \"prices\", \"Fields\": [{\"FieldName\": \"code\"}, {\"FieldName\": \"price\"}]}]}");
            var files = new[] { ("users", new[] { "Id", "Name", "GroupName" }, new[] { "u7", "Ann", "Clerks" }), ("Prices", new[] { "code", "price" }, new[] { "P1", "10" }) };
            foreach (var (name, header, row) in files)
            {
                var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
                ISheet sheet = wb.CreateSheet(name);
                for (int j = 0; j < header.Length; j++)
                {
                    (sheet.GetRow(0) ?? sheet.CreateRow(0)).CreateCell(j).SetCellValue(header[j]);
                    (sheet.GetRow(1) ?? sheet.CreateRow(1)).CreateCell(j).SetCellValue(row[j]);
                }
                using (var f = File.Create(Path.Combine(UploadDir, name + ".xls")))
                    wb.Write(f);
            }
            var run = Run("upload closeerr");
            Assert.True(run.Code == 0, run.Output);
            string users = File.ReadAllText(Path.Combine(Data, "users.json"));
            Assert.Contains("\"Ann\"", users);
            Assert.Contains("\"Clerks\"", users);
            Assert.Contains("\"P1\"", File.ReadAllText(Path.Combine(Data, "Tables", "Prices.json")));
        }

        /// <summary>A configuration file replaces the database's configuration with its own warehouses and operations
        /// (they went into the current configuration's lists and were lost); a file without operations has none. In the
        /// XML format the documents beside it are uploaded, and it is not taken for one (that ended the upload with exit code 1).</summary>
        [Fact]
        public void UploadReplacesTheConfigurationWithItsWarehousesAndOperations()
        {
            Config("xml");
            foreach (var name in new[] { "Receipt 1", "Receipt 2" })
                new Alnotor.DataCollection.Xml.XmlSerializer().Serialize(new Alnotor.Warehouse.Document { Name = name, WarehouseId = "south" }, Path.Combine(UploadDir, name + ".xml"));
            File.WriteAllText(Path.Combine(Data, "environment.json"), "{\"Warehouses\": [{\"Id\": \"old\", \"Name\": \"Old\"}]}");
            string xml = "<Environment type=\"Alnotor.Warehouse.Environment\"><DocumentTypes><DocumentType><Uni>r</Uni><Name>Receipt</Name></DocumentType></DocumentTypes>"
                + "<Warehouses><Warehouse><Id>main</Id><Name>Main store</Name></Warehouse><Warehouse><Id>south</Id><Name>South</Name></Warehouse></Warehouses>"
                + "<Operations><Operation><Name>Greet</Name></Operation></Operations></Environment>";
            File.WriteAllText(Path.Combine(UploadDir, "Alnotor.Warehouse.Environment.xml"), xml);
            var run = Run("upload closeerr");
            Assert.True(run.Code == 0, run.Output);
            var env = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Data, "environment.json")));
            Assert.Equal(new[] { "Main store", "South" }, env["Warehouses"].Select(w => (string)w["Name"]));
            Assert.Equal("Greet", (string)env["Operations"].Single()["Name"]);
            Assert.Equal(2, Directory.GetFiles(Path.Combine(Data, "Documents")).Length);

            File.WriteAllText(Path.Combine(_root, "Alnotor.Warehouse.Environment.xml"), xml.Replace("<Operations><Operation><Name>Greet</Name></Operation></Operations>", ""));
            var loaded = Alnotor.Warehouse.Environment.LoadFromDirectory(_root, null);
            Assert.Empty(loaded.ConfigurationOperations);
            Assert.Contains("<Warehouses>", new Alnotor.DataCollection.Xml.XmlSerializer().Serialize(loaded));
        }

        [Fact]
        public void DownloadWritesFinishedDocumentAsXlsxAndCsv()
        {
            Config("csv", "<add key=\"outputFormats\" value=\"xlsx;csv\" />");
            File.WriteAllText(Path.Combine(Data, "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"receipt\", \"Name\": \"Receipt\"}]}");
            Directory.CreateDirectory(Path.Combine(Data, "Documents"));
            File.WriteAllText(Path.Combine(Data, "Documents", "d1.json"),
                "{\"Id\": \"d1\", \"Name\": \"Receipt 1\", \"DocumentTypeName\": \"Receipt\", \"Finished\": true, \"CurrentItems\": " +
                "[{\"ProductId\": \"X1\", \"PackingId\": \"box\", \"Fields\": [{\"FieldName\": \"CurrentQuantity\", \"Value\": 3}]}]}");
            var run = Run("download");
            Assert.True(run.Code == 0, run.Output);
            Assert.Contains("X1;;;box;;3", File.ReadAllText(Path.Combine(DownloadDir, "Receipt 1.csv")));
            using (var f = File.OpenRead(Path.Combine(DownloadDir, "Receipt 1.xlsx")))
            {
                ISheet sheet = WorkbookFactory.Create(f).GetSheetAt(0);
                var cells = Enumerable.Range(0, sheet.LastRowNum + 1).Select(sheet.GetRow).Where(r => r != null)
                    .SelectMany(r => r.Cells).Select(c => c.ToString()).ToList();
                Assert.Contains("Receipt 1", cells);
                Assert.Contains("X1", cells);
                Assert.Contains("3", cells);
            }
            Assert.False(File.Exists(Path.Combine(Data, "Documents", "d1.json")));
        }

        /// <summary>`full`: upload, then download (one after the other on one synchronizer); both done, exit 0.</summary>
        [Fact]
        public void FullExchangeUploadsProductsAndDownloadsDocuments()
        {
            Config("csv");
            File.WriteAllText(Path.Combine(UploadDir, "products.csv"), "Product.Id;Product.Name;Packing.Id\nP1;Milk;pcs\n");
            File.WriteAllText(Path.Combine(Data, "environment.json"), "{\"DocumentTypes\": [{\"Uni\": \"receipt\", \"Name\": \"Receipt\"}]}");
            Directory.CreateDirectory(Path.Combine(Data, "Documents"));
            File.WriteAllText(Path.Combine(Data, "Documents", "d1.json"), "{\"Id\": \"d1\", \"Name\": \"Receipt 1\", \"DocumentTypeName\": \"Receipt\", \"Finished\": true}");
            var run = Run("full");
            Assert.True(run.Code == 0, run.Output);
            Assert.Contains("\"Milk\"", Products);
            Assert.True(File.Exists(Path.Combine(DownloadDir, "Receipt 1.csv")), run.Output);
        }

        [Fact]
        public void ProductsFileWithoutCodeColumnFailsWithExitCode1()
        {
            Config("csv");
            File.WriteAllText(Path.Combine(UploadDir, "products.csv"), "Product.Code;Product.Name;Packing.Id\nP9;Salt;pcs\n");
            var run = Run("upload closeerr");
            Assert.Equal(1, run.Code);
            Assert.True(run.Output.Contains("Колонка кода товара не задана в схеме выгрузки."), run.Output);
            Assert.False(File.Exists(Path.Combine(Data, "products.json")));
        }
    }
}
