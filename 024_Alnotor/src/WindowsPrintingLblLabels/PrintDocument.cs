/*
 * Adapts a label design to the System.Drawing print pipeline. The constructor applies the printer
 * name, device settings, copies, orientation and margins, binds the data values, and chooses one
 * of two PrintPage handlers. Ordinary labels are drawn as one page, either directly onto the
 * printer Graphics or, when rotated, through an offscreen bitmap. Receipt labels are handed to a
 * DrawerReceiptLabelToDocument that is created on the first page and decides after each page
 * whether another follows. Both handlers measure the printable area first and may replace
 * designPageInfo with an auto-resized copy before drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using Alnotor.ZalvaVik.Printing;
using Alnotor.Printing.Labels;
using Alnotor.Warehouse;

namespace Alnotor.WindowsPrintingLblLabels
{
    public class PrintDocument : System.Drawing.Printing.PrintDocument
    {
        #region Private Fields

        /// <summary>
        /// CheckAutoResize can replace this with a resized copy, so the handlers read it only after
        /// that call.
        /// </summary>
        private DesignPageInfo designPageInfo;

        #endregion

        #region Private Fields

        /// <summary>
        /// Field-name to value map built in the constructor; it is reused to rebind a resized
        /// design and to feed the receipt drawer.
        /// </summary>
        private Dictionary<string, object> keyValues;

        #endregion

        /// <summary>
        /// Применяет авторасчет размера содержимого, если это включено в настройках лейбла
        /// </summary>
        void CheckAutoResize(Size newSize)
        {
            if (designPageInfo.AutoResize)
            {
                // Resize returns a new design, so the data map is bound again to the resized copy.
                designPageInfo = ResizerPanels.Resize(designPageInfo, newSize);
                designPageInfo.BindAutoresize(keyValues);
            }
        }

        public PrintDocument(DesignPageInfo designPageInfo, string printerName, int copies, byte[] PrinterSettingParam, string[] dataFieldNames, object[] data)
        {
            this.designPageInfo = designPageInfo;

            DocumentName = designPageInfo.Name;
            PrinterSettings.PrinterName = printerName;
            // Device mode bytes are applied only when given; otherwise the named printer's own
            // defaults stay.
            if (PrinterSettingParam != null)
            {
                PrinterSettings.SetDevModeData(PrinterSettingParam);
            }
            DefaultPageSettings.Landscape = designPageInfo.PrintingPageInfo.Landscape;            
            PrinterSettings.Copies = (short)copies;

            var margins = designPageInfo.Margins;
            // Custom margins take effect only when all four are non-zero; if any one is zero, the
            // default margins and origin are kept.
            if (margins.Left != 0 && margins.Top != 0 && margins.Right != 0 && margins.Bottom != 0)
            {
                OriginAtMargins = true;
                DefaultPageSettings.Margins = margins;
            }

            DefaultPageSettings.PrinterSettings.Copies = PrinterSettings.Copies;

            keyValues = PrintPageInfo.Bind(designPageInfo, dataFieldNames, data);

            // Receipt labels can span several pages, so they get a handler that sets HasMorePages
            // from the drawer; the other handler always ends after one page.
            if (!designPageInfo.IsReceiptLbl)
            {
                PrintPage += PrintDocument_PrintPage;
            }
            else
            {
                PrintPage += ReceiptLblWithPropagateParts_PrintPage;
            }
        }

        /// <summary>
        /// Returns the drawable size in the Graphics' current page units, taken from
        /// VisibleClipBounds; a negative clip origin is added to the width and height, e.g. clip X
        /// -12 with width 412 gives 400.
        /// </summary>
        static internal Size GetPrintableSize(System.Drawing.Printing.PrintDocument self, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            Size Bounds = e.PageBounds.Size;
            int width = Bounds.Width;
            int height = Bounds.Height;
            RectangleF marginBounds = e.MarginBounds;
            RectangleF printableArea = e.PageSettings.PrintableArea;
            float x = self.OriginAtMargins ? marginBounds.Width : e.PageSettings.Landscape ? printableArea.Height : printableArea.Width;
            x = (float)Math.Floor(x);
            float y = self.OriginAtMargins ? marginBounds.Height : e.PageSettings.Landscape ? printableArea.Width : printableArea.Height;
            y = (float)Math.Floor(y);
            Margins margins = self.DefaultPageSettings.Margins;
            RectangleF clip = g.VisibleClipBounds;
            float x2 = clip.X < 0 ? clip.X : 0;   // makes printer margins zero
            float y2 = clip.Y < 0 ? clip.Y : 0;
            int w = (int)(Math.Round(clip.Width + x2));
            int h = (int)(Math.Round(clip.Height + y2));

            return new Size(w, h);
        }

        /// <summary>
        /// Draws a rotated label offscreen at the printer's DPI, so the rotation transform touches
        /// only this bitmap, which the caller then draws at the page origin.
        /// </summary>
        Image DrawImage(Graphics orig, DesignPageInfo designPageInfo, Size size, SizeF dpiFactor)
        {
            var image = new Bitmap(size.Width, size.Height);
            image.SetResolution(orig.DpiX, orig.DpiY);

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
                        // After rotation the drawing axes follow the label, so width and height
                        // swap for the clip passed to DarawLBL while the bitmap keeps its original
                        // shape.
                        size = new Size(size.Height, size.Width);
                    }
                }
                PrintPageInfo.DarawLBL(g, designPageInfo, dpiFactor, size);
            }

            return image;
        }

        void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            // dpiFactor converts hundredths of an inch to device pixels; at 300 DPI it is 3, so a
            // 400-unit wide area becomes 1200 pixels.
            float dpiFactorX = (g.DpiX / 100f);
            float dpiFactorY = (g.DpiY / 100f);            
            var dpiFactor = new SizeF(dpiFactorX, dpiFactorY);
            
            // In Display units a printer Graphics measures in hundredths of an inch, so
            // GetPrintableSize returns sizes in the units that dpiFactor scales.
            if (g.PageUnit != GraphicsUnit.Display)
            {
                g.PageUnit = GraphicsUnit.Display;
            }

            Size printableSize = GetPrintableSize(this, e);

            // A label rotated by 90 or 270 runs across the page, so auto-resize gets the swapped
            // size, e.g. 400×600 becomes 600×400.
            if (designPageInfo.RotateLbl == 90 || designPageInfo.RotateLbl == 270)
            {
                Size newrealSize = new Size(printableSize.Height, printableSize.Width);
                CheckAutoResize(newrealSize);
            }
            else
            {
                CheckAutoResize(printableSize);
            }

            var width = (int)Math.Ceiling(printableSize.Width * dpiFactorX);
            var height = (int)Math.Ceiling(printableSize.Height * dpiFactorY);

            // From here on drawing is in device pixels, matching the dpiFactor scaling of widths
            // and positions.
            g.PageUnit = GraphicsUnit.Pixel;
            var pageLocationF = e.PageBounds.Location;
            var pageLocation = Point.Round(new PointF(pageLocationF.X * dpiFactorX, pageLocationF.Y * dpiFactorY));
            var imageSize = new Size(width, height);

            if (designPageInfo.RotateLbl != 0)
            {
                using (var l = DrawImage(g, designPageInfo, imageSize, dpiFactor))
                {
                    g.DrawImage(l, new Point(0, 0));
                }
            }
            else
            {
                PrintPageInfo.DarawLBL(g, designPageInfo, dpiFactor, imageSize);
            }

            e.HasMorePages = false;
        }

        /// <summary>
        /// Created on the first receipt page and kept across PrintPage events, so later pages reuse
        /// the same drawer and its state.
        /// </summary>
        DrawerReceiptLabelToDocument drawerReceiptLabelToDocument;
        private void ReceiptLblWithPropagateParts_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {                                               
                Graphics g = e.Graphics;
                float dpiFactorX = (g.DpiX / 100f);
                float dpiFactorY = (g.DpiY / 100f);
                
                var dpiFactor = new SizeF(dpiFactorX, dpiFactorY);

                Size printableSize = GetPrintableSize(this, e);
                // Auto-resize uses the printable width but the paper height stored in the design,
                // not the printable height.
                Size newrealSize = new Size(printableSize.Width, designPageInfo.PrintingPageInfo.PaperSize.PaperHeight);
                CheckAutoResize(newrealSize);

                var width = (int)Math.Ceiling(printableSize.Width * dpiFactorX);
                var height = (int)Math.Ceiling(printableSize.Height * dpiFactorY);
                g.PageUnit = GraphicsUnit.Pixel;
                var pageLocationF = e.PageBounds.Location;
                var pageLocation = Point.Round(new PointF(pageLocationF.X * dpiFactorX, pageLocationF.Y * dpiFactorY));
                var imageSize = new Size(width, height);

                if (drawerReceiptLabelToDocument == null)
                {
                    drawerReceiptLabelToDocument = new Printing.Labels.DrawerReceiptLabelToDocument(designPageInfo, dpiFactor, keyValues);
                }

                // The drawer gets the page height in pixels; its result decides whether the print
                // pipeline raises this handler again.
                e.HasMorePages = drawerReceiptLabelToDocument.PrintDocument(g, height);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so Print does not throw for them and this
                // handler leaves HasMorePages unset.
                Alnotor.Log.Write(ex);
            }
        }
    }
}
