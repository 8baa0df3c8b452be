/*
 * Dialog that edits an AppInstance, which is taken as the window's DataContext, together with its
 * lazily loaded settings. Binding validation callbacks write accepted values straight into
 * Instance or Settings and raise IsCorrectData. Reading IsCorrectData reruns CheckSettings in its
 * fast form, which updates CurrentError. OK runs a stricter pass: validation errors across the
 * logical tree, then the full check including the duplicate-id lookup, then a confirmation if the
 * code changed. After that it copies the working exchange-folder list back into Settings, syncs
 * firewall rules and closes with DialogResult true.
 */
using Alnotor.Win;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Alnotor.Infrastructure.Forms
{
	public partial class SettingsWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Set only by a successful id validation; Ok_Click asks for confirmation on it unless
		/// NewDBMode is set.
		/// </summary>
		private bool idChanged;

		/// <summary>
		/// Marks that CurrentError currently holds a folder-character error, so FolderTextChanged
		/// clears only that message and no other.
		/// </summary>
		private bool invalidFolderError;

		private AppInstanceSettings settings;

		private List<ModeView> appModes;

		private bool? modeSelectionAvaible;

		/// <summary>
		/// Working copy of Settings.ExchangeFolders; it is written back only in FillDataForOK, so
		/// Cancel discards the edits.
		/// </summary>
		private ObservableCollection<ExchangeFolderSettings> exchangeFolders;

		private bool advancedSettings;

		/// <summary>
		/// Kept so that a second click does not start another copy while one is still running;
		/// disposed in OnClosing.
		/// </summary>
		private Process requirementsProcess;

		private string currentError = "";

		public SettingsWindow()
		{
			InitializeComponent();
			// The panels bind to the window's own properties, while the window's DataContext stays
			// the AppInstance that Instance and Settings read.
			settingsPanel.DataContext = this;
			buttonsPanel.DataContext = this;
		}

		public bool NewDBMode
		{
			get;
			set;
		}

		public bool DEBUG
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Checks run in order and stop at the first failure: empty, a space, '\\' or '/', or not a
		/// well-formed relative URI. For example, "shop 1" fails on the space. Only when every
		/// check passes is Instance.Id overwritten.
		/// </summary>
		private ValidationResult OnValidateId(object value, CultureInfo cultureInfo)
		{
			string value2 = (string)value;
			if (string.IsNullOrEmpty(value2))
			{
				return new ValidationResult(false, null);
			}
			if (value2.Contains(' ') || value2.Contains('\\') || value2.Contains('/'))
			{
				return new ValidationResult(false, null);
			}
			if (!Uri.IsWellFormedUriString(value2, UriKind.Relative))
			{
				return new ValidationResult(false, null);
			}
			AppInstance appInstance = new AppsManager().FindById(value2);
			// An id already used in the same folder, compared case-insensitively, is treated as
			// this same instance and accepted.
			if (appInstance != null && appInstance.Folder.ToLower() != Instance.Folder.ToLower())
			{
				return new ValidationResult(false, null);
			}
			Instance.Id = value2;
			idChanged = true;
			OnPropertyChanged("IsCorrectData");
			OnPropertyChanged("Id");
			return new ValidationResult(true, null);
		}

		/// <summary>
		/// Any name is accepted here; an empty name is reported later by CheckSettings.
		/// </summary>
		private ValidationResult OnValidateName(object value, CultureInfo cultureInfo)
		{
			Instance.Name = (string)value;
			OnPropertyChanged("IsCorrectData");
			return new ValidationResult(true, null);
		}

		/// <summary>
		/// Gives feedback on each keystroke, before the binding validation runs.
		/// </summary>
		private void FolderTextChanged(object sender, TextChangedEventArgs args)
		{
			if (((TextBox)sender).Text.ContainsInvalidCharacters())
			{
				CurrentError = AddNewWindow.GetInvalidFolderErrorText(((TextBox)sender).Text);
				invalidFolderError = true;
			}
			else if (invalidFolderError)
			{
				invalidFolderError = false;
				CurrentError = string.Empty;
			}
			args.Handled = true;
		}

		private ValidationResult OnValidateFolder(object value, CultureInfo cultureInfo)
		{
			if (!((string)value).ContainsInvalidCharacters())
			{
				Instance.Folder = (string)value;
				OnPropertyChanged("IsCorrectData");
				return new ValidationResult(true, null);
			}
			return new ValidationResult(false, AddNewWindow.GetInvalidFolderErrorText((string)value));
		}

		/// <summary>
		/// Non-numbers and values outside 0–65535 fail the ushort parse. A port that differs from
		/// the stored one passes only if GetNextFreePort returns it unchanged. For example, with
		/// 8080 stored, typing 8081 when GetNextFreePort(8081) gives 8082 yields "Port busy!".
		/// </summary>
		private ValidationResult OnValidateDataServerPort(object value, CultureInfo cultureInfo)
		{
			ushort num;
			if (!ushort.TryParse((string)value, out num))
			{
				return new ValidationResult(false, null);
			}
			if (Settings.ServerSettings.DataService.Port != num && num != Settings.ServerSettings.GetNextFreePort(num))
			{
				return new ValidationResult(false, MultiLang.TR.Translate("AVPIyA-92", "Port busy!"));
			}
			Settings.ServerSettings.DataService.Port = ushort.Parse((string)value);
			OnPropertyChanged("IsCorrectData");
			return new ValidationResult(true, null);
		}

		/// <summary>
		/// Only the ushort parse is checked for the print port.
		/// </summary>
		private ValidationResult OnValidatePrintServerPort(object value, CultureInfo cultureInfo)
		{
			ushort port;
			if (!ushort.TryParse((string)value, out port))
			{
				return new ValidationResult(false, null);
			}
			Settings.ServerSettings.PrintService.Port = port;
			OnPropertyChanged("IsCorrectData");
			return new ValidationResult(true, null);
		}

		public void AllowEditFolder()
		{
			folderSelectButton.Visibility = Visibility.Visible;
			folderTextBox.IsReadOnly = false;
		}

		/// <summary>
		/// Exceptions from the dialog are swallowed. On cancel, SelectedPath still holds the
		/// starting folder, so Instance.Folder keeps its value.
		/// </summary>
		private void FolderSelect_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog
			{
				SelectedPath = Instance.Folder
			};
			try
			{
				folderBrowserDialog.ShowDialog();
			}
			catch
			{
			}
			if (!string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
			{
				Instance.Folder = folderBrowserDialog.SelectedPath;
			}
			OnPropertyChanged("IsCorrectData");
		}

		/// <summary>
		/// Enter pushes the text box value into its source at once, which runs the validation
		/// callbacks above.
		/// </summary>
		private void Tb_Keydown(object sender, KeyEventArgs e)
		{
			if (sender is TextBox)
			{
				if (e.Key == Key.Return || e.Key == Key.Return)
				{
					BindingExpression bindingExpression = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
					if (bindingExpression != null)
					{
						bindingExpression.UpdateSource();
					}
					OnPropertyChanged("IsCorrectData");
				}
			}
		}

		public AppInstance Instance
		{
			get
			{
				return base.DataContext as AppInstance;
			}
		}

		public AppDescription AppDescr
		{
			get;
			set;
		}

		/// <summary>
		/// Loaded once from the AppInstance and cached; the setter raises an empty property name,
		/// which WPF treats as "all properties changed".
		/// </summary>
		public AppInstanceSettings Settings
		{
			get
			{
				if (settings != null)
				{
					return settings;
				}
				if (base.DataContext == null)
				{
					return null;
				}
				settings = (base.DataContext as AppInstance).GetSettings();
				return settings;
			}
			set
			{
				settings = value;
				OnPropertyChanged("");
			}
		}

		/// <summary>
		/// A missing AppDescr offers both modes. If AppDescr has BatchModeSupported false, only
		/// Server is listed; if both flags are false, the list is empty.
		/// </summary>
		private void CreateModes()
		{
			appModes = new List<ModeView>();
			if (AppDescr == null || AppDescr.BatchModeSupported)
			{
				appModes.Add(new ModeView
				{
					Mode = AppInstanceMode.Direct,
					Alias = MultiLang.TR.Translate("AVPIzQ-93", "Direct connection to the device"),
					Description = MultiLang.TR.Translate("AVPI1Q-94", "This mode is used for Batch operation with a mobile device or Android device connected directly to this PC. The application server capabilities are NOT AVAILABLE in this mode! \r\nWhen using Remote Desktop, specify file exchange folders.") + MultiLang.TR.Translate("AVPI2A-95", "If the Batch exchange is ticked, data will always be downloaded to the device even when using Remote Desktop.")
				});
			}
			if (AppDescr == null || AppDescr.ServerModeSupported)
			{
				appModes.Add(new ModeView
				{
					Mode = AppInstanceMode.Server,
					Alias = MultiLang.TR.Translate("AVPI2g-96", "Server connection"),
					Description = MultiLang.TR.Translate("AVPI3Q-97", "ZalvaVik main operation mode. All mobile devices and third-party systems are working through the server.")
				});
			}
		}

		public List<ModeView> AppModes
		{
			get
			{
				if (appModes != null)
				{
					return appModes;
				}
				CreateModes();
				return appModes;
			}
		}

		/// <summary>
		/// Returns null when Settings.Mode has no entry in AppModes, for example Proxy. The setter
		/// reads value.Mode, so it needs a non-null value.
		/// </summary>
		public ModeView CurrentMode
		{
			get
			{
				return AppModes.Where((ModeView q) => q.Mode == Settings.Mode).FirstOrDefault();
			}
			set
			{
				Settings.Mode = value.Mode;
				OnPropertyChanged("CurrentMode");
				OnPropertyChanged("Settings");
				OnPropertyChanged("IsCorrectData");
			}
		}

		/// <summary>
		/// Caches !RemoteServerMode once Settings exists. Before that it returns true without
		/// caching, so a later read can still become false.
		/// </summary>
		public bool ModeSelectionAvaible
		{
			get
			{
				if (modeSelectionAvaible.HasValue)
				{
					return modeSelectionAvaible.Value;
				}
				if (Settings == null)
				{
					return true;
				}
				modeSelectionAvaible = !Settings.RemoteServerMode;
				return modeSelectionAvaible.Value;
			}
			set
			{
				modeSelectionAvaible = value;
			}
		}

		private void Button1_Click(object sender, RoutedEventArgs e)
		{
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			base.DialogResult = false;
			Close();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Built lazily from Settings.ExchangeFolders; adding or removing rows raises IsCorrectData
		/// through CollectionChanged.
		/// </summary>
		public ObservableCollection<ExchangeFolderSettings> ExchangeFolders
		{
			get
			{
				if (exchangeFolders == null)
				{
					exchangeFolders = new ObservableCollection<ExchangeFolderSettings>(Settings.ExchangeFolders);
					exchangeFolders.CollectionChanged += ExchangeFolders_CollectionChanged;
				}
				return exchangeFolders;
			}
		}

		private void ExchangeFolders_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("IsCorrectData");
		}

		/// <summary>
		/// A new row starts with the current user and client machine but no folder. In Direct mode
		/// CheckSettings fails until a folder or ForceDirectExcange is set on it.
		/// </summary>
		private void AddExchangeFolder_Click(object sender, RoutedEventArgs e)
		{
			ExchangeFolderSettings item = new ExchangeFolderSettings
			{
				WindowsUserName = Environment.UserName,
				MachineName = Alnotor.Win.Utils.GetClientMachineName()
			};
			ExchangeFolders.Add(item);
			OnPropertyChanged("IsCorrectData");
		}

		public bool ExchangeFolderSelected
		{
			get
			{
				return exchangeFoldersGrid.SelectedItem is ExchangeFolderSettings;
			}
		}

		private void RemoveEchangeFolder_Click(object sender, RoutedEventArgs e)
		{
			if (ExchangeFolderSelected)
			{
				ExchangeFolders.Remove(exchangeFoldersGrid.SelectedItem as ExchangeFolderSettings);
			}
		}

		/// <summary>
		/// Recomputed on every read. The read has side effects: it updates CurrentError and can
		/// rewrite a Proxy mode to Direct.
		/// </summary>
		public bool IsCorrectData
		{
			get
			{
				return CheckSettings(fast: true);
			}
		}

		public string CurrentError
		{
			get
			{
				return currentError;
			}
			set
			{
				currentError = value;
				OnPropertyChanged("CurrentError");
			}
		}

		/// <summary>
		/// Returns false with CurrentError set at the first failing rule. The order is id, folder,
		/// name, then the mode-specific rules. The fast form skips the AppsManager lookup for an
		/// existing id.
		/// </summary>
		private bool CheckSettings(bool fast)
		{
			if (Instance == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(Instance.Id))
			{
				CurrentError = MultiLang.TR.Translate("AVPI6A-98", "Database unique code not specified");
				return false;
			}
			if (Instance.Id.Contains(' ') || Instance.Id.Contains('\\') || Instance.Id.Contains('/') || !Uri.IsWellFormedUriString(Instance.Id, UriKind.Relative))
			{
				CurrentError = MultiLang.TR.Translate("AVPI6w-99", "Database code contains prohibited characters");
				return false;
			}
			if (!fast)
			{
				AppInstance appInstance = new AppsManager().FindById(Instance.Id);
				if (appInstance != null && appInstance.Folder.ToLower() != Instance.Folder.ToLower())
				{
					CurrentError = MultiLang.TR.Translate("AVPI7g-100", "Database with such code already exists");
					return false;
				}
			}
			if (string.IsNullOrEmpty(Instance.Folder))
			{
				CurrentError = MultiLang.TR.Translate("AVPI8A-101", "Path to the database is not specified");
				return false;
			}
			if (Instance.Folder.ContainsInvalidCharacters())
			{
				CurrentError = AddNewWindow.GetInvalidFolderErrorText(Instance.Folder);
				invalidFolderError = true;
				return false;
			}
			if (invalidFolderError)
			{
				invalidFolderError = false;
			}
			if (string.IsNullOrEmpty(Instance.Name))
			{
				CurrentError = MultiLang.TR.Translate("AVPI8Q-102", "Database name is not specified");
				return false;
			}
			// Proxy is rewritten in Settings itself, so it is then checked and later saved as
			// Direct.
			if (Settings.Mode == AppInstanceMode.Proxy)
			{
				Settings.Mode = AppInstanceMode.Direct;
			}
			switch (Settings.Mode)
			{
			case AppInstanceMode.Direct:
			{
				// Picks the first row that has neither a folder nor the direct-exchange flag; the
				// error names its machine and user.
				ExchangeFolderSettings exchangeFolderSettings = ExchangeFolders.Where((ExchangeFolderSettings q) => string.IsNullOrEmpty(q.Folder) && !q.ForceDirectExcange).FirstOrDefault();
				if (exchangeFolderSettings != null)
				{
					CurrentError = string.Format(MultiLang.TR.Translate("AVPI9A-103", "Path to exchange folder is not specified for machine '{0}', user '{1}'. Specify the path or batch exchange attribute."), exchangeFolderSettings.MachineNameView, exchangeFolderSettings.WindowsUserNameView);
					return false;
				}
				CurrentError = "";
				return true;
			}
			case AppInstanceMode.Server:
				// A local server needs a port for each enabled service. A remote one needs
				// ServerAppInstanceId and fails with an empty message, so no error text is shown.
				if (Settings.LocalServerMode)
				{
					if (Settings.ServerSettings.DataService.Enabled && Settings.ServerSettings.DataService.Port <= 0)
					{
						CurrentError = MultiLang.TR.Translate("AVPI9w-104", "Data server port is not specified");
						return false;
					}
					if (Settings.ServerSettings.PrintService.Enabled && Settings.ServerSettings.PrintService.Port <= 0)
					{
						CurrentError = MultiLang.TR.Translate("AVS7iA-131", "Print server port is not specified");
						return false;
					}
				}
				else if (string.IsNullOrEmpty(Settings.ServerAppInstanceId))
				{
					CurrentError = "";
					return false;
				}
				CurrentError = "";
				return true;
			default:
				CurrentError = "";
				return true;
			}
		}

		/// <summary>
		/// Walks the logical tree depth-first and fails if any node has a binding validation error;
		/// a node with no children counts as valid.
		/// </summary>
		private bool IsValid(DependencyObject obj)
		{
			if (!Validation.GetHasError(obj))
			{
				return LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(IsValid);
			}
			return false;
		}

		/// <summary>
		/// Order matters: validation errors, the full check, and the id-change confirmation all
		/// come before anything is written back or the firewall rules are synced.
		/// </summary>
		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			if (!IsValid(this) || !CheckSettings(fast: false))
			{
				return;
			}
			if (!NewDBMode && idChanged && MessageBox.Show(this, MultiLang.TR.Translate("AVPI_Q-107", "You have changed database code!\r\nThis will disconnect previously connected devices and accounting systems and you’ll have to reconnect them!\r\nAre you sure you want to continue?"), base.Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
			{
				return;
			}
			button2.IsEnabled = false;
			FillDataForOK();
			SettingsToFirewallRuleHelper.SyncRulesUtil(Instance, Settings);
			base.DialogResult = true;
			Close();
		}

		/// <summary>
		/// Replaces the settings list with the working copy, including rows added or removed in the
		/// grid.
		/// </summary>
		private void FillDataForOK()
		{
			Settings.ExchangeFolders.Clear();
			Settings.ExchangeFolders.AddRange(ExchangeFolders);
		}

		private void Correctmaybe_Changed(object sender, TextChangedEventArgs e)
		{
			OnPropertyChanged("IsCorrectData");
		}

		private void Something_Changed(object sender, DependencyPropertyChangedEventArgs e)
		{
			OnPropertyChanged("IsCorrectData");
		}

		private void DataGrid_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
		{
			OnPropertyChanged("IsCorrectData");
		}

		private void ExchangeFoldersGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			OnPropertyChanged("ExchangeFolderSelected");
		}

		/// <summary>
		/// When the local-server panel becomes visible and either existing service has no port yet,
		/// ports are generated from AppDescr.DefaultServerPort, or from 0 if there is no AppDescr.
		/// </summary>
		private void LocalServerSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is StackPanel && (sender as StackPanel).Visibility == Visibility.Visible && Settings.ServerSettings != null && ((Settings.ServerSettings.DataService != null && Settings.ServerSettings.DataService.Port <= 0) || (Settings.ServerSettings.PrintService != null && Settings.ServerSettings.PrintService.Port <= 0)))
			{
				Settings.ServerSettings.GenerateFreePorts((ushort)((AppDescr == null) ? 0 : AppDescr.DefaultServerPort));
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void CheckBox_Click(object sender, RoutedEventArgs e)
		{
			OnPropertyChanged("IsCorrectData");
		}

		public bool AdvancedSettings
		{
			get
			{
				return advancedSettings;
			}
		}

		/// <summary>
		/// Opening the advanced panel is always allowed; closing it is blocked while CurrentError
		/// is non-empty, so the field with the error stays visible.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			if (!advancedSettings || string.IsNullOrEmpty(CurrentError))
			{
				advancedSettings = !AdvancedSettings;
				OnPropertyChanged("AdvancedSettings");
			}
		}

		/// <summary>
		/// The first click starts the executable next to this assembly, e.g. with arguments " /c
		/// app=shop1 port=8080". Later clicks, once it has exited, restart the same Process object
		/// with its original arguments. Errors are logged, not shown.
		/// </summary>
		private void СertButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (requirementsProcess != null && !requirementsProcess.HasExited)
				{
					return;
				}
				if (requirementsProcess == null)
				{
					string executingAssemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					executingAssemblyPath = Path.Combine(executingAssemblyPath, "Alnotor.Requirements.exe");
					requirementsProcess = Process.Start(executingAssemblyPath, " /c app=" + Settings.ServerAppInstanceId + " port=" + Settings.ServerSettings.DataService.Port.ToString());
				}
				else
				{
					requirementsProcess.Start();
				}
			}
			catch (Exception exception)
			{
				Log.Write(exception);
			}
		}

		/// <summary>
		/// Disposing releases only the process handle; a running child program is not terminated.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (requirementsProcess != null)
			{
				requirementsProcess.Dispose();
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// One entry of the mode list, pairing the mode value with its translated title and
		/// explanation.
		/// </summary>
		public class ModeView
		{
			public AppInstanceMode Mode
			{
				get;
				set;
			}

			public string Description
			{
				get;
				set;
			}

			public string Alias
			{
				get;
				set;
			}
		}
	}
}
