/*
 * Renders label designs either to a printer or to image files. Each entry point first binds field
 * names to data values and optionally auto-resizes the design from the bound __LblWidth__ and
 * __LblHeight__ values. It then draws every visible panel through DarawLBL, turning the whole
 * Graphics first when the label itself is rotated. Receipt labels take a separate route through
 * DrawerReceiptLabel, and multi-record jobs go through MultiPrintDocument, which yields one page
 * or image per call. Design sizes are in hundredths of an inch and are scaled to pixels by a
 * DPI/100 factor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Linq;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;
using System.Text.RegularExpressions;

namespace Alnotor.WindowsPrintingLblLabels
{    
    public class PrintPageInfo
    {
        /// <summary>
        /// Matches names that start with two backslashes followed by a server and a share segment,
        /// such as \\server\printer; PrintPage uses it to recognize shared network printers.
        /// </summary>
        public const string SharedPrinterPattern = @"^(\\)(\\[\w\.-_]+)(\\{1}(([\w-][\w-\s]*[\w-]+[$$]?)|([\w-][$$]?$)))+";

        /// <summary>
        /// PrintReceiptLabelWithPropagatePartsToImage
        /// </summary>
        public static Bitmap PrintReceiptLabelWithPropagatePartsToImage(DesignPageInfo designPageInfo, string[] keys, object[] data, int dpiX, int dpiY)
        {
            var dpiFactorX = dpiX / 100f;
            var dpiFactorY = dpiY / 100f;
            var dpiFactor = new SizeF(dpiFactorX, dpiFactorY);
            // Binding comes before auto-resize because the resize reads the label width and height
            // from the bound values.
            var bindingControls = designPageInfo.Bind(keys, data);

            if (designPageInfo.AutoResize)
            {                
                designPageInfo = PrintPageInfo.CalcSizeDesignPageInfo(designPageInfo, bindingControls);
            }
            
            var lablePrinter = new DrawerReceiptLabel(designPageInfo, dpiFactor, bindingControls, null);
            return lablePrinter.PrintToImage();
        }

        /// <summary>
        /// keys and data are parallel arrays, and data needs at least keys.Length items. Null or
        /// empty keys are skipped, and a repeated key keeps its last value. The design is bound to
        /// the map, and the map is also returned for later rebinding.
        /// </summary>
        internal static Dictionary<string, object> Bind(DesignPageInfo designPageInfo, string[] keys, object[] data)
        {
            Dictionary<string, object> bindingControls = new Dictionary<string, object>();

            for (int i = 0; i < keys.Length; i++)
            {
                string key = keys[i];
                object value = data[i];
                if (!string.IsNullOrEmpty(key))
                {
                    bindingControls[key] = value;
                }
            }

            designPageInfo.Bind(bindingControls);
            return bindingControls;
        }

        public static void DarawLBL(Graphics g, DesignPageInfo designPageInfo, SizeF dpiFactor, Size pageSize, string[] keys, object[] data)
        {
            Bind(designPageInfo, keys, data);
            DarawLBL(g, designPageInfo, dpiFactor, pageSize);
        }

        /// <summary>
        /// Rounded VisibleClipBounds size, used by RotateGraphics to size the rotation rectangle;
        /// for an unclipped 400×600 bitmap in pixels it gives 400×600.
        /// </summary>
        internal static Size GetPrintableSize(Graphics g)
        {            
            var clip = g.VisibleClipBounds;            
            float x = clip.X < 0 ? clip.X : 0;
            float y = clip.Y < 0 ? clip.Y : 0;
            int w = (int)(Math.Round(clip.Width));
            int h = (int)(Math.Round(clip.Height));

            return new Size(w, h);
        }

        /// <summary>
        /// For a 400×600 bitmap at 90 degrees, rect is 600×400, and rotating about 0,0 sends its
        /// corners to x between -400 and 0 and y between 0 and 600; the appended translation then
        /// removes the offset of the bounds computed from those corners.
        /// </summary>
        public static void RotateGraphics(Graphics g, float RotationAngle)
        {
            var graphicsSize = GetPrintableSize(g);

            RectangleF rect;
            // At 90 or 270 degrees the label is laid out with swapped dimensions so that it fits
            // the bitmap after turning.
            if (RotationAngle == 90 || RotationAngle == 270)
            {
                rect = new RectangleF(0, 0, graphicsSize.Height, graphicsSize.Width);
            }
            else
            {
                rect = new RectangleF(0, 0, graphicsSize.Width, graphicsSize.Height);
            }

            float x = (rect.X + rect.Width) / 2;
            float y = (rect.Y + rect.Height) / 2;

            var pointRef = new PointF(0, 0); // for calc offsets after rotation
            var matrix = new Matrix();
            matrix.RotateAt(RotationAngle, pointRef, MatrixOrder.Append); // Rotates about the point (0, 0) 

            PointF[] basePoints = TransformationPanelInfo.CreatePoints(rect);
            matrix.TransformPoints(basePoints);

            // correct offsets after rotating
            var basebBounds = TransformationPanelInfo.CalcRectangle(basePoints);
            float deltaX = basebBounds.Location.X - rect.X;
            float deltaY = basebBounds.Location.Y - rect.Y;
            // Append applies the shift after the rotation, in the rotated result's coordinates.
            matrix.Translate(-deltaX, -deltaY, MatrixOrder.Append);

            // remove rounding error
            basePoints = TransformationPanelInfo.CreatePoints(rect);
            matrix.TransformPoints(basePoints);
            basebBounds = TransformationPanelInfo.CalcRectangle(basePoints);

            // Combines the rotation with the transform already on g rather than replacing it.
            g.MultiplyTransform(matrix);
        }
                
        /// <summary>
        /// Clears the page area to white, then draws each visible panel in its own clipped box; the
        /// clip set for the last panel stays on g afterwards.
        /// </summary>
        public static void DarawLBL(Graphics g, DesignPageInfo designPageInfo, SizeF dpiFactor, Size pageSize)
        {            
            g.SetClip(new Rectangle(new Point(0, 0), pageSize));
            g.Clear(Color.White);
            var transform = g.Transform;
            foreach (var panel in designPageInfo.Panels)
            {
                var elements = panel.GlyphInfo;
                var glyph = elements.Glyph;

                if (!glyph.Visible)
                    continue;

                var bounds = panel.Bounds;
                // Panel positions are scaled to pixels and rounded up; X 25 at 300 DPI gives 75,
                // and at 203 DPI it gives 50.75, drawn at 51.
                var panelX = bounds.X * dpiFactor.Width;
                var panelY = bounds.Y * dpiFactor.Height;

                int px = (int)Math.Ceiling(panelX);
                int py = (int)Math.Ceiling(panelY);

                // The box size comes from the glyph's size, not the panel bounds, and is not
                // rounded.
                var b = new RectangleF(
                    px,
                    py,
                    (glyph.Size.Width * dpiFactor.Width),
                    (glyph.Size.Height * dpiFactor.Height));

                if (panel.RotationAngle != 0)
                {
                    var matrix = g.Transform;

                    RectangleF f = new RectangleF(px, py, b.Width, b.Height);
                    panel.RestoreMatrix(f);
                    g.MultiplyTransform(panel.Matrix);
                }

                // Translating to the panel origin lets the glyph render at 0,0 and lets the clip
                // be given in panel-local coordinates.
                g.TranslateTransform(px, py);
                g.SetClip(new RectangleF(0, 0, b.Width, b.Height));

                glyph.Render(g, dpiFactor);

                // The translation is undone before the inverse rotation, reversing the order in
                // which they were applied, so each panel starts from the same transform.
                g.TranslateTransform(-px, -py);

                if (panel.RotationAngle != 0)
                {
                    g.MultiplyTransform(panel.InvertedMatrix);
                }
            }
        }

        /// <summary>
        /// Converts millimetres to hundredths of an inch, rounding up; 100 mm gives ceil(393.7) =
        /// 394.
        /// </summary>
        static Size GetRealSize(int width, int height, int angle)
        {
                Size returnRealSize = new Size(width, height);
                width = (int)Math.Ceiling((returnRealSize.Width * 100) / 25.4f);
                height = (int)Math.Ceiling((returnRealSize.Height * 100) / 25.4f);
                return new Size(width, height);
        }

        /// <summary>
        /// Each side comes from the bound label value in millimetres or, when that is missing, from
        /// the design's own size converted back and truncated; 394 hundredths of an inch gives
        /// (int)100.08 = 100.
        /// </summary>
        static Size GetPaperSizeInMM(DesignPageInfo designPageInfo, Dictionary<string, object> keyValues)
        {
            int? height = null;
            int? width = null;
            var realSize = designPageInfo.PrintingPageInfo.GetRealSize();
            height = DesignPageInfo.GetValueFromDictionary<int>(keyValues, "__LblHeight__");
            if (height == null)
            {
                height = (int)(realSize.Height * 25.4f / 100);
            }
            width = DesignPageInfo.GetValueFromDictionary<int>(keyValues, "__LblWidth__");
            if (width == null)
            {
                width = (int)(realSize.Width * 25.4f / 100);
            }

            return new Size(width.Value, height.Value);
        }

        /// <summary>
        /// Needs both __LblHeight__ and __LblWidth__ bound; if either is missing, the design is
        /// returned unchanged.
        /// </summary>
        static DesignPageInfo CalcSizeDesignPageInfo(DesignPageInfo designPageInfo, Dictionary<string, object> keyValues)
        {
            int? height = null;
            int? width = null;
            height = DesignPageInfo.GetValueFromDictionary<int>(keyValues, "__LblHeight__");
            if (height == null)
            {
                return designPageInfo;
            }
            width = DesignPageInfo.GetValueFromDictionary<int>(keyValues, "__LblWidth__");
            if (width == null)
            {
                return designPageInfo;
            }
            var realSize = GetRealSize(width.Value, height.Value, designPageInfo.RotateLbl);
            // A height of zero, or any receipt label, keeps the design's own height, so only the
            // width follows the bound value.
            if (realSize.Height == 0 || designPageInfo.IsReceiptLbl)
            {
                realSize.Height = designPageInfo.PrintingPageInfo.GetRealSize().Height;
            }
            // Resize gives a new design, so the values are bound again on it before it is
            // returned.
            var newDesignPageInfo = ResizerPanels.Resize(designPageInfo, realSize);
            newDesignPageInfo.Bind(keyValues);
            return newDesignPageInfo;
        }
        

        /// <summary>
        /// Draw a label into image
        /// </summary>
    	public static Bitmap DrawLblToImage(DesignPageInfo designPageInfo, string[] keys, object[] data, int dpiX, int dpiY)
        {
            var bindingControls = Bind(designPageInfo, keys, data);

            if (designPageInfo.AutoResize)
            {                
                designPageInfo = PrintPageInfo.CalcSizeDesignPageInfo(designPageInfo, bindingControls);
            }

            // Bitmap size in pixels is the size in hundredths of an inch times DPI/100; 394 at 300
            // DPI gives 1182.
            var realSize = designPageInfo.PrintingPageInfo.GetRealSize();
            float dpiFactorX = (dpiX / 100f);
            float dpiFactorY = (dpiY / 100f);
            var width = (int)Math.Ceiling(realSize.Width * dpiFactorX);
            var height = (int)Math.Ceiling(realSize.Height * dpiFactorY);
            
            Size imageSize = new Size(width, height);
            SizeF dpiFactor = new SizeF(dpiFactorX, dpiFactorY);

            // At 90 or 270 degrees the bitmap takes the label's width and height swapped; they
            // swap back after RotateGraphics so DarawLBL clips to the label's own layout.
            if (designPageInfo.RotateLbl == 90 || designPageInfo.RotateLbl == 270)
            {
                imageSize = new Size(imageSize.Height, imageSize.Width);
            }
            
            var image = new Bitmap(imageSize.Width, imageSize.Height);
            image.SetResolution(dpiX, dpiY);
            using (var g = Graphics.FromImage(image))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                g.CompositingQuality = CompositingQuality.AssumeLinear;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                g.Clear(System.Drawing.Color.White);
                if (designPageInfo.RotateLbl != 0)
                {
                    PrintPageInfo.RotateGraphics(g, designPageInfo.RotateLbl);
                    if (designPageInfo.RotateLbl == 90 || designPageInfo.RotateLbl == 270)
                    {
                        imageSize = new Size(imageSize.Height, imageSize.Width);
                    }
                }

                PrintPageInfo.DarawLBL(g, designPageInfo, dpiFactor, imageSize);
            }

            return image;
        }

        public static void PrintLblToImage(DesignPageInfo designPageInfo, string[] keys, object[] data, int dpiX, int dpiY, string fileName)
        {
            // Receipt labels are written by their own routine, which receives fileName as given,
            // with no extension added.
            if (designPageInfo.IsReceiptLbl)
            {
                PrintReceiptLabelWithPropagatePartsToImage(designPageInfo, keys, data, dpiX, dpiY, fileName);
                return;
            }

            using (var image = PrintPageInfo.DrawLblToImage(designPageInfo, keys, data, dpiX, dpiY))
            {
                // fileName is used as a base name, e.g. out becomes out.jpg.
                var path = fileName + ".jpg";
                image.Save(path, ImageFormat.Jpeg);

            }
        }

        public static void PrintMultiPageToImage(DesignPageInfo designPageInfo, string[] dataFieldNames, List<object[]> multiPrintData,
                                          int dpiX, int dpiY, string fileName, int copies)
        {
            if (designPageInfo == null)
                throw new ArgumentNullException("designPageInfo");

            var dpiFactorX = dpiX / 100f;
            var dpiFactorY = dpiY / 100f;

            // Page size is fixed from the first record's bound values, so every image has the same
            // size; an empty list makes this index throw.
            var keyValues = designPageInfo.Bind(dataFieldNames, multiPrintData[0]);
            Size sizePaperInMM = GetPaperSizeInMM(designPageInfo, keyValues);
            // Millimetres to pixels: 100 mm at 203 DPI is 20300 / 25.4 = 799.2, rounded up to 800.
            var width = (int)Math.Ceiling(sizePaperInMM.Width * dpiX / 25.4);
            var height = (int)Math.Ceiling(sizePaperInMM.Height * dpiY / 25.4);
            Size imageSize = new Size(width, height);


            using (var printDocument = new MultiPrintDocument(designPageInfo, "",
                dataFieldNames, multiPrintData, null, copies))
            {
                int image = 1;

                while (true)
                {                    
                    Bitmap printImage = new Bitmap(imageSize.Width, imageSize.Height);
                    printImage.SetResolution(dpiX, dpiY);

                    bool moreImages = false;

                    using (var g = Graphics.FromImage(printImage))
                    {
                        g.PageUnit = GraphicsUnit.Pixel;
                        g.CompositingQuality = CompositingQuality.AssumeLinear;
                        g.PixelOffsetMode = PixelOffsetMode.Half;
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                        g.Clear(System.Drawing.Color.White);
                        // The returned flag ends the loop when it is false.
                        moreImages = printDocument.PrintDocumentToImage(g, imageSize);
                    }

                    // Each page is saved before the flag is checked, so at least one file is
                    // written; files are numbered from 1, e.g. out_1.png, out_2.png.
                    printImage.Save($"{fileName}_{image}.png", ImageFormat.Png);
                    printImage.Dispose();
                    
                    if (!moreImages)
                        break;

                    ++image;
                }

            }
        }

        public static void PrintReceiptLabelWithPropagatePartsToImage(DesignPageInfo designPageInfo, string[] keys, object[] data, int dpiX, int dpiY, string fileName)
        {
            var dpiFactorX = dpiX / 100f;
            var dpiFactorY = dpiY / 100f;
            var dpiFactor = new SizeF(dpiFactorX, dpiFactorY);
            var bindingControls = designPageInfo.Bind(keys, data);

            if (designPageInfo.AutoResize)
            {                
                designPageInfo = PrintPageInfo.CalcSizeDesignPageInfo(designPageInfo, bindingControls);
            }

            // The drawer is given PrintReceiptLabelToImage.PrintImage as a callback, and that
            // object holds the file name and design.
            var printReceiptToImage = new PrintReceiptLabelToImage(fileName, designPageInfo);
            var lablePrinter = new DrawerReceiptLabel(designPageInfo, dpiFactor, bindingControls, printReceiptToImage.PrintImage);
            lablePrinter.Print();
        }

        public static void PrintPage(string printerName, DesignPageInfo designPageInfo, string[] dataFieldNames, object[] data,
                                     int copies, byte[] printerSetting)
        {
            if (designPageInfo == null)
                throw new ArgumentNullException("designPageInfo");
            try
            {
                using (var printDocument = new PrintDocument(designPageInfo, printerName, copies, printerSetting, dataFieldNames, data))
                {
                    // StandardPrintController prints without the status dialog that the default
                    // controller shows.
                    printDocument.PrintController = new StandardPrintController();
                    if (Type.GetType("Mono.Runtime") != null)
                        printDocument.PrintController = new ImagePrintController();   // Mono: no Windows printer drivers
                    printDocument.Print();
                }
            }
            catch (InvalidPrinterException ex)
            {
                // A missing printer whose name has the shared \\server\share form gets a
                // dedicated, logged message, and a new exception replaces the original.
                if (Regex.IsMatch(printerName, SharedPrinterPattern))
                {
                    string message = string.Format(LR.GetLog("Unable to print to a shared network printer '{0}' with NETWORK SERVICE privileges. Read more …."), printerName);
                    Alnotor.Log.Write(message, Log.LogType.ErrorLR);
                    throw new Exception(message);
                }
                else
                {
                    Alnotor.Log.Write(ex);
                    throw;
                }
            }
            catch (Exception ex)
            {
                // An exception thrown from the first handler is not caught here, so each failure
                // is logged once.
                Alnotor.Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Uses the same controller choice as PrintPage, but errors propagate without being logged
        /// here.
        /// </summary>
        public static void PrintMultiPage(string printerName, DesignPageInfo designPageInfo, string[] dataFieldNames, List<object[]> multiPrintData,
                                   int copies, byte[] printerSetting)
        {

            if (designPageInfo == null)
                throw new ArgumentNullException("designPageInfo");

            using (var printDocument = new MultiPrintDocument(designPageInfo, printerName, dataFieldNames, multiPrintData,
                printerSetting, copies))
            {
                printDocument.PrintController = new StandardPrintController();
                if (Type.GetType("Mono.Runtime") != null)
                    printDocument.PrintController = new ImagePrintController();
                printDocument.Print();
            }

        }

    }
}
