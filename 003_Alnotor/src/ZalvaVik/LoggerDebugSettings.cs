using System.Collections.Generic;
using System.ComponentModel;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Журнал HTTP-запросов сервера данных: что писать и по каким фильтрам.
    /// </summary>
    public class LoggerDebugSettings
    {
        public enum DebugType
        {
            [Description("Custom")]
            Custom,
            [Description("Disable")]
            Disable,
            [Description("Enable")]
            Enable
        }

        public LoggerDebugSettings()
        {
            LoggerDebugType = DebugType.Disable;
            FilterExclude = new List<LoggerFilterSettings>();
            FilterInclude = new List<LoggerFilterSettings>();
        }

        public DebugType LoggerDebugType { get; set; }
        public bool LogRequestBody { get; set; }
        public bool LogRequestHeader { get; set; }
        public bool LogResponseBody { get; set; }
        public bool LogResponseBodyStream { get; set; }
        public bool LogResponseHeader { get; set; }
        public List<LoggerFilterSettings> FilterExclude { get; set; }
        public List<LoggerFilterSettings> FilterInclude { get; set; }
    }
}
