using System;
using System.IO;
using Alnotor.Diagnostics;
using Alnotor.Warehouse.Compact;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    [Collection("Handheld device")]
    public class DiagnosticsTests
    {
        [Fact]
        public void ActionProfile_AppendsCsvRow_AndNewLogWritesGroupTimes()
        {
            string csv = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExternalInterface).Assembly.CodeBase).LocalPath), "ActionDiagnostics.csv");
            File.Delete(csv);
            ExternalInterface.CoreUtils = new CoreUtils(Path.GetTempPath());

            ExternalInterface.OnActionBegin("a1", "Scan product", "ScanAction");
            ExternalInterface.OnActionEnd("a1");
            string[] lines = File.ReadAllLines(csv);
            Assert.StartsWith("Начало;", lines[0]);
            Assert.Contains(";a1;Scan product;ScanAction;", lines[1]);
            Assert.Contains(";1;", lines[1]); // call count

            ExternalInterface.OnActionBegin("g1", true);
            ExternalInterface.OnActionEnd("g1", null);
            DiagnosticsHelper.SetNewLog();
            string[] dumps = Directory.GetFiles(PathConfiguration.MainPath, "*.msprflr");
            Assert.NotEmpty(dumps);
            foreach (string f in dumps) File.Delete(f);
        }

        [Fact]
        public void PerformScan_ReachesTheDeviceScanner()
        {
            System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", "HHT");
            try
            {
                CommonDevice.DeviceName = "PitechLPT20MobileComputer";
                string got = null;
                CommonDevice.Current.Scanner.Scanned += (s, e) => got = e.Barcode;
                new CoreUtils(Path.GetTempPath()).PerformScan("4600000000005");
                Assert.Equal("4600000000005", got);
            }
            finally
            {
                CommonDevice.DisposeAll();
                CommonDevice.DeviceName = null;
                System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", null);
            }
        }
    }
}
