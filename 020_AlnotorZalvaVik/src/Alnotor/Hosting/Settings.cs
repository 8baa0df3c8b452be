namespace Alnotor.Hosting
{
    /// <summary>
    /// Параметры веб-сервера, в котором запускается сервер данных или сервер печати базы.
    /// </summary>
    public class Settings
    {
        public Settings(bool isDebug)
        {
            Debug = isDebug;
        }

        /// <summary>
        /// Отладочный режим процесса (подключен отладчик).
        /// </summary>
        public static bool IsDebug
        {
            get { return System.Diagnostics.Debugger.IsAttached; }
        }

        public bool Debug { get; private set; }
        public bool IsDataServer { get; set; }
        public string PhysicalPath { get; set; }
        public string VirtualPath { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }
        public bool UseHttp { get; set; }
        public bool UseHttps { get; set; }
        public int WatchDogTimeout { get; set; }
    }
}
