using System;
using System.Collections.Generic;
using Alnotor.Warehouse;

namespace Alnotor.Connectivity.CloudLite.Models.Request
{
    /// <summary>
    /// Данные регистрации (штрихкод подключения)
    /// </summary>
    public class BarcodeData
    {
        public string Data { get; set; }
    }

    /// <summary>
    /// Регистрация сервера (базы) в сервисе
    /// </summary>
    public class ServerRegInfo
    {
        public ServerRegInfo(string regData, string userCode, string userMail, AppInfo appInfo)
        {
            RegData = regData;
            UserCode = userCode;
            UserMail = userMail;
            AppInfo = appInfo;
        }

        public string RegData { get; set; }

        public string UserCode { get; set; }

        public string UserMail { get; set; }

        public AppInfo AppInfo { get; set; }
    }

    /// <summary>
    /// Условие отбора удалённых документов (строка таблицы условий сценария)
    /// </summary>
    public class FilterRow : Row
    {
    }

    /// <summary>
    /// Порядок удалённых документов (строка таблицы порядка сценария)
    /// </summary>
    public class OrderRow : Row
    {
    }

    /// <summary>
    /// Запрос списка удалённых документов: отбор, порядок, период, страница
    /// </summary>
    public class GetDeletedDocumentsRequest
    {
        public GetDeletedDocumentsRequest(IEnumerable<FilterRow> filter, IEnumerable<OrderRow> orderBy, DateTime? from, DateTime? to, int? offset, int? count)
        {
            Filter = filter;
            OrderBy = orderBy;
            From = from;
            To = to;
            Offset = offset;
            Count = count;
        }

        public IEnumerable<FilterRow> Filter { get; set; }

        public IEnumerable<OrderRow> OrderBy { get; set; }

        public DateTime? From { get; set; }

        public DateTime? To { get; set; }

        public int? Offset { get; set; }

        public int? Count { get; set; }
    }
}
