using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;
using Alnotor.WindowsPrintingLblLabels;
using Xunit;

namespace Alnotor.Tests.Label
{
    /// <summary>024: label layouts loaded, bound, resized, rendered and encoded as printer languages.</summary>
    public class LabelTests
    {
        static readonly object[] Data = { "Green tea 100 g", "01234567890", true };

        static DesignPageInfo Load() => DesignPageInfoReader.Deserialize(LabelLayout.Xml());

        [Fact]
        public void LoadsALayoutWithItsGlyphsAndBindings()
        {
            var page = Load();
            Assert.Equal(new[] { "Name", "Code", "Rule", "Promo", "Logo" }, page.Panels.Select(p => p.ComponentName));
            var name = Assert.IsType<DevXLabelGlyph>(page.Panels[0].Component);
            Assert.Equal("ProductName", name.BindingName);
            Assert.Equal(14f, name.Font.Size);
            Assert.Equal(XRBarCodeSymbology.UPCA, Assert.IsType<DevXBarCodeGlyph>(page.Panels[1].Component).Symbology);
            Assert.Equal("ShowPromo", page.Panels[3].Component.GlyphVisible);
            Assert.Equal(new Size(200, 100), page.PrintingPageInfo.GetRealSize());
        }

        [Fact] // A layout with a bad value is refused
        public void CachesGoodLayoutsAndRefusesABadOne()
        {
            var cache = new CachedDesignPageInfo();
            string xml = LabelLayout.Xml();
            Assert.Same(cache.GetCachedDesignPageInfo(xml), cache.GetCachedDesignPageInfo(xml));
            string bad = LabelLayout.Xml("Huge");
            Assert.Throws<InvalidOperationException>(() => cache.GetCachedDesignPageInfo(bad));
            Assert.Throws<InvalidOperationException>(() => cache.GetCachedDesignPageInfo(bad));
        }

        [Fact]
        public void BindsDataAndEvaluatesVisibility()
        {
            var page = Load();
            page.Bind(LabelLayout.Keys, new object[] { "Rice", "123", false });
            Assert.Equal("Rice", ((DevXLabelGlyph)page.Panels[0].Component).Text);
            Assert.Equal("123", ((DevXBarCodeGlyph)page.Panels[1].Component).Text);
            Assert.True(page.Panels[0].Component.Visible);
            Assert.False(page.Panels[3].Component.Visible);
        }

        [Fact]
        public void ResizesALayoutToTheLabel()
        {
            var page = ResizerPanels.Resize(Load(), new Size(300, 150));
            Assert.Equal(new Size(300, 150), page.PrintingPageInfo.GetRealSize());
            Assert.True(page.Panels[0].Bounds.Right > 195);
        }

        [Fact]
        public void RendersABoundLabelToAnImageFile()
        {
            using (var bmp = PrintPageInfo.DrawLblToImage(Load(), LabelLayout.Keys, Data, 203, 203))
            {
                Assert.Equal(new Size(406, 203), bmp.Size);
                Assert.True(LabelLayout.Dark(bmp, new Rectangle(10, 10, 280, 60)) > 100);   // the name
                Assert.True(LabelLayout.Dark(bmp, new Rectangle(305, 10, 90, 60)) > 4000);  // the promo box
                Assert.True(LabelLayout.Dark(bmp, new Rectangle(40, 82, 340, 60)) > 1000);  // the bars
            }
            string file = Path.Combine(ProgramRunner.TempDir(), "label");
            PrintPageInfo.PrintLblToImage(Load(), LabelLayout.Keys, Data, 203, 203, file);
            Assert.True(new FileInfo(file + ".jpg").Length > 1000);
        }

        [Fact] // Under Mono the page is drawn into an image; the printer is a queue of the CUPS stand-in
        public void PrintsABoundLabelOnAWindowsPrinter()
        {
            string root = ProgramRunner.TempDir();
            // Mono lists the system's printers once a process: the queue PrinterSetupTests' wizard may have listed first
            Directory.CreateDirectory(Path.Combine(root, "printers", "Office"));
            System.Environment.SetEnvironmentVariable("CUPS_STANDIN_DIR", Path.Combine(root, "printers"));
            System.Environment.SetEnvironmentVariable(ImagePrintController.FolderVariable, Path.Combine(root, "out"));
            try
            {
                PrintPageInfo.PrintPage("Office", Load(), LabelLayout.Keys, Data, 1, null);
                // the printer's page (A4, Mono's default paper) at 96 dpi, the layout auto-resized to it
                using (var page = new Bitmap(Path.Combine(root, "out", "Office-1.png")))
                {
                    Assert.Equal(new Size(827, 1169), page.Size);
                    Assert.True(LabelLayout.Dark(page, new Rectangle(5, 5, 200, 30)) > 200);     // the name
                    Assert.True(LabelLayout.Dark(page, new Rectangle(750, 8, 35, 22)) > 700);    // the promo box
                    Assert.True(LabelLayout.Dark(page, new Rectangle(300, 540, 160, 60)) > 800); // the bars
                    Assert.Equal(0, LabelLayout.Dark(page, new Rectangle(100, 100, 600, 400)));
                }
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("CUPS_STANDIN_DIR", null);
                System.Environment.SetEnvironmentVariable(ImagePrintController.FolderVariable, null);
                Directory.Delete(root, true);
            }
        }

