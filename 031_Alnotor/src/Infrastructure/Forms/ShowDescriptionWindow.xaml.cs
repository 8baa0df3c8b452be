/*
 * Shows a version's description as HTML in a browser control, with the window acting as its own
 * binding source. Setting VersionInfo raises a change notification and renders the description.
 * Links clicked inside the page are opened outside the window. The window closes itself when it
 * loses focus. CurrentVersion prefers the version passed to SetCurrentVersion and otherwise
 * queries the installed platform.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using MultiLang;

// ReSharper disable ConvertToAutoPropertyWithPrivateSetter

namespace Alnotor.Infrastructure.Forms
{
    public partial class ShowDescriptionWindow : Window, INotifyPropertyChanged
    {
        private CheckUpdate.SoftwareVersionDescription versionInfo;

        public ShowDescriptionWindow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own properties, such as
            // VersionInfo and CurrentVersion.
            DataContext = this;
        }

        public CheckUpdate.SoftwareVersionDescription VersionInfo
        {
            get { return this.versionInfo; }
            set
            {
                this.versionInfo = value;
                OnPropertyChanged("VersionInfo");
                SetDescriptionText();
            }
        }

        private void SetDescriptionText()
        {
            // Line breaks become HTML breaks, e.g. "Fixes\r\nNew menu" renders as "Fixes<br/>New
            // menu"; the meta tag declares UTF-8 for the string content.
            var html = "<html><meta http-equiv='Content-Type' content='text/html;charset=UTF-8'><body>" + this.versionInfo.Description.Replace("\r\n", "<br/>") + "</body></html>";
            descrBrowser.NavigateToString(html);
            descrBrowser.Navigating += DescrBrowser_Navigating;
        }

        void DescrBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Every navigation is cancelled, so the rendered description stays in place; a
            // navigation with a non-empty URI is opened externally instead.
            if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString))
                OpenPage(e.Uri.OriginalString);

            e.Cancel = true;
        }

        /// <summary>
        /// Uses the same exe/explorer rule as DownloadProgressForm.OpenPage, but it neither waits,
        /// logs nor returns the process, and any exception is swallowed.
        /// </summary>
        private static void OpenPage(string url, string args = "")
        {
            try
            {
                ProcessStartInfo p = null;
                if (url.EndsWith("exe"))
                {
                    p = new ProcessStartInfo(url, args);
                }
                else
                {
                    if (!url.StartsWith("http"))
                        url = "\"" + url + "\"";

                    p = new ProcessStartInfo("explorer.exe", url);
                }
                Process.Start(p);
            }
            catch { }
        }

        public string CurrentVersionInstance { get; set; }
        public string CurrentVersion
        {
            get
            {
                try
                {
                    if (!string.IsNullOrEmpty(CurrentVersionInstance))
                        return CurrentVersionInstance;

                    // With no explicit version set, the installed MSI platform version is queried;
                    // any exception yields the translated "not identified" text.
                    return PlatformComponents.GetMsiPlatformVersion(false).ToString();
                }
                catch
                {
                    return MultiLang.TR.Translate("AVPJeg-118", "not identified");
                }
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

        private bool closing;
        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag lets Window_Deactivated, which can fire while the window is closing, skip
            // calling Close again.
            closing = true;
            base.OnClosing(e);
        }

        /// <summary>
        /// Clicking outside the window dismisses it.
        /// </summary>
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            if (!closing)
                Close();
        }

        public void SetCurrentVersion(string productName, Version appVersion)
        {
            // The product name is appended directly after the translated "Update" text, with no
            // separator added.
            Title = MultiLang.TR.Translate("AVTPRA-462", "Update") + productName;
            CurrentVersionInstance = appVersion.ToString();
        }
    }
}
