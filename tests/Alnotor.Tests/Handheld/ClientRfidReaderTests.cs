using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Alnotor.CompactForms;
using Alnotor.Infrastructure;
using Alnotor.RFID;
using Alnotor.Warehouse.Compact;
using RfidReaderDevice;
using Xunit;

namespace Alnotor.Tests.Handheld
{
    /// <summary>006: the client's reader driver, triggered by the Space key of a client form.</summary>
    [Collection("Handheld device")]
    public class ClientRfidReaderTests
    {
        class KeyForm : FormControl
        {
            public KeyEventArgs Key(Keys key, bool down)
            {
                var e = new KeyEventArgs(key);
                if (down) OnKeyDown(e); else OnKeyUp(e);
                return e;
            }
        }

        [Fact]
        public void SpaceHeld_ReadsTheArmedCommandsBanks_EachTagOnce()
        {
            MainApp.CurrentApp = new AppInstanceInfo { AppInstance = new AppInstance { Folder = ProgramRunner.TempDir() } };
            var reader = new DefaultRfidReader { DeviceTypeName = "RfidReaderDevice.VirtualRfidReaderDevice, RfidReaderDevice", TriggerMode = RfidTriggerMode.Press };
            using (var form = new KeyForm())
            {
                reader.TurnOn(form);
                var device = (VirtualRfidReaderDevice)typeof(RfidReader).GetField("_reader", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(reader);
                var api = new Api();
                device.AddTag(null, HexString.GetBinaryString(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "1")).Encode(RfidBankId.EPC)),
                    "E2801105200001234567890A", "0000000000000000");
                device.AddTag(null, HexString.GetBinaryString(api.CreateTag(api.EPCfromSGTIN(4601234, 567890, 1, "2")).Encode(RfidBankId.EPC)),
                    "E2003412013D0000", "0000000000000000");
                var tags = new List<RfidTag>();
                reader.SuccessfulTagsReading += (s, e) => tags.AddRange(e.Tags);

                Assert.True(form.Key(Keys.Space, true).Handled);
                Assert.Empty(tags); // no command armed yet
                form.Key(Keys.Space, false);

                reader.ReadTags((RfidReadCommand)RfidCommand.Parse("READ tid"));
                form.Key(Keys.Space, true);
                Assert.Equal(RfidReaderState.ReadingTags, reader.State);
                Assert.Equal(2, tags.Count);
                Assert.Equal("Monza 4QT", tags[0].TID.ChipModel.DisplayName);
                form.Key(Keys.Space, false);
                Assert.Equal(RfidReaderState.Connected, reader.State);
                form.Key(Keys.Space, true);
                form.Key(Keys.Space, false);
                Assert.Equal(2, tags.Count); // a tag is handed on once per command
                form.Key(Keys.Space, true);
                reader.ReadTags((RfidReadCommand)RfidCommand.Parse("READ tid")); // a new command while the trigger is held reads at once
                Assert.Equal(RfidReaderState.ReadingTags, reader.State);
                Assert.Equal(4, tags.Count);
                form.Key(Keys.Space, false);

                reader.TurnOff();
                Assert.False(form.Key(Keys.Space, true).Handled); // the reader no longer takes the key
            }
        }
    }
}
