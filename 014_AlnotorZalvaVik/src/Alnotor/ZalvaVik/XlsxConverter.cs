using System.Linq;
using NPOI.SS.UserModel;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Обмен файлами Excel 2007+ (.xlsx)
    /// </summary>
    public class XlsxConverter : ExcelConverter
    {
        public XlsxConverter(IStorageAccessProvider exchangeProvider)
            : base(exchangeProvider)
        {
            isXlsxConverter = true;
        }

        public override string GetExtension()
        {
            return ".xlsx";
        }

        /// <summary>
        /// Сдвигает разрывы страниц ниже вставленных строк
        /// </summary>
        protected override void AdjustRowBreaks(ISheet sheet, int nIndex, int nCount)
        {
            foreach (int row in sheet.RowBreaks.OrderByDescending(r => r))
            {
                if (row >= nIndex)
                {
                    sheet.RemoveRowBreak(row);
                    sheet.SetRowBreak(row + nCount);
                }
            }
        }
    }
}
