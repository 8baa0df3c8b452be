using System;
using System.IO;
using System.Threading;
using Alnotor.Data;
using Alnotor.ZalvaVik;
using Xunit;

namespace Alnotor.Tests.Exchange
{
    /// <summary>014's CSV lines, ExchangeInfo and header aliases, the CSV file provider; 021's session templates with arithmetic.</summary>
    public class ExchangeHelpersTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "exch-" + Guid.NewGuid().ToString("N"));

        public ExchangeHelpersTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        [Fact]
        public void CsvLineSplitsQuotedFieldsAndSkipsComments()
        {
            var fields = CsvParser.ParseLine("1;\"Milk; 1 l\";\"say \"\"hi\"\"\"", ';', 4);
            Assert.Equal(new object[] { "1", "Milk; 1 l", "say \"hi\"", null }, fields.ToArray());
            Assert.Empty(CsvParser.ParseLine("  # comment", ';'));
        }

        [Fact]
        public void ExchangeInfoSkipsAFileAlreadyConvertedUntilItOrTheVersionChanges()
        {
            string file = Path.Combine(_dir, "products.csv");
            File.WriteAllText(file, "1;Milk");
            Assert.True(ExchangeInfo.IsNeedConvertXml(file, "5"));
            ExchangeInfo.SetConvertInfoXml(file, "5");
            Assert.False(ExchangeInfo.IsNeedConvertXml(file, "5"));
            Assert.True(ExchangeInfo.IsNeedConvertXml(file, "6"));
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
            Assert.True(ExchangeInfo.IsNeedConvertXml(file, "5"));
        }

        [Fact]
        public void ObsoleteColumnNamesTranslateToFieldNames()
        {
            bool translated;
            Assert.Equal("CurrentQuantity", DocumentNames.TranslateObsoleteName("{Факт}", out translated));
            Assert.True(translated);
            Assert.Equal("Colour", DocumentNames.TranslateObsoleteName("Colour", out translated));
            Assert.False(translated);
        }

        [Fact]
        public void CsvProviderWritesLinesAndReadsThemBack()
        {
            string file = Path.Combine(_dir, "doc.csv");
            using (var writer = new CsvDataProvider())
            {
                Assert.True(writer.InitExchange(file, ExchangeDirection.To));
                Assert.True(writer.SendData("a;b"));
                Assert.False(writer.SendData(""));
                writer.SendData("c;d");
                writer.CloseExchange();
            }
            Assert.Equal("a;b" + System.Environment.NewLine + "c;d", File.ReadAllText(file));
            using (var reader = new CsvDataProvider())
            {
                Assert.False(reader.InitExchange(file, ExchangeDirection.Both));
                Assert.True(reader.InitExchange(file, ExchangeDirection.From));
                Assert.Equal("a;b", reader.RetrieveData());
                Assert.Equal("c;d", reader.RetrieveData());
                Assert.Null(reader.RetrieveData());
                reader.CloseExchange();
            }
            foreach (string row in new[] { "", "e;f" }) // a later session appends after the last row, one that writes nothing leaves the file as it was
                using (var writer = new CsvDataProvider())
                {
                    writer.InitExchange(file, ExchangeDirection.To);
                    writer.SendData(row);
                    writer.CloseExchange();
                }
            Assert.Equal(string.Join(System.Environment.NewLine, "a;b", "c;d", "e;f"), File.ReadAllText(file));
        }

        [Fact]
        public void SessionCalculatesTemplatesFromNamedValues()
        {
            Session s = Session.ActiveSession;
            s["Qty"] = 3;
            s["Price"] = 2.5;
            Assert.Equal(7.5, s.CalcValue("Qty*Price"));
            Assert.Equal(-1.0, s.CalcValue("(Qty-Price)*-2"));
            Assert.Equal("3*", s.CalcValue("Qty*"));
            Assert.Equal(8.5, s.CalcValue("Qty*2+Price"));
            s.Remove("Qty");
            s.Remove("Price");
        }
    }
}
