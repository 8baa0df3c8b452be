/*
 * Saves each supplied bitmap as a numbered PNG file built from a base name.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Alnotor.Printing.Labels;


namespace Alnotor.WindowsPrintingLblLabels
{
    public class PrintReceiptLabelToImage
    {
        DesignPageInfo designPageInfo;
        string fileName;
        int imgNumber;

        public PrintReceiptLabelToImage(string fileName, DesignPageInfo designPageInfo)
        {
            this.fileName = fileName;
            this.designPageInfo = designPageInfo;
        }

        public void PrintImage(Bitmap image, bool isLastReceiptImage)
        {
            // Files are named base_0.png, base_1.png and so on, counting per instance.
            image.Save(fileName + "_" + imgNumber + ".png", ImageFormat.Png);
            imgNumber++;
        }
    }
}