        static byte[] Encode(PrinterLanguageType language, string name)
        {
            var page = Load();
            var settings = new PrintLabelSettings();
            settings.Check(new PrinterSetting(203, 203, language));
            settings.Check(page);
            using (var bmp = PrintPageInfo.DrawLblToImage(page, LabelLayout.Keys, new object[] { name, "01234567890", false }, 203, 203))
            using (var g = ImgPrintingGraphicsCommon.FromSizeInSourcePoints(page.PrintingPageInfo.GetRealSize(), settings, DpiScale.DesignDefault, language))
            using (var stream = new MemoryStream())
            {
                g.PrintImage((Bitmap)bmp.Clone(), stream, true);
                return stream.ToArray();
            }
        }

        [Fact]
        public void EncodesTheBoundLabelAsZplAndCpcl()
        {
            string zpl = Encoding.ASCII.GetString(Encode(PrinterLanguageType.ZPL, "Rice"));
            Assert.Contains("^XA", zpl);
            Assert.Contains("^PW408", zpl);
            Assert.Contains("^XZ", zpl);
            Assert.NotEqual(zpl, Encoding.ASCII.GetString(Encode(PrinterLanguageType.ZPL, "Green tea")));

            string cpcl = Encoding.ASCII.GetString(Encode(PrinterLanguageType.CPCL, "Rice"));
            Assert.StartsWith("! 0 203 203", cpcl);
            Assert.Contains("PRINT", cpcl);
            foreach (var language in new[] { PrinterLanguageType.TSPL, PrinterLanguageType.EZPL, PrinterLanguageType.EscPos, PrinterLanguageType.TPCL, PrinterLanguageType.DPL })
                Assert.True(Encode(language, "Rice").Length > 300, language + " " + Encode(language, "Rice").Length);
        }

        /// <summary>The page drawn glyph by glyph through the printing graphics (as ZPL), and what zbarimg reads on it.</summary>
        static string DrawGlyphByGlyph(DesignPageInfo page, out Bitmap drawn)
        {
            var settings = new PrintLabelSettings { Dpi = new DpiScale(203, 203) };
            settings.Check(page);
            var g = new ImgPrintingGraphicsZPL(new Size(408, 203), settings, 2.03f, 2.03f);
            g.BeginPage();
            foreach (var panel in page.Panels)
            {
                g.SetClipAndRotation(panel);
                panel.Component.Render(g);
                g.ResetTransform();
            }
            using (var stream = new MemoryStream())
            {
                g.FinishAndRenderPage(stream);
                Assert.Contains("^GF", Encoding.ASCII.GetString(stream.ToArray()));
            }
            // the page the ^GF image is made of
            drawn = (Bitmap)typeof(ImgPrintingGraphics).GetField("_currentPage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(g);
            string file = Path.Combine(ProgramRunner.TempDir(), "page.png");
            drawn.Save(file, ImageFormat.Png);
            var zbar = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("zbarimg", "--raw -q " + file) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            string read = zbar.StandardOutput.ReadToEnd().Trim();
            Directory.Delete(Path.GetDirectoryName(file), true);
            return read;
        }

        [Fact]
        public void DrawsGlyphsThroughThePrintingGraphics()
        {
            var page = Load();
            page.Bind(LabelLayout.Keys, Data);
            Bitmap drawn;
            Assert.Equal("0012345678905", DrawGlyphByGlyph(page, out drawn));   // the bars decode
            Assert.True(LabelLayout.Dark(drawn, new Rectangle(326, 143, 50, 44)) > 1500);   // the picture
            // a QR code
            Assert.Equal("P42 Oat milk", DrawGlyphByGlyph(DesignPageInfoReader.Deserialize(LabelLayout.Xml(panels: LabelLayout.QrPanel("P42 Oat milk"))), out drawn));
        }

        [Fact]
        public void MakesACpclProgramOfTheWholeLabel()
        {
            var cpcl = new PrintAsImageCpCl(Load(), 203, 203, 203);
            cpcl.Bind(LabelLayout.Keys, Data);
            string text = cpcl.GetText();
            Assert.StartsWith("! 0 203 203 203 1\r\n", text);
            Assert.Contains("\r\nEG ", text);
            Assert.EndsWith("FORM\r\nPRINT\r\n", text);
        }
    }
}
