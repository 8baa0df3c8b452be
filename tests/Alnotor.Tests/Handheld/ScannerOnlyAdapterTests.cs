using System.Collections.Generic;
using System.IO;
using CheckMark.ScanLib;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>036's scanner proxy: a scanner library of its own, not an adapter the client can choose.</summary>
    [Collection("Handheld device")]
    public class ScannerOnlyAdapterTests
    {
        [Fact]
        public void CheckMark_ProxyScansAndReadsTerminal()
        {
            var texts = new List<string>();
            using (var scanner = new ScannerProxy.Scanner())
            {
                scanner.OnScan += (s, e) => texts.Add(e.Data.Text);
                scanner.Enable();
                scanner.DisableDecoder(SCANTYPES.QRCODE);
                scanner.Scan();
                SimulatedScanner.Present("skip", SCANTYPES.QRCODE);
                SimulatedScanner.Present("4600000000005", SCANTYPES.EAN13);
                Assert.Equal(new[] { "4600000000005" }, texts);
                Assert.False(scanner.IsScanPending);
            }
            Assert.Equal(File.ReadAllText("/etc/machine-id").Trim().ToUpperInvariant(), new CheckMark.ScanLibEx.TerminalInfo().GetSerialNumber());
        }
    }
}
