using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;

namespace Alnotor.WindowsPrintingLblLabels
{
    /// <summary>
    /// Печать на принтер Windows под Mono: страницы документа рисуются в картинки размера страницы и сохраняются
    /// в PNG "&lt;принтер&gt;-&lt;n&gt;.png" в папку из переменной окружения ALNOTOR_PRINT_IMAGES_DIR (иначе во временную).
    /// </summary>
    public class ImagePrintController : PreviewPrintController
    {
        public const string FolderVariable = "ALNOTOR_PRINT_IMAGES_DIR";

        public override void OnEndPrint(System.Drawing.Printing.PrintDocument document, PrintEventArgs e)
        {
            base.OnEndPrint(document, e);
            string folder = System.Environment.GetEnvironmentVariable(FolderVariable) ?? Path.GetTempPath();
            Directory.CreateDirectory(folder);
            int n = 1;
            foreach (PreviewPageInfo page in GetPreviewPageInfo())
            {
                string file;
                while (File.Exists(file = Path.Combine(folder, document.PrinterSettings.PrinterName + "-" + n + ".png")))
                    n++;
                using (page.Image)
                    page.Image.Save(file, ImageFormat.Png);
            }
        }
    }
}
