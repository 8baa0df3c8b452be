using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Alnotor.Tests.Label
{
    /// <summary>A label layout made for the run: 2 x 1 inch (200 x 100 design units), a bound text, a
    /// bound UPC-A barcode, a line, a promo text shown only when ShowPromo is true and a black picture.</summary>
    static class LabelLayout
    {
        public static readonly string[] Keys = { "ProductName", "Barcode", "ShowPromo" };

        static string Soap(string body) => Convert.ToBase64String(Encoding.UTF8.GetBytes(
            "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body>" +
            "<a1:ObjectStorage id=\"ref-1\" xmlns:a1=\"urn:x\">" + body + "</a1:ObjectStorage></SOAP-ENV:Body></SOAP-ENV:Envelope>"));

        static string Serialized(string property, object value)
        {
            using (var ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, value);
                return "<SerializableInfo><Data>" + Convert.ToBase64String(ms.ToArray()) + "</Data><Name>" + property + "</Name></SerializableInfo>";
            }
        }

        static string Panel(string name, int x, int y, int w, int h, string type, string glyphBody, string componentInfo, string serializable = "")
        {
            return "<TransformationPanelInfo><Bounds><X>" + x + "</X><Y>" + y + "</Y><Width>" + w + "</Width><Height>" + h + "</Height></Bounds>" +
                "<RotationAngle>0</RotationAngle><GlyphInfo><Glyph xsi:type=\"" + type + "\"><Size><Width>" + w + "</Width><Height>" + h + "</Height></Size>" + glyphBody + "</Glyph>" +
                (componentInfo == null ? "" : "<ComponentInfo>" + componentInfo + "</ComponentInfo>") +
                "<SerializableData>" + serializable + "</SerializableData></GlyphInfo><ComponentName>" + name + "</ComponentName></TransformationPanelInfo>";
        }

        /// <summary>A 80 x 80 QR code of the text.</summary>
        public static string QrPanel(string text) => Panel("QR", 10, 10, 80, 80, "ZintBarcodeGlyph", "<TextToEncode>" + text + "</TextToEncode>", null);

        public static string Xml(string fitText = "NotFit", string panels = null)
        {
            return "<?xml version=\"1.0\"?><Alnotor xmlns=\"Alnotor.GlyphDesigner\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><Panels>" + (panels ??
                Panel("Name", 5, 5, 190, 30, "DevXLabelGlyph", "<FitText>" + fitText + "</FitText>",
                    Soap("<Text>name</Text><Style_X_Font>DejaVu Sans, 14pt</Style_X_Font><Style_X_ForeColor>Black</Style_X_ForeColor><Style_X_BackColor>White</Style_X_BackColor><Style_X_TextAlignment>MiddleLeft</Style_X_TextAlignment>")) +
                Panel("Code", 20, 40, 170, 55, "DevXBarCodeGlyph", "",
                    Soap("<Symbology>UPCA</Symbology><Module>1</Module><ShowText>true</ShowText><Style_X_Font>DejaVu Sans, 6pt</Style_X_Font>")) +
                Panel("Rule", 0, 36, 200, 2, "LineGlyph", "<Direction>Horizontal</Direction>", null) +
                Panel("Promo", 150, 5, 45, 30, "DevXLabelGlyph", "",
                    Soap("<Text>SALE</Text><Style_X_Font>DejaVu Sans, 10pt</Style_X_Font><Style_X_ForeColor>Black</Style_X_ForeColor><Style_X_BackColor>Black</Style_X_BackColor>"),
                    Serialized("GlyphVisible", "ShowPromo")) +
                Panel("Logo", 160, 70, 25, 22, "DevXImageGlyph", "",
                    Soap("<Image>iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAAAAABX3VL4AAAAC0lEQVR4nGNgAAEAAAYAAf6MZ8gAAAAASUVORK5CYII=</Image><Sizing>StretchImage</Sizing>"))) +
                "</Panels><PrintingPageInfo><Landscape>false</Landscape><PaperSize><PaperName>Label</PaperName><PaperWidth>200</PaperWidth><PaperHeight>100</PaperHeight></PaperSize></PrintingPageInfo>" +
                "<BindingCollection><DataBinding><BindingName>ProductName</BindingName><ObjectId>Name</ObjectId><PropertyName>Text</PropertyName></DataBinding>" +
                "<DataBinding><BindingName>Barcode</BindingName><ObjectId>Code</ObjectId><PropertyName>Text</PropertyName></DataBinding></BindingCollection>" +
                "<Margins><Left>0</Left><Right>0</Right><Top>0</Top><Bottom>0</Bottom></Margins></Alnotor>";
        }

        /// <summary>Dark pixels in a rectangle of the bitmap.</summary>
        public static int Dark(System.Drawing.Bitmap bmp, System.Drawing.Rectangle r)
        {
            int n = 0;
            for (int y = r.Top; y < r.Bottom && y < bmp.Height; y++)
                for (int x = r.Left; x < r.Right && x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.5f) n++;
            return n;
        }
    }
}
