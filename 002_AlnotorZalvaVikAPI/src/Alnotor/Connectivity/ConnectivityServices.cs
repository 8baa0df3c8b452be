using System;
using System.Globalization;

namespace Alnotor.Connectivity
{
    /// <summary>
    /// Заголовки обмена, по которым проверяется дата поддержки лицензии
    /// </summary>
    public static class ConnectivityServices
    {
        /// <summary>
        /// Дата сборки обработки 1С из заголовков запроса: null - обмен не через обработку (не проверять),
        /// DateTime.MaxValue - дата неизвестна (заголовок connectiontoken пуст или без даты)
        /// </summary>
        public static DateTime? ProcessSupportDateHeaders(string exchangeType, string connectionToken)
        {
            if (string.IsNullOrEmpty(exchangeType))
            {
                return null;
            }
            DateTime buildDate;
            if (!string.IsNullOrEmpty(connectionToken)
                && DateTime.TryParse(connectionToken, CultureInfo.InvariantCulture, DateTimeStyles.None, out buildDate))
            {
                return buildDate;
            }
            return DateTime.MaxValue;
        }
    }
}
