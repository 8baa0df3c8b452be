/*
 * Dialog that builds one LoggerFilterSettings and lets the user try its regular expression on
 * sample text before accepting it. The window binds to itself. CheckRegexText and ResultRegexText
 * raise no change notice of their own, so every change to them is followed by a call to
 * UpdateValues.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Text.RegularExpressions;
using MultiLang;


namespace Alnotor.ZalvaVik.ServerAdmin {
    public partial class LogSettingsFilterAddView: Window, INotifyPropertyChanged {

        public LoggerFilterSettings Settings { get; set; }

        

        public LogSettingsFilterAddView() {
            // Set before InitializeComponent so that the first binding pass already shows the
            // sample.
            CheckRegexText = "192.168.1.1";
            Settings = new LoggerFilterSettings();
            InitializeComponent();
            this.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LoggerFilterType FilterType {
            get { return Settings.FilterType; }
            set {
                Settings.FilterType = value;
                // Each filter type gets a matching sample text, and any other type keeps the
                // current one. The old test result is cleared because it no longer applies.
                switch (value) {
                    case LoggerFilterType.IpAddress:
                        CheckRegexText = "192.168.1.1";
                        break;
                    case LoggerFilterType.ApiAction:
                        CheckRegexText = "SHGetLineIndexFromSelection";
                        break;
                }
                ResultRegexText = "";
                UpdateValues();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        private void ok_Click(object sender, RoutedEventArgs e) {
            // DialogResult becomes true only when IsValidRegex passes; otherwise the dialog stays
            // open.
            if (!Settings.IsValidRegex()) {
                MessageBox.Show(TR.Translate("ARw5hQ-15", "Wrong regular expression!"));
                return;
            }
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            ResultRegexText = "";
            Regex rx;
            try {
                // A compile error is shown as the result text rather than in a message box.
                rx = new Regex(Settings.RegEx);
            } catch (Exception ex) {
                ResultRegexText = TR.Translate("ARw5iQ-16", "Wrong expression -") + ex.Message ;
                UpdateValues();
                return;
            }

            Match m = rx.Match(CheckRegexText);
            if (m.Success) {
                ResultRegexText = TR.Translate("ARw5jQ-17", "Matched.") + Environment.NewLine;
                for (int i = 0; i < m.Groups.Count; i++) {
                    ResultRegexText += TR.Translate("ARw5lQ-18", "Group") + i.ToString() + ":\t" + m.Groups[i].Value + Environment.NewLine;
                }
            } else {
                ResultRegexText = TR.Translate("ARw5oQ-19", "No matches.");
            }
            UpdateValues();

        }

        public String CheckRegexText { get; set; }

        public String ResultRegexText { get; set; }

        private void UpdateValues() {
            SendPropertyChanged("ResultRegexText");
            SendPropertyChanged("CheckRegexText");
        }

        protected virtual void SendPropertyChanged(String propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
