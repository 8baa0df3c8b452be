/*
 * Holds page setup in two forms. PrintingPage wraps live System.Drawing PrinterSettings and
 * PageSettings with zero margins, and reports the page size with width and height swapped in
 * landscape. PrintingPageInfo and PaperSizeInfo copy that state into plain fields behind get/set
 * properties with parameterless constructors, and PaperSizeInfo.Restore rebuilds a PaperSize from
 * them. Sizes use PaperSize units, hundredths of an inch.
 */
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Printing;


namespace Alnotor.Printing.Labels
{
    public class PrintingPage
    {
        private PrinterSettings printerSettings = new PrinterSettings();
        private PageSettings pageSettings = new PageSettings();
        private PrinterSettings.PaperSizeCollection userPapers = new PrinterSettings.PaperSizeCollection(new PaperSize[0]);

        public PrintingPage()
        {
            // Ties the page settings to this printer object, which SelectedPrinter changes.
            pageSettings.PrinterSettings = printerSettings;

            pageSettings.Margins = new Margins(0, 0, 0, 0);
        }

        public PrinterSettings PrinterSettings
        {
            get { return printerSettings; }
        }

        public PageSettings PageSettings
        {
            get { return pageSettings; }
        }

        /// <summary>
        /// Reading PaperSize throws InvalidPrinterException when the printer is not valid; the
        /// catch then returns a fixed 200 × 400, or 400 × 200 in landscape.
        /// </summary>
        public Size PageSize
        {
            get
            {
                try
                {
                    int width, height;

                    if (pageSettings.Landscape)
                    {
                        width = pageSettings.PaperSize.Height;
                        height = pageSettings.PaperSize.Width;
                    }
                    else
                    {
                        width = pageSettings.PaperSize.Width;
                        height = pageSettings.PaperSize.Height;
                    }

                    return new Size(width, height);
                }
                catch (InvalidPrinterException)
                {
                    if (pageSettings.Landscape)
                    {
                        return new Size(400, 200);
                    }
                    else
                    {
                        return new Size(200, 400);
                    }
                }
            }
        }

        public PrinterSettings.PaperSizeCollection UserPapers
        {
            get { return userPapers; }
        }

        public string SelectedPrinter
        {
            get { return printerSettings.PrinterName; }
            set
            {
                // Assigns only when the name changes, so setting the same name leaves
                // PrinterSettings untouched.
                if (printerSettings.PrinterName != value)
                {
                    printerSettings.PrinterName = value;
                }
            }
        }
    }


    /// <summary>
    /// Snapshot of a PrintingPage: the printer name, orientation and paper sizes are copied, and
    /// the page reference itself is marked NonSerialized.
    /// </summary>
    public class PrintingPageInfo
    {
        [NonSerialized]
        PrintingPage printingPage;

        string selectedPrinter;
        bool landscape;
        PaperSizeInfo paperSize;
        PaperSizeInfo[] userPaperSizes;

        public PrintingPageInfo()
        {
        }

        public PrintingPageInfo(PrintingPage printingPage)
        {
            this.printingPage = printingPage;
            CollectInfo();
        }

        public string SelectedPrinter
        {
            get { return selectedPrinter; }
            set { selectedPrinter = value; }
        }

        public bool Landscape
        {
            get { return landscape; }
            set { landscape = value; }
        }

        public PaperSizeInfo PaperSize
        {
            get { return paperSize; }
            set { paperSize = value; }
        }

        public PaperSizeInfo[] UserPaperSizes
        {
            get { return userPaperSizes; }
            set { userPaperSizes = value; }
        }

        /// <summary>
        /// Same swap as PrintingPage.PageSize but on the snapshot; a null PaperSize throws
        /// NullReferenceException.
        /// </summary>
        public Size GetRealSize()
        {
            int width, height;
            PaperSizeInfo temp = PaperSize;
            if (Landscape)
            {
                width = temp.PaperHeight;
                height = temp.PaperWidth;
            }
            else
            {
                width = temp.PaperWidth;
                height = temp.PaperHeight;
            }
            return new Size(width, height);
        }

