/*
 * Wraps one application instance as an observable tree node for a server admin view, giving
 * bindable access to its data and print service configs, their ports, placement labels, local
 * addresses and live status. Port edits are held in nullable fields until SaveSettings copies them
 * into the instance's cached settings; the getters fall back to that cache while nothing is
 * pending. SaveSettings, UndoSettings-style Undo and the SettingsChanged flag form the edit cycle.
 * Status is refreshed by queuing checks on WebServiceCheckConnectionHelper, whose callbacks
 * replace the stored status and raise change notifications.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using Alnotor.Infrastructure;
using MultiLang;

namespace Alnotor.ZalvaVik.ServerAdmin.ServerTree
{
    public class ServerAppTreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Built from the instance's own data service path and the platform data service dir;
        /// rebuilt by Undo, not by UpdateInstance.
        /// </summary>
        private AppInstanceDataServiceConfig _dataConfig;
        private AppInstancePrintServiceConfig _printConfig;
        /// <summary>
        /// Pending port edit; null means no edit, so DataServerPort reads the cached setting.
        /// </summary>
        private ushort? _dataServerPort;
        private ushort? _printServerPort;
        private bool _settingsChanged;
        private AppInstance _inst;
        /// <summary>
        /// Static, so one lock is shared by every node; it serialises SaveSettings against
        /// UpdateInstance across all instances.
        /// </summary>
        static object _lockPorts = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        

        public ServerAppTreeNode(AppInstance inst)
        {
            _inst = inst;
            _dataConfig = new AppInstanceDataServiceConfig(inst.AppId, inst.Folders.DataServicePath, FolderInfo.GetPlatformDataServiceDir());
            _printConfig = new AppInstancePrintServiceConfig(inst.AppId, inst.Folders.PrintServicePath, FolderInfo.GetPlatformPrintServiceDir());
        }

        /// <summary>
        /// Pending ports are written into the cached settings on every call, even when
        /// SettingsChanged is false; only the disk saves, the cache reload and the clearing of
        /// pending ports depend on the flag.
        /// </summary>
        public void SaveSettings()
        {
            lock (_lockPorts)
            {
                if (_dataServerPort != null)
                {
                    Settings.ServerSettings.DataService.Port = _dataServerPort.Value;
                }
                if (_printServerPort != null)
                {
                    Settings.ServerSettings.PrintService.Port = _printServerPort.Value;
                }

                if (SettingsChanged)
                {
                    // The data service config is saved only in local server mode, and the print
                    // config only when server settings exist and the print service is enabled.
                    if (Instance.CacheSettings.LocalServerMode)
                    {
                        DataConfig.Save();
                    }
                    if (Instance.CacheSettings.HasServerSettings && Instance.CacheSettings.ServerSettings.PrintService.Enabled)
                    {
                        PrintConfig.Save();
                    }

                    AppsManager mgr = new AppsManager();
                    // The cached settings are saved to the instance folder first, then GetSettings
                    // reloads the cache so later reads see what was stored.
                    AppInstanceSettings.SaveSettings(Settings, Instance.Folder, true);

                    // reload cache settings
                    Instance.GetSettings();

                    // Pending ports are cleared only after the save, so the getters now read the
                    // freshly reloaded values.
                    _dataServerPort = null;
                    _printServerPort = null;

                    SettingsChanged = false;
                }
            }
        }

        /// <summary>
        /// Discards edits by rebuilding both configs the way the constructor does and dropping
        /// pending ports and the changed flag.
        /// </summary>
        public void Undo()
        {
            _dataConfig = new AppInstanceDataServiceConfig(_inst.AppId, _inst.Folders.DataServicePath, FolderInfo.GetPlatformDataServiceDir());
            _printConfig = new AppInstancePrintServiceConfig(_inst.AppId, _inst.Folders.PrintServicePath, FolderInfo.GetPlatformPrintServiceDir());

            _dataServerPort = null;
            _printServerPort = null;
            _settingsChanged = false;

            // An empty property name tells WPF-style bindings that every property may have
            // changed, so all bound values are re-read.
            OnPropertyChanged("");

        }

        public AppInstanceDataServiceConfig DataConfig { get { return _dataConfig; } }
        public AppInstancePrintServiceConfig PrintConfig { get { return _printConfig; } }


        public ushort DataServerPort
        {
            get
            {
                // Example: with no edit and a cached port of 8080 this returns 8080; after setting
                // 9000 it returns 9000 until SaveSettings or Undo clears it.
                return _dataServerPort ?? Settings.ServerSettings.DataService.Port;
            }
            // The setter raises no notification and does not set SettingsChanged; callers must set
            // that flag themselves to enable saving.
            set
            {
                _dataServerPort = value;
            }
        }

        public ushort PrintServerPort
        {
            get
            {
                return _printServerPort ?? Settings.ServerSettings.PrintService.Port;
            }
            set
            {
                _printServerPort = value;
            }
        }


        public string DataServicePlacement
        {
            get {
                // Checked in order: a service in the current folder wins, then a missing config
                // means not installed, else the main installation copy is reported.
                if (Instance.Folders.IsDataServiceInCurrentFolder)
                {
                    return TR.Translate("ARw6dQ-50", "from ZalvaVik database folder");
                }
                else if (!DataConfig.HasAnyConfig)
                {
                    return TR.Translate("ARw6dw-51", "app not installed");
                }
                else
                {
                    return TR.Translate("ARw6eA-52", "main (from ZalvaVik installation)");
                }
            }
        }

        public string PrintServicePlacement
        {
            get
            {
                if (Instance.Folders.IsPrintServiceInCurrentFolder)
                {
                    return TR.Translate("ARw6dQ-50", "from ZalvaVik database folder");
                }
                else if (!PrintConfig.HasAnyConfig)
                {
                    return TR.Translate("ARw6dw-51", "app not installed");
                }
                else
                {
                    return TR.Translate("ARw6eA-52", "main (from ZalvaVik installation)");
                }
            }
        }

        /// <summary>
        /// Был ли изменен настройки сервера вручную (в зависимости от двух этих значений - показывать ли кнопку сохранить, и кнопку откатить)
        /// </summary>
        public bool SettingsChanged
        {
            get { return _settingsChanged; }
            // Notifies on every assignment, even when the value is unchanged.
            set
            {
                _settingsChanged = value;
                OnPropertyChanged("SettingsChanged");
            }
        }

        public AppInstance Instance
        {
            get { return _inst; }
        }

        public void UpdateInstance(AppInstance inst)
        {
            // Only the instance reference is swapped; DataConfig and PrintConfig keep the ones
            // built from the earlier instance until Undo runs.
            lock (_lockPorts)
            {
                _inst = inst;
            }
        }

        public AppInstanceSettings Settings
        {
            get { return _inst.CacheSettings; }
        }

        public AppInstanceServerSettings ServerSettings
        {
            get
            {
                return _inst.CacheSettings.ServerSettings;
            }
        }

        public string DataServerAddress
        {
            get
            {
                try
                {
                    var addr = new Uri(Instance.CacheSettings.GetDataServerAddress());
                    addr = new Uri(String.Format("{0}://localhost:{1}", addr.Scheme, addr.Port));
                    return addr.GetLeftPart(UriPartial.Authority);
                }
                catch
                {
                    return "";
                }
            }
        }

        public string PrintServerAddress
        {
            get
            {
                try
                {
                    var addr = new Uri(Instance.CacheSettings.GetPrintServerAddress());
                    addr = new Uri(String.Format("{0}://localhost:{1}", addr.Scheme, addr.Port));
                    return addr.GetLeftPart(UriPartial.Authority);
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Static, so every node shares one manager for status queries.
        /// </summary>
        static LocalServerManager _srvManager = new LocalServerManager(false);


        /// <summary>
        /// A disabled service whose status is not yet Err is marked Err locally without a network
        /// check; every other case, including a disabled service already at Err, is queued for an
        /// asynchronous check.
        /// </summary>
        public void ForceServersStatusUpdate()
        {
            if (Settings.ServerSettings != null && Settings.ServerSettings.DataService != null)
            {
                if (!Settings.ServerSettings.DataService.Enabled && _dataServerStatus.Code != WebServerStatus.StatusCode.Err)
                {
                    _dataServerStatus.Code = WebServerStatus.StatusCode.Err;
                    // The data branch notifies all properties, while the print branch below
                    // notifies only PrintServerStatus.
                    OnPropertyChanged("");
                }
                else
                {
                    WebServiceCheckConnectionHelper.Instance.AddRequest(DataServerAddress, _getDataServerStatus, _dataServerStatus_OnStatusChanged);
                }
            }

            if (Settings.ServerSettings != null && Settings.ServerSettings.PrintService != null)
            {
                if (!Settings.ServerSettings.PrintService.Enabled && _printServerStatus.Code != WebServerStatus.StatusCode.Err)
                {
                    _printServerStatus.Code = WebServerStatus.StatusCode.Err;
                    OnPropertyChanged("PrintServerStatus");
                }
                else
                {
                    WebServiceCheckConnectionHelper.Instance.AddRequest(PrintServerAddress, _getPrintServerStatus, _printServerStatus_OnStatusChanged);
                }
            }
        }

        /// <summary>
        /// Runs when the helper processes the queued request; it asks the shared manager for the
        /// current instance's data server status.
        /// </summary>
        private WebServerStatus _getDataServerStatus() {
            return _srvManager.GetDataServerStatus(Instance);
            }

        WebServerStatus _dataServerStatus = new WebServerStatus();

        public WebServerStatus DataServerStatus
        {
            get
            {
                return _dataServerStatus;
            }
        }

        /// <summary>
        /// Replaces the status object with the request's result rather than updating it, then
        /// raises the DS-prefixed names derived from it.
        /// </summary>
        private void _dataServerStatus_OnStatusChanged(WebServiceCheckConnectionRequest req)
        {
            _dataServerStatus = req.Result;

            OnPropertyChanged("DSIsAllowStart");
            OnPropertyChanged("DSIsAllowStop");
            OnPropertyChanged("DSStatusDescription");
            OnPropertyChanged("DSIsGreenStatus");
            OnPropertyChanged("DSIsRedStatus");
        }

        WebServerStatus _printServerStatus = new WebServerStatus();

        private WebServerStatus _getPrintServerStatus()
        {
            return _srvManager.GetPrintServerStatus(Instance);
        }

        public WebServerStatus PrintServerStatus
        {
            get
            {
                return _printServerStatus;
            }
        }

        public bool PrintServerStatusUpdating
        {
            get
            {
                // True while the stored print status still has code New.
                return _printServerStatus.Code == WebServerStatus.StatusCode.New;
            }
        }

        /// <summary>
        /// Same pattern as the data callback, but it also raises PrintServerStatus itself.
        /// </summary>
        private void _printServerStatus_OnStatusChanged(WebServiceCheckConnectionRequest req)
        {
            _printServerStatus = req.Result;
            OnPropertyChanged("PrintServerStatus");
            OnPropertyChanged("PSIsAllowStart");
            OnPropertyChanged("PSIsAllowStop");
            OnPropertyChanged("PSStatusDescription");
            OnPropertyChanged("PSIsGreenStatus");
            OnPropertyChanged("PSIsRedStatus");
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public bool IsDataServiceConfigAvailable { get { return true; } }

    }
}
