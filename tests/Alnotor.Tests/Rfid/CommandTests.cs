using System.Linq;
using Alnotor.Parsing;
using Alnotor.RFID;
using Alnotor.RFID.LLRP;
using Xunit;

namespace Alnotor.Tests.Rfid
{
    /// <summary>017: command text to commands and reader access specs.</summary>
    public class CommandTests
    {
        [Fact]
        public void ReadCommand_ParsesIntoReadsAndPrefilters()
        {
            var cmd = (RfidReadCommand)RfidCommand.Parse("READ epc, x = tid(0, 4) WHERE tid(0,1) == \"E2\"");
            Assert.Equal("READ epc, x = (hex)tid(0,32) WHERE tid(0,8) == \"E2\"", cmd.ToString());
            var spec = new Command(cmd);
            Assert.Equal(new[] { RfidBankId.EPC, RfidBankId.TID }, spec.Reads.Select(r => r.BankId).ToArray());
            PreFilter tid = spec.Prefilters.Single(p => p.BankId == RfidBankId.TID);
            Assert.Equal(8, tid.LengthInBits);
            Assert.Equal("E2", HexString.GetBinaryString(tid.GetRightBitOrderData()));
        }

        [Fact]
        public void WriteCommand_ParsesIntoWrites()
        {
            var cmd = (RfidWriteCommand)RfidCommand.Parse("WRITE user(2,4) = (uint) 0x12345678 WHERE chipModel == monza4qt");
            var spec = new Command(cmd);
            AccessWrite write = spec.Writes.Single(w => w.DataLength > 0);
            Assert.Equal(RfidBankId.USER, write.BankId);
            Assert.Equal(1, write.OffsetInWords);
            Assert.Equal("12345678", HexString.GetBinaryString(write.Data));
        }

        [Fact]
        public void FirstSyntax_IsParsedWhenTheSecondRefusesIt()
        {
            var cmd = (RfidReadCommand)RfidCommand.Parse("READ (ansi) tid AS t");
            var field = (CustomRfidField)Assert.Single(cmd.ReadParams).Field;
            Assert.Equal(RfidBankId.TID, field.BankId);
            Assert.Equal(CustomRfidFieldConvertion.ANSI, field.Convertion);
            Assert.True(field.ReadFullBank);
        }

        [Fact]
        public void ReadResult_IsDecodedIntoTheTag()
        {
            var cmd = (RfidReadCommand)RfidCommand.Parse("READ x = user(0,4)");
            var tag = new RfidTag();
            cmd.DecodeResult(new RfidBankData(RfidBankId.USER, "12345678"), tag);
            Assert.Equal("12345678", tag.ExtendedFields["x"]);
        }

        [Fact]
        public void WhereOnKnownFields_PostFiltersTagsAndRefusesContradictions()
        {
            var api = new Api();
            var cmd = (RfidReadCommand)RfidCommand.Parse("READ epc WHERE epc.serial == \"1234\"");
            Assert.True(cmd.ApplyPostFilters(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "1234"))));
            Assert.False(cmd.ApplyPostFilters(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "1"))));

            var contradicting = RfidCommand.Parse("READ epc WHERE epc.serial == \"1\" and epc.serial == \"2\"");
            Assert.Contains("Contradicting", Assert.Throws<System.ArgumentException>(() => contradicting.Validate()).Message);
        }

        [Fact]
        public void MalformedCommand_IsRefused()
        {
            Assert.Throws<ParsingException>(() => RfidCommand.Parse("READ epc WHERE"));
        }
    }
}
