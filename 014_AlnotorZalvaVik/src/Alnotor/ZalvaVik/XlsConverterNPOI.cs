using System.Linq;
using NPOI.SS.UserModel;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Обмен файлами Excel 97-2003 (.xls)
    /// </summary>
    public class XlsConverterNPOI : ExcelConverter
    {
        public XlsConverterNPOI(IStorageAccessProvider exchangeProvider)
            : base(exchangeProvider)
        {
        }

        public override string GetExtension()
        {
            return ".xls";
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
