namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Состояние сервера базы (сервер данных или сервер печати).
    /// </summary>
    public class WebServerStatus
    {
        public enum StatusCode
        {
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
