using System.Collections.Generic;
using System.IO;
using Alnotor.Barcoding;
using Alnotor.Compact.Core.Intermec.SK3;
using Alnotor.Warehouse.Compact;
using CheckMark.ScanLib;
using Intermec.DataCollection2;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>Scanner adapters that have no computer class of their own (034, 036).</summary>
    [Collection("Handheld device")]
    public class ScannerOnlyAdapterTests
    {
        [Fact]
        public void Intermec_ReadTrimsLineEnds_SymbologiesBackupRestore()
        {
            var scans = new List<BarcodeScannedEventArgs>();
            using (var scanner = new IntermecBarcodeScanner())
            {
                scanner.Scanned += (s, e) => scans.Add(e);
                Assert.False(BarcodeReader.Present("A1\r\n", "CODE_128")); // turned off
                scanner.TurnOn();
                BarcodeReader.Present("A1\r\n", "CODE_128");
                BarcodeReader.Present("A\r\n1", "CODE_128");
                Assert.Equal(new[] { "A1", "A\r\n1" }, scans.ConvertAll(e => e.Barcode));
                Assert.Equal(BarcodeType.Undefined, scans[0].Type);

                scanner.BackupSymbologySettings();
                scanner.EnableBarcodeType(BarcodeType.QR_CODE, true);
                Assert.False(BarcodeReader.Present("A1", "CODE_128"));
                Assert.True(BarcodeReader.Present("Q", "QR_CODE"));
                scanner.RestoreSymbologySettings();
                Assert.True(BarcodeReader.Present("A1", "CODE_128"));

                scanner.DisableBarcodeType(BarcodeType.CODE_128);
                scanner.EnableDefaultBarcodeTypes();
                Assert.True(BarcodeReader.Present("A1", "CODE_128"));
            }
        }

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
