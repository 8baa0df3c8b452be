using Alnotor.RFID;
using Alnotor.RFID.GS1;
using Alnotor.RFID.ISO;
using Xunit;

namespace Alnotor.Tests.Rfid
{
    /// <summary>017: whole banks encoded and decoded.</summary>
    public class BankTests
    {
        [Fact]
        public void EpcBank_EncodesWithPcAndCrc16_AndDecodesBack()
        {
            var api = new Api();
            RfidTag tag = api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "1234"));
            string hex = HexString.GetBinaryString(tag.Encode(RfidBankId.EPC));
            Assert.Equal("22EE3000303518D64A2A9480000004D2", hex);

            var read = new RfidTag();
            read.Decode(new RfidBankData(RfidBankId.EPC, hex));
            Assert.Equal("urn:epc:id:sgtin:4601234.567890.1234", ((Epc)read.Identity).URI);

            read.Decode(new RfidBankData(RfidBankId.EPC, "22EF" + hex.Substring(4)));
            Assert.False(read.Identity.IsValid);

            Assert.Equal("urn:epc:id:sgtin:4601234.567890.1234", ((Epc)KnownRfidFields.Epc.Decode(KnownRfidFields.Epc.Encode(tag.Identity))).URI);
        }

        [Fact]
        public void TidBank_DecodesChipModelAndChipSerial()
        {
            RfidTag.TID_BANK tid = new Api().DecodeTID("E2801105200001234567890A");
            Assert.Equal("Monza 4QT", tid.ChipModel.DisplayName);
            Assert.Equal(0x105, tid.TMN);
            Assert.True(tid.IsMcsSerializable);
            Assert.Equal(5UL, tid.McsSerial >> 35);

            // the model number is written where it is read
            var made = new RfidTag.TID_BANK(0x801, 0x105, null);
            Assert.Equal("E2801105", HexString.GetBinaryString(made.Encode()));
        }

        [Fact]
        public void ReservedBank_KillPasswordFirstThenAccessPassword()
        {
            RfidTag.RESERVED_BANK bank = new Api().DecodeReserved("11223344AABBCCDD");
            Assert.Equal(0x11223344u, bank.KillPassword);
            Assert.Equal(0xAABBCCDDu, bank.AccessPassword);
            Assert.Equal("11223344AABBCCDD", HexString.GetBinaryString(new RfidTag.RESERVED_BANK(0xAABBCCDD, 0x11223344).Encode()));
        }

        [Fact]
        public void UserBank_LibraryItemRoundTrip()
        {
            var item = new LibraryItem { PrimaryItemIdentifier = "1234567", ISIL = "DE-1", Title = "Faust", ShelfLocation = "12AB", SetSize = 2, SetIndex = 1 };
            string hex = HexString.GetBinaryString(item.ToUSER_BANK().Encode());

            LibraryItem read = new Api().CreateLibraryItem(new Api().DecodeUSER(hex));
            Assert.Equal("1234567", read.PrimaryItemIdentifier);
            Assert.Equal("DE-1", read.ISIL);
            Assert.Equal("Faust", read.Title);
            Assert.Equal(2u, read.SetSize);
            Assert.Equal("12AB", read.ShelfLocation); // digits, then capitals: encoding threw
        }
    }
}
