using System;
using System.IO;
using System.Threading;
using Alnotor.Barcoding;
using Alnotor.CompactForms;
using Alnotor.Diagnostics;
using Alnotor.Warehouse.Compact;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>
    /// The client shell as its user starts it (Start.Main /id db1): the database of the platform list opens, the user logs in
    /// with the barcode read by the device's scanner (the adapter chosen by the setting), the only warehouse is taken (its name
    /// from the file), the group's OnStart operation runs under 029's profiler and the main form shows the next label with its type.
    /// </summary>
    [Collection("Handheld device")]
    public class ClientShellTests
    {
        [Fact]
        public void Start_BarcodeLogin_MainFormGetsTheScanWithItsType()
        {
            string dir = ProgramRunner.TempDir();
            string db = Path.Combine(dir, "db");
            Directory.CreateDirectory(db);
            File.WriteAllText(Path.Combine(dir, "AppInstances.xml"), "<AppInstanceCollection type=\"Alnotor.Infrastructure.AppInstanceCollection\"><AppInstance><Id>db1</Id><Name>Test</Name><Folder>" + db + "</Folder><AppId>RetailFull</AppId></AppInstance></AppInstanceCollection>");
            File.WriteAllText(Path.Combine(db, "settings.xml"), "<AppInstanceSettings type=\"Alnotor.Infrastructure.AppInstanceSettings\"><Mode>Direct</Mode></AppInstanceSettings>");
            File.WriteAllText(Path.Combine(db, "Alnotor.Warehouse.Environment.xml"), "<Environment type=\"Alnotor.Warehouse.Environment\"><Users>"
                + "<User><Id>u1</Id><Name>Ivan</Name><Password>1</Password><Barcode>2000000000015</Barcode><GroupName>Store</GroupName><WarehouseIdsString>main</WarehouseIdsString></User>"
                + "<User><Id>u2</Id><Name>Olga</Name><Password>2</Password><Barcode>2000000000022</Barcode><GroupName>Store</GroupName><WarehouseIdsString>main</WarehouseIdsString></User>"
                + "</Users><Groups><UserGroup><Id>g1</Id><Name>Store</Name><OnStartHandlerName>Greet</OnStartHandlerName><DocumentTypeNames><String>Receipt</String></DocumentTypeNames></UserGroup></Groups>"
                + "<DocumentTypes><DocumentType><Uni>r</Uni><Name>Receipt</Name></DocumentType></DocumentTypes>"
                + "<Warehouses><Warehouse><Id>main</Id><Name>Main store</Name></Warehouse></Warehouses>"
                + "<Operations><Operation><Name>Greet</Name><Actions><Action><Id>greet1</Id><Name>Greeting</Name></Action></Actions></Operation></Operations></Environment>");
            string csv = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExternalInterface).Assembly.CodeBase).LocalPath), "ActionDiagnostics.csv");
            File.Delete(csv);
            System.Environment.SetEnvironmentVariable("ALNOTOR_PLATFORM_DIR", dir);
            System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", "HHT");
            CommonDevice.DeviceName = "PitechLPT20MobileComputer";
            Thread client = new Thread(() => Start.Main(new[] { "/id", "db1" }));
            client.SetApartmentState(ApartmentState.STA);
            try
            {
                client.Start();
                Assert.True(ProgramRunner.WaitFor(() => FormStack.Current is BarcodeLoginForm && FormStack.Current.Visible));
                Assert.True(ProgramRunner.WaitFor(() => Present("2000000000022", PT.Barcode.DecoderTypes.EAN13)));

                Assert.True(ProgramRunner.WaitFor(() => FormStack.Current is MainForm && FormStack.Current.Visible));
                Assert.Equal("Olga", MainApp.CurrentUser.Name);
                Assert.Equal("main", MainApp.CurrentWarehouse.Id);
                Assert.Equal("Main store", MainApp.CurrentWarehouse.Name);
                Assert.Contains(File.ReadAllLines(csv), line => line.Contains(";greet1;Greeting;Action;"));
                MainForm main = (MainForm)FormStack.Current;
                Assert.True(ProgramRunner.WaitFor(() => Present("0104600000000005", PT.Barcode.DecoderTypes.CODE128)));
                Assert.True(ProgramRunner.WaitFor(() => main.LastScan != null));
                Assert.Equal("0104600000000005", main.LastScan.Barcode);
                Assert.Equal(BarcodeType.Code128, main.LastScan.Type);
            }
            finally
            {
                if (FormStack.OwnerForm != null)
                    FormStack.OwnerForm.Invoke(new System.Action(FormStack.OwnerForm.Close));
                client.Join(20000);
                CommonDevice.DeviceName = null;
                Alnotor.Warehouse.Compact.Environment.Current = null;
                System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", null);
                System.Environment.SetEnvironmentVariable("ALNOTOR_PLATFORM_DIR", null);
            }
            Assert.False(client.IsAlive);
        }

        // The scanner is opened after the screen shows: a label waits until there is a reader.
        static bool Present(string text, PT.Barcode.DecoderTypes type)
        {
            try { PT.Barcode.Reader.Present(text, type); return true; }
            catch (System.InvalidOperationException) { return false; }
        }
    }
}