        /// <summary>
        /// Inverse of GetRealSize: in landscape the size is stored swapped, so 600 × 400 becomes a
        /// PaperSize of width 400 and height 600, and GetRealSize returns 600 × 400 again. The
        /// paper name is kept.
        /// </summary>
        public void SetRealSize(Size size)
        {
            PaperSizeInfo temp = PaperSize;
            if (Landscape)
            {
                PaperSize = new PaperSizeInfo(new PaperSize(temp.PaperName, size.Height, size.Width));
            }
            else
            {
                PaperSize = new PaperSizeInfo(new PaperSize(temp.PaperName, size.Width, size.Height));
            }
        }

        /// <summary>
        /// PaperSize is cloned, but the UserPaperSizes array and the PrintingPage are shared with
        /// the original; a null paperSize throws.
        /// </summary>
        public PrintingPageInfo Clone()
        {
            return new PrintingPageInfo()
            {
                Landscape = Landscape,
            PaperSize = paperSize.Clone(),
            printingPage = printingPage,
            UserPaperSizes = UserPaperSizes,
            SelectedPrinter = SelectedPrinter,
            };
        }

        /// <summary>
        /// Copies the live state, with one PaperSizeInfo for each user paper.
        /// </summary>
        void CollectInfo()
        {
            selectedPrinter = printingPage.SelectedPrinter;
            landscape = printingPage.PageSettings.Landscape;
            paperSize = new PaperSizeInfo(printingPage.PageSettings.PaperSize);
            userPaperSizes = new PaperSizeInfo[printingPage.UserPapers.Count];
            for (int i = 0; i < printingPage.UserPapers.Count; i++)
            {
                userPaperSizes[i] = new PaperSizeInfo(printingPage.UserPapers[i]);
            }
        }
    }


    public class PaperSizeInfo
    {
        [NonSerialized]
        PaperSize paperSize;

        string paperName;
        int paperWidth;
        int paperHeight;

        public PaperSizeInfo(PaperSize paperSize)
        {
            this.paperSize = paperSize;
            CollectInfo();
        }

        public PaperSizeInfo()
        {
        }

        public PaperSizeInfo(string paperName, int paperWidth, int paperHeight)
        {
            this.paperName = paperName;
            this.paperWidth = paperWidth;
            this.paperHeight = paperHeight;
        }

        public string PaperName
        {
            get { return paperName; }
            set { paperName = value; }
        }

        public int PaperWidth
        {
            get { return paperWidth; }
            set { paperWidth = value; }
        }

        public int PaperHeight
        {
            get { return paperHeight; }
            set { paperHeight = value; }
        }

        void CollectInfo()
        {
            paperName = paperSize.PaperName;
            paperWidth = paperSize.Width;
            paperHeight = paperSize.Height;
        }

        /// <summary>
        /// Builds a new PaperSize from the fields, so edits made through the setters carry over.
        /// </summary>
        public PaperSize Restore()
        {
            PaperSize paperSize = new PaperSize(paperName, paperWidth, paperHeight);
            return paperSize;
        }

        /// <summary>
        /// The object initializer runs after the constructor's CollectInfo, so the copied fields
        /// override the values read again from PaperSize; the PaperSize object itself is shared,
        /// not copied.
        /// </summary>
        public PaperSizeInfo Clone()
        {
            if (paperSize != null)
            {
                return new PaperSizeInfo(paperSize) { paperName = paperName, paperWidth = paperWidth, paperHeight = paperHeight };
            }
            else
            {
                return new PaperSizeInfo()
                {
                    paperName = paperName,
                paperWidth = paperWidth,
                paperHeight = paperHeight,
                };
            }
        }

        /// <summary>
        /// In landscape the sides are compared swapped: a 400 × 600 paper matches a 600 × 400 size.
        /// </summary>
        public bool CompareSize(Size size, bool landscape)
        {
            if (!landscape)
            {
                return (paperWidth == size.Width) && (paperHeight == size.Height);
            }
            else
            {
                return (paperHeight == size.Width) && ((paperWidth == size.Height));
            }
        }

    }
}
