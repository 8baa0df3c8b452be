/*
 * Manages, for each application instance, the lifecycle of two locally hosted web servers, a data
 * server and a print server, plus a lock-guarded list of such nodes. A node holds the instance and
 * its settings and builds a Cassini.Server for each service from those settings when first needed.
 * It starts the server, then sends the serialized instance to the service through a local web
 * client; stopping reverses these steps. Status queries combine an in-progress flag, a quick local
 * connection check and the last stored exception into one status code, under locks separate from
 * the start/stop lock. When settings change, TryUpdateByNewInstance compares old and new values,
 * stops only the affected servers and restarts them. AppInstanceServerNodeList keeps nodes behind
 * a reader-writer lock and builds info records for locally served instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Cassini;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.ManagerService
{
    #region AppInstanceServerNode
    /// <summary>
    /// Node for one application instance. Data-server and print-server state are tracked in
    /// parallel sets of fields declared at the end of the class.
    /// </summary>
    public class AppInstanceServerNode : IDisposable
    {
        /// <summary>
        /// Guards _dataServerStatusChanging and _dataServerStatusException so GetDataServerStatus
        /// sees a consistent pair while a start or stop runs on another thread.
        /// </summary>
        private object _lockDataStatusObject = new object();
        /// <summary>
        /// Same role as _lockDataStatusObject, for the print-server status fields.
        /// </summary>
        private object _lockPrintStatusObject = new object();
        /// <summary>
        /// Serializes StartDataServer and StopDataServer with each other. It is held for a whole
        /// start or stop, while the status lock is taken only briefly, so status reads are not
        /// blocked by a long start.
        /// </summary>
        private object _lockStartStopData = new object();

        /// <summary>
        /// In milliseconds. Applied to the InitializeService and DisposeService calls; connection
        /// checks use 5000 ms instead.
        /// </summary>
        private const int _waitServiceRespondTimeout = 3600000; //1 час при больших документах на медленном клиенте может много времени формировать ответ

        /// <summary>
        /// The only way to build a node, since the constructor is private; the list's Add uses it.
        /// </summary>
        public static AppInstanceServerNode CreateNode(AppInstance appInst)
        {
            return new AppInstanceServerNode(appInst);
        }

        private AppInstanceServerNode(AppInstance appInst)
        {
            _appInst = appInst;
            // Settings are read once and cached here; afterwards they change only through
            // TryUpdateByNewInstance.
            _appSettings = _appInst.GetSettings();
        }

        /// <summary>
        /// Stops both servers if the node is collected without an explicit Dispose.
        /// </summary>
        ~AppInstanceServerNode()
        {
            Dispose();
        }

        #region Server restart & error handle

        /// <summary>
        /// Checks run in this order. Disabled in settings gives Disableded; a start or stop in
        /// progress gives Launched; a reachable and started server gives ConnectionAvailable; a
        /// stored exception gives UnknownError; anything else gives ConnectionUnavailable.
        /// </summary>
        public virtual Alnotor.Infrastructure.WebServerStatus GetDataServerStatus()
        {
            Alnotor.Infrastructure.WebServerStatus result = new Alnotor.Infrastructure.WebServerStatus();

            if (!InstanceSettings.HasServerSettings || !InstanceSettings.ServerSettings.DataService.Enabled)
            {
                result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.Disableded;
                return result;
            }

            lock (_lockDataStatusObject)
            {
                //Пока сервер в состоянии запуска/остановки - считаем, что он запущен
                if (_dataServerStatusChanging)
                {
                    result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.Launched;
                    return result;
                }

                // The check runs even when the server is not marked started. On a non-401 failure
                // it stores its exception in _dataServerStatusException while this lock is held,
                // so the test below sees the result of this very check.
                if (CheckDataServerConnection())
                {
                    // A reachable port alone is not enough. Until StartDataServer has initialized
                    // both services, the server is not reported as available and falls through to
                    // the error checks.
                    if (_dataServerStarted)
                    {
                        result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.ConnectionAvailable;
                        return result;
                    }
                }

                if (_dataServerStatusException != null)
                {
                    /*
                     * Учет ошибок подключение доп. сервисов (например обновлений) не имеет смысла, так как
                     * они запускаются отпосительно сервера данных (тот же хост) и не требуют отдельной реакции.
                     * Таких сервисов все больше. Для упрощения и укрупнения делаем одной ошибка - не смогли подключиться
                     * к серверу данных, эквивалентно ошибке подключения.
                     */
                    if (_dataServerStatusException.InnerException == null ||
                        !_dataServerStatusException.InnerException.StackTrace.Contains("Socket.DoConnect"))
                    {
                        // Reached when there is no inner exception, or its stack trace does not
                        // pass through Socket.DoConnect. A connect failure instead falls through
                        // to ConnectionUnavailable below. Example: a refused connection reports
                        // ConnectionUnavailable, while a failed InitializeService reports
                        // UnknownError with its message.
                        result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.UnknownError;
                        result.ErrDescription = _dataServerStatusException.Message;
                        return result;
                    }
                }

                result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.ConnectionUnavailable;
                return result;
            }
        }

        /// <summary>
        /// Same decision order as GetDataServerStatus, except the connection check runs only when
        /// the server is marked started, so a stopped print server is never probed.
        /// </summary>
        public virtual Alnotor.Infrastructure.WebServerStatus GetPrintServerStatus()
        {
            Alnotor.Infrastructure.WebServerStatus result = new Alnotor.Infrastructure.WebServerStatus();

            if (!InstanceSettings.HasServerSettings || !InstanceSettings.ServerSettings.PrintService.Enabled)
            {
                result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.Disableded;
                return result;
            }

            lock (_lockPrintStatusObject)
            {
                //Пока сервер в состоянии запуска/остановки - считаем, что он запущен
                if (_printServerStatusChanging)
                {
                    result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.Launched;
                    return result;
                }

                if (_printServerStarted && CheckPrintServerConnection())
                {
                    result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.ConnectionAvailable;
                    return result;
                }

                // Holds either a failure from StartPrintServer or one stored by
                // CheckPrintServerConnection. Connect errors are not singled out here as they are
                // for the data server.
                if (_printServerStatusException != null)
                {
                    result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.UnknownError;
                    result.ErrDescription = _printServerStatusException.Message;
                    return result;
                }

                result.Code = Alnotor.Infrastructure.WebServerStatus.StatusCode.ConnectionUnavailable;
                return result;
            }
        }

        #endregion

        /// <summary>
        /// True for any instance in local server mode, even with the data service disabled;
        /// otherwise true only when the print service is enabled. Null settings or null
        /// ServerSettings give false.
        /// </summary>
        public bool HasServer
        {
            get
            {
                if (InstanceSettings == null)
                    return false;
                if (InstanceSettings.ServerSettings == null)
                    return false;
                if (InstanceSettings.LocalServerMode)
                    return true;
                if (InstanceSettings.HasServerSettings && InstanceSettings.ServerSettings.PrintService.Enabled)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Each stop method returns at once when its server is not running. A second Dispose,
        /// including the one from the finalizer, therefore stops nothing and logs nothing.
        /// </summary>
        public void Dispose()
        {
            StopDataServer();
            StopPrintServer();
        }

        /// <summary>
        /// Compares the current instance and settings with the new ones. A changed name, or a
        /// change in any of the four proxy fields, counts as an update for both servers.
        /// </summary>
        private bool CommonCheckServerParametersUpdated(AppInstance inst, AppInstanceSettings settings)
        {
            if (inst.Name != Instance.Name)
                return true;

            if (InstanceSettings.ProxyServer != settings.ProxyServer ||
                InstanceSettings.ProxyPassword != settings.ProxyPassword ||
                InstanceSettings.ProxyPort != settings.ProxyPort ||
                InstanceSettings.ProxyUser != settings.ProxyUser)
                return true;

            return false;
        }

        /// <summary>
        /// True when the data server must be rebuilt. That is when common fields or the mode
        /// differ, when the data-service block differs per IsEqualTo, or when server settings
        /// appear or vanish while the data service is enabled on the side that has them. Both sides
        /// null gives false.
        /// </summary>
        private bool DataServerParametersUpdated(AppInstance inst, AppInstanceSettings settings)
        {
            //common parameters
            if (CommonCheckServerParametersUpdated(inst, settings))
                return true;

            //server parameters
            if (InstanceSettings.Mode != settings.Mode)
                return true;

            if (InstanceSettings.ServerSettings == null)
            {
                if (settings.ServerSettings == null)
                    return false;
                if (settings.ServerSettings.DataService.Enabled)
                    return true;
                return false;
            }

            if (settings.ServerSettings == null)
            {
                if (InstanceSettings.ServerSettings.DataService.Enabled)
                    return true;
                return false;
            }

            if (!InstanceSettings.ServerSettings.DataService.IsEqualTo(settings.ServerSettings.DataService))
                return true;

            return false;
        }

        /// <summary>
        /// Mirror of DataServerParametersUpdated for the print-service block; the same common and
        /// mode changes trigger both.
        /// </summary>
        private bool PrintServerParametersUpdated(AppInstance inst, AppInstanceSettings settings)
        {
            //common parameters
            if (CommonCheckServerParametersUpdated(inst, settings))
                return true;

            //server parameters
            if (InstanceSettings.Mode != settings.Mode)
                return true;

            if (InstanceSettings.ServerSettings == null)
            {
                if (settings.ServerSettings == null)
                    return false;
                if (settings.ServerSettings.PrintService.Enabled)
                    return true;
                return false;
            }

            if (settings.ServerSettings == null)
            {
                if (InstanceSettings.ServerSettings.PrintService.Enabled)
                    return true;
                return false;
            }

            if (!InstanceSettings.ServerSettings.PrintService.IsEqualTo(settings.ServerSettings.PrintService))
                return true;

            return false;
        }

        /// <summary>
        /// Returns false when the data server fails to restart or when the comparison itself
        /// throws; a failed print-server restart is only logged. Changed servers are stopped and
        /// their Cassini.Server objects dropped, so the next start rebuilds them from the new
        /// settings.
        /// </summary>
        public bool TryUpdateByNewInstance(AppInstance newInst)
        {
            bool result = true;

            try
            {
                AppInstanceSettings newSets = newInst.GetSettings();
                bool сервер_сдан = DataServerParametersUpdated(newInst, newSets);
                bool вых_принтер_сдан = PrintServerParametersUpdated(newInst, newSets);

                // These gate flags must be computed from the old _appSettings and the running
                // state before anything is stopped. Afterwards StopDataServer clears
                // _dataServerStarted, and dropping the server object makes IsDataServerStarted
                // false.
                bool сервер_печати_должен_быть = true;
                bool принтер_должен_быть = true;
                if (_appSettings.ServerSettings != null && _appSettings.Mode==AppInstanceMode.Server)
                {
                    if (_appSettings.ServerSettings.DataService != null)
                        сервер_печати_должен_быть = !_appSettings.ServerSettings.DataService.Enabled;
                    if (_appSettings.ServerSettings.PrintService!=null)
                        принтер_должен_быть = !_appSettings.ServerSettings.PrintService.Enabled;
                }
                // Worked case: in Server mode with the data service enabled and running, the flag
                // becomes false from the line above and then true here. A changed data server is
                // therefore started again.
                сервер_печати_должен_быть |= IsDataServerStarted;
                принтер_должен_быть |= IsPrintServerStarted;


                if (сервер_сдан)
                {
                    //возможно пользователь сменил пароль или дефолтный каталог
                    StopDataServer();
                    // Setting null forces StartDataServer to call CreateDataServer with the new
                    // settings rather than reuse the old port and paths.
                    _dataServer = null;
                }
                if (вых_принтер_сдан)
                {
                    //возможно пользователь сменил пароль или дефолтный каталог
                    StopPrintServer();
                    _printServer = null;
                }

                // Instance and settings are swapped only after both comparisons and stops, which
                // read the old values through Instance and InstanceSettings.
                _appInst = newInst;
                _appSettings = newSets;

                try
                {
                    // A one-second pause before any restart; it runs even when neither server
                    // changed.
                    Thread.Sleep(1000);
                    if (сервер_сдан && сервер_печати_должен_быть)
                    {
                        StartDataServer();
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    Log.Write(String.Format("Ошибка запуска сервера данных базы данных '{0}'", Instance.Name), ex);
                }
                try
                {
                    if (вых_принтер_сдан && принтер_должен_быть)
                    {
                        StartPrintServer();
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(String.Format("Ошибка запуска сервера печати базы данных '{0}'", Instance.Name), ex);
                }
            }
            catch (Exception ex)
            {
                result = false;
                Log.Write(String.Format("Ошибка обновления параметров базы данных '{0}'", Instance.Name), ex);
            }

            return result;
        }

        /// <summary>
        /// Current instance; replaced together with InstanceSettings by TryUpdateByNewInstance.
        /// </summary>
        public AppInstance Instance
        {
            get { return _appInst; }
        }

        public AppInstanceSettings InstanceSettings
        {
            get { return _appSettings; }
        }

        /// <summary>
        /// False when no server object exists, for example right after TryUpdateByNewInstance
        /// dropped it, whatever the stored flag says.
        /// </summary>
        public bool IsDataServerStarted
        {
            get
            {
                if (_dataServer == null)
                    return false;
                return _dataServerStarted;
            }
        }

        public bool IsPrintServerStarted
        {
            get
            {
                if (_printServer == null)
                    return false;
                return _printServerStarted;
            }
        }

        /// <summary>
        /// The certificate-validation setup runs before the start methods create any web client.
        /// The data server starts first; if it throws, the print server is not started.
        /// </summary>
        public void StartServers()
        {
            Alnotor.Security.DefaultCertificatePolicy.SetServicePointManagerCertificateValidation();

            StartDataServer();
            StartPrintServer();
        }

        /// <summary>
        /// Walks up from the assembly holding WebConfigInitializer. For a file at X\Y\Z\lib.dll,
        /// GetParent gives X\Y\Z and two more Parent steps give X. Any failure or missing level
        /// returns an empty string, so the caller's Path.Combine yields a bare relative folder
        /// name.
        /// </summary>
        private string GetRelativeServerDir()
        {
            try
            {
                DirectoryInfo dir = Directory.GetParent(new Uri(typeof(WebConfigInitializer).Assembly.CodeBase).LocalPath);
                if (dir == null)
                    return "";
                dir = dir.Parent;
                if (dir == null)
                    return "";
                dir = dir.Parent;
                if (dir == null)
                    return "";

                return dir.FullName;
            }
            catch
            {
                return "";
            }
        }

        #region DataServer
        /// <summary>
        /// Subscribed to the data server's OnServerRestart in StartDataServer. It sends the
        /// serialized instance again so the restarted service has its context. On failure the
        /// server is stopped and marked not started, which GetDataServerStatus then reports.
        /// </summary>
        private void OnDataServerRestart(Server server)
        {
            try
            {
                Log.Write(String.Format("Перезапуск сервера данных '{0}'", _appInst.Name));
                //Re-initialize Middleware service.
                var service = new DataServiceWebClient(
                     _dataServer.Protocol,
                     "localhost",
                     _dataServer.Port);
                service.Timeout = _waitServiceRespondTimeout;
                string instXml = _appInst.Serialize();

                service.InitializeService(instXml);

                _dataServerStarted = true;
                Log.Write(String.Format("Сервера данных '{0}' перезапущен", _appInst.Name));
            }
            catch (Exception ex)
            {
                Log.Write(String.Format("Ошибка перезапуска сервера данных '{0}'. Сервер будет остановлен.", _appInst.Name), ex);
                _dataServer.Stop();
                _dataServerStarted = false;
            }
        }

        /// <summary>
        /// Print-server counterpart of OnDataServerRestart; on success it leaves
        /// _printServerStarted as it was.
        /// </summary>
        private void OnPrintServerRestart(Server server)
        {
            try
            {
                Log.Write(String.Format("Перезапуск сервера печати '{0}'", _appInst.Name));
                //Re-initialize Middleware service.
                var service = new PrintingServiceWebClient(
                     _printServer.Protocol,
                     "localhost",
                     _printServer.Port);
                service.Timeout = _waitServiceRespondTimeout;
                string instXml = _appInst.Serialize();

                service.InitializeService(instXml);

                Log.Write(String.Format("Сервер печати '{0}' перезапущен", _appInst.Name));
            }
            catch (Exception ex)
            {
                Log.Write(String.Format("Ошибка перезапуска сервера печати '{0}'. Сервер будет остановлен.", _appInst.Name), ex);
                _printServer.Stop();
                _printServerStarted = false;
            }
        }

        /// <summary>
        /// Probes the local service with a short timeout. An HTTP 401, detected either from the
        /// response status or from the message text, counts as reachable. Any other failure is
        /// stored in _dataServerStatusException and gives false. With no server object it returns
        /// false and stores nothing.
        /// </summary>
        private bool CheckDataServerConnection()
        {
            try
            {
                if (_dataServer == null)
                    return false;

                var svc = new DataServiceWebClient(
                    _dataServer.Protocol,
                    "localhost",
                    _dataServer.Port);
                svc.Timeout = 5000; // Мгновенная проверка работы сервера
                return svc.CheckConnection(""); ;
            }
            catch (Exception ex)
            {
                if (ex is WebException)
                {
                    var wex = ex as WebException;
                    if ((wex.Status == WebExceptionStatus.ProtocolError) && (((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Unauthorized))
                    {
                        return true; //отсутствие прав - идентификация еще не пройдена, но сервер в состоянии ее выполнить
                    }
                }
                if (ex != null && ex.Message != null && ex.Message.Contains("HTTP 401")) //для случаев любой локализации сообщения об ошибке https://support.microsoft.com/ru-ru/kb/837779
                {
                    return true; //нет прав - идентификация еще не пройдена, но сервер в состоянии ее выполнить
                }
                _dataServerStatusException = ex;
                return false;
            }
        }

        /// <summary>
        /// Same logic as CheckDataServerConnection, run against the printing service, storing
        /// failures in _printServerStatusException.
        /// </summary>
        private bool CheckPrintServerConnection()
        {
            try
            {
                if (_printServer == null)
                    return false;

                var svc = new PrintingServiceWebClient(
                    _printServer.Protocol,
                    "localhost",
                    _printServer.Port);
                svc.Timeout = 5000; // Мгновенная проверка работы сервера
                return svc.CheckConnection(""); ;
            }
            catch (Exception ex)
            {
                if (ex is WebException)
                {
                    var wex = ex as WebException;
                    if ((wex.Status == WebExceptionStatus.ProtocolError) && (((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Unauthorized))
                    {
                        return true; //отсутствие прав - идентификация еще не пройдена, но сервер в состоянии ее выполнить
                    }
                }
                if (ex != null && ex.Message != null && ex.Message.Contains("HTTP 401")) //для случаев любой локализации сообщения об ошибке https://support.microsoft.com/ru-ru/kb/837779
                {
                    return true; //нет прав - идентификация еще не пройдена, но сервер в состоянии ее выполнить
                }
                _printServerStatusException = ex;
                return false;
            }
        }

        /// <summary>
        /// Compares the running platform version with the application's minimum. A lower major or
        /// minor part throws, which aborts the data-server start; a difference only in build or
        /// revision logs a warning. Example: 2.5.3 against 2.5.7 warns, while 2.4.9 against 2.5.0
        /// throws.
        /// </summary>
        private void CheckVersions(AppDescription appDescription)
        {
            Version serverVersion = PlatformComponents.GetServerVersionFromServerProcess();
            Version recommendedPlatformVer = appDescription.MinPlatformVersion;
            if (serverVersion < recommendedPlatformVer)
            {
                if (serverVersion.Major < recommendedPlatformVer.Major || serverVersion.Minor < recommendedPlatformVer.Minor)
                {
                    throw new Exception(
                        String.Format("Текущая версия сервера '{0}' ЗНАЧИТЕЛЬНО меньше минимально рекомендуемой версии '{1}'. Работа сервера будет завершена."
                        , serverVersion, recommendedPlatformVer));
                }
                Log.Write(
                    String.Format("Текущая версия сервера '{0}' меньше минимально рекомендуемой версии '{1}'. Сервер может работать некорректно."
                    , serverVersion, recommendedPlatformVer), Log.LogType.Warning);
            }
        }

        /// <summary>
        /// Returns early when the settings give no data server or it is already started. Otherwise
        /// the order is: flag the start, check versions, create the server if needed, prepare
        /// Web.config, start hosting, then initialize the data and update services. Any exception
        /// is stored for GetDataServerStatus and rethrown.
        /// </summary>
        public void StartDataServer()
        {
            lock (_lockStartStopData)
            {
                try
                {
                    lock (_lockDataStatusObject)
                    {
                        // Clearing the old exception means that during this start a status read
                        // reports Launched, and after success no stale error remains.
                        _dataServerStatusChanging = true;
                        _dataServerStatusException = null;
                    }

                    // Runs before the server is created, so a too-old platform leaves _dataServer
                    // as it was.
                    CheckVersions(_appInst.GetAppDescription());
                    if (_dataServer == null)
                    {
                        // May return null; the early return below then ends the start without
                        // error, and the finally block still clears the changing flag.
                        _dataServer = CreateDataServer(_appInst, _appSettings);
                        if (_dataServer != null)
                            _dataServer.OnServerRestart += OnDataServerRestart;
                        _dataServerStarted = false;
                    }
                    if (_dataServer == null)
                        return; //Нет настроек сервера данных
                    if (_dataServerStarted)
                        return; //Сервер уже запущен

                    Log.Write(String.Format("Запуск сервера данных базы данных '{0}'", Instance.Name));

                    // GetRelativeServerDir may return an empty string, which makes hostServiceDir
                    // the relative path DataService.
                    string hostServiceDir = Path.Combine(GetRelativeServerDir(), "DataService");
                    string commonDataServiceDir = FolderInfo.GetPlatformDataServiceDir();
                    //Инициализирует общий и серверный части конфигурации дополнительный параметров IIS
                    WebConfigInitializer.Initialize(_appInst.Folders.DataServicePath, new[] { hostServiceDir, commonDataServiceDir }
                    , "Web.config");
                    var instXml = _appInst.Serialize();

                    // Hosting must run before InitializeService, because the clients below reach
                    // this server on localhost at its protocol and port.
                    _dataServer.Start();

                    //Инициализация контекста сервера данных
                    try
                    {
                        var service = new DataServiceWebClient(
                        _dataServer.Protocol,
                        "localhost",
                        _dataServer.Port);
                        service.Timeout = _waitServiceRespondTimeout;

                        service.InitializeService(instXml);

                        // The update service is reached through the same host and port as the data
                        // service and receives the same serialized instance.
                        var serviceU = new UpdateServiceWebClient(
                          _dataServer.Protocol,
                          "localhost",
                          _dataServer.Port);
                        serviceU.Timeout = _waitServiceRespondTimeout;
                        serviceU.InitializeService(instXml);
                    }
                    catch (Exception ex)
                    {
                        // A 401 adds a specific log entry. Whatever the error, the hosting server
                        // is stopped and the exception passes on to the outer catch.
                        if (ex is WebException)
                        {
                            var wex = ex as WebException;
                            if ((wex.Status == WebExceptionStatus.ProtocolError) && (((HttpWebResponse)wex.Response).StatusCode == HttpStatusCode.Unauthorized))
                            {
                                Log.Write(String.Format("Недостаточно прав для запуска сервера данных '{0}'. Проверьте права доступа к ASP.Net приложениям в настройках IIS.", Instance.Name), Log.LogType.Error);
                            }
                        }
                        _dataServer.Stop(); //Неудачный запуск
                        throw;
                    }

                    // Set only after both services accepted the instance, so a partially
                    // initialized server is never reported as started.
                    _dataServerStarted = true;
                    string okMsg = String.Format("Сервер данных базы данных '{0}' запущен", Instance.Name);
                    Log.Write(okMsg);
                    try
                    {
                        // Console output is best effort; any exception from writing is swallowed
                        // so it cannot fail a start that already succeeded.
                        Console.WriteLine(okMsg);
                    }
                    catch
                    {
                    }
                }
                catch (Exception ex)
                {
                    // Storing the exception lets GetDataServerStatus report it once the changing
                    // flag clears.
                    lock (_lockDataStatusObject)
                    {
                        _dataServerStatusException = ex;
                        _dataServerStatusChanging = false;
                    }
                    throw;
                }
                finally
                {
                    lock (_lockDataStatusObject)
                    {
                        _dataServerStatusChanging = false;
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the update service, then the data service, then stops hosting. Failures of the
        /// two dispose calls are logged and ignored, so hosting is stopped regardless. Does nothing
        /// when the server was never started or has no server object.
        /// </summary>
        public void StopDataServer()
        {
            lock (_lockStartStopData)
            {
                if (!_dataServerStarted)
                    return;
                if (_dataServer == null)
                    return;

                try
                {
                    lock (_lockDataStatusObject)
                    {
                        _dataServerStatusChanging = true;
                    }

                    Log.Write(String.Format("Остановка сервера обновлений базы данных '{0}'", Instance.Name));
                    try
                    {
                        var serviceU = new UpdateServiceWebClient(
                            _dataServer.Protocol,
                            "localhost",
                            _dataServer.Port);
                        serviceU.Timeout = _waitServiceRespondTimeout;
                        serviceU.DisposeService();
                    }
                    catch (Exception ex)
                    {
                        Log.Write(String.Format("Ошибка остановки сервера обновлений базы данных '{0}'", Instance.Name), ex);
                    }

                    Log.Write(String.Format("Остановка сервера данных базы данных '{0}'", Instance.Name));
                    try
                    {
                        var service = new DataServiceWebClient(
                            _dataServer.Protocol,
                            "localhost",
                            _dataServer.Port);
                        service.Timeout = _waitServiceRespondTimeout;

                        service.DisposeService();
                    }
                    catch (Exception ex)
                    {
                        Log.Write(String.Format("Ошибка остановки сервера данных базы данных '{0}'", Instance.Name), ex);
                    }

                    _dataServer.Stop();
                    _dataServerStarted = false;
                    Log.Write(String.Format("Сервер данных базы данных '{0}' остановлен", Instance.Name));
                }
                finally
                {
                    lock (_lockDataStatusObject)
                    {
                        _dataServerStatusChanging = false;
                    }
                }
            }
        }
        #endregion

        #region PrintingServer
        /// <summary>
        /// Same flow as StartDataServer for the print server, without the version check and with
        /// only the printing service to initialize.
        /// </summary>
        public void StartPrintServer()
        {
            try
            {
                lock (_lockPrintStatusObject)
                {
                    _printServerStatusChanging = true;
                    _printServerStatusException = null;
                }

                if (_printServer == null)
                {
                    // Null when the settings give no print server. The early return below then
                    // ends the call, and the finally block clears the changing flag.
                    _printServer = CreatePrintServer(_appInst, _appSettings);
                    if (_printServer != null)
                        _printServer.OnServerRestart += OnPrintServerRestart;
                    _printServerStarted = false;
                }
                if (_printServer == null)
                    return; //Нет настроек сервера печати
                if (_printServerStarted)
                    return; //Сервер уже запущен

                Log.Write(String.Format("Запуск сервера печати базы данных '{0}'", Instance.Name));
                string hostServiceDir = Path.Combine(GetRelativeServerDir(), "PrintService");
                string commonDataServiceDir = FolderInfo.GetPlatformPrintServiceDir();
                //Инициализирует общий и серверный части конфигурации дополнительный параметров IIS
                WebConfigInitializer.Initialize(_appInst.Folders.PrintServicePath, new[] { hostServiceDir, commonDataServiceDir }
                , "Web.config");
                _printServer.Start();

                //Инициализация контекста сервера печати
                try
                {
                    var instXml = _appInst.Serialize();

                    var service = new PrintingServiceWebClient(
                        _printServer.Protocol,
                        "localhost",
                        _printServer.Port);
                    service.Timeout = _waitServiceRespondTimeout;
                    service.InitializeService(instXml);
                }
                catch (Exception ex)
                {
                    _printServer.Stop(); //Неудачный запуск
                    throw ex;
                }

                _printServerStarted = true;
                Log.Write(String.Format("Сервер печати базы данных '{0}' запущен", Instance.Name));
            }
            catch (Exception ex)
            {
                // Stores the failure, including one raised by InitializeService, for
                // GetPrintServerStatus before rethrowing.
                lock (_lockPrintStatusObject)
                {
                    _printServerStatusChanging = false;
                    _printServerStatusException = ex;
                }
                throw;
            }
            finally
            {
                lock (_lockPrintStatusObject)
                {
                    _printServerStatusChanging = false;
                }
            }
        }

        /// <summary>
        /// Only stops hosting; no dispose call is sent to the printing service. Returns at once
        /// when the server is not started or no server object exists.
        /// </summary>
        public void StopPrintServer()
        {
            if (!_printServerStarted)
                return;
            if (_printServer == null)
                return;

            try
            {
                lock (_lockPrintStatusObject)
                {
                    _printServerStatusChanging = true;
                }

                Log.Write(String.Format("Остановка сервера печати базы данных '{0}'", Instance.Name));
                _printServer.Stop();
                Log.Write(String.Format("Сервер печати базы данных '{0}' остановлен", Instance.Name));

                _printServerStarted = false;
            }
            finally
            {
                lock (_lockPrintStatusObject)
                {
                    _printServerStatusChanging = false;
                }
            }
        }
        #endregion

        #region LocalServerFunctions

        /// <summary>
        /// Static lock and cache shared by all nodes; the path is computed on first use.
        /// </summary>
        private static object _lockDefaultServerPath = new object();
        private static string _defaultServerPath;

        /// <summary>
        /// Two levels above the folder of this assembly. For X\Y\Z\lib.dll, GetDirectoryName gives
        /// X\Y\Z, GetParent gives X\Y and Parent gives X. Throws when the folder tree is too
        /// shallow; later calls return the cached value.
        /// </summary>
        public static string DefaultServerPath
        {
            get
            {
                lock (_lockDefaultServerPath)
                {
                    if (!String.IsNullOrEmpty(_defaultServerPath))
                        return _defaultServerPath;

                    _defaultServerPath = Path.GetDirectoryName(
                            new Uri(typeof(AppInstanceServerNode).Assembly.CodeBase).LocalPath);

                    DirectoryInfo mgrDir = Directory.GetParent(_defaultServerPath);
                    if (mgrDir == null)
                        throw new Exception("Неверная структура каталогов приложения.");
                    DirectoryInfo serverDir = mgrDir.Parent;
                    if (serverDir == null)
                        throw new Exception("Неверная структура каталогов приложения.");

                    _defaultServerPath = serverDir.FullName;
                    return _defaultServerPath;
                }
            }
        }

        /// <summary>
        /// Returns null unless the settings have a server block, local server mode is on and the
        /// data service is enabled. One port is set for both HTTP and HTTPS, and UseHttps selects
        /// which of the two is active.
        /// </summary>
        private static Server CreateDataServer(AppInstance ai, AppInstanceSettings settings)
        {
            if (!settings.HasServerSettings)
                return null;

            if (!settings.LocalServerMode)
                return null;

            if (!settings.ServerSettings.DataService.Enabled)
                return null;

            string physicalPath = Path.Combine(DefaultServerPath, "DataService");

            var result = CreateServer(
                        "Alnotor.ZalvaVik.DataService.dll",
                        "Сервер данных " + ai.Name,
                        new Alnotor.Hosting.Settings(Alnotor.Hosting.Settings.IsDebug)
                            {
                                IsDataServer = true,
                                PhysicalPath = physicalPath,
                                VirtualPath = "/ZalvaVik",
                                HttpPort = (int)settings.ServerSettings.DataService.Port,
                                HttpsPort = (int)settings.ServerSettings.DataService.Port,
                                UseHttps = settings.ServerSettings.DataService.UseHttps,
                                UseHttp = !settings.ServerSettings.DataService.UseHttps,
                                WatchDogTimeout = MainServerSettings.Current.ConnectionWatchDogTimeout
                            });

            // Maps virtual folders of the hosted site to this instance's own folders, while the
            // physical site folder under DefaultServerPath is shared by all instances.
            result.AddMappedPath("Connections", ai.Folders.MainConnectionFolder);
            result.AddMappedPath("Update", ai.Folders.UpdatePath);
            result.AddMappedPath("Documents/Images", ai.Folders.DocumentsImagesPath);
            result.AddMappedPath("Images", ai.Folders.ImagesPath);
            result.AddMappedPath("DataProcessors", ai.Folders.DataProcessorsFolder);
            result.AddMappedPath("Обработки 1С", ai.Folders.Processings1CFolder);
            result.AddMappedPath("www", Path.Combine(ai.Folders.DataServicePath, "www"));
            return result;
        }

        /// <summary>
        /// Same shape as CreateDataServer, but gated on ServerMode rather than LocalServerMode and
        /// with no mapped folders.
        /// </summary>
        private static Server CreatePrintServer(AppInstance ai, AppInstanceSettings settings)
        {
            if (!settings.HasServerSettings)
                return null;

            if (!settings.ServerMode)
                return null;

            if (!settings.ServerSettings.PrintService.Enabled)
                return null;

            string physicalPath = Path.Combine(DefaultServerPath, "PrintService");

            var result = CreateServer(
                        "Alnotor.ZalvaVik.PrintingService.dll",
                        "Сервер печати " + ai.Name,
                        new Alnotor.Hosting.Settings(Alnotor.Hosting.Settings.IsDebug)
                            {
                                IsDataServer = false,
                                PhysicalPath = physicalPath,
                                VirtualPath = "/ZalvaVik",
                                HttpsPort = (int)settings.ServerSettings.PrintService.Port,
                                HttpPort = (int)settings.ServerSettings.PrintService.Port,
                                UseHttp = !settings.ServerSettings.PrintService.UseHttps,
                                UseHttps = settings.ServerSettings.PrintService.UseHttps,
                                WatchDogTimeout = MainServerSettings.Current.ConnectionWatchDogTimeout
                            });
            return result;
        }

        //Necessary to display server module's version depends on its DLL-file
        static private string GetServiceDllVersionString(string dllFilePath)
        {
            // Reads the product version from the service DLL. If reading fails or gives an empty
            // value, the file version of this assembly is used instead.
            string result = null;
            try
            {
                result = System.Diagnostics.FileVersionInfo.GetVersionInfo(dllFilePath).ProductVersion;
            }
            catch
            {
            }
            if (String.IsNullOrEmpty(result))
            {
                result = Alnotor.Common.AssemblyFileInfo.GetFileVersion(typeof(AppInstanceServerNode).Assembly, false);
            }
            return result;
        }

        /// <summary>
        /// The service DLL is looked up in the bin folder under the physical path. The static lock
        /// serializes server construction across all nodes.
        /// </summary>
        static private Server CreateServer(string serviceDllName, string serverName, Alnotor.Hosting.Settings sets)
        {
            lock (_lock)
            {
                string serviceDll = Path.Combine(Path.Combine(sets.PhysicalPath, "bin"), serviceDllName);
                string serviceDllVer = GetServiceDllVersionString(serviceDll);

                return new Cassini.Server(serverName, serviceDllVer, sets);
            }
        }

        /// <summary>
        /// The Active flags are filled only for enabled servers; otherwise the base factory's
        /// values stay. A failure to load the application description is ignored and the record is
        /// still returned.
        /// </summary>
        public Alnotor.Infrastructure.AppInstanceInfo CreateAppInstanceInfo(string serversBaseAddress)
        {
            Alnotor.Infrastructure.AppInstanceInfo result
                = ManagerCoreBase.CreateAppInstanceInfo(_appInst, _appSettings, serversBaseAddress);

            if (result.IsDataServerEnabled)
                result.IsDataServerActive = IsDataServerStarted;
            if (result.IsPrintServerEnabled)
                result.IsPrintServerActive = IsPrintServerStarted;

            // Загружаем информацию о приложении для показа актуальных минимальных версий
            try
            {
                result.AppDescription = AppDescription.LoadFromFolder(_appInst.Folder);
            }
            catch
            {
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Static lock used only by CreateServer.
        /// </summary>
        static private object _lock = new object();
        private AppInstance _appInst;
        private AppInstanceSettings _appSettings;

        /// <summary>
        /// Null until first needed, and again after TryUpdateByNewInstance drops a server for
        /// changed settings.
        /// </summary>
        private Cassini.Server _dataServer;
        private Cassini.Server _printServer;
        /// <summary>
        /// True only after a successful start with service initialization; false after a stop or a
        /// failed restart.
        /// </summary>
        private bool _dataServerStarted;
        /// <summary>
        /// True while a start or stop runs; status methods then report Launched.
        /// </summary>
        private bool _dataServerStatusChanging;
        /// <summary>
        /// Last failure from a start or a connection check; cleared at the beginning of each
        /// StartDataServer.
        /// </summary>
        private Exception _dataServerStatusException;
        /// <summary>
        /// Print-server counterparts of the three data-server fields above, guarded by
        /// _lockPrintStatusObject.
        /// </summary>
        private bool _printServerStarted;
        private bool _printServerStatusChanging;
        private Exception _printServerStatusException;
    }
    #endregion

    #region AppInstanceServerNodeList

    /// <summary>
    /// Owns its nodes: RemoveAt, Remove and Clear dispose each node before dropping it, which stops
    /// its servers. Reads take the reader lock and changes take the writer lock, both waiting
    /// without a timeout.
    /// </summary>
    public class AppInstanceServerNodeList : IDisposable
    {
        private ReaderWriterLock _rwLockInstanceList = new ReaderWriterLock();
        private List<AppInstanceServerNode> _list = new List<AppInstanceServerNode>();

        ~AppInstanceServerNodeList()
        {
            Dispose();
        }

        /// <summary>
        /// Public so a caller can hold the lock across several calls; each acquire must be matched
        /// by its release on the same thread.
        /// </summary>
        public void LockWrite()
        {
            _rwLockInstanceList.AcquireWriterLock(-1);
        }

        public void UnlockWrite()
        {
            _rwLockInstanceList.ReleaseWriterLock();
        }

        public void LockRead()
        {
            _rwLockInstanceList.AcquireReaderLock(-1);
        }

        public void UnlockRead()
        {
            _rwLockInstanceList.ReleaseReaderLock();
        }

        /// <summary>
        /// Read without taking the lock.
        /// </summary>
        public int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// The node is created outside the lock, and creating it starts no server.
        /// </summary>
        public AppInstanceServerNode Add(AppInstance inst)
        {
            AppInstanceServerNode node = AppInstanceServerNode.CreateNode(inst);
            LockWrite();
            try
            {
                _list.Add(node);
            }
            finally
            {
                UnlockWrite();
            }
            return node;
        }

        /// <summary>
        /// An index outside the list throws ArgumentOutOfRangeException; the read lock is still
        /// released.
        /// </summary>
        public AppInstanceServerNode Get(int idx)
        {
            LockRead();
            try
            {
                return _list[idx];
            }
            finally
            {
                UnlockRead();
            }
        }

        /// <summary>
        /// Null entries and nodes without an instance are skipped. Returns the first matching node,
        /// or null when none matches.
        /// </summary>
        public AppInstanceServerNode FindById(string appInstId)
        {
            LockRead();
            try
            {
                return _list.Find(node => node != null && node.Instance != null && node.Instance.Id == appInstId);
            }
            finally
            {
                UnlockRead();
            }
        }

        /// <summary>
        /// Disposal stops the node's servers while the write lock is held, so readers wait until
        /// that finishes.
        /// </summary>
        public void RemoveAt(int idx)
        {
            LockWrite();
            try
            {
                _list[idx].Dispose();
                _list.RemoveAt(idx);
            }
            finally
            {
                UnlockWrite();
            }
        }

        /// <summary>
        /// The node is disposed even if it is not in the list; List.Remove then just returns false.
        /// </summary>
        public void Remove(AppInstanceServerNode node)
        {
            LockWrite();
            try
            {
                node.Dispose();
                _list.Remove(node);
            }
            finally
            {
                UnlockWrite();
            }
        }

        public void Clear()
        {
            LockWrite();
            try
            {
                // Disposes every node before clearing, so no server keeps running after the list
                // is emptied.
                foreach (AppInstanceServerNode node in _list)
                {
                    node.Dispose();
                }
                _list.Clear();
            }
            finally
            {
                UnlockWrite();
            }
        }

        /// <summary>
        /// Also run by the finalizer, which disposes every node left in the list.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Includes only nodes with server settings, local server mode and an enabled data service.
        /// Each record reflects the node's current started flags.
        /// </summary>
        public Alnotor.Infrastructure.AppInstanceInfoList GetServerInstanceInfoList(string currentServerAddress)
        {
            Alnotor.Infrastructure.AppInstanceInfoList result = new Alnotor.Infrastructure.AppInstanceInfoList();
            LockRead();
            try
            {
                foreach (AppInstanceServerNode node in _list)
                {
                    if (node.InstanceSettings.HasServerSettings && node.InstanceSettings.LocalServerMode && node.InstanceSettings.ServerSettings.DataService.Enabled)
                        result.Add(node.CreateAppInstanceInfo(currentServerAddress));
                }
            }
            finally
            {
                UnlockRead();
            }
            return result;
        }

        public Alnotor.Infrastructure.AppInstanceInfo GetInstanceInfoById(string currentServerAddress, string id)
        {
            LockRead();
            try
            {
                // Same filter as GetServerInstanceInfoList plus an id match; nodes failing the
                // filter never match, even with the right id.
                AppInstanceServerNode node = _list.Find(i => i.InstanceSettings.HasServerSettings && i.InstanceSettings.LocalServerMode && i.InstanceSettings.ServerSettings.DataService.Enabled? i.Instance.Id == id: false);
                if (node == null)
                    return null;
                return node.CreateAppInstanceInfo(currentServerAddress);
            }
            finally
            {
                UnlockRead();
            }
        }

    }
    #endregion
}
