using Alnotor.RFID;
using Alnotor.RFID.GS1;
using Xunit;

namespace Alnotor.Tests.Rfid
{
    public class EpcTests
    {
        private readonly Api api = new Api();

        [Fact]
        public void Sgtin96_EncodesToHexAndUris_AndDecodesBack()
        {
            Epc epc = api.EPCfromSGTIN(4601234, 567890, 1, "1234");
            Assert.Equal("303518D64A2A9480000004D2", epc.BinaryString);
            Assert.Equal("urn:epc:id:sgtin:4601234.567890.1234", epc.URI);
            Assert.Equal("urn:epc:tag:sgtin-96:1.4601234.567890.1234", epc.EPCTagURI);

            RfidTag tag = api.CreateTag("303518D64A2A9480000004D2");
            Assert.Equal(epc.URI, ((Epc)tag.Identity).URI);
        }

        [Fact]
        public void Sscc96_EncodesAndDecodesBack()
        {
            Epc epc = api.EPCfromSSCC(4601234, 1234567890, 2);
            Assert.Equal("315518D648499602D2000000", epc.BinaryString);
            Assert.Equal(epc.URI, Epc.Decode(epc.BinaryString).URI);
        }
    }
}
