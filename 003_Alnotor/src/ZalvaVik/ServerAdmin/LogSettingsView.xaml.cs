/*
 * Dialog that edits a LoggerDebugSettings assigned by the caller through Settings. Choosing a
 * debug type replaces that object with a preset, while the add and remove buttons change its
 * include and exclude filter lists in place, with new filters coming from
 * LogSettingsFilterAddView. The window binds to itself, and its list properties hand out fresh
 * copies, so after each change UpdateValues announces every bound property and the view reads them
 * again. Settings must be assigned before the view reads these properties, because the getters
 * dereference _settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace Alnotor.ZalvaVik.ServerAdmin {
    public partial class LogSettingsView: Window, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;
        private MainWindow _mainWnd;


        public LogSettingsView(MainWindow wnd) {
            _mainWnd = wnd;
            InitializeComponent();
            this.DataContext = this;
        }

        public MainWindow MainWnd {
            get { return _mainWnd; }
        }

        private LoggerDebugSettings _settings;

        /// <summary>
        /// The setter raises no change notice; UpdateValues raises it for Settings after the
        /// window's own changes.
        /// </summary>
        public LoggerDebugSettings Settings {
            get { return _settings; }
            set { 
                _settings = value;
            }
        }


        
        public LoggerDebugSettings.DebugType LoggerDebugType {
            get { return _settings.LoggerDebugType; }
            set {
                // Every choice builds a new settings object, so filters added or removed earlier
                // in the dialog are dropped, and the object the caller passed in is no longer the
                // one being edited.
                LoggerDebugSettings Settings = new LoggerDebugSettings();
                switch (value) {
                    // Custom turns off all five request and response logging flags and adds no
                    // exclude filters.
                    case LoggerDebugSettings.DebugType.Custom:
                        Settings.LoggerDebugType = LoggerDebugSettings.DebugType.Custom;
                        Settings.LogRequestBody = false;
                        Settings.LogRequestHeader = false;
                        Settings.LogResponseBody = false;
                        Settings.LogResponseBodyStream = false;
                        Settings.LogResponseHeader = false;
                        break;
                    // Disable and Enable differ only in the type stored; both get the same preset
                    // exclude list.
                    case LoggerDebugSettings.DebugType.Disable:
                        Settings.LoggerDebugType = LoggerDebugSettings.DebugType.Disable;
                        ExcludeExchange(Settings);
                        break;
                    case LoggerDebugSettings.DebugType.Enable:
                        Settings.LoggerDebugType = LoggerDebugSettings.DebugType.Enable;
                        ExcludeExchange(Settings);
                        break;
                }
                _settings = Settings;
                UpdateValues();
            }
        }

        private void ExcludeExchange(LoggerDebugSettings settings) {
            // Appends ApiAction exclude filters in a fixed order, each using an action name as its
            // RegEx.
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "InitializeService" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "CheckConnection" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "CheckUpdateStatus" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "GetClientData" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "GetClientDataMini" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "GetLicenseFilesForDevice" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "RefreshProductsFile" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "GetProductsVersion" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "BeginGetProductsBookZip" });

            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "ActionIsStream" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "EndGetProductsBookZip" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "BeginGetTablesZip" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "EndGetTablesZip" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "GetDocumentIdsForProcessing" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "GetDistributedDocumentsCountForTypes" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "SaveClientErrorLog" });
            settings.FilterExclude.Add(new LoggerFilterSettings() { FilterType = LoggerFilterType.ApiAction, RegEx = "EndGetProductsBookZip" });


        }



        public ObservableCollection<LoggerFilterSettings> FilterExclude {
            get {
                // Returns a new copy on every read, so the bound list is a snapshot: edits go to
                // _settings, and UpdateValues makes the view fetch a fresh copy. The copy holds
                // the same item references, which lets Remove find the selected item in _settings.
                return new ObservableCollection<LoggerFilterSettings>(_settings.FilterExclude);
            }
        }

        public ObservableCollection<LoggerFilterSettings> FilterInclude {
            get {
                return new ObservableCollection<LoggerFilterSettings>(_settings.FilterInclude);
            }
        }

        private LoggerFilterSettings _selectedInclude;
        /// <summary>
        /// Selected item in the bound include list; because the snapshot shares references, it is
        /// the same object stored in _settings.
        /// </summary>
        public LoggerFilterSettings SelectedInclude {
            get { return _selectedInclude; }
            set { _selectedInclude = value; }
        }
        private LoggerFilterSettings _selectedExclude;
        public LoggerFilterSettings SelectedExclude {
            get { return _selectedExclude; }
            set { _selectedExclude = value; }
        }

        private void AddExclude_Click(object sender, RoutedEventArgs e) {
            var wnd = new LogSettingsFilterAddView();
            wnd.Owner = this;
            // Only an accepted dialog adds its filter; a ShowDialog result of null or false adds
            // nothing.
            if (wnd.ShowDialog().GetValueOrDefault()) {
                LoggerFilterSettings f = wnd.Settings;
                _settings.FilterExclude.Add(f);
                UpdateValues();
            }

        }

        private void RemoveExclude_Click(object sender, RoutedEventArgs e) {
            // With nothing selected the list is left unchanged, but the refresh still runs.
            if (_selectedExclude != null)
                _settings.FilterExclude.Remove(_selectedExclude);
            UpdateValues();
        }

        private void AddInclude_Click(object sender, RoutedEventArgs e) {
            var wnd = new LogSettingsFilterAddView();
            wnd.Owner = this;
            if (wnd.ShowDialog().GetValueOrDefault()) {
                LoggerFilterSettings f = wnd.Settings;
                _settings.FilterInclude.Add(f);
                UpdateValues();
            }

        }

        private void RemoveInclude_Click(object sender, RoutedEventArgs e) {
            if (_selectedInclude != null)
                _settings.FilterInclude.Remove(_selectedInclude);
            UpdateValues();
        }

        private void ok_Click(object sender, RoutedEventArgs e) {
            // Edits reach Settings as they are made, so OK only closes the dialog, and Cancel does
            // not undo them either.
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Announces all four bound properties so that both lists, the settings and the debug type
        /// choice are read again together.
        /// </summary>
        private void UpdateValues() {
            SendPropertyChanged("FilterExclude");
            SendPropertyChanged("FilterInclude");
            SendPropertyChanged("Settings");
            SendPropertyChanged("LoggerDebugType");
        }

        protected virtual void SendPropertyChanged(String propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }
}
