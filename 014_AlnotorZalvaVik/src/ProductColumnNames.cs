using System.Collections.Generic;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Имена полей данных на русском языке
    /// </summary>
    public class ProductColumnNames 
    {
        #region Общие идентификаторы
        /// <summary>
        /// Название
        /// </summary>
        public static string nameColumn = "название|наименование|номенклатура";

        /// <summary>
        /// Код
        /// </summary>
        public static string idColumn = "идентификатор|ид.|код";

        /// <summary>
        /// Штрих-код
        /// </summary>
        public static string barcodeColumn = "штрихкод|штрихкоды|Инвентарный номер|Инв. номер|Инвентаризационный номер";
        #endregion

        #region Только для справочника номенклатуры
        /// <summary>
        /// Артикул
        /// </summary>
        public static string markingColumn = "артикул";
        #endregion

        #region Только для справочника регистра остатков
        /// <summary>
        /// Остаток
        /// </summary>
        public static string remainsColumn = "на складе|остаток";
        #endregion

        #region Только для справочника регистра цен
        /// <summary>
        /// Цена
        /// </summary>
        public static string priceColumn = "Цена|Стоимость";
        #endregion

        #region Только для справочника упаковки
        /// <summary>
        /// Ид. упаковки
        /// </summary>
        public static string packingIdColumn = "ИдУпаковки|Ид. упаковки|код упаковки";

        /// <summary>
        /// Имя упаковки
        /// </summary>
        public static string packingNameColumn = "ИмяУпаковки|Имя упаковки|ед. изм.|единица|ед.";

        /// <summary>
        /// Кол-во упаковок
        /// </summary>
        public static string unitsQuantityColumn = "КолБазовыхУпаковок|Кол. базовых упаковок|Коэффициент";
        #endregion

        #region Только для справочника политики учета
        /// <summary>
        /// Политика учета
        /// </summary>
        public static string qtyPolicyColumn = "ИдПолитикиУчета|Ид. политики учета";
        #endregion

        static Dictionary<string, string> mapping = null;

        static ProductColumnNames()
        {
            mapping = new Dictionary<string, string>(10);
            mapping.Add(nameColumn, "Product.Name");
            mapping.Add(idColumn, "Product.Id");
            mapping.Add(barcodeColumn, "Packing.Barcode");
            mapping.Add(markingColumn, "Product.Marking");
            mapping.Add(remainsColumn, "Packing.Колво");
            mapping.Add(priceColumn, "Packing.Цена");
            mapping.Add(packingIdColumn, "Packing.Id");
            mapping.Add(packingNameColumn, "Packing.Name");
            mapping.Add(unitsQuantityColumn, "Packing.UnitsQuantity");
        }

        /// <summary>
        /// Переводит устаревший импорта синхронизации в формат xpath структуры,
        /// который был ранее только для синхронизации прямого - доступа
        /// </summary>
        /// <param name="value">значение которые нужно перевести</param>
        /// <returns>перевод</returns>
        public static string TranslateObsoleteFieldName(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            foreach (var item in mapping)
            {
                if (ExchangeHelper.CheckName(item.Key, value))
                {
                    if (string.IsNullOrEmpty(item.Value))
                        break;
                    else
                        return item.Value;
                }
            }

            return value;
        }

    }
}
