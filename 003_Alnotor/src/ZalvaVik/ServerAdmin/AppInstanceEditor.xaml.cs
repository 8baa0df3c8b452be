/*
 * Hosts the WPF editor for the application instance currently selected in the main window, along
 * with helpers that display enum values. Most button handlers forward directly to the main window.
 * The control itself tracks pending password edits, checks the debugger, data and print ports
 * before applying settings, and opens the newest log files. The markup extension and the two
 * converters show enum values as the text of their Description attributes, or as booleans for
 * radio buttons.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using Alnotor.Infrastructure;
using Alnotor.DataCollection;
using System.IO;
using System.Windows.Threading;
using Alnotor.ZalvaVik.ServerAdmin.ServerTree;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using System.Reflection;
using Alnotor.Infrastructure.CertManager;

namespace Alnotor.ZalvaVik.ServerAdmin
{
	/// <summary>
	/// Interaction logic for AppInstanceEditor.xaml
	/// </summary>
	public partial class AppInstanceEditor : UserControl
	{
		/// <summary>
		/// Every handler reaches the selected instance through this window reference, so it has to
		/// be set by the constructor before any event fires.
		/// </summary>
		public MainWindow _mainWnd;
		/// <summary>
		/// Becomes true when the user edits the password box and false once the value is committed,
		/// so that leaving the box without editing does not overwrite the stored impersonation
		/// password.
		/// </summary>
		private bool _pwdDataServiceWasChanged = false;
		private bool _pwdPrintServiceWasChanged = false;

		public AppInstanceEditor(MainWindow wnd)
		{
			_mainWnd = wnd;
			InitializeComponent();

		}
		public MainWindow MainWnd
		{
			get { return _mainWnd; }
		}

		/// <summary>
		/// Forwards binding SourceUpdated notifications from child controls to the main window.
		/// </summary>
		void OnChildServerSourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs args)
		{
			MainWnd.OnChildServerSourceUpdated(sender, args);
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			Hyperlink hyperlink = sender as Hyperlink;
			if (hyperlink == null)
				return;
			Utils.OpenPage(hyperlink.NavigateUri.ToString(), "");
		}
		/// <summary>
		/// Marks the input as handled, which rejects it, whenever the typed text contains a
		/// non-digit: "7" passes, while "a" or "-" is dropped. If the regex throws, the catch also
		/// rejects the input.
		/// </summary>
		private void TextBoxPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			try
			{
				Regex _Regex = new Regex("[^0-9]+");
				e.Handled = _Regex.IsMatch(e.Text);
			}
			catch
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// On Enter, pushes the text box value into its bound source immediately instead of waiting
		/// for the binding's usual trigger. Boxes without a binding are ignored.
		/// </summary>
		private void TextBox_KeyEnterUpdate(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
				return;
			TextBox tBox = (TextBox)sender;
			DependencyProperty prop = TextBox.TextProperty;

			BindingExpression binding = BindingOperations.GetBindingExpression(tBox, prop);
			if (binding != null)
			{
				binding.UpdateSource();
			}
		}
		/// <summary>
		/// Resets the pending-change flag, so the next focus loss or Enter does not commit a value
		/// the user has not edited.
		/// </summary>
		public void InitDataServicePassword(string password)
		{
			_pwdDataServiceWasChanged = false;
		}

		/// <summary>
		/// Commits the data service password to the selected node only if it was edited. It then
		/// sets SelectedAppSettingsChanged so apply and undo see a pending change, and clears the
		/// flag so a second focus loss does nothing.
		/// </summary>
		private void PasswordBoxDataServiceUserPass_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!_pwdDataServiceWasChanged)
				return;
			MainWnd.SelectedAppTreeNode.DataConfig.ImpersonatePassword = (sender as PasswordBox).Password;
			MainWnd.SelectedAppSettingsChanged = true;
			_pwdDataServiceWasChanged = false;
		}

		private void PasswordBoxDataServiceUserPass_PasswordChanged(object sender, RoutedEventArgs e)
		{
			_pwdDataServiceWasChanged = true;
		}

		public void InitPrintServicePassword(string password)
		{
			PasswordBoxPrintServiceUserPass.Password = password;
			// Clearing the flag after assigning the password matters: the assignment raises
			// PasswordChanged and sets the flag, and without the reset the loaded value would be
			// treated as a user edit.
			_pwdPrintServiceWasChanged = false;
		}

		/// <summary>
		/// Enter commits an edited password the same way focus loss does.
		/// </summary>
		private void PasswordBoxDataServiceUserPass_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
				return;
			if (!_pwdDataServiceWasChanged)
				return;
			MainWnd.SelectedAppTreeNode.DataConfig.ImpersonatePassword = (sender as PasswordBox).Password;
			MainWnd.SelectedAppSettingsChanged = true;
			_pwdDataServiceWasChanged = false;
		}

		private void PasswordBoxPrintServiceUserPass_LostFocus(object sender, RoutedEventArgs e)
		{
			if (!_pwdPrintServiceWasChanged)
				return;
			MainWnd.SelectedAppTreeNode.PrintConfig.ImpersonatePassword = (sender as PasswordBox).Password;
			MainWnd.SelectedAppSettingsChanged = true;
			_pwdPrintServiceWasChanged = false;
		}

		private void PasswordBoxPrintServiceUserPass_PasswordChanged(object sender, RoutedEventArgs e)
		{
			_pwdPrintServiceWasChanged = true;
		}

		private void PasswordBoxPrintServiceUserPass_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
				return;
			if (!_pwdPrintServiceWasChanged)
				return;
			MainWnd.SelectedAppTreeNode.PrintConfig.ImpersonatePassword = (sender as PasswordBox).Password;
			MainWnd.SelectedAppSettingsChanged = true;
			_pwdPrintServiceWasChanged = false;
		}

		/// <summary>
		/// Passes when this instance has its debugger disabled. Otherwise every other instance is
		/// scanned, and the first one with its debugger enabled on the same port causes an error
		/// message and false. For example, if this instance uses 5000 and another enabled instance
		/// uses 5000, the check fails; another instance on 5000 with its debugger off does not
		/// conflict.
		/// </summary>
		private bool CheckDebugingPort()
		{
			var appInst = MainWnd.SelectedAppTreeNode;
			var dataConfig = appInst.DataConfig.Config;
			if (dataConfig.EnableServerDebuger)
			{
				var debugPort = dataConfig.ServerDebuggerPort;
				var thisInstanceId = appInst.Instance.Id;
				foreach (var app in MainWnd.GetServerAppTreeNodes())
				{
					if (app.Instance.Id == thisInstanceId)
						continue;
					var otherDataConfig = app.DataConfig.Config;
					if (otherDataConfig.EnableServerDebuger && otherDataConfig.ServerDebuggerPort == debugPort)
					{
						MessageBox.Show(LR.Get(String.Format(MultiLang.TR.Translate("Ammwdg-189", "The debugger port '{0}' is already occupied by the base '{1}'"), debugPort, app.Instance.Name)), MultiLang.TR.Translate("ARw5Jg-3", "Error!"), MessageBoxButton.OK, MessageBoxImage.Error);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Checks run in order: debugger port, then data port, then print port. The main window
		/// applies the settings only when all of them pass. When a port is busy, the edited port is
		/// reset to the saved ServerSettings value. Without ServerSettings, the port checks are
		/// skipped.
		/// </summary>
		private void ButtonApplyAppSettings_Click(object sender, RoutedEventArgs e)
		{
			if (!CheckDebugingPort())
				return;
			if (MainWnd.SelectedAppTreeNode.ServerSettings != null)
			{
				if (ValidatePort(MainWnd.SelectedAppTreeNode.ServerSettings.DataService.Port, MainWnd.SelectedAppTreeNode.DataServerPort))
				{
					if (ValidatePort(MainWnd.SelectedAppTreeNode.ServerSettings.PrintService.Port, MainWnd.SelectedAppTreeNode.PrintServerPort))
					{
						MainWnd.ButtonApplyAppSettings_Click(sender, e);
						return;
					}
					else
					{
						MessageBox.Show(MultiLang.TR.Translate("ARw5JQ-2", "Print server port busy!"), MultiLang.TR.Translate("ARw5Jg-3", "Error!"), MessageBoxButton.OK, MessageBoxImage.Error);
						MainWnd.SelectedAppTreeNode.PrintServerPort = MainWnd.SelectedAppTreeNode.ServerSettings.PrintService.Port;
					}
				}
				else
				{
					MessageBox.Show(MultiLang.TR.Translate("ARw5Jw-4", "Database port busy!"), MultiLang.TR.Translate("ARw5Jg-3", "Error!"), MessageBoxButton.OK, MessageBoxImage.Error);
					MainWnd.SelectedAppTreeNode.DataServerPort = MainWnd.SelectedAppTreeNode.ServerSettings.DataService.Port;
				}
			}
			else
			{                
				MainWnd.ButtonApplyAppSettings_Click(sender, e);
			}
		}

		/// <summary>
		/// An unchanged port passes without a lookup. A changed port passes only if
		/// GetNextFreePort, starting from it, returns that same port. For example, old 8080, new
		/// 8081, next free 8082 means busy, so false. In an unchecked context a value above 65535
		/// wraps when cast, for example 70000 becomes 4464, so it can never equal the result and
		/// fails.
		/// </summary>
		private bool ValidatePort(int oldPort, int curPort) 
		{
			if (oldPort != curPort)
			{
				ushort freePort = MainWnd.SelectedAppTreeNode.ServerSettings.GetNextFreePort((UInt16)curPort);
				if (curPort != freePort)
					return false;
			}
			return true;
		}

		private void ButtonMoveDataServiceToInstanceFolder_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonMoveDataServiceToInstanceFolder_Click(sender, e);
		}

		private void ButtonUnbindDataServiceDBFolder_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonUnbindDataServiceDBFolder_Click(sender, e);
		}

		private void ButtonMovePrintServiceToInstanceFolder_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonMovePrintServiceToInstanceFolder_Click(sender, e);
		}

		private void ButtonUnbindPrintServiceDBFolder_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonUnbindPrintServiceDBFolder_Click(sender, e);
		}

		/// <summary>
		/// Opens the selected instance's backup folder.
		/// </summary>
		private void Backups_Open(object sender, RoutedEventArgs e)
		{
			Utils.OpenPage(MainWnd.SelectedAppTreeNode.Instance.Folders.BackupPath, "");
		}

		public void ButtonStartDataService_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonStartDataService_Click(sender, e);
		}

		public void ButtonStopDataService_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonStopDataService_Click(sender, e);
		}

		public void ButtonStartPrintService_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonStartPrintService_Click(sender, e);
		}

		public void ButtonStopPrintService_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonStopPrintService_Click(sender, e);
		}

		/// <summary>
		/// Edits the instance's logger debug settings in a modal dialog owned by the main window.
		/// They are written back and flagged as changed only when the dialog returns true.
		/// </summary>
		public void LogSettings_Click(object sender, RoutedEventArgs e)
		{
			LogSettingsView settingsView = new LogSettingsView(MainWnd);
			settingsView.Settings = MainWnd.SelectedAppTreeNode.DataConfig.Config.LoggerDebugSettings;
			settingsView.Owner = MainWnd;
			if (settingsView.ShowDialog() == true)
			{
				MainWnd.SelectedAppTreeNode.DataConfig.Config.LoggerDebugSettings = settingsView.Settings;
				MainWnd.SelectedAppSettingsChanged = true;
			}           
		}
		private void ButtonUndoAppSettings_Click(object sender, RoutedEventArgs e)
		{
			MainWnd.ButtonUndoAppSettings_Click(sender, e);
		}

		/// <summary>
		/// Opens the dataserver*.log file in the main log folder with the latest UTC write time.
		/// With the strict comparison, the first file found wins a tie. Nothing opens if there is
		/// no match, and any exception, such as a missing folder, is swallowed.
		/// </summary>
		private void OpenLog_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (MainWnd.SelectedAppTreeNode == null|| MainWnd.SelectedAppTreeNode.Instance == null)
					return;
				string[] logsElements = Directory.GetFiles(MainWnd.SelectedAppTreeNode.Instance.Folders.MainLogFolder, "dataserver*.log");
				string openLogFilename = "";
				DateTime lastWriteTmp = DateTime.MinValue;
				foreach (string path in logsElements)
				{
					FileInfo fileInfo = new FileInfo(path);
					DateTime lastWriteTimeUtc = fileInfo.LastWriteTimeUtc;
					if (lastWriteTimeUtc > lastWriteTmp)
					{
						openLogFilename = path;
						lastWriteTmp = lastWriteTimeUtc;
					}                    
				}
				if (!String.IsNullOrEmpty(openLogFilename))
				{
					App.OpenPage("notepad.exe", openLogFilename);
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Same selection as OpenLog_Click, applied to printer_errors*.log files.
		/// </summary>
		private void OpenPrintLog_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (MainWnd.SelectedAppTreeNode == null || MainWnd.SelectedAppTreeNode.Instance== null)
					return;
				string[] logsElements = Directory.GetFiles(MainWnd.SelectedAppTreeNode.Instance.Folders.MainLogFolder, "printer_errors*.log");
				string openLogFilename = "";
				DateTime lastWriteTmp = DateTime.MinValue;
				foreach (string path in logsElements)
				{
					FileInfo fileInfo = new FileInfo(path);
					DateTime lastWriteTimeUtc = fileInfo.LastWriteTimeUtc;
					if (lastWriteTimeUtc > lastWriteTmp)
					{
						openLogFilename = path;
						lastWriteTmp = lastWriteTimeUtc;
					}
				}
				if (!String.IsNullOrEmpty(openLogFilename))
				{
					App.OpenPage("notepad.exe", openLogFilename);
				}
			}
			catch (Exception)
			{
				
			}
		}
	}

	/// <summary>
	/// Builds a list of the Description texts found on the public members of the given type, in
	/// GetMembers order. Members without the attribute are skipped, so the list can be shorter than
	/// the number of enum values.
	/// </summary>
	public class EnumToItemsSource : MarkupExtension
	{
		private readonly Type _type;

		public EnumToItemsSource(Type type)
		{
			_type = type;
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _type
				.GetMembers()
				.SelectMany(member =>
						member.GetCustomAttributes(typeof(DescriptionAttribute), true)
						.Cast<DescriptionAttribute>())
				.Select(x => x.Description)
				.ToList();
		}
	}

	public class EnumConverter : IValueConverter
	{
		/// <summary>
		/// Finds the member whose name equals value.ToString() and returns its first Description. A
		/// combined or undefined value, such as "3" or "A, B", matches no member and gives null, as
		/// does a member without the attribute.
		/// </summary>
		public static object GetDescription(object value)
		{
			var member = value.GetType().GetMembers().FirstOrDefault(m => m.Name == value.ToString());
			if (member == null)
				return null;
			return member
				.GetCustomAttributes(typeof(DescriptionAttribute), true)
				.Cast<DescriptionAttribute>()
				.Select(x => x.Description)
				.FirstOrDefault();
		}

		/// <summary>
		/// A null value gives an empty string. The enum type comes from the parameter, or from the
		/// value itself when the parameter is null. The value's description is returned when it
		/// matches a defined value, and an empty string otherwise.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return "";
			}
			foreach (var val in Enum.GetValues(parameter == null && value != null ? value.GetType() : parameter as Type))
			{
				if (value.Equals(val))
				{
					return GetDescription(val);
				}
			}
			return "";
		}
		/// <summary>
		/// Maps displayed description text back to the value of the enum type passed as the
		/// parameter. A null value or text with no match gives null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}

			foreach (var val in Enum.GetValues(parameter as Type))
			{
				if (value.ToString() == GetDescription(val).ToString())
				{
					return val;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Used for radio buttons: the parameter names an enum member, and the result is true when the
	/// bound value equals it. For example, value Fast with parameter "Fast" gives true, and with
	/// "Slow" gives false. A non-string parameter or an undefined value gives UnsetValue.
	/// </summary>
	public class EnumBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string parameterString = parameter as string;
			if (parameterString == null)
				return DependencyProperty.UnsetValue;

			if (Enum.IsDefined(value.GetType(), value) == false)
				return DependencyProperty.UnsetValue;

			object parameterValue = Enum.Parse(value.GetType(), parameterString);

			return parameterValue.Equals(value);
		}
		/// <summary>
		/// Returns the member named by the parameter, parsed as the binding's target type. The
		/// incoming value is not examined.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string parameterString = parameter as string;
			if (parameterString == null)
				return DependencyProperty.UnsetValue;

			return Enum.Parse(targetType, parameterString);
		}
	}
}
