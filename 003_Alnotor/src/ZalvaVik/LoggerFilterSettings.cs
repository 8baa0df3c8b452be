using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Что проверяет фильтр журнала запросов.
    /// </summary>
    public enum LoggerFilterType
    {
        [Description("IP address")]
        IpAddress,
        [Description("API action")]
        ApiAction
    }

    /// <summary>
    /// Фильтр журнала запросов: регулярное выражение для адреса клиента или имени действия API.
    /// </summary>
    public class LoggerFilterSettings
    {
        public LoggerFilterType FilterType { get; set; }
        public string RegEx { get; set; }

        public bool IsValidRegex()
        {
            if (string.IsNullOrEmpty(RegEx))
                return false;
            try
            {
                new Regex(RegEx);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
