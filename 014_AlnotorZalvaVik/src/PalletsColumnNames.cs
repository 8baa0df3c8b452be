/*
 * Performs the same header lookup as the cell mapping, with a single entry whose mapped value is
 * empty. A match breaks out of the loop and a miss falls through, so TranslateObsoleteFieldName
 * returns its argument unchanged for every non-empty input. For null or empty input it throws.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Имена полей данных на русском языке
    /// </summary>
    public class PalletsColumnNames
    {
        #region Штрих-код, код
        /// <summary>
        /// Штрих-код, код
        /// </summary>
        public static string barcodeColumn = "штрихкод|штрихкоды|код";
        #endregion

        static Dictionary<string, string> Mapping = null;

        static PalletsColumnNames()
        {
            Mapping = new Dictionary<string, string>(1);
            // The empty value means a matching header keeps its own name.
            Mapping.Add(barcodeColumn, "");
        }

        public static string TranslateObsoleteFieldName(string value)
        {
            // Empty strings throw ArgumentNullException, just like null.
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value), "Название поля не должно быть пустым.");

            foreach (var item in Mapping)
            {
                if (ExchangeHelper.CheckName(item.Key, value))
                {
                    // This is always true for the single entry, so a match exits the loop.
                    if (string.IsNullOrEmpty(item.Value))
                        break;
                    else
                        return item.Value;
                }
            }

            // Both the match path and the miss path end here.
            return value;
        }
    }
}
