/*
 * Controls the local server through two channels: a Windows service found by name with
 * ServiceController, and a web service client on localhost that starts, stops and queries the data
 * and print servers of each app instance. The service controller is looked up lazily, cached in
 * _winService and guarded by _lockService. An optional watcher on a pool thread discards and
 * repeats that lookup every five seconds, then raises WinServerStatusChanged. Main-service state
 * combines the Windows service status with the result of the last web service ping, which callers
 * refresh by calling UpdateMainServiceStatus. GetServerApps selects the app instances that the
 * server side handles.
 */
using System;
using System.Threading;
using Alnotor.Infrastructure;
using Alnotor.DataCollection.Xml;

using MultiLang;
using System.Windows;
using System.ServiceProcess;
using Alnotor.DataCollection;
using Alnotor.Common;



namespace Alnotor.ZalvaVik.ServerAdmin {
    public class LocalServerManager {

        /// <summary>
        /// Client for the local manager web service; UpteWebServiceReference rebuilds it so that a
        /// changed port takes effect.
        /// </summary>
        private ManagerService _webService = null;
        /// <summary>
        /// Watcher interval in milliseconds between two status refreshes.
        /// </summary>
        const int SERVICE_STATUS_UPDATE_TIMEOUT = 5000;
        /// <summary>
        /// Result of the last ping in UpdateMainServiceStatus; it stays false until that method has
        /// run.
        /// </summary>
        private bool _mainServiceStatus = false;
        private AppsManager _manager = new AppsManager();
        private XmlSerializer _serializer = new XmlSerializer();
        /// <summary>
        /// Cached controller for the Windows service; null until the first lookup, and set back to
        /// null by the watcher before each new lookup.
        /// </summary>
        private ServiceController _winService = null;
        /// <summary>
        /// Guards _winService. Monitor locks are reentrant, so WinService and
        /// UpdateWinServiceStatusInt can hold the lock while InitializeWinService takes it again.
        /// </summary>
        private object _lockService = new object();

        public delegate void WinServerStatusChangedEventHandler(EventArgs ea);
        public event WinServerStatusChangedEventHandler WinServerStatusChanged;


        public LocalServerManager(Boolean initializeWinServiceWatcher) {

            UpteWebServiceReference();

            if(initializeWinServiceWatcher)
                InitializeServiceWatcher();
        }


        private void InitializeServiceWatcher() {

            // Runs forever on a pool thread. Each pass sleeps 5000 ms, looks up the service again
            // and raises WinServerStatusChanged on that thread, even when the status has not
            // changed, so handlers that touch WPF controls must marshal to the UI thread
            // themselves.
            ThreadPool.QueueUserWorkItem(p => {

                while(true) {

                    Thread.Sleep(SERVICE_STATUS_UPDATE_TIMEOUT);

                    try {
                        // When the service is not found this throws, so the event is skipped for
                        // that pass and the error is logged; the loop then carries on.
                        UpdateWinServiceStatusInt();

                        // Copying the delegate to a local means an unsubscribe between the null
                        // check and the call cannot leave a null delegate to invoke.
                        var handler = WinServerStatusChanged;
                        if(handler != null)
                            handler(EventArgs.Empty);
                    } catch(Exception e) {
                        Log.Write(TR.Translate("ARw5WA-5", "ServiceWatcher"), e);
                    }
                }
            });
        }

        public void UpteWebServiceReference() {
            var settings = MainServerSettings.Current;

            _webService = ManagerService.CreateManagerService(string.Format("http://localhost:{0}", settings.Port));
        }


        private void UpdateWinServiceStatusInt() {
            lock(_lockService) {
                // Clearing the cache makes InitializeWinService enumerate the services again;
                // holding the lock across both steps keeps other threads from seeing the null gap.
                _winService = null;
                InitializeWinService();
            }
        }

        public Boolean MainServiceStarted {
            get {
                // A running Windows service counts as started outright; otherwise the answer is
                // the last ping result.
                return this.WinServiceStatus == LocalServerStatus.Started ? true : _mainServiceStatus;
            }
        }


        public void UpdateMainServiceStatus() {

            // No ping is needed while the Windows service runs, since MainServiceStarted already
            // reports true in that case.
            if(this.WinServiceStatus == LocalServerStatus.Started)
                return;

            // An exception of any kind from Ping counts as not running.
            try {
                _webService.Ping();
                _mainServiceStatus = true;
            } catch {
                _mainServiceStatus = false;
            }
        }

        public LocalServerStatus WinServiceStatus {
            get {
                try {
                    // Any lookup failure, including the service being absent, is reported as
                    // NotInstalled.
                    InitializeWinService();
                } catch {
                    return LocalServerStatus.NotInstalled;
                }

                // Every state other than Running, pending states included, reads as Stoped.
                if(this.WinService.Status != ServiceControllerStatus.Running)
                    return LocalServerStatus.Stoped;

                return LocalServerStatus.Started;
            }
        }


        public string WinServiceStatusDescription {
            get {

                // Maps each status to a translated text; the default covers any value not listed.
                switch(this.WinServiceStatus) {
                    case LocalServerStatus.NotInstalled:
                        return TR.Translate("ARw5ZA-6", "service not installed");
                    case LocalServerStatus.Started:
                        return TR.Translate("ARw5ZQ-7", "service started");
                    case LocalServerStatus.Stoped:
                        return TR.Translate("ARw5Zg-8", "service not started");
                    case LocalServerStatus.WebServiceError:
                        return TR.Translate("ARw5Zw-9", "web service not responding");
                    default:
                        return TR.Translate("ARw5aA-10", "error identifying status");
                }
            }
        }

