using System;

namespace Alnotor.Connectivity.CloudLite
{
    /// <summary>
    /// Вид данных, которые сервер отправляет устройству
    /// </summary>
    public enum ContentType
    {
        Document,
        Environment,
        License,
        Products,
        Tables,
        Labels,
        CashRegistersBook,
        PalletsBook,
        CellsBook
    }

    /// <summary>
    /// Ошибка обмена с сервисом
    /// </summary>
    public class CloudException : Exception
    {
        public CloudException(string message)
            : base(message)
        {
        }

        public CloudException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public delegate void OnNeedProductsEventHandler(object sender, string deviceId);
}
