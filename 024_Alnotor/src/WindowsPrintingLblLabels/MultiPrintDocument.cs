/*
 * Prints a list of data rows as labels, tiling as many copies of the label design across each page
 * as fit and drawing separator borders when more than one fits. The constructor expands the rows
 * for the copy count and configures the printer. On each PrintPage event, the label grid is
 * computed from the device DPI and the printable area, and PrintPageLabels then draws rows from
 * currentIndex, which BeginPrint resets to zero. PrintDocumentToImage runs the same layout against
 * any Graphics and reports whether rows remain, so callers repeat it once per image.
 */
using Alnotor.ZalvaVik.Printing;
using Alnotor.Printing.Labels;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace Alnotor.WindowsPrintingLblLabels
{
    public class MultiPrintDocument : System.Drawing.Printing.PrintDocument
    {
        /// <summary>
        /// Label size in design units, taken from the design's paper size; widthLabel and
        /// heightLabel hold the same size in device pixels.
        /// </summary>
        private int widthLabelOrig;
        private int heightLabelOrig;
        private int widthLabel;
        private int heightLabel;
        private int labelsInWidth;
        private int labelsInHeight;
        /// <summary>
        /// Border in design units, used only when counting how many labels fit; the instance
        /// widthBorder is the pen width in pixels used for drawing.
        /// </summary>
        private static int widthBorderOrig = 2;
        private int widthBorder = 2;
        private Rectangle PageBounds;
        private Size pageSize;
        private DesignPageInfo designPageInfo;
        private string[] dataFieldNames;
        private List<object[]> data;
        /// <summary>
        /// Index of the next row to draw; it persists across pages, so each page continues where
        /// the previous one stopped.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Device pixels per design unit, which is the DPI divided by 100; at 300 DPI both factors
        /// are 3.
        /// </summary>
        private SizeF dpiFactor;

        void GetSizePage()
        {
            PaperSizeInfo sizeInfo = designPageInfo.PrintingPageInfo.PaperSize;
            pageSize = new Size(sizeInfo.PaperWidth, sizeInfo.PaperHeight);
            widthLabelOrig = pageSize.Width;
            heightLabelOrig = pageSize.Height;
            PageBounds = new Rectangle(0, 0, widthLabelOrig, heightLabelOrig);
        }

        /// <summary>
        /// Repeats each row consecutively, so rows A,B with copies 3 become A,A,A,B,B,B; a count of
        /// 0 or 1 leaves the list unchanged.
        /// </summary>
        void CheckCopies(int copies)
        {
            if (copies <= 1) return;
            List<object[]> newData = new List<object[]>(data.Count * copies);
            foreach (var item in data)
            {
                for (int i = 0; i < copies; i++)
                {
                    newData.Add(item);
                }
            }
            data = newData;
        }

        void Init()
        {
            GetSizePage();
            //For avoid dialog windows choice copyes number, we always will print 1 copy. 
            PrinterSettings.Copies = (short)1;

            var Margins = designPageInfo.Margins;
            // Margins are applied, with the drawing origin moved to them, only when all four are
            // nonzero.
            if (Margins.Left != 0 && Margins.Top != 0 && Margins.Right != 0 && Margins.Bottom != 0)
            {
                OriginAtMargins = true;
                DefaultPageSettings.Margins = Margins;
            }

            PrintPage += PrintDocument_PrintPage;
            BeginPrint += MultiPrintDocument_BeginPrint;
        }

        void MultiPrintDocument_BeginPrint(object sender, PrintEventArgs e)
        {
            currentIndex = 0;
        }

        public MultiPrintDocument(DesignPageInfo designPage, string printerName, 
            string[] dataFieldNames, List<object[]> data, byte[] PrinterSettingParam, 
            int copies)
        {
            this.designPageInfo = designPage;
            this.dataFieldNames = dataFieldNames;
            this.data = data;
            
            // Auto-resize is set up from the first row, before copies are expanded; an empty list
            // skips this step.
            if (data.Count > 0)
                designPage.SetAutoresize(dataFieldNames, data[0]);

            CheckCopies(copies);

            DocumentName = designPage.Name;
            PrinterSettings.PrinterName = printerName;

            if (PrinterSettingParam != null)
            {
                PrinterSettings.SetDevModeData(PrinterSettingParam);
            }

            // Init runs after SetDevModeData, so its Copies = 1 overrides any copy count in the
            // supplied settings; copies come from the duplicated rows instead.
            Init();
        }

        void PaintBorder(Graphics graphics, int indexInX, int indexInY, ref int shiftX)
        {
            // Clears any clip left on the graphics so the border lines are not cut off.
            graphics.ResetClip();
            System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black, widthBorder);
            if (indexInY == 0)
            {
                if (indexInX == 0)
                    graphics.DrawLine(pen, 0, 0, widthLabel + 2 * widthBorder, 0);
                else
                {
                    graphics.TranslateTransform(0, -widthBorder);
                    graphics.DrawLine(pen, 0, 0, widthLabel + widthBorder, 0);
                }
                // For the first label of the top row, this moves everything after it down by one
                // border width; for later labels in that row, it only cancels the upward shift
                // above.
                graphics.TranslateTransform(0, widthBorder);

            }

            if (indexInX == 0)
            {
                graphics.DrawLine(pen, 0, 0, 0, heightLabel + widthBorder);
                // The first column moves right by one border width; adding that width to shiftX
                // lets the end-of-row translation return exactly to the left edge.
                graphics.TranslateTransform(widthBorder, 0);
                shiftX = shiftX + widthBorder;
            };

            // Bottom and right lines are drawn at the label's far edges, in its translated
            // coordinates, and the next label is placed one label plus one border further on.
            int y = heightLabel;
            graphics.DrawLine(pen, 0, y, widthLabel + widthBorder, y);

            int x = widthLabel;
            graphics.DrawLine(pen, x, 0, x, heightLabel); 
           
        }

        bool PrintPageLabels(Graphics graphics)
        {
            // A page holding a single label gets no borders or gaps; this local value shadows the
            // field for the spacing below.
            int widthBorder = 0;
            if (labelsInHeight != 1 || labelsInWidth != 1)
                widthBorder = this.widthBorder;

            for (int indexInY = 0; indexInY < labelsInHeight; indexInY++)
            {
                int shiftX = 0;
                for (int indexInX = 0; indexInX < labelsInWidth; indexInX++)
                {
                    // Running out of rows mid-page returns false, so no further page is requested.
                    if (currentIndex == data.Count) return false;

                    if (indexInX > 0)
                    {
                        // Transforms accumulate across labels; shiftX tracks the horizontal total
                        // so it can be undone at the end of the row.
                        graphics.TranslateTransform(widthLabel + widthBorder, 0);
                        shiftX += widthLabel + widthBorder;
                    }

                    if (widthBorder > 0)
                        PaintBorder(graphics, indexInX, indexInY, ref shiftX);

                    var rowValues = data[currentIndex];
                    PrintPageInfo.DarawLBL(graphics, designPageInfo, dpiFactor, pageSize, dataFieldNames, rowValues);
 
                    currentIndex++;
                }
                // Goes back to the left edge and down one label plus a border; three labels 600
                // pixels wide with border 2 give shiftX = 2 + 602 + 602 = 1206.
                graphics.TranslateTransform(-shiftX, heightLabel + widthBorder);
            }
            // Becomes HasMorePages: with 5 rows on a 2x2 grid, the first page ends at index 4 and
            // returns true.
            return currentIndex < data.Count;
        }

        void CalcLabelsInPage(PrintPageEventArgs e)
        {
            Graphics graphics = e.Graphics;
            // VisibleClipBounds is read in the current page unit before PageUnit switches to
            // pixels, and the factors convert it; a negative origin shrinks the usable size by
            // that offset.
            float dpiFactorX = graphics.DpiX / 100;
            float dpiFactorY = graphics.DpiY / 100;

            dpiFactor = new SizeF(dpiFactorX, dpiFactorY);

            RectangleF rect = graphics.VisibleClipBounds;
            float X = (rect.X < 0) ? rect.X : 0;
            float Y = (rect.Y < 0) ? rect.Y : 0;
            int w = (int)System.Math.Round((rect.Width + X) * dpiFactorX);
            int h = (int)System.Math.Round((rect.Height + Y) * dpiFactorY);


            CalcLabelsInPage(w, h, dpiFactorX, dpiFactorY);
            // All drawing after this point, including the transforms in PrintPageLabels, uses
            // device pixels.
            graphics.PageUnit = GraphicsUnit.Pixel;
        }

        void CalcLabelsInPage(int pageWidth, int pageHeight, float coefficientX, float coefficientY)
        {
            widthLabel = (int)System.Math.Ceiling(widthLabelOrig * coefficientX);
            heightLabel = (int)System.Math.Ceiling(heightLabelOrig * coefficientY);

            // Example: page 2400, label 600, border 2×3 = 6 gives 4 labels, but 4×606+6 = 2430
            // exceeds 2400, so the count drops to 3.
            labelsInWidth = pageWidth / widthLabel;
            labelsInHeight = pageHeight / heightLabel;

            int border = (int)(widthBorderOrig * coefficientX);
            if (labelsInWidth * (widthLabel + border) + border > pageWidth) labelsInWidth--;
            if (labelsInHeight * (heightLabel + border) + border > pageHeight) labelsInHeight--;

            // At least one label per row and column is kept, even when one does not fit.
            labelsInWidth = System.Math.Max(labelsInWidth, 1);
            labelsInHeight = System.Math.Max(labelsInHeight, 1);

            PageBounds.Width = System.Math.Min(pageSize.Width, pageWidth);
            PageBounds.Height = System.Math.Min(pageSize.Height, pageHeight);
        }

        /// <summary>
        /// Applies the same fit rule in unscaled design units and returns true only when a single
        /// label fits each way; a 400 label on a 700 page gives 1, and 402+2 fits.
        /// </summary>
        bool CheckOneLabelInPage(Size sizePage)
        {
            int widthLabel_t = widthLabelOrig;
            int heightLabel_t = heightLabelOrig;

            int labelsInWidth_t = sizePage.Width / widthLabel_t;
            int labelsInHeight_t = sizePage.Height / heightLabel_t;

            int border_t = widthBorderOrig;
            if (labelsInWidth_t * (widthLabel_t + border_t) + border_t > sizePage.Width) labelsInWidth_t--;
            if (labelsInHeight_t * (heightLabel_t + border_t) + border_t > sizePage.Height) labelsInHeight_t--;

            labelsInWidth_t = System.Math.Max(labelsInWidth_t, 1);
            labelsInHeight_t = System.Math.Max(labelsInHeight_t, 1);

            return labelsInWidth_t == 1 && labelsInHeight_t == 1;
        }

        /// <summary>
        /// Rescales the design to the printable page only when auto-resize is on and that page
        /// holds exactly one label.
        /// </summary>
        void CheckAutoResize(PrintPageEventArgs e)
        {
            if (designPageInfo.AutoResize)
            {
                var sizePage = PrintDocument.GetPrintableSize(this, e);

                if (CheckOneLabelInPage(sizePage))
                    designPageInfo = ResizerPanels.Resize(designPageInfo, sizePage);
            }
        }

        public void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            // An empty row list ends the job here, with nothing drawn.
            if (currentIndex == data.Count)
            {
                e.HasMorePages = false;
                return;
            }

            // Resize is checked only on the first page, so later pages keep the same design.
            if (currentIndex == 0)
                this.CheckAutoResize(e);

            CalcLabelsInPage(e);

            e.HasMorePages = PrintPageLabels(e.Graphics);
        }

        public bool PrintDocumentToImage(Graphics graphics, Size pageSize)
        {
            // Only BeginPrint resets currentIndex, so repeated calls continue through the rows and
            // return false once all are drawn.
            if (currentIndex == data.Count) return false;

            float dpiFactorX = graphics.DpiX / 100;
            float dpiFactorY = graphics.DpiY / 100;

            dpiFactor = new SizeF(dpiFactorX, dpiFactorY);

            // The pixel page size is converted back to design units for the one-label check, while
            // the layout below uses pixels.
            Size sizePage = new Size((int)(pageSize.Width / dpiFactorX), (int)(pageSize.Height / dpiFactorY));

            if (designPageInfo.AutoResize && currentIndex == 0 && CheckOneLabelInPage(sizePage))
                designPageInfo = ResizerPanels.Resize(designPageInfo, sizePage);

            CalcLabelsInPage(pageSize.Width, pageSize.Height, dpiFactorX, dpiFactorY);

            return PrintPageLabels(graphics);
        }
    }
}
