/*
 * Hosts the self-hosted Web API server. Initialize reads the size limits from app settings, builds
 * the HTTP or HTTPS configuration with the versioned route and the request handler, stores the
 * task lifetime and POST timeout in static shared state, and creates the server. Start opens the
 * server and waits up to the start timeout. Dispose closes it, waits up to the stop timeout and
 * releases the server and configuration. Initialize must run before Start; both log and rethrow
 * any failure, while Dispose only logs.
 */
using System;
using System.Configuration;
using System.ServiceProcess;
using System.Web.Http;
using System.Web.Http.SelfHost;
using System.Web.Http.SelfHost.Channels;

namespace Alnotor.ExtensionServer
{
    public class ExtensionServer : IDisposable
    {
        private HttpSelfHostServer _server;

        private HttpSelfHostConfigurationSecurityTransport _config;

        /// <summary>
        /// Base address passed to Initialize; it is read only for the start log message.
        /// </summary>
        public string Url { get; private set; }

        public int StartTimeoutMs { get; private set; }

        public int StopTimeoutMs { get; private set; }

        /// <summary>
        /// Конфигурация сервера
        /// </summary>
        /// <param name="url">адрес подключения</param>
        /// <param name="timeoutPostRequest"></param>
        /// <param name="taskLifetime">Время жизни задачи в памяти</param>
        /// <param name="startTimeoutMs"> Таймаут запуска в мс</param>
        /// <param name="stopTimeoutMs">Таймаут остановки в мс</param>
        public void Initialize(string url, int timeoutPostRequest, TaskLifetime taskLifetime,
            int startTimeoutMs = 3 * 60 * 1000, int stopTimeoutMs = 3 * 60 * 1000)
        {
            try
            {
                Url = url;
                StartTimeoutMs = startTimeoutMs;
                StopTimeoutMs = stopTimeoutMs;

                // Старт инициализации сервера
                Log.Write(LR.Get("ExtensionServer Initializing..."));

                // A missing or zero setting gives 0, because Convert.ToInt32 of null is 0, and
                // then falls back to 128000000 bytes. A non-numeric value throws FormatException,
                // which is logged and rethrown below.
                var maxReceivedMessageSize = Convert.ToInt32(ConfigurationManager.AppSettings.Get("MaxReceivedMessageSize"));
                if (maxReceivedMessageSize == 0)
                    maxReceivedMessageSize = 128000000;

                var maxBufferSize = Convert.ToInt32(ConfigurationManager.AppSettings.Get("MaxBufferSize"));
                if (maxBufferSize == 0)
                    maxBufferSize = 128000000;

                // Создание конфигурации сервера по адресу
                _config = new HttpSelfHostConfigurationSecurityTransport(url)
                {
                    MaxReceivedMessageSize = maxReceivedMessageSize,
                    MaxBufferSize = maxBufferSize
                };

                // Requests map to api/v1/{controller}/{id}, and id may be omitted; for example,
                // GET api/v1/task/abc reaches the task controller with id "abc".
                _config.Routes.MapHttpRoute(
                    "DefaultApiRoute",
                    "api/v1/{controller}/{id}",
                    new { id = RouteParameter.Optional });

                // Добавляем перехватчик запроса для авторизаций пользователя
                _config.MessageHandlers.Add(new AuthenticateMessageHandler());

                // Both targets are static, so every later request, and any other server instance
                // in the process, sees the values set here.
                SignedEntityStorageFactory.Instance.Lifetime = taskLifetime;
                v1.SignController.TimeoutWaitPost = timeoutPostRequest;

                _server = new HttpSelfHostServer(_config);

                Log.Write(LR.Get("ExtensionServer Initialized."));
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        public void Start()
        {
            try
            {
                // Старт запуска сервера
                Log.Write(LR.Get("ExtensionServer Starting...") + " " + Url);

                // Waits at most StartTimeoutMs. On timeout a log line is written and Start returns
                // normally without throwing.
                if (_server.OpenAsync().Wait(StartTimeoutMs))
                {
                    // Успешный запуск сервера
                    Log.Write(LR.Get("ExtensionServer Started."));
                }
                else // Истек таймаут запуска
                {
                    Log.Write(LR.Get("ExtensionServer does not Started. Timeout ") + StartTimeoutMs.ToString() + "ms");
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// Остановка сервера http
        /// </summary>
        public void Dispose()
        {
            try
            {
                Log.Write(LR.Get("ExtensionServer Disposing..."));

                // Calling Dispose before Initialize, or after Initialize failed before the server
                // was created, just logs and returns.
                if (_server == null)
                {
                    Log.Write(LR.Get("ExtensionServer not initialized..."));
                    return;
                }

                // Остановка сервиса
                if (!_server.CloseAsync().Wait(StopTimeoutMs))
                {
                    Log.Write(LR.Get("ExtensionServer does not Closed. Timeout ") + StopTimeoutMs.ToString() + "ms");
                }

                _server.Dispose();
                _config.Dispose();

                Log.Write(LR.Get("ExtensionServer Disposed."));
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed here, unlike in Initialize and Start.
                Log.Write(ex);
            }
        }
    }
}
