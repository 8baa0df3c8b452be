using Alnotor.RFID;
using Alnotor.RFID.ANSI;
using Alnotor.RFID.ISO;
using Xunit;

namespace Alnotor.Tests.Rfid
{
    /// <summary>017: ISO UIIs (ANSI MH10.8.2 data identifiers, EAN.UCC packed objects) encoded and decoded.</summary>
    public class UiiTests
    {
        [Fact]
        public void AnsiUii_FromDataIdentifier_DecodesBack()
        {
            Uii uii = new Api().UIIfromDI("25S", "UN043325579ABC123");
            var read = Assert.IsType<AnsiUii>(Uii.Decode(uii.BinaryString, true));
            Assert.Equal("UN043325579ABC123", read["25S"]);

            Assert.True(Alnotor.Barcoding.DataIdentifier.GetByIdString("7Q").IsValid("12345678EA"));
            Assert.False(Alnotor.Barcoding.DataIdentifier.GetByIdString("7Q").IsValid("12345678EA, 3 boxes"));
        }

        [Fact]
        public void EanUccPackedObjects_DecodeBack()
        {
            var uii = new EANUCC();
            uii.SetAI(1, "04601234567893");
            uii.SetAI(21, "987654"); // the library packs numeric A/N data only
            uii.SetAI(10, "12345");

            var read = Assert.IsType<EANUCC>(Uii.Decode(uii.BinaryString, true));
            Assert.Equal("04601234567893", read.GetAI(1));
            Assert.Equal("987654", read.GetAI(21));
            Assert.Equal("12345", read.GetAI(10));
        }
    }
}
