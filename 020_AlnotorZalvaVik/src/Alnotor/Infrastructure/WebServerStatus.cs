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
    }
}
