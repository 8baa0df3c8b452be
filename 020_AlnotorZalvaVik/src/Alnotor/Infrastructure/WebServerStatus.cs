namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Состояние сервера базы (сервер данных или сервер печати).
    /// </summary>
    public class WebServerStatus
    {
        public enum StatusCode
        {
            /// <summary>Ошибка запроса состояния (менеджер серверов отдаёт -1).</summary>
            Error = -1,
            Err = Error,
            /// <summary>Состояние ещё не запрашивалось.</summary>
            New = 0,
            Unknown,
            Disableded,
            Launched,
            ConnectionAvailable,
            ConnectionUnavailable,
            UnknownError
        }

        public StatusCode Code { get; set; }
        public string ErrDescription { get; set; }

        /// <summary>
        /// Сервер остановлен (или не запустился) - его можно запустить.
        /// </summary>
        public bool IsAllowStart
        {
            get
            {
                return Code == StatusCode.ConnectionUnavailable || Code == StatusCode.UnknownError
                    || Code == StatusCode.Err || Code == StatusCode.Error;
            }
        }

        /// <summary>
        /// Сервер работает - его можно остановить.
        /// </summary>
        public bool IsAllowStop
        {
            get { return Code == StatusCode.ConnectionAvailable; }
        }

        public bool IsGreenStatus
        {
            get { return Code == StatusCode.ConnectionAvailable; }
        }

        public bool IsRedStatus
        {
            get { return IsAllowStart; }
        }

        public string StatusDescription
        {
            get
            {
                switch (Code)
                {
                    case StatusCode.Disableded:
                        return "Отключен";
                    case StatusCode.Launched:
                        return "Запускается";
                    case StatusCode.ConnectionAvailable:
                        return "Работает";
                    case StatusCode.ConnectionUnavailable:
                        return "Остановлен";
                    case StatusCode.Unknown:
                    case StatusCode.New:
                        return "Определение статуса";
                    default:
                        return string.IsNullOrEmpty(ErrDescription) ? "Ошибка" : "Ошибка: " + ErrDescription;
                }
            }
        }
    }
}
