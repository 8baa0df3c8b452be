/*
 * Translates a sheet column header into a document field name. Each static field holds
 * '|'-separated header variants, and the static constructor uses these strings as the keys of
 * mapping. TranslateObsoleteName strips the surrounding braces and quotes, then returns the value
 * of the first key for which ExchangeHelper.CheckName finds a case-insensitive exact match.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Список имен полей листа для заголовков столбцов
    /// </summary>
    public class DocumentNames
    {
        /// <summary>
        /// These fields are public and writable, but mapping takes their strings once in the static
        /// constructor, so later assignments do not change translation.
        /// </summary>
        public static string nameColumn;

        public static string idColumn;

        public static string packingIdColumn;

        public static string barcodesColumn;

        public static string markingColumn;

        public static string unitColumn;

        public static string declaredColumn;

        public static string currentColumn;

        public static string ssccColumn;

        public static string firstCellColumn;

        public static string secondCellColumn;

        public static string priceColumn;

        static DocumentNames()
        {
            // варианты названий столбцов заголовка, разделенные '|'
            nameColumn = "название|наименование|имя|ProductName";
            idColumn = "идентификатор|ид|ид.|код|ProductId";
            packingIdColumn = "ИдУпаковки|Ид. упаковки|Упаковка|PackingId";
            barcodesColumn = "штрихкоды|штрихкод|Инвентаризационный номер|Инвентарный номер|Инв. номер|шк|ProductBarcode";
            markingColumn = "артикул|ProductMarking";

            unitColumn = "ед. изм.|единица|PackingName";
            declaredColumn = "заявлено|план|DeclaredQuantity";
            currentColumn = "принято|факт|CurrentQuantity";
            ssccColumn = "Паллета|Паллет|Палета|Палет|Контейнер|Поддон|SSCC";
            firstCellColumn = "Ячейка1|Источник|Место хранения|Из ячейки|Откуда|FirstCellId";
            secondCellColumn = "Ячейка2|Приемник|В ячейку|Куда|SecondCellId";

            priceColumn = "Цена|Стоимость|price";

            // The variant strings must all differ, because Add throws on a duplicate key and the
            // type would then fail to initialize. Each list ends with the field name itself, so an
            // already translated header such as "productname" maps to "ProductName".
            mapping = new Dictionary<string, string>(12)
            {
                {nameColumn, "ProductName" },
                {idColumn, "ProductId" },
                {packingIdColumn, "PackingId"},
                {barcodesColumn, "ProductBarcode" },
                {markingColumn, "ProductMarking" },

                {unitColumn, "PackingName"},
                {declaredColumn, "DeclaredQuantity" },
                {currentColumn, "CurrentQuantity" },
                {ssccColumn, "SSCC"},
                {firstCellColumn, "FirstCellId" },

                {secondCellColumn, "SecondCellId" },
                {priceColumn, "price" },
            };
        }

        /// <summary>
        /// Соответствие вариантов названий столбцов именам полей строки документа
        /// </summary>
        static Dictionary<string, string> mapping;

        /// <summary>
        /// Переименование столбца
        /// </summary>
        /// <param name="valueIn">Входное название</param>
        /// <param name="fTranslated">Возвращает перевод или не найдено</param>
        /// <returns>выходное</returns>
        public static string TranslateObsoleteName(string valueIn, out bool fTranslated)
        {
            // An empty string is also rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(valueIn))
            { 
                throw new ArgumentNullException(nameof(valueIn), MultiLang.TR.Translate("AcIdwQ-205", "The field name must not be empty."));
            }

            String retVal = valueIn.TrimBracesAndQuotes();

            // For example, "\"{Штрихкод}\"" is trimmed to Штрихкод, matches a variant in
            // barcodesColumn, and returns ProductBarcode with fTranslated true. An unknown header
            // such as Вес comes back trimmed with fTranslated false. Spaces are not trimmed, so "
            // шк" finds no match.
            foreach (var keyValue in mapping)
            {
                if (ExchangeHelper.CheckName(keyValue.Key, retVal))
                {
                    fTranslated = true;
                    return keyValue.Value;
                }
            }
            
            fTranslated = false;
            return retVal;
        }
    }
}
