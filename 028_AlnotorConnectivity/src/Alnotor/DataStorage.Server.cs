using System;
using Alnotor.DataCollection.Xml;
using Alnotor.Infrastructure;
using Alnotor.Warehouse;

namespace Alnotor
{
    /// <summary>
    /// Сторона сервера данных: открытая база и события загрузки таблиц для коннекторов
    /// </summary>
    public partial class DataStorage
    {
        /// <summary>
        /// Загрузка строк таблицы закончена
        /// </summary>
        public static event EventHandler UploadTableEnded;

        /// <summary>
        /// Изменения таблицы применены
        /// </summary>
        public static event EventHandler ApplyTableEnded;

        public static AppInstance AppInstance
        {
            get { return Main.AppInstance; }
        }

        public static XmlSerializer Serializer
        {
            get { return BaseRuntimeContext.Current.Serializer; }
        }

        internal static void RaiseUploadTableEnded(string tableName)
        {
            UploadTableEnded?.Invoke(Warehouse.Environment.Instance.Tables.FindByName(tableName), EventArgs.Empty);
        }

        internal static void RaiseApplyTableEnded(string tableName)
        {
            ApplyTableEnded?.Invoke(Warehouse.Environment.Instance.Tables.FindByName(tableName), EventArgs.Empty);
        }
    }
}
