using System.Collections.Generic;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Имена полей данных на русском языке
    /// </summary>
    public class UserColumnNames
    {
        #region Common
        /// <summary>
        /// Название
        /// </summary>
        public static string nameColumn = "название|наименование|имя";

        /// <summary>
        /// Код
        /// </summary>
        public static string idColumn = "идентификатор|ид.|код|ид";

        /// <summary>
        /// Штрих-код
        /// </summary>
        public static string barcodeColumn = "штрихкод|штрихкоды|шк";
        #endregion

        #region Only for user list
        /// <summary>
        /// Пароль
        /// </summary>
        public static string passwordColumn = "пароль";

        /// <summary>
        /// Идентификатор группы
        /// </summary>
        public static string groupIdColumn = "идгруппы";

        /// <summary>
        /// Название группы
        /// </summary>
        public static string groupNameColumn = "группа|имягруппы";

        /// <summary>
        /// Список складов
        /// </summary>
        public static string whIdColumn = "склады|идсклада|идскладов";
        #endregion

        #region Only for user group list
        /// <summary>
        /// Описание
        /// </summary>
        public static string descrColumn = "описание|коммент";
        #endregion

        static Dictionary<string, string> mapping = null;

        static UserColumnNames()
        {
            mapping = new Dictionary<string, string>(10);
            mapping.Add(nameColumn, "Name");
            mapping.Add(idColumn, "Id");
            mapping.Add(barcodeColumn, "Barcode");
            mapping.Add(passwordColumn, "Password");
            mapping.Add(groupIdColumn, "GroupId");
            mapping.Add(groupNameColumn, "GroupName");
            mapping.Add(whIdColumn, "WarehouseIdsString");
            mapping.Add(descrColumn, "Description");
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