        public AppInstanceCollection GetServerApps() {

            AppInstanceCollection instances = _manager.GetAppInstances(true);
            AppInstanceCollection serverInstances = new AppInstanceCollection();

            // An instance is kept only when it is in Server mode with server settings and either
            // runs in local server mode or has its print service enabled. A failure to read one
            // instance's settings is logged and skips just that instance.
            foreach(AppInstance instance in instances) {
                try {
                    AppInstanceSettings aiSettings = instance.CacheSettings;

                    if(aiSettings.Mode == AppInstanceMode.Server && aiSettings.HasServerSettings) {
                        if(aiSettings.LocalServerMode || aiSettings.ServerSettings.PrintService.Enabled)
                            serverInstances.Add(instance);
                    }
                } catch(Exception e) {
                    Log.Write(TR.Translate("ARw5bQ-11", "Error downloading database settings."), e);
                }
            }

            return serverInstances;
        }


        public void StartWinService() {

            // Brings the service to Running from whatever state it is in. A pending start or
            // continue is simply waited for. Paused or pausing is waited into Paused, then
            // continued. A pending stop is waited into Stopped, then started. Any other
            // non-running state is started directly. Each wait allows one minute, and a
            // WaitForStatus timeout reaches the caller as the library's TimeoutException.
            if(WinService.Status == ServiceControllerStatus.ContinuePending || WinService.Status == ServiceControllerStatus.StartPending)
                WinService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));

            else if(WinService.Status == ServiceControllerStatus.PausePending || WinService.Status == ServiceControllerStatus.Paused) {
                WinService.WaitForStatus(ServiceControllerStatus.Paused, new TimeSpan(0, 1, 0));
                WinService.Continue();
            }

            else if(WinService.Status == ServiceControllerStatus.StopPending) {
                WinService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));
                WinService.Start();
            }

            else if(WinService.Status != ServiceControllerStatus.Running)
                WinService.Start();


            // This final wait covers the start or continue just issued.
            WinService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 0));

            // Last check: after a one-second pause and a Refresh of the cached status, a service
            // that is still not running causes an exception.
            if(WinService.Status != ServiceControllerStatus.Running) {

                Thread.Sleep(1000);
                WinService.Refresh();

                if(WinService.Status != ServiceControllerStatus.Running)
					throw new Exception(TR.Translate("ARw5bw-12", "Error starting service."));
            }
        }


        public void StopWinService() {

            // Stop is sent only when the service is not already stopped. The wait then allows one
            // minute, followed by the same one-second recheck as in StartWinService.
            if(WinService.Status != ServiceControllerStatus.Stopped)
                WinService.Stop();

            WinService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 0));

            if(WinService.Status != ServiceControllerStatus.Stopped) {

                Thread.Sleep(1000);
                WinService.Refresh();

                if(WinService.Status != ServiceControllerStatus.Stopped)
					throw new Exception(TR.Translate("ARw5cg-13", "Error stopping service."));
            }
        }


        public void StartDataService(AppInstance instInfo) {
            // Data and print servers are addressed by the instance Id; these calls go straight to
            // the web service and need no Windows service lookup.
            _webService.StartDataServer(instInfo.Id);
        }


        public void StopDataService(AppInstance instInfo) {
            _webService.StopDataServer(instInfo.Id);
        }


        public void StartPrintService(AppInstance instInfo) {
            _webService.StartPrintServer(instInfo.Id);
        }


        public WebServerStatus GetDataServerStatus(AppInstance instInfo) {
            // The web service reply is deserialized with the shared _serializer and then cast, so
            // a reply of any other type fails at the cast.
            return (WebServerStatus)_serializer.Deserialize(_webService.GetDataServerStatus(instInfo.Id));
        }


        public WebServerStatus GetPrintServerStatus(AppInstance instInfo) {
            return (WebServerStatus)_serializer.Deserialize(_webService.GetPrintServerStatus(instInfo.Id));
        }


        public void StopPrintService(AppInstance instInfo) {
            _webService.StopPrintServer(instInfo.Id);
        }

        private void InitializeWinService() {

            // Lazy lookup: returns at once when a controller is cached; otherwise it enumerates
            // the services and throws when none matches, which WinServiceStatus turns into
            // NotInstalled.
            lock(_lockService) {

                if(_winService != null)
                    return;

                _winService = GetWinServiceController();

                if(_winService == null)
                    throw new Exception(TR.Translate("ARw5dQ-14", "ZalvaVik server service not found."));
            }
        }


        /// <summary>
        /// Every read takes the lock and makes sure a controller exists, so it throws when the
        /// service is absent. Two successive reads can return different instances if the watcher
        /// replaced the controller in between.
        /// </summary>
        private ServiceController WinService {
            get {
                lock(_lockService) {
                    InitializeWinService();
                    return _winService;
                }
            }
        }


        private ServiceController GetWinServiceController() {

            ServiceController found = null;

            // Keeps the first service whose name equals Zalvavikserver exactly (ordinal,
            // case-sensitive comparison) and disposes every other controller that GetServices
            // returned; the result is null when nothing matches.
            foreach(ServiceController service in ServiceController.GetServices()) {
                if(found == null && service.ServiceName == "Zalvavikserver")
                    found = service;
                else
                    service.Dispose();
            }

            return found;
        }
    }
}
