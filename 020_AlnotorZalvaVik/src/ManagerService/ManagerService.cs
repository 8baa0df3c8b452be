/*
 * Exposes the manager's operations as an ASMX SOAP web service, where each web method is a thin
 * wrapper that forwards to the ManagerCore singleton. Apart from GetVersion, Ping and
 * DisposeService, each method logs any exception and rethrows it. The client therefore receives a
 * fault, and the original stack trace is kept. The static constructor prepares logging once per
 * application domain before any request runs. BaseAddress hands the authority of the current
 * request to the two instance-info queries.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Web.Services;
using Alnotor.Common;
using Alnotor.Hosting;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik.ManagerService
{
    using Settings = Alnotor.Hosting.Settings; // 014 has an Alnotor.ZalvaVik.Settings too
    [WebService(Namespace = "http://warehouse.example/EasyWarehouse")]
    public class ManagerService : WebService
    {
        /// <summary>
        /// Runs once, before the first instance or static member is used, so Log and NLogger are
        /// configured before any web method writes to them.
        /// </summary>
        static ManagerService()
        {
            Log.Initialize(FolderInfo.GetLogFilePath(FolderInfo.LevelType.ManagerService), false);
            // NLogger receives the file paths that Log has just resolved, plus the debug flag from
            // the hosting Settings.
            NLogger.SetLogProvider(Log.FilePath, Log.SecondFilePath, debug: Settings.IsDebug);
        }

        private string BaseAddress
        {
            get { return Context.Request.Url.GetLeftPart(UriPartial.Authority); }
        }

        #region WebMethods

        [WebMethod]
        public string GetVersion()
        {
            var filePath = FolderInfo.GetPlatformServerExe();
            // Checking first gives the caller a message that names the expected path, instead of
            // the exception GetVersionInfo would raise for a missing file.
            if (!System.IO.File.Exists(filePath))
            {
                throw new Exception(String.Format("Запускаемый файл сервера не найден '{0}'", filePath));
            }
            // The version comes from the version resource of the server executable, not of this
            // assembly.
            return FileVersionInfo.GetVersionInfo(filePath).ProductVersion;
        }

        [WebMethod]
        public void InitializeService(string targ)
        {
            try
            {
                Log.Write("Инициализация сервера ZalvaVik.");
                ManagerCore.Instance.Initialize();
                Log.Write("Сервер ZalvaVik инициализирован.");
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                // A bare throw rethrows the same exception, with its stack trace, after it has
                // been logged.
                throw;
            }
        }

        [WebMethod]
        public void DisposeService()
        {
            // Failures here are only logged and never returned to the client. If Deinitialize
            // throws, Log.Shutdown is skipped, so the log is still open for the write in the catch
            // block.
            try
            {
                Log.Write("Остановка сервера ZalvaVik");
                ManagerCore.Instance.Deinitialize();
                Log.Write("Сервер ZalvaVik остановлен.");
                Log.Shutdown();
            }
            catch (Exception e)
            {
                Log.Write("Ошибка установки сервера ZalvaVik", e);
            }
        }

        [WebMethod]
        public string GetServerAppInstanceInfos()
        {
            try
            {
                // ManagerCore receives the authority of this request along with the call, and its
                // result string is returned unchanged.
                return ManagerCore.Instance.GetServerAppInstanceInfos(BaseAddress);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public string GetServerAppInstanceById(string id)
        {
            try
            {
                return ManagerCore.Instance.GetAppInstanceInfoById(BaseAddress, id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public byte[] GetServerAppDescriptionFileById(string id)
        {
            try
            {
                return ManagerCore.Instance.GetAppDescriptionFileById(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        /// <summary>
        /// The empty body is the point: a completed SOAP round trip tells the client that the
        /// service is reachable.
        /// </summary>
        [WebMethod]
        public void Ping()
        {
        }

        /// <summary>
        /// The start, stop and status methods pass the id through unchanged, and this layer does no
        /// checking of it.
        /// </summary>
        [WebMethod]
        public void StartDataServer(string id)
        {
            try
            {
                ManagerCore.Instance.StartDataServer(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public void StopDataServer(string id)
        {
            try
            {
                ManagerCore.Instance.StopDataServer(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public void StartPrintServer(string id)
        {
            try
            {
                ManagerCore.Instance.StartPrintServer(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public void StopPrintServer(string id)
        {
            try
            {
                ManagerCore.Instance.StopPrintServer(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public string GetDataServerStatus(string id)
        {
            try
            {
                return ManagerCore.Instance.GetDataServerStatus(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        [WebMethod]
        public string GetPrintServerStatus(string id)
        {
            try
            {
                return ManagerCore.Instance.GetPrintServerStatus(id);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                throw;
            }
        }

        #endregion WebMethods

    }
}
