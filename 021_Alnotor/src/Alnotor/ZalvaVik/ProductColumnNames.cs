using System;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Представление имен колонок при чтении справочника номенклатуры
    /// </summary>
    public class ProductColumnNames
    {
        public static String nameColumn = LR.Get("название|наименование");
        public static String idColumn = LR.Get("идентификатор|ид.");
        public static String barcodeColumn = LR.Get("штрихкод|штрихкоды");
        public static String markingColumn = LR.Get("артикул");
        public static String remainsColumn = LR.Get("на складе|остаток");
    }

    public class PalletsColumnNames
    {
        public static String barcodeColumn = "штрихкод|штрихкоды|код";
    }

    /// <summary>
    /// Представление названия колонок при чтении справочника ячеек
    /// </summary>
    public class CellsColumnNames
    {
        public static String nameColumn = LR.Get("название|наименование");
        public static String barcodeColumn = LR.Get("штрихкод|штрихкоды");
    }
}
