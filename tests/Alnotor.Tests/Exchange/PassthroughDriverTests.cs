using System.IO;
using Alnotor.Mivanix.PassthroughDriver;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>018: the host's table rows buffered field by field; driver settings with the one-argument TR strings.</summary>
    public class PassthroughDriverTests
    {
        [Fact]
        public void HostFieldsGoIntoRowsByColumn()
        {
            var buffer = new TableBuffer();
            buffer.SetNextColumn(1);
            buffer.SetColumnValue("4600000000005");
            buffer.SetNextColumnValue(0, "Milk");
            buffer.RowDone();
            buffer.SetColumnValue("Bread");
            Assert.Equal(2, buffer.RowCount);
            Assert.Equal("4600000000005", buffer[0, 1]);
            Assert.Equal("Milk", buffer[0, 0]);
            Assert.Equal("Bread", buffer[1, 0]);
            Assert.Null(buffer[1, 1]);
            Assert.Equal(new[] { "Bread" }, buffer.LastRow);
        }

        [Fact]
        public void BadSettingsFileGivesNullAndSettingsRoundTrip()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "<not settings");
                Assert.Null(Settings.Load(file));
                new Settings { FileName = "/opt/driver.dll", ClassName = "Addon.X", AppId = "db1" }.Save(file);
                Settings loaded = Settings.Load(file);
                Assert.Equal("/opt/driver.dll", loaded.FileName);
                Assert.Equal("Addon.X", loaded.ClassName);
                Assert.Equal("db1", loaded.AppId);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
