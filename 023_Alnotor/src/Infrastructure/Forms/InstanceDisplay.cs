/*
 * Wraps one application instance and its load error as a WPF view model, raising PropertyChanged
 * from each setter for the value and for the computed flags that read it. Mode flags and plain
 * strings come straight from the instance's cached settings. Connection, Swagger and web app
 * addresses come from base info that is fetched lazily through BaseInfoHelper, with a failed fetch
 * retried at most once per 60-second interval. Support and update state is pushed in from outside
 * through the setters, and the derived flags compare it with the current local time. Two displays
 * are equal when their instances share an Id.
 */
using CheckUpdate;
using Alnotor.Infrastructure.Forms;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Alnotor.Infrastructure.Forms
{
    public class InstanceDisplay : INotifyPropertyChanged
    {
        private AppInstance _inst;
        private string _errorStr;
        private SoftwareVersionDescription _newVersionInfo;
        private bool _updateAvailable;
        private bool supportExpired;
        private bool? showQR;
        private Alnotor.Infrastructure.Helpers.BaseInfoResponse baseInfo;
        /// <summary>
        /// MaxValue means no limit: SupportExpiredMonthLater stays false and EndDate &gt; Now stays
        /// true until a real date is set.
        /// </summary>
        private DateTime _supportUntilDate = DateTime.MaxValue;
        private DateTime _endDate = DateTime.MaxValue;
        /// <summary>
        /// MinValue means the device was never seen online, which IsDeviceOfflineMoreThanTwoMonths
        /// treats as not offline.
        /// </summary>
        private DateTime _deviceOnlineLastTime = DateTime.MinValue;
        /// <summary>
        /// Starting at MinValue makes the first NeedBaseInfoUpdate check true, so the first address
        /// read fetches at once.
        /// </summary>
        private DateTime lastUpdateTime = DateTime.MinValue;
        private TimeSpan updateInterval = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Serializes UpdateBaseInfo so concurrent property reads do not fetch base info in
        /// parallel.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// A null or empty error marks a successfully loaded instance; IsError is true only when
        /// the error text is non-empty.
        /// </summary>
        public InstanceDisplay(AppInstance inst, string error)
        {
            _inst = inst;
            _errorStr = error;
        }

        public AppInstance Instance { get { return _inst; } set { _inst = value; } }

        public string ProtocolDataServer
        {
            get
            {
                // Only an explicit false gives "HTTP"; true gives "HTTPS".
                if(_inst.CacheSettings.ServerSettings.DataService.UseHttps==false)
                    return "HTTP";
                else
                    return "HTTPS";
            }
        }

        public bool IsServer { get { return _inst.CacheSettings.LocalServerMode; } }
        public bool IsRemoteServer { get { return _inst.CacheSettings.RemoteServerMode; } }
        /// <summary>
        /// Device mode counts as folder mode here, while IsDeviceMode reports it on its own.
        /// </summary>
        public bool IsFolder { get { return _inst.CacheSettings.FolderMode || _inst.CacheSettings.DeviceMode; } }

        public bool IsDeviceMode { get { return _inst.CacheSettings.DeviceMode; } }
        
        public bool IsError { get { return !string.IsNullOrEmpty(_errorStr); } }
        public string ErrorString { get { return _errorStr; } }

        public string DisplayString { get { return Instance.Name; } }
        public string FolderString { get { return Instance.Folder; } }


        public string IdString { get { return Instance.Id; } }

        public bool UpdateAvailable
        {
            get
            {
                // Expired support hides the update even when one has been found;
                // SupportExpiredAndUpdateAvailable reads the raw field instead.
                return _updateAvailable && !SupportExpired;
            }
            set
            {
                _updateAvailable = value;
                // The dependent flags read _updateAvailable too, so bindings are told to re-read
                // them as well.
                OnPropertyChanged(nameof(UpdateAvailable));
                OnPropertyChanged(nameof(NewVersionInfo));
                OnPropertyChanged(nameof(IsSupportExpiredAndDeviceOnline));
                OnPropertyChanged(nameof(SupportExpiredAndUpdateAvailable));
            }
        }

        public DateTime SupportUntilDate
        {
            get
            {
                return _supportUntilDate;
            }

            set
            {
                _supportUntilDate = value;
                OnPropertyChanged(nameof(SupportUntilDate));
                OnPropertyChanged(nameof(SupportExpiredMonthLater));
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                _endDate = value;
                OnPropertyChanged(nameof(EndDate));
            }
        }

        public bool SupportExpired
        {
            get
            {
                return supportExpired;
            }

            set
            {
                supportExpired = value;
                OnPropertyChanged(nameof(SupportExpired));
            }
        }

        public bool IsSupportExpiredAndDeviceOnline
        {
            get
            {
                // True only while the support flag is set, the end date is still in the future and
                // the device has not been offline more than two months (a never-seen device counts
                // as online).
                return (supportExpired && EndDate > DateTime.Now && !IsDeviceOfflineMoreThanTwoMonths);
            }
        }

        public bool SupportExpiredMonthLater
        {
            get
            {
                // Example: support ends in 20 days, so the date is not past and Now plus one month
                // lies beyond it, giving true; at 45 days ahead, or once the date has passed, the
                // result is false.
                if (SupportUntilDate <= DateTime.Now)
                    return false;
                if(DateTime.Now.AddMonths(1) > SupportUntilDate)
                {
                    return true;
                }
                return false;
            }
        }

        public bool SupportExpiredAndUpdateAvailable
        {
            get
            {
                // Uses the raw field rather than UpdateAvailable, so an expired-support flag alone
                // does not hide the update here.
                return _updateAvailable && !IsSupportExpiredAndDeviceOnline;
            }
        }

        public DateTime DeviceOnlineLastTime
        {
            get
            {
                return _deviceOnlineLastTime;
            }

            set
            {
                _deviceOnlineLastTime = value;
                OnPropertyChanged(nameof(DeviceOnlineLastTime));
                OnPropertyChanged(nameof(IsDeviceOfflineMoreThanTwoMonths));
            }
        }

        public bool IsDeviceOfflineMoreThanTwoMonths
        {
            get
            {
                if(_deviceOnlineLastTime==DateTime.MinValue) return false;
                // Example: last online three months ago, so Now minus two months is later than
                // that time and the result is true; one month ago gives false.
                if (DateTime.Now.AddMonths(-2) > DeviceOnlineLastTime)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Shown only for a local or remote server without an error. The description's
        /// ConnectionQRCode is read once and cached in showQR. An exception returns false and
        /// leaves the cache empty, so the next read tries again.
        /// </summary>
        public bool ShowQRCode
        {
            get {
                try
                {
                    if (IsError || !(IsServer || IsRemoteServer))
                        return false;

                    if (!showQR.HasValue)
                        showQR = Instance.GetAppDescription().ConnectionQRCode;

                    return showQR.Value;
                }
                catch (Exception ex)
                {
                }
                return false;
            }
        }

        public bool BaseInfoLoaded { get { return baseInfo != null; } }
        public SoftwareVersionDescription NewVersionInfo
        {
            get
            {
                return _newVersionInfo;
            }
            set
            {
                _newVersionInfo = value;
                // A non-null value switches UpdateAvailable on through its setter, which raises
                // its own notifications; assigning null does not switch it off.
                if (_newVersionInfo != null) UpdateAvailable = true;
                OnPropertyChanged(nameof(NewVersionInfo));
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;


        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Notifies only DisplayString, so bindings re-read Instance.Name after the instance is
        /// renamed.
        /// </summary>
        public void UpdateDisplay()
        {
            OnPropertyChanged(nameof(DisplayString));
        }

        /// <summary>
        /// Instances are compared by Id alone; a missing instance on either side never counts as
        /// equal, even against itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            var otherId = obj as InstanceDisplay;
            if (otherId == null) return false;
            if (Instance == null || otherId.Instance == null) return false;
            if (Instance.Id == otherId.Instance.Id)
                return true;
            return false;
        }

        /// <summary>
        /// Both sides are UTC, because lastUpdateTime is always stored from DateTime.UtcNow.
        /// </summary>
        private bool NeedBaseInfoUpdate() => DateTime.UtcNow - lastUpdateTime >= updateInterval;

        public void UpdateBaseInfo()
        {
            lock (_lock)
            {
                // The timestamp is stored before the fetch, so a fetch that returns null or throws
                // still waits a full interval before the next attempt.
                lastUpdateTime = DateTime.UtcNow;
                baseInfo = Alnotor.Infrastructure.Helpers.BaseInfoHelper.GetBaseInfo(_inst);
                OnPropertyChanged(nameof(BaseInfoLoaded));
            }
        }
        public string QRConnectionString
        {
            get
            {
                // Fetches only while nothing is loaded and the interval has passed; loaded info is
                // not refreshed here, only by an explicit UpdateBaseInfo call.
                if (baseInfo == null && NeedBaseInfoUpdate())
                {
                    UpdateBaseInfo();
                }
                if (baseInfo != null)
                {
                    return baseInfo.ConnectionQRCode;
                }
                return string.Empty;
            }
        }

        public string ConnectionString
        {
            get
            {
                // Outside local server mode, the instance's own connection string is used and base
                // info is never fetched.
                if (!IsServer) return Instance.ConnectionString;
                if (baseInfo == null && NeedBaseInfoUpdate())
                {
                    UpdateBaseInfo();
                }
                if (baseInfo != null)
                {
                    // Returns the first of all connection strings as the main one.
                    return baseInfo.AllConnectionStrings[0];
                }
                return string.Empty;
            }
        }

        

        public string[] ConnectionStrings
        {
            get
            {
                // Non-server instances get an empty array rather than null, so bound lists just
                // show nothing.
                if (IsServer == false) return new string[] { }; 
                if (baseInfo == null && NeedBaseInfoUpdate())
                {
                    UpdateBaseInfo();
                }
                if (baseInfo != null)
                {
                    return baseInfo.AllConnectionStrings;
                }
                return new string[] { };
            }
        }

        public string[] SwaggerAccessStrings
        {
            get
            {
                if (IsServer == false) return new string[] { };
                if (baseInfo == null && NeedBaseInfoUpdate())
                {
                    UpdateBaseInfo();
                }
                if (baseInfo != null)
                {
                    return baseInfo.SwaggerAccessStrings;                }
                return new string[] { };
            }
        }

        public string NoServerAccessString
        {
            get
            {
                // The counterpart of ConnectionString: it is empty in local server mode and the
                // instance's string otherwise.
                if (IsServer == true) return string.Empty;
                return  Instance.ConnectionString;
            }
        }

        public string[] WebAppAccessStrings
        {
            get
            {
                if (IsServer == false) return new string[] { };
                if (baseInfo == null && NeedBaseInfoUpdate())
                {
                    UpdateBaseInfo();
                }
                if (baseInfo != null)
                {
                    return baseInfo.WebAppAccessStrings;
                }
                return new string[] { };
            }
        }
    }
}
