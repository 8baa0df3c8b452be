using Alnotor.RFID;
using Alnotor.RFID.LLRP;
using RfidReaderDevice;
using Xunit;

namespace Alnotor.Tests.Rfid
{
    /// <summary>017 and 006: access specs of parsed commands, run by the stand-in reader device.</summary>
    public class ReaderTests
    {
        private static VirtualRfidReaderDevice DeviceWithTwoTags()
        {
            var api = new Api();
            var device = new VirtualRfidReaderDevice();
            device.AddTag(null, HexString.GetBinaryString(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "1")).Encode(RfidBankId.EPC)),
                "E2801105200001234567890A", "0000000000000000");
            device.AddTag(null, HexString.GetBinaryString(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "2")).Encode(RfidBankId.EPC)),
                "E2003412013D0000", "0000000000000000");
            return device;
        }

        [Fact]
        public void WriteCommand_ChangesOnlyTheTagsItsWhereSelects()
        {
            VirtualRfidReaderDevice device = DeviceWithTwoTags();
            var write = (RfidWriteCommand)RfidCommand.Parse("WRITE user(2,4) = (uint) 0x12345678 WHERE chipModel == monza4qt");

            RfidTag[] written = device.Execute(new Command(write));

            Assert.Equal("urn:epc:id:sgtin:4601234.567890.1", ((Alnotor.RFID.GS1.Epc)Assert.Single(written).Identity).URI);
            Assert.Equal("0000123456780000", device.GetBank(0, RfidBankId.USER));
            Assert.Equal("0000000000000000", device.GetBank(1, RfidBankId.USER));
        }

        [Fact]
        public void ReadCommand_ReadsTheBanksOfTheSelectedTags()
        {
            VirtualRfidReaderDevice device = DeviceWithTwoTags();
            var read = (RfidReadCommand)RfidCommand.Parse("READ tid WHERE chipModel == monza4qt");

            RfidTag tag = Assert.Single(device.Execute(new Command(read)));
            Assert.Equal("Monza 4QT", tag.TID.ChipModel.DisplayName);
        }

        [Fact]
        public void AccessPassword_GuardsTheTag()
        {
            var api = new Api();
            var device = new VirtualRfidReaderDevice();
            device.AddTag("0000000011223344", HexString.GetBinaryString(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "1")).Encode(RfidBankId.EPC)),
                "E2801105200001234567890A", "0000000000000000");
            var write = (RfidWriteCommand)RfidCommand.Parse("WRITE user(2,4) = (uint) 1 WHERE chipModel == monza4qt");

            Assert.Empty(device.Execute(new Command(write)));
            write.AccessPassword = 0x11223344;
            Assert.Single(device.Execute(new Command(write)));
            Assert.Equal("0000000000010000", device.GetBank(0, RfidBankId.USER));
        }
    }
}
