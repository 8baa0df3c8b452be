/*
 * Controls one Windows service by name. WinServiceManager finds the service among all installed
 * ones, runs start, stop or status actions on a ServiceController, logs failures to the log and
 * the console instead of throwing, and then disposes the controller. WinServiceInstaller adds
 * installation through the Win32 service control manager: it registers this assembly's executable
 * as an auto-start, own-process service under a given account. It also adds removal, which stops
 * the service and deletes it through the controller's handle.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace Alnotor
{
    /// <summary>
    /// Управление запуском/остановкой конкретного Windows-сервиса
    /// </summary>
    public class WinServiceManager
    {
        /// <summary>
        /// The name is the lookup key for every operation; the display name is used only when
        /// installing.
        /// </summary>
        public WinServiceManager(string winServiceName, string winServiceDisplayName)
        {
            WinServiceName = winServiceName;
            WinServiceDisplayName = winServiceDisplayName;
        }

        public string WinServiceName { get; private set; }
        public string WinServiceDisplayName { get; private set; }

        /// <summary>
        /// Запуск сервиса. Ошибки записываются в лог.
        /// </summary>
        public void StartService()
        {
            InvokeService(service =>
            {
                service.Start();
                // Waits up to two minutes. If Running is not reached the wait throws, and Invoke
                // logs the exception with the message below.
                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
            }, "Windows service START failed");
        }

        /// <summary>
        /// Остановка сервиса. Ошибки записываются в лог.
        /// </summary>
        public void StopService()
        {
            InvokeService(service =>
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));
            }, "Windows service STOP failed");
        }

        /// <summary>
        /// Проверка, что сервис запущен
        /// </summary>
        /// <returns></returns>
        public bool CheckRunning()
        {
            // Stays false when the service is not installed or its status cannot be read, because
            // the lambda then either never runs or has its exception logged.
            var r = false;
            InvokeService(service =>
            {
                r = (service != null) && (service.Status == ServiceControllerStatus.Running);
            }, "Check running windows service failed");
            return r;
        }

        #region Защищенные методы.

        /// <summary>
        /// Runs action on a fresh controller and then disposes it. A missing service is logged and
        /// skipped.
        /// </summary>
        protected void InvokeService(Action<ServiceController> action, string exMsg)
        {
            var service = Invoke(action, exMsg);
            service?.Dispose();
        }

        /// <summary>
        /// Works like StopService, but returns the controller undisposed, even if stopping failed,
        /// so the caller can still use its handle and must dispose it. Returns null when the
        /// service is absent.
        /// </summary>
        protected ServiceController StopAndGet()
        {
            return Invoke(service =>
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));
            }, "Windows service STOP failed");
        }

        /// <summary>
        /// Returns null without running action when the service is absent. Otherwise any exception
        /// from action is logged under exMsg, and the controller is returned either way.
        /// </summary>
        private ServiceController Invoke(Action<ServiceController> action, string exMsg)
        {
            var service = GetServiceController();
            if (service == null)
            {
                StdLog("Windows service '" + WinServiceName + "' not found");
                return null;
            }

            try
            {
                action?.Invoke(service);
            }
            catch (Exception ex)
            {
                StdLog(exMsg, ex);
            }

            return service;
        }

        /// <summary>
        /// Получение экземпляра ServiceController для найденного сервиса.
        /// Используйте выражение using для освобождения занятых системных ресурсов.
        /// </summary>
        /// <returns></returns>
        protected ServiceController GetServiceController()
        {
            ServiceController found = null;
            // Every enumerated controller is disposed except the first whose ServiceName matches
            // by ordinal, case-sensitive comparison, so only the returned one needs releasing.
            foreach (var s in ServiceController.GetServices())
            {
                if (found == null && s.ServiceName == WinServiceName)
                    found = s;
                else
                    s.Dispose();
            }
            return found;
        }

        /// <summary>
        /// Стандартная запись в лог
        /// </summary>
        /// <param name="message"></param>
        protected void StdLog(string message)
        {
            // Writing to the console as well lets the install, start and stop commands show their
            // result when run from a command prompt.
            Log.Write(message);
            Console.WriteLine(message);
        }

        /// <summary>
        /// Стандартная запись в лог
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        protected void StdLog(string message, Exception ex)
        {
            Log.Write(message, ex);
            Console.WriteLine(message + ". " + ex.Message);
        }
        #endregion Защищенные методы.
    }

    /// <summary>
    /// Управление установкой/удалением и запуском/остановкой конкретного Windows-сервиса
    /// </summary>
    public class WinServiceInstaller : WinServiceManager
    {
        /// <summary>
        /// auth is the account name passed to CreateService; typeOfService selects the assembly
        /// whose executable is registered.
        /// </summary>
        public WinServiceInstaller(string winServiceName, string winServiceDisplayName, Type typeOfService, string auth)
            : base(winServiceName, winServiceDisplayName)
        {
            TypeOfService = typeOfService;
            Authorization = auth;
        }

        public string Authorization { get; private set; }
        public Type TypeOfService { get; private set; }

        /// <summary>
        /// Установка сервиса. Ошибки записываются в лог.
        /// </summary>
        public void InstallService()
        {
            // An existing service with this name ends the install with a log line and no changes.
            var service = GetServiceController();
            if (service != null)
            {
                service.Dispose();
                StdLog("Windows service is already installed");
                return;
            }

            var hSCM = IntPtr.Zero;
            var hService = IntPtr.Zero;

            try
            {
                // Null machine and database names open the local service control manager's active
                // database, asking only for the right to create services.
                hSCM = OpenSCManager(null, null, ServiceManagerRights.CreateService);
                if (hSCM != IntPtr.Zero)
                {
                    // Desired access 0 is enough because the returned handle is only checked for
                    // success and then closed. The quoted path of this assembly's file becomes the
                    // binary path, and a null password goes with the account given in the
                    // constructor.
                    hService = CreateService(hSCM, WinServiceName, WinServiceDisplayName, 0, SERVICE_WIN32_OWN_PROCESS, ServiceBootFlag.AutoStart, ServiceError.Normal, GetCurrentServicePath(true), null, IntPtr.Zero, null, Authorization, null);
                    if (hService != IntPtr.Zero)
                    {
                        // Success returns here; the finally block still closes both handles.
                        return;
                    }
                }
                // Reached when either handle is zero, meaning the manager could not be opened or
                // the service could not be created.
                StdLog("Windows service could not be installed");
            }
            catch (Exception ex)
            {
                StdLog("Windows service could not be installed", ex);
            }
            finally
            {
                // Освобождение занятых системных ресурсов - обязательная мера, не требующая комментариев
                if (hService != IntPtr.Zero) CloseServiceHandle(hService);
                if (hSCM != IntPtr.Zero) CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Удаление сервиса. Ошибки записываются в лог.
        /// </summary>
        public void UninstallService()
        {
            // The service is stopped first. A failed stop is only logged, and deletion is still
            // attempted.
            using (var service = StopAndGet())
            {
                if (service == null)
                {
                    StdLog("Windows service is not installed");
                    return;
                }

                var serviceHandle = IntPtr.Zero;
                try
                {
                    serviceHandle = service.ServiceHandle.DangerousGetHandle();
                    if (serviceHandle != IntPtr.Zero)
                    {
                        // DeleteService marks the service for deletion, using the handle the
                        // controller has already opened.
                        DeleteService(serviceHandle);
                    }
                }
                catch (Exception ex)
                {
                    Log.Write("DeleteService failed", ex);
                }
                finally
                {
                    // Освобождение занятых системных ресурсов - обязательная мера, не требующая комментариев
                    if (serviceHandle != IntPtr.Zero) CloseServiceHandle(serviceHandle);
                }
            }
        }

        #region Private methods.

        private string GetCurrentServicePath(bool withQuotes = false)
        {
            var uri = new Uri(TypeOfService.Assembly.CodeBase);
            return withQuotes ? $"\"{uri.LocalPath}\"" : uri.LocalPath;
        }

        #endregion Private methods.

        #region Advapi32.dll API

        /// <summary>
        /// Service type passed to CreateService: the service runs in its own process.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;

        /// <summary>
        /// The ANSI entry points match the default ANSI string marshalling of these declarations.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, ServiceManagerRights dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "CreateServiceA")]
        private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lp, string lpPassword);

        [DllImport("advapi32.dll")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll")]
        private static extern IntPtr DeleteService(IntPtr hService);

        public enum ServiceState
        {
            Unknown = -1, // The state cannot be (has not been) retrieved.
            NotFound = 0, // The service is not known on the host server.
            Stop = 1, // The service is up but doesn't accept any commands.
            Run = 2, // The service is up and running.
            Stopping = 3,
            Starting = 4
        }

        /// <summary>
        /// Passed to CreateService as the start type; install uses AutoStart.
        /// </summary>
        public enum ServiceBootFlag
        {
            Start = 0x00000000,
            SystemStart = 0x00000001,
            AutoStart = 0x00000002,
            DemandStart = 0x00000003,
            Disabled = 0x00000004
        }

        /// <summary>
        /// Passed to CreateService as the error-control level; install uses Normal.
        /// </summary>
        public enum ServiceError
        {
            Ignore = 0x00000000,
            Normal = 0x00000001,
            Severe = 0x00000002,
            Critical = 0x00000003
        }

        /// <summary>
        /// AllAccess combines the listed rights: 0xF0000 | 0x3F = 0xF003F.
        /// </summary>
        [Flags]
        public enum ServiceManagerRights
        {
            Connect = 0x0001,
            CreateService = 0x0002,
            EnumerateService = 0x0004,
            Lock = 0x0008,
            QueryLockStatus = 0x0010,
            ModifyBootConfig = 0x0020,
            StandardRightsRequired = 0xF0000,
            AllAccess = StandardRightsRequired | Connect | CreateService | EnumerateService | Lock | QueryLockStatus | ModifyBootConfig
        }

        /// <summary>
        /// AllAccess works out to 0xF0000 | 0x1FF = 0xF01FF.
        /// </summary>
        [Flags]
        public enum ServiceRights
        {
            QueryConfig = 0x1,
            ChangeConfig = 0x2,
            QueryStatus = 0x4,
            EnumerateDependants = 0x8,
            Start = 0x10,
            Stop = 0x20,
            PauseContinue = 0x40,
            Interrogate = 0x80,
            UserDefinedControl = 0x100,
            Delete = 0x00010000,
            StandardRightsRequired = 0xF0000,
            AllAccess = StandardRightsRequired | QueryConfig | ChangeConfig | QueryStatus | EnumerateDependants | Start | Stop | PauseContinue | Interrogate | UserDefinedControl
        }

        #endregion Advapi32.dll API
    }
}
