using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Alnotor.Barcoding;
using Alnotor.CompactForms;
using Alnotor.Warehouse.Compact;
using Microsoft.Win32;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>
    /// Each adapter chosen by the CommonDevice setting: a label given to the stand-in scanner reaches the client as
    /// text with its barcode type; symbology enable/disable, backup/restore; device id.
    /// </summary>
    [Collection("Handheld device")]
    public class DeviceAdapterTests : IDisposable
    {
        private static readonly string MachineId = File.ReadAllText("/etc/machine-id").Trim().ToUpperInvariant();

        private readonly List<BarcodeScannedEventArgs> scans = new List<BarcodeScannedEventArgs>();
        private readonly KeyForm keys = new KeyForm();

        private class KeyForm : FormControl
        {
            public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            public void Release(Keys key) { OnKeyUp(new KeyEventArgs(key)); }
        }

        private BarcodeScanner Choose(string setting)
        {
            CommonDevice.DeviceName = setting;
            BarcodeScanner scanner = CommonDevice.Current.Scanner;
            scanner.Scanned += (s, e) => scans.Add(e);
            scanner.TurnOn();
            return scanner;
        }

        private void Trigger(Keys key, System.Action present)
        {
            keys.Press(key);
            present();
            keys.Release(key);
        }

        public void Dispose()
        {
            CommonDevice.DisposeAll();
            CommonDevice.DeviceName = null;
            keys.Dispose();
        }

        [Fact]
        public void M3Black1D_ScanWithTriggerKey_AndDeviceId()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"System\MobileCompia\OSVersion"))
                key.SetValue("Model", "m3black");
            try
            {
                Choose("M3Black1DComputer");
                Trigger(Keys.F22, () => ScannerNet.Scanner.Present("0104600000000005", "UCC/EAN-128"));
                Assert.Equal("0104600000000005", scans[0].Barcode);
                Assert.Equal(BarcodeType.GS1_128, scans[0].Type);

                Trigger(Keys.F22, () => ScannerNet.Scanner.Present("4600000000005", "EAN-13"));
                Assert.Equal(BarcodeType.Undefined, scans[1].Type);

                Assert.Equal("M3-BLACK-" + MachineId, CommonDevice.Current.GetDeviceId());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"System\MobileCompia");
            }
        }

        [Fact]
        public void SELTAREL_Imager_TypesAndSymbologies()
        {
            BarcodeScanner scanner = Choose("SELTARELComputer");
            Trigger(Keys.F14, () => ImagerNet.Imager.Present("4600000000005", "EAN-13"));
            Assert.Equal("4600000000005", scans[0].Barcode);
            Assert.Equal(BarcodeType.EAN13, scans[0].Type);

            scanner.EnableBarcodeType(BarcodeType.QRCODE__Any, true);
            Trigger(Keys.F14, () => ImagerNet.Imager.Present("4600000000005", "EAN-13"));
            Assert.Single(scans);
            Trigger(Keys.F14, () => ImagerNet.Imager.Present("hello", "QR Code"));
            Assert.Equal(BarcodeType.QRCODE, scans[1].Type);

            scanner.DisableBarcodeType(BarcodeType.QRCODE__Any);
            scanner.EnableDefaultBarcodeTypes();
            Trigger(Keys.F14, () => ImagerNet.Imager.Present("4600000000005", "EAN-13"));
            Assert.Equal(3, scans.Count);

            Assert.Equal("M3-BLACK-" + MachineId, CommonDevice.Current.GetDeviceId());
        }

        [Fact]
        public void Pitech_OneReadPerTurnOn_SymbologiesBackupRestore_DeviceId()
        {
            System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", "HHT");
            try
            {
                BarcodeScanner scanner = Choose("PitechLPT20MobileComputer");
                PT.Barcode.Reader.Present("4600000000005", PT.Barcode.DecoderTypes.EAN13);
                Assert.Equal(BarcodeType.EAN13, scans[0].Type);
                Assert.False(scanner.IsTurnedOn);

                scanner.BackupSymbologySettings();
                scanner.EnableBarcodeType(BarcodeType.GS1_128, true);
                scanner.TurnOn();
                PT.Barcode.Reader.Present("4600000000005", PT.Barcode.DecoderTypes.EAN13);
                Assert.Single(scans);
                PT.Barcode.Reader.Present("0104600000000005", (PT.Barcode.DecoderTypes)0x3F);
                Assert.Equal(BarcodeType.GS1_128, scans[1].Type);

                scanner.RestoreSymbologySettings();
                scanner.TurnOn();
                PT.Barcode.Reader.Present("0104600000000005", (PT.Barcode.DecoderTypes)0x3F);
                Assert.Equal(BarcodeType.Code128, scans[2].Type); // EAN128 flag restored to off

                Assert.Equal("PITECH-LPT20-" + MachineId.Substring(16), CommonDevice.Current.GetDeviceId());
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", null);
            }
        }

        [Fact]
        public void Pitech_UnknownModel_IsNotSupported()
        {
            System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", "Some PC");
            try
            {
                CommonDevice.DeviceName = "PitechLPT20MobileComputer";
                Exception ex = Assert.ThrowsAny<Exception>(() => CommonDevice.Current);
                Assert.Contains("not supported", ex.InnerException.Message);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("COREDLL_OEMINFO", null);
            }
        }

        [Fact]
        public void Honeywell_Decoder_SymbologiesBackupRestore_DeviceId()
        {
            BarcodeScanner scanner = Choose("HoneywellMobileComputer");
            var ean13 = HSM.Embedded.Decoding.SymbologyConfigurator.CodeID.EAN13;
            Trigger(Keys.Print, () => HSM.Embedded.Decoding.DecodeAssembly.Present("4600000000005", ean13));
            Assert.Equal("4600000000005", scans[0].Barcode);
            Assert.Equal(BarcodeType.EAN13, scans[0].Type);
            Assert.False(scanner.IsTurnedOn); // a read turns the scanner off

            scanner.BackupSymbologySettings();
            scanner.EnableBarcodeType(BarcodeType.QR, true);
            scanner.TurnOn();
            Trigger(Keys.Print, () => HSM.Embedded.Decoding.DecodeAssembly.Present("4600000000005", ean13));
            Assert.Single(scans);

            scanner.RestoreSymbologySettings();
            Trigger(Keys.Print, () => HSM.Embedded.Decoding.DecodeAssembly.Present("4600000000005", ean13));
            Assert.Equal(2, scans.Count);

            Assert.Equal("DOLPHIN-60S-" + MachineId, CommonDevice.Current.GetDeviceId());
        }

        [Fact]
        public void IntermecSK3_ReadTrimsLineEnds_SymbologiesBackupRestore_DeviceId()
        {
            BarcodeScanner scanner = Choose("IntermecSK3Computer");
            Intermec.DataCollection2.BarcodeReader.Present("A1\r\n", "CODE_128");
            Intermec.DataCollection2.BarcodeReader.Present("A\r\n1", "CODE_128");
            Assert.Equal(new[] { "A1", "A\r\n1" }, scans.ConvertAll(e => e.Barcode));
            Assert.Equal(BarcodeType.Undefined, scans[0].Type);

            scanner.BackupSymbologySettings();
            scanner.EnableBarcodeType(BarcodeType.QR_CODE, true);
            Assert.False(Intermec.DataCollection2.BarcodeReader.Present("A1", "CODE_128"));
            Assert.True(Intermec.DataCollection2.BarcodeReader.Present("Q", "QR_CODE"));
            scanner.RestoreSymbologySettings();
            Assert.True(Intermec.DataCollection2.BarcodeReader.Present("A1", "CODE_128"));

            scanner.DisableBarcodeType(BarcodeType.CODE_128);
            scanner.EnableDefaultBarcodeTypes();
            Assert.True(Intermec.DataCollection2.BarcodeReader.Present("A1", "CODE_128"));

            Assert.Equal("INTERMEC-" + MachineId, CommonDevice.Current.GetDeviceId());
        }

        [Fact]
        public void UnknownDeviceSetting_Throws()
        {
            CommonDevice.DeviceName = "NoSuchComputer";
            Assert.ThrowsAny<Exception>(() => CommonDevice.Current);
        }
    }
}
