/*
 * Translates Russian column headers for warehouse cells into field names. The static constructor
 * fills a dictionary once, keyed by pipe-separated lists of header spellings.
 * TranslateObsoleteFieldName walks that dictionary and asks ExchangeHelper.CheckName whether the
 * given name fits a key. It returns the first mapped field name found, or the input unchanged.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Имена полей данных на русском языке
    /// </summary>
    public class CellsColumnNames
    {
        #region Штрих-код, код
        /// <summary>
        /// Ид-код склада
        /// </summary>
        public static string warhouseIdColumn = "склад|код склада|кодсклада";

        /// <summary>
        /// Название
        /// </summary>
        public static string nameColumn = "название|наименование";

        /// <summary>
        /// Штрих-код, код
        /// </summary>
        public static string barcodeColumn = "штрихкод|штрихкоды";

        /// <summary>
        /// Описание
        /// </summary>
        public static string descriptionColumn = "описание";
        #endregion

        /// <summary>
        /// Keys are the header lists, values are the target field names; it is filled once by the
        /// static constructor.
        /// </summary>
        static Dictionary<string, string> Mapping = null;

        /// <summary>
        /// Static field initializers run before this body, so the keys are the header strings as
        /// first assigned; later changes to the public fields do not reach Mapping.
        /// </summary>
        static CellsColumnNames()
        {
            // The capacity of 4 matches the four entries added; Add throws on a duplicate key.
            Mapping = new Dictionary<string, string>(4);
            Mapping.Add(warhouseIdColumn, "WarehouseId");
            Mapping.Add(nameColumn, "Name");
            Mapping.Add(barcodeColumn, "Barcode");
            Mapping.Add(descriptionColumn, "Description");
        }

        /// <summary>
        /// The first matching entry in dictionary enumeration order wins.
        /// </summary>
        public static string TranslateObsoleteFieldName(string value)
        {
            // Empty strings are rejected here as well as null.
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value), "Название поля не должно быть пустым.");

            foreach (var item in Mapping)
            {
                if (ExchangeHelper.CheckName(item.Key, value))
                {
                    // An empty mapped value would end the search and return the input unchanged.
                    if (string.IsNullOrEmpty(item.Value))
                        break;
                    else
                        return item.Value;
                }
            }

            // A name that fits no key passes through unchanged.
            return value;
        }
    }
}
