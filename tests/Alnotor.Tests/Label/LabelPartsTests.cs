using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;
using Xunit;

namespace Alnotor.Tests.Label
{
    /// <summary>024: printer models, 1-D barcodes and pictures.</summary>
    public class LabelPartsTests
    {
        [Fact]
        public void ReadsThePrinterModelsAndMatchesABluetoothPrinter()
        {
            using (var stream = typeof(PrinterSetting).Assembly.GetManifestResourceStream(PrinterModelsReader.ResourceName))
            {
                var zebra = PrinterModelsReader.Read(stream).First(m => m.Name == "Zebra ZPL 300 dpi");
                Assert.Equal(PrinterLanguageType.ZPL, zebra.LanguageType);
                Assert.Equal(300f, zebra.Dpi.DpiX);
                Assert.Equal(new[] { "ZDesigner", "Zebra" }, zebra.SearchPatterns);
            }
            string xml = "<PrinterModels><Model><Name>M</Name><Language>cpcl</Language><BthInfo><MajorClass>1664</MajorClass><Subversion>2</Subversion><Manufacturer>10</Manufacturer></BthInfo>" +
                "<BthInfo><MajorClass>1664</MajorClass><Version>3</Version><Subversion>4</Subversion><Manufacturer>10</Manufacturer></BthInfo></Model></PrinterModels>";
            var model = PrinterModelsReader.Read(new MemoryStream(Encoding.UTF8.GetBytes(xml))).Single();
            Assert.Equal(PrinterLanguageType.CPCL, model.LanguageType);
            Assert.True(model.CheckBthInfo(1664, 9, 2, 10));
            Assert.True(model.CheckBthInfo(1664, 3, 4, 10));
            Assert.False(model.CheckBthInfo(1664, 9, 4, 10));
        }

        [Fact]
        public void DrawsUpcABarsWithTheCheckDigit()
        {
            var generator = new XRUPCAGenerator();
            var data = new XRBarCodeViewData { Module = 2, Brush = Brushes.Black, ShowText = false };
            using (var bmp = new Bitmap(250, 60))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                generator.Draw(g, new RectangleF(0, 0, 250, 60), "03600029145", data);
            }
            Assert.Equal("003600029145", data.FinalText);
            Assert.Equal(95, data.Pattern.Count);
            // UPC-A 036000291452: the last digit, 2, is the check digit (odd-parity right half "1101100")
            Assert.Equal("1101100101", string.Concat(data.Pattern.Cast<bool>().Skip(85).Select(b => b ? '1' : '0')));

            var supp = new XRUPCSupplemental2Generator();
            var suppData = new XRBarCodeViewData { Module = 1, Brush = Brushes.Black };
            using (var bmp = new Bitmap(40, 10))
            using (var g = Graphics.FromImage(bmp))
                supp.Draw(g, new RectangleF(0, 0, 40, 10), "34", suppData);
            // 34 % 4 = 2: first digit even parity, second odd
            Assert.Equal("1011" + "0100001" + "01" + "0100011", string.Concat(suppData.Pattern.Cast<bool>().Select(b => b ? '1' : '0')));
        }

        [Fact]
        public void TurnsAStoredPictureIntoAnImage()
        {
            using (var bmp = new Bitmap(7, 5))
            {
                bmp.SetPixel(3, 2, Color.Red);
                var image = (Bitmap)new Picture(bmp).GetImage();
                Assert.Equal(new Size(7, 5), image.Size);
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(3, 2).ToArgb());
            }
        }
    }
}
