/*
 * Backs the dialog that updates one installed app instance from a chosen template, along with
 * static helpers for finding templates, copying them and building update command lines.
 * UpdateHelper searches the manager's template list by id, version and update id, copies a
 * template into the templates folder under a versioned name, and assembles an argument string from
 * instance settings and app family. UpdateDBWindow expects its own DataContext to be an
 * AppInstance, while its two panels bind to the window itself, listing the templates with the same
 * AppId and tracking the selection through change notifications. The update button goes through a
 * chain of confirmations, calls UpdateByTemplate under a wait cursor, then closes the dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Alnotor.Infrastructure.Forms
{
    public class UpdateHelper
    {
        /// <summary>
        /// A linear search that returns the first template whose AppId, AppVersion and UpdateId all
        /// equal the arguments, or null. Version == compares by value, and appName filters only
        /// when non-empty, so the default "" accepts any name.
        /// </summary>
        public static AppDescriptionTemplateReference GetSameInstalledTemplate(string appId,
            string updateId, Version appVersion, AppsManager manager, string appName="")
        {
            foreach (var t in manager.GetAppTemplateList())
            {
                if (appId == t.AppDescription.AppId && appVersion == t.AppDescription.AppVersion && updateId == t.AppDescription.UpdateId) {
                    if (String.IsNullOrEmpty(appName) || appName == t.AppDescription.AppName) {
                        return t;
                    }
                }
            }
            return null;
        }
        public static string CopyTemplate(string templatePath, Version version, AppsManager manager)
        {
            var folder = manager.GetTemplatesPath();
            var newName = String.Format("{0}_{1}.mstmpl", System.IO.Path.GetFileNameWithoutExtension(templatePath),
                version.ToString());
            var name = System.IO.Path.Combine(folder, newName);
            System.IO.File.Copy(templatePath, name, true);
            return name;
        }



        /// <summary>
        /// Builds arguments in this order: optional -OneCconfigId and -TsdConnectionType from
        /// settings, defaults for Express apps, an -App code by family, then -id and -silent; the
        /// result begins with a space. An ExpressMini instance with neither setting and Id 7 gives
        /// " -OneCconfigId 0 -TsdConnectionType NoWireOffline -App &lt;AppCode.Moblie value&gt; -id
        /// 7 -silent".
        /// </summary>
        public static string CreateParams(AppInstance instance)
        {
            var _params = String.Empty;

            AppInstanceSettings instacesettings = instance.GetSettings();

            // The ?? turns a missing setting into "", so absent and empty are treated alike; the
            // two flags record which options were actually written.
            var config = instacesettings.GetValue("OneCconfigId") ?? "";

            var isConfig = false;
            var isTypeconnect = false;

            if (!String.IsNullOrEmpty(config.ToString()))
            {
                _params += (" -OneCconfigId " + config);
                isConfig = true;
            }
            
            var tsdConnectionType = instacesettings.GetValue("TsdConnectionType") ?? "";
            if (!String.IsNullOrEmpty(tsdConnectionType.ToString()))
            {
                _params += (" -TsdConnectionType " + tsdConnectionType);
                isTypeconnect = true;
            }

            // Retail and Express variants of the same tier share an -App code, and only the
            // Express variants get default options. An AppId matching no branch gets no -App
            // argument but still receives -id and -silent.
            if (instance.AppId == Apps.RetailMini.Id || instance.AppId == Apps.ExpressMini.Id)
            {
                if (instance.AppId == Apps.ExpressMini.Id)
                {
                    _params = UpdateHelper.CheckDefaultStringParam(_params, isConfig, isTypeconnect);
                }
                _params += " -App " + ((int)AppCode.Moblie).ToString();
            }
            else if (instance.AppId == Apps.RetailBase.Id || instance.AppId == Apps.ExpressBase.Id)
            {
                if (instance.AppId == Apps.ExpressBase.Id)
                {
                    _params = UpdateHelper.CheckDefaultStringParam(_params, isConfig, isTypeconnect);
                }
                _params += " -App " + ((int)AppCode.MoblieFuul).ToString();
            }
            else if (instance.AppId == Apps.RetailFull.Id)
            {
                _params += " -App " + ((int) AppCode.TSD).ToString();
            }
            else if (instance.AppId == Apps.RetailAdv.Id || instance.AppId == Apps.ExpressAdv.Id)
            {
                if (instance.AppId == Apps.ExpressAdv.Id)
                {
                    _params = UpdateHelper.CheckDefaultStringParam(_params, isConfig, isTypeconnect);
                }
                _params += " -App " + ((int) AppCode.TSDFuul).ToString();
            }
            
            _params += " -id " + instance.Id;
            
              return _params+ " -silent";
        }


        /// <summary>
        /// Appends a default for each option the flags mark as absent: config id 0 and connection
        /// type NoWireOffline. The flags must reflect what is already in the line, or an option
        /// could appear twice.
        /// </summary>
        public static string CheckDefaultStringParam(string line,bool isConfig, bool isTypeconnect)
        {
            var _params = line;
            if (!isConfig)
            {
                _params += " -OneCconfigId 0";
            }
            if (!isTypeconnect)
            {
                _params += " -TsdConnectionType NoWireOffline";
            }
            return _params;
        }
    }
    public partial class UpdateDBWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Cached description of the bound instance; it is filled on the first GetAppDescription
        /// call and not refreshed if DataContext changes later.
        /// </summary>
        AppDescription descr;
        AppsManager mgr = new AppsManager();
        /// <summary>
        /// The panels get the window as DataContext so their bindings reach SelectedTemplate and
        /// AppTemplates, while the window's own DataContext is left for the caller's AppInstance,
        /// which Instance reads.
        /// </summary>
        public UpdateDBWindow()
        {
            this.InitializeComponent();
            buttonsPanel.DataContext = this;
            mainDataPanel.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var s = this.Instance.GetAppDescription().GetDisplayString();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public bool IsUpdateSelected
        {
            get
            {
                return this.SelectedTemplate != null;
            }
        }
        /// <summary>
        /// Null when DataContext is not an AppInstance. GetAppDescription, AppTemplates and
        /// update_Click all dereference it, so the caller must set DataContext before they run.
        /// </summary>
        public AppInstance Instance
        {
            get
            {
                return this.DataContext as AppInstance;
            }
        }

        public string AppDisplayString
        {
            get
            {
                return GetAppDescription().GetDisplayString();
            }
        }
        public AppDescription GetAppDescription()
        {
            if (descr == null)
            {
                descr = Instance.GetAppDescription();
            }
            return descr;
        }

        AppDescriptionTemplateReference selectedTemplate;

        /// <summary>
        /// Returns early for the same reference so no redundant notifications fire;
        /// IsUpdateSelected is raised too because its value derives from this one.
        /// </summary>
        public AppDescriptionTemplateReference SelectedTemplate
        {
            get { return selectedTemplate; }
            set {
                if (this.selectedTemplate == value) {
                    return;
                }
                this.selectedTemplate = value;
                this.OnPropertyChanged("SelectedTemplate");
                this.OnPropertyChanged("IsUpdateSelected");
            }
        }

        List<AppDescriptionTemplateReference> appTemplates;
        string _tempFileSelected;
        /// <summary>
        /// Filters and caches the templates for the instance's AppId on the first read. Every read
        /// then reapplies the file name from SetActiveUpdate (null if none matches), focuses the
        /// list, and picks the first template if nothing is selected, so reading this property can
        /// change SelectedTemplate.
        /// </summary>
        public List<AppDescriptionTemplateReference> AppTemplates
        {
            get
            {
                if (appTemplates == null)
                {
                    var d = mgr.GetAppTemplateList();
                    appTemplates = d.Where(t => t.AppDescription.AppId == GetAppDescription().AppId).ToList();
                }
                if (!string.IsNullOrEmpty(_tempFileSelected))
                {
                    SelectedTemplate = appTemplates.FirstOrDefault(x => x.TemplateFileName == _tempFileSelected);
                    lbTemplates.Focus();
                
                }
                if (SelectedTemplate == null && appTemplates.Count > 0)
                {
                    SelectedTemplate = appTemplates[0];
                }
                
                return appTemplates;
            }
            
        }

        /// <summary>
        /// Stores the file name to preselect and raises a change for AppTemplates, so the binding
        /// re-reads the getter that performs the selection. The name is kept, so later reads select
        /// it again.
        /// </summary>
        public void SetActiveUpdate(AppDescriptionTemplateReference ad)
        {
            _tempFileSelected = ad.TemplateFileName;
            OnPropertyChanged("AppTemplates");

        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; the default empty name means all properties
        /// in WPF bindings, and without subscribers nothing happens.
        /// </summary>
        protected void OnPropertyChanged(string name = "")
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
        }


        /// <summary>
        /// A chain of confirmations, any of which aborts the update: same version (restore
        /// warning), lower version, backup disabled, then the close-other-apps notice. A higher
        /// version skips the first two.
        /// </summary>
        private void update_Click(object sender, RoutedEventArgs e)
        {

            if (SelectedTemplate == null)
                return;
            if (SelectedTemplate.AppDescription.AppVersion == GetAppDescription().AppVersion)
            {
                string s1 = MultiLang.TR.Translate("AVTPSg-463", "The update you have selected has the same version as the current database! Updating it will simply restore the initial configuration! Continue?");
                string s2 = MultiLang.TR.Translate("AVPHeA-49","Updating ZalvaVik database");

                MessageBoxResult mbr = MessageBox.Show($"{s1}", $"{s2}", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (mbr != MessageBoxResult.Yes)
                    return;
            }
            else
            if (SelectedTemplate.AppDescription.AppVersion < GetAppDescription().AppVersion)
            {
                string s1 = MultiLang.TR.Translate("AVTPTQ-464",  "You have chosen the update to a LOWER version than the current one! Are you sure you want to continue?");
                string s2 = MultiLang.TR.Translate("AVPHeA-49", "Updating ZalvaVik database");
                MessageBoxResult mbr = MessageBox.Show($"{s1}", $"{s2}", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (mbr != MessageBoxResult.Yes)
                    return;
            }
            
            // An indeterminate IsChecked (null) skips this warning; only an explicit false shows
            // it.
            if (backupCheck.IsChecked != null && !(bool)backupCheck.IsChecked)
            {
                string s1 = MultiLang.TR.Translate("AVTPUA-465",
                        "WARNING! You have disabled database backup before updating!\r\nThis may cause data loss if updating fails!");
                
                var mbr = MessageBox.Show(s1, MultiLang.TR.Translate("AVPHeA-49", "Updating ZalvaVik database"),
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                if (mbr != MessageBoxResult.OK)
                    return;
            }
            if (MessageBox.Show(MultiLang.TR.Translate("AVTPUQ-466","Close all applications using this database! Otherwise, update errors may occur!\r\n" +"During the updating, the database cannot be used!"), MultiLang.TR.Translate("AVPHeA-49", "Updating ZalvaVik database"), MessageBoxButton.OKCancel, MessageBoxImage.Information) != MessageBoxResult.OK)
                return;
            
            string result  = "";
            Mouse.OverrideCursor = Cursors.Wait;
            // The wait cursor covers the synchronous update call; result receives the text shown
            // in the success message.
            var up = SelectedTemplate.UpdateByTemplate(Instance, (bool)backupCheck.IsChecked, false, null, out result);
            Mouse.OverrideCursor = null;
            if (up)
            {
                // {1} is the quoted instance name and {0} is the result text returned by
                // UpdateByTemplate.
                MessageBox.Show(
                    string.Format(MultiLang.TR.Translate("AVPHdQ-48", "ZalvaVik database {1} updated!\r\n{0}"), result, "\"" + Instance.Name + "\""),
                    MultiLang.TR.Translate("AVPHeA-49", "Updating ZalvaVik database"),
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            
            // The dialog closes after the attempt whether up is true or false, and this method
            // shows no message on failure.
            this.Close();
        }

    }
}
