/*
 * Wraps one AppInstance for data-bound views, exposing its mode flags, identity and error text. It
 * also holds subscription, update and device-presence state that other code sets, and each setter
 * raises PropertyChanged for the properties that depend on it. Derived flags such as
 * IsSupportExpiredAndDeviceOnline, SupportExpiredMonthLater and IsDeviceOfflineMoreThanTwoMonths
 * are recomputed from those fields and the current clock on every read. For server-mode instances,
 * the connection getters lazily load a BaseInfoResponse through BaseInfoHelper, retrying at most
 * once per update interval while nothing is loaded. Two wrappers compare equal when their
 * instances share an Id.
 */
using Alnotor.Infrastructure.Helpers;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>Application instance wrapper for UI views.</summary>
    public class InstanceDisplay : INotifyPropertyChanged
    {
        /// <summary>
        /// MaxValue until assigned, so SupportExpiredMonthLater stays false for a wrapper whose
        /// support date was never set: now plus one month is never later than MaxValue.
        /// </summary>
        private DateTime _supportUntilDate = DateTime.MaxValue;
        /// <summary>
        /// MaxValue until assigned, so EndDate &gt; DateTime.Now holds in
        /// IsSupportExpiredAndDeviceOnline, and the factory's EndDate &lt; DateTime.Now check stays
        /// false.
        /// </summary>
        private DateTime _endDate = DateTime.MaxValue;
        /// <summary>
        /// MinValue is the sentinel for "never seen", which IsDeviceOfflineMoreThanTwoMonths treats
        /// as not offline.
        /// </summary>
        private DateTime _deviceOnlineLastTime = DateTime.MinValue;
        private AppInstance _inst;
        private string _errorStr;
        private CheckUpdate.SoftwareVersionDescription _newVersionInfo;
        private bool _updateAvailable;
        /// <summary>
        /// Cached ConnectionQRCode flag from the app description. Null means it has not been read
        /// yet, so ShowQRCode keeps asking GetAppDescription until a read succeeds.
        /// </summary>
        private bool? showQR = null;
        private bool supportExpired = false;
        /// <summary>
        /// Serialises UpdateBaseInfo so that concurrent loads run one after another.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Stays null until a load returns a value. While it is null, the connection getters return
        /// "" or empty arrays.
        /// </summary>
        private BaseInfoResponse baseInfo = null;
        /// <summary>
        /// Stamped in UTC by UpdateBaseInfo. The MinValue start makes the first NeedBaseInfoUpdate
        /// check true, so the first getter that needs base info loads it at once.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.MinValue;
        /// <summary>
        /// With 60 seconds, a load attempted 30 seconds ago blocks a getter-triggered retry, while
        /// one attempted 60 seconds ago allows it.
        /// </summary>
        private TimeSpan updateInterval = TimeSpan.FromSeconds(60.0);

        public InstanceDisplay(AppInstance inst) : this(inst, null)
        {
        }

        /// <summary>
        /// A non-empty error marks the wrapper as failed. IsError becomes true and ShowQRCode
        /// returns false.
        /// </summary>
        public InstanceDisplay(AppInstance inst, string error)
        {
            this._inst = inst;
            this._errorStr = error;
        }

        public AppInstance Instance
        {
            get => this._inst;
            set => this._inst = value;
        }

        public string ProtocolDataServer
        {
            // Walks CacheSettings.ServerSettings.DataService with no null checks, so every link in
            // that chain must be present.
            get => this._inst.CacheSettings.ServerSettings.DataService.UseHttps ? "HTTPS" : "HTTP";
        }

        public bool IsServer
        {
            get => this._inst.CacheSettings.LocalServerMode;
        }

        public bool IsRemoteServer
        {
            get => this._inst.CacheSettings.RemoteServerMode;
        }

        public bool IsFolder
        {
            // Device mode also counts as folder mode, so IsFolder is true in either mode.
            get => this._inst.CacheSettings.FolderMode || this._inst.CacheSettings.DeviceMode;
        }

        public bool IsDeviceMode
        {
            get => this._inst.CacheSettings.DeviceMode;
        }

        public bool IsError
        {
            get => !string.IsNullOrEmpty(this._errorStr);
        }

        public string ErrorString
        {
            get => this._errorStr;
        }

        public string DisplayString
        {
            get => this.Instance.Name;
        }

        public string FolderString
        {
            get => this.Instance.Folder;
        }

        public string IdString
        {
            get => this.Instance.Id;
        }

        public bool UpdateAvailable
        {
            // Hides a pending update whenever SupportExpired is set, even if the flag itself is
            // true. SupportExpiredAndUpdateAvailable reads the raw flag instead.
            get => this._updateAvailable && !this.SupportExpired;
            set
            {
                this._updateAvailable = value;
                this.OnPropertyChanged(nameof(UpdateAvailable));
                this.OnPropertyChanged(nameof(NewVersionInfo));
                this.OnPropertyChanged(nameof(IsSupportExpiredAndDeviceOnline));
                this.OnPropertyChanged(nameof(SupportExpiredAndUpdateAvailable));
            }
        }

        /// <summary>
        /// Время до которого продлена.
        /// </summary>
        public DateTime SupportUntilDate
        {
            get
            {
                return this._supportUntilDate;
            }
            set
            {
                // Also notifies SupportExpiredMonthLater, because that flag is computed from this
                // date.
                this._supportUntilDate = value;
                this.OnPropertyChanged(nameof(SupportUntilDate));
                this.OnPropertyChanged(nameof(SupportExpiredMonthLater));
            }
        }

        /// <summary>
        /// Время окончания действия подписки.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                return this._endDate;
            }
            set
            {
                // Other properties that read EndDate are not notified here, so their bindings
                // refresh only on their own notifications.
                this._endDate = value;
                this.OnPropertyChanged(nameof(EndDate));
            }
        }

        /// <summary>Срок действия подписки истек</summary>
        public bool SupportExpired
        {
            get => this.supportExpired;
            set
            {
                this.supportExpired = value;
                this.OnPropertyChanged(nameof(SupportExpired));
            }
        }
        /// <summary>
        /// Это условие означает что подписка истекла (SupportEnd раньше текущей даты и нету соответвтсвующей ошибки).
        /// Мы не можем из этого условия исключить условие что EndDate меньше текущей даты ибо данные в итоге 
        /// становятся все равно недоступны - ибо история организована так что многие локальные сервера были только 
        /// установлены а не выкачены через SQL-LM, в связи с этим скорее всгео настройки у них еще не пришли и мы видим 
        /// что EndDate или DataHubEndDate меньше текущей даты.
        /// </summary>
        public bool IsSupportExpiredAndDeviceOnline
        {
            // True only when three conditions all hold: the subscription flag is set, EndDate is
            // still in the future, and the device has not been offline for more than two months.
            // For example, expired support with EndDate a week ahead and the device seen yesterday
            // gives true.
            get => (this.supportExpired && this.EndDate > DateTime.Now && !IsDeviceOfflineMoreThanTwoMonths);
        }
        /// <summary>Подписка заканчивается через месяц.</summary>
        public bool SupportExpiredMonthLater
        {
            get
            {
                // Example: support ending in 20 days gives true, because now plus one month is
                // later. Support ending in 40 days gives false. Support already past gives false
                // through this first check.
                if (this.SupportUntilDate <= DateTime.Now)
                    return false;
                else
                    return DateTime.Now.AddMonths(months: 1) > this.SupportUntilDate;
            }
        }

        public bool SupportExpiredAndUpdateAvailable
        {
            // Uses the raw _updateAvailable rather than UpdateAvailable. It is true when an update
            // was flagged and the expired-and-online condition does not hold.
            get => this._updateAvailable && !this.IsSupportExpiredAndDeviceOnline;
        }

        /// <summary>
        /// Время последнего появления устройства на сервере данных (получения запроса со стороны сервера конфигураций).
        /// </summary>
        public DateTime DeviceOnlineLastTime
        {
            get
            {
                return this._deviceOnlineLastTime;
            }

            set
            {
                this._deviceOnlineLastTime = value;
                this.OnPropertyChanged(nameof(DeviceOnlineLastTime));
                // Also notifies IsDeviceOfflineMoreThanTwoMonths, because that flag is computed
                // from this time.
                this.OnPropertyChanged(nameof(this.IsDeviceOfflineMoreThanTwoMonths));
            }
        }

        /// <summary>
        /// Example: last seen three months ago gives true, and one month ago gives false. A
        /// never-seen device (MinValue) gives false regardless of the clock.
        /// </summary>
        public bool IsDeviceOfflineMoreThanTwoMonths => (this._deviceOnlineLastTime != DateTime.MinValue && DateTime.Now.AddMonths(-2) > this.DeviceOnlineLastTime) ? true : false;

        public bool ShowQRCode
        {
            get
            {
                try
                {
                    // A QR code is offered only for error-free local or remote server instances.
                    if (this.IsError || !(this.IsServer || this.IsRemoteServer))
                        return false;
                    if (showQR == null)
                        showQR = Instance.GetAppDescription().ConnectionQRCode;
                    return showQR == true;
                }
                catch (System.Exception)
                {

                }
                // Any exception while reading the description ends here and yields false. showQR
                // stays null in that case, so the next read tries again.
                return false;
            }
        }


        public bool BaseInfoLoaded => this.baseInfo != null;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Триггер перерисовки UI.</summary>
        protected void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local so that handlers removed between the null check and
            // the call cannot cause a null invocation.
            var changed = this.PropertyChanged;
            if (changed != null)
                changed(this, new PropertyChangedEventArgs(name));
        }

        public CheckUpdate.SoftwareVersionDescription NewVersionInfo
        {
            get => this._newVersionInfo;
            set
            {
                this._newVersionInfo = value;
                // A non-null value turns UpdateAvailable on, which raises its own notifications.
                // Assigning null leaves the flag as it was.
                if (value != null)
                    this.UpdateAvailable = true;
                this.OnPropertyChanged(nameof(NewVersionInfo));
            }
        }

        public void UpdateDisplay()
        {
            // Raises only DisplayString, for use after the wrapped instance's Name changes.
            this.OnPropertyChanged(nameof(DisplayString));
        }

        public override bool Equals(object obj)
        {
            var anotherInstDisplay = obj as InstanceDisplay;
            if (anotherInstDisplay == null)
                return false;
            // A wrapper with no Instance is unequal to everything, including itself.
            if (this.Instance == null || anotherInstDisplay.Instance == null)
                return false;

            if (this.Instance.Id == anotherInstDisplay.Instance.Id)
                return true;
            else
                return false;
        }

        private bool NeedBaseInfoUpdate()
        {
            // Both sides are UTC, so local clock or time-zone changes do not skew the interval.
            return (DateTime.UtcNow - this.lastUpdateTime) >= this.updateInterval;
        }

        public void UpdateBaseInfo()
        {
            lock (this._lock)
            {
                // The timestamp is set before the load, so a load that throws or returns null
                // still starts a new 60-second wait.
                lastUpdateTime = DateTime.UtcNow;
                this.baseInfo = BaseInfoHelper.GetBaseInfo(this._inst);
                // Notifies BaseInfoLoaded so views can react once connection data is present.
                this.OnPropertyChanged(nameof(BaseInfoLoaded));
            }
        }

        public string QRConnectionString
        {
            get
            {
                // The getters load only while nothing is loaded and the interval has passed. Once
                // baseInfo is set, they never refresh it; only a direct UpdateBaseInfo call does.
                if (this.baseInfo == null && this.NeedBaseInfoUpdate())
                    this.UpdateBaseInfo();
                if (this.baseInfo != null)
                {
                    return this.baseInfo.ConnectionQRCode;
                }
                return "";
            }
        }
        public string ConnectionString
        {
            get
            {
                // Local server mode takes the first of the loaded connection strings. Every other
                // mode returns the instance's own ConnectionString.
                if (this.IsServer)
                {
                    if (this.baseInfo == null && this.NeedBaseInfoUpdate())
                        this.UpdateBaseInfo();
                    if (this.baseInfo != null)
                    {
                        return this.baseInfo.AllConnectionStrings[0];
                    }
                    return "";
                }
                else
                    return this.Instance.ConnectionString;
            }
        }
        public string[] ConnectionStrings
        {
            get
            {
                // Non-server instances and unloaded base info both give an empty array, never
                // null.
                if (this.IsServer)
                {
                    if (this.baseInfo == null && this.NeedBaseInfoUpdate())
                        this.UpdateBaseInfo();
                    if (this.baseInfo != null)
                    {
                        return this.baseInfo.AllConnectionStrings;
                    }
                    return new string[0];
                }
                else
                    return new string[0];
            }
        }
        /// <summary>Connection string to access swagger service in product. Works only for local server.</summary>
        public string[] SwaggerAccessStrings
        {
            get
            {
                if (this.IsServer)
                {
                    if (this.baseInfo == null && this.NeedBaseInfoUpdate())
                        this.UpdateBaseInfo();
                    if (this.baseInfo != null)
                    {
                        return this.baseInfo.SwaggerAccessStrings;
                    }
                    return new string[0];
                }
                else
                    return new string[0];
            }
        }
        public string NoServerAccessString
        {
            get
            {
                // The counterpart of ConnectionString for non-server modes: it returns the
                // instance string there and "" for a local server.
                if (!this.IsServer)
                    return this.Instance.ConnectionString;
                else
                    return "";
            }
        }
        /// <summary>Array connection strings to access webapp field</summary>
        public string[] WebAppAccessStrings
        {
            get
            {
                if (this.IsServer)
                {
                    if (this.baseInfo == null && this.NeedBaseInfoUpdate())
                        this.UpdateBaseInfo();
                    if (this.baseInfo != null)
                    {
                        return this.baseInfo.WebAppAccessStrings;
                    }
                    return new string[0];
                }
                else
                    return new string[0];
            }
        }
    }
}
