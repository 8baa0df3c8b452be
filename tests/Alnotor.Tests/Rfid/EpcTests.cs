using Alnotor.RFID;
using Alnotor.RFID.GS1;
using Xunit;

namespace Alnotor.Tests.Rfid
{
    /// <summary>017: EPCs from GS1 numbers and barcodes, to hex and URIs and back.</summary>
    public class EpcTests
    {
        // no fields of library types: 005's register test loads this assembly's types without the library

        [Fact]
        public void Sgtin96_EncodesToHexAndUris_AndDecodesBack()
        {
            var api = new Api();
            Epc epc = api.EPCfromSGTIN(4601234, 567890, 1, "1234");
            Assert.Equal("303518D64A2A9480000004D2", epc.BinaryString);
            Assert.Equal("urn:epc:id:sgtin:4601234.567890.1234", epc.URI);
            Assert.Equal("urn:epc:tag:sgtin-96:1.4601234.567890.1234", epc.EPCTagURI);

            RfidTag tag = api.CreateTag("303518D64A2A9480000004D2");
            Assert.Equal(epc.URI, ((Epc)tag.Identity).URI);
        }

        [Theory]
        [InlineData("sscc", "315518D648499602D2000000", "urn:epc:id:sscc:4601234.1234567890")]
        [InlineData("gdti", "2C1518D64860720000001A85", "urn:epc:id:gdti:4601234.12345.6789")]
        [InlineData("grai", "331518D6480C0E4000001A85", "urn:epc:id:grai:4601234.012345.6789")]
        [InlineData("giai", "341518D64800000000003039", "urn:epc:id:giai:4601234.00000000000012345")]
        public void OtherSchemes_EncodeToHexAndUri_AndDecodeBack(string scheme, string hex, string uri)
        {
            var api = new Api();
            Epc epc = scheme == "sscc" ? api.EPCfromSSCC(4601234, 1234567890, 2)
                : scheme == "gdti" ? api.EPCfromGDTI(4601234, 12345, "6789")
                : scheme == "grai" ? api.EPCfromGRAI(4601234, 12345, "6789")
                : api.EPCfromGIAI(4601234, 12345);
            Assert.Equal(hex, epc.BinaryString);
            Assert.Equal(uri, epc.URI);
            Assert.Equal(uri, Epc.Decode(hex).URI);
        }

        [Theory]
        [InlineData("(01)04601234567893(21)77", "urn:epc:id:sgtin:4601234.056789.77")]
        [InlineData("0104601234567893\u001D2177", "urn:epc:id:sgtin:4601234.056789.77")]
        [InlineData("(00)046012341234567895", "urn:epc:id:sscc:4601234.0123456789")]
        public void Barcode_BecomesEpc(string barcode, string uri)
        {
            Assert.Equal(uri, new Api().EPCfromBarcode(barcode, 1).URI);
        }

        [Fact]
        public void CompanyPrefixLength_ComesFromTheGcpList()
        {
            GCPStorage.Instance.AddPrefix("469000123", 9);
            Assert.Equal(9, GCPStorage.Instance.GetGCPLengthByGTIN("04690001234564"));
            Assert.Equal("urn:epc:id:sgtin:469000123.0456.7", new Api().EPCfromBarcode("04690001234564", 1, "7").URI);
        }

        [Fact]
        public void Ean13_BecomesSgtinWithCheckDigitKept()
        {
            Epc.Sgtin epc = (Epc.Sgtin)new Api().EPCfromBarcode("4601234567893", 1, "5");
            Assert.Equal("urn:epc:id:sgtin:4601234.056789.5", epc.URI);
            Assert.Equal("4601234567893", epc.EAN13);
        }
    }
}
