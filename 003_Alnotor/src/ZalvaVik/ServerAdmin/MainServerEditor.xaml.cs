using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Linq;
using Alnotor.Diagnostics;
using Alnotor.Infrastructure;
using Alnotor.Infrastructure.CertManager;
using MultiLang;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace Alnotor.ZalvaVik.ServerAdmin
{
    /// <summary>
    /// Класс редактора Main сервера
    /// </summary>
    public partial class MainServerEditor : UserControl
    {
        private MainWindow _mainWnd;

        public MainServerEditor(MainWindow wnd)
        {
            _mainWnd = wnd;
            InitializeComponent();
        }
        /// <summary>
        /// Свойство ссылки на родительское окно админки
        /// </summary>
        public MainWindow MainWnd
        {
            get
            {
                return _mainWnd;
            }
            set
            {
                _mainWnd = value;
            }
        }

        /// <summary>
        /// Обработчик события обновления привязки свойства ServerSettings у MainWnd
        /// </summary>
        /// <param name="sender">Источник события</param>
        /// <param name="args">Параметры события</param>
        void OnMainServerSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs args)
        {
            if (MainWnd != null)
            {
                MainWnd.OnMainServerSourceUpdated(sender, args);
            }
        }

        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink l = sender as Hyperlink;
            if (l == null)
            {
                return;
            }
            Utils.OpenPage(l.NavigateUri.ToString());
        }

        void TextBoxPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                e.Handled = Regex.IsMatch(e.Text, "[^0-9]+");
            }
            catch
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Обработчик нажатия клавиши Enter в текстовом поле
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">Event data</param>
        private void TextBox_KeyEnterUpdate(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }
            TextBox tBox = (TextBox)sender;
            DependencyProperty prop = TextBox.TextProperty;
            BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
            if (binding != null)
            {
                binding.UpdateSource();
            }
        }

        private void ButtonStartWinService_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.ButtonStartWinService_Click(sender, e);
        }

        private void ButtonRestartWinService_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.ButtonRestartWinService_Click(sender, e);
        }

        private void ButtonStopWinService_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.ButtonStopWinService_Click(sender, e);
        }

        /// <summary>
        /// Click event handler for ButtonApply button. Forwards the click to the main window.
        /// </summary>
        /// <param name="sender">Ссылка на объект, пославший событие</param>
        /// <param name="e">Параметры события</param>
        private void ButtonApplyMainServerSettings_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.ButtonApplyMainServerSettings_Click(sender, e);
        }

        /// <summary>
        /// Click event handler for ButtonUndoMainServerSettings button. Forwards the click to the main window.
        /// </summary>
        /// <param name="sender">Ссылка на объект, пославший событие</param>
        /// <param name="e">Параметры события</param>
        private void ButtonUndoMainServerSettings_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.ButtonUndoMainServerSettings_Click(sender, e);
        }

        private void ButtonRequirements_Click(object sender, RoutedEventArgs e)
        {
            string secEditPath = Path.Combine(FolderInfo.GetPlatformServerDir(), string.Format("{0}\\{1}", "Server Admin", "Alnotor.Requirements.exe"));
            if (!File.Exists(secEditPath))
            {
                return;
            }
            App.OpenPage(secEditPath);
        }

        /// <summary>
        /// Checked and Unchecked event handler for checkboxes inside the Edit Main Server Settings tab.
        /// </summary>
        /// <param name="sender">Ссылка на объект, пославший событие</param>
        /// <param name="e">Параметры события</param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            MainWnd.MainServerParametersUpdated = true;
        }


        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Click event handler for Cert button: calling ShowCertificateSelectionDialog function
        /// </summary>
        /// <param name="sender">Object, which calls the event</param>
        /// <param name="e">Parameters of the event</param>
        private void certButton_Click(object sender, RoutedEventArgs e)
        {
            ShowCertificateSelectionDialog();
        }

        /// <summary>
        /// Method shows certificate selection dialog, opened by clicking Cert button, and provides setting changes in HTTPS check box.
        /// </summary>
        void ShowCertificateSelectionDialog()
        {
            try
            {
                bool isCertShown = CertMainModule.ShowCertModule(new Guid("5B02142A-A466-41AE-AF16-FBD039BC1AE3"), _mainWnd.ServerSettings.HttpsPort, _mainWnd);
                if (isCertShown == false)
                {
                    _mainWnd.ServerSettings.IsHttps = false;
                    httpsCheck.IsChecked = false;
                }
                else
                {
                    _mainWnd.ServerSettings.IsHttps = true;
                    httpsCheck.IsChecked = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Method called after Recomended numbers combo box selection changed. Checks if this is the Recommendations combobox and sets 
        /// default numbers for processors in ServerSettings, and updates bindings for textboxes.
        /// </summary>
        /// <param name="sender">Ссылка на объект, пославший событие</param>
        /// <param name="e">Параметры события</param>
        private void cmbMainServerLoadParameters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TextBox[] coreTextBoxes = new TextBox[] { tbMaxIOThreads,
                                                      tbMaxWorkerThreads,
                                                      tbMinFreeThreads,
                                                      tbMinLocalRequestFreeThreads };
            if (_mainWnd.ServerSettings.ProcessModelAutoconfigIndex == 1)
            {
                _mainWnd.ServerSettings.ResetProcessModelToRecomendationSettings();
            }
            foreach (TextBox textBox in coreTextBoxes)
            {
                BindingExpression bExpIsEnabled = BindingOperations.GetBindingExpression(textBox, TextBox.IsEnabledProperty);
                if (bExpIsEnabled != null)
                {
                    bExpIsEnabled.UpdateTarget();
                }

                BindingExpression bExpEditable = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                if (bExpEditable != null)
                {
                    bExpEditable.UpdateTarget();
                }

            }
        }

        /// <summary>
        /// Validator for the web path address specified by the administrator.
        /// </summary>
        /// <param name="value">Custom path string.</param>
        /// <param name="cultureInfo">Culture info</param>
        private ValidationResult OnValidateExternalAddress(object value, CultureInfo cultureInfo)
        {
            string path = (string)value;
            if (string.IsNullOrEmpty(path))
            {
                return new ValidationResult(true, null);
            }
            if (path.Contains(':') || path.Contains(',') || path.Contains(' ') || path.Contains('\\') || path.Contains('/'))
            {
                return new ValidationResult(false, null);
            }
            if (!Uri.IsWellFormedUriString(path, UriKind.Relative))
            {
                return new ValidationResult(false, null);
            }
            return new ValidationResult(true, null);
        }

        private void cmbMainServerLoadParameters_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MainWnd.MainServerParametersUpdated = true;
        }

        /// <summary>
        /// Обработчик события нажатия кнопки, открывающей лог-файл MainServer.
        /// </summary>
        private void OpenMainLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var curSelectedFile = String.Empty;
                var mainServerLogFiles = Directory.GetFiles(FolderInfo.GetPlatformLogsDir(), "mainserver*.log");
                DateTime curSelectedFileModificationDate = DateTime.MinValue;
                foreach (string file in mainServerLogFiles)
                {
                    FileInfo info = new FileInfo(file);
                    DateTime tempDate = info.LastWriteTimeUtc;
                    if (tempDate > curSelectedFileModificationDate)
                    {
                        curSelectedFile = file;
                        curSelectedFileModificationDate = tempDate;
                    }
                }
                if (!String.IsNullOrEmpty(curSelectedFile))
                {
                    App.OpenPage("notepad.exe", curSelectedFile);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
