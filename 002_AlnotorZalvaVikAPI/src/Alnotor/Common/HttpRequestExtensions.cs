using System;
using System.Web;

namespace Alnotor.Common
{
    public static class HttpRequestExtensions
    {
        /// <summary>
        /// Адрес клиента запроса; пустая строка, если его не получить
        /// </summary>
        public static string UserHostAddressSafe(this HttpRequest request)
        {
            try
            {
                return request.UserHostAddress ?? string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
