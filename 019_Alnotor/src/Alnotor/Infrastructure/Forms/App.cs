/*
 * Turns the command line into a case-insensitive table of key=value parameters that the rest of
 * the program reads through typed properties, and decides on the startup action. If the first
 * argument is an existing .mstmpl file, the action is to install or update from that template. On
 * startup the application hooks assembly resolution and uses a named mutex to detect an instance
 * that is already running. With no arguments it asks that instance to show itself and then exits;
 * otherwise it sets up logging, parses the arguments and registers class-wide TextBox handlers. A
 * static helper launches files, links and executables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alnotor.Common;
using Alnotor.Infrastructure;
using Alnotor.Infrastructure.Forms;

namespace Alnotor.Infrastructure.Forms
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Holds parsed startup parameters and reads them back on demand. Each property re-reads
        /// the table, so values set later through SetParameter are seen at once. A missing key
        /// reads as an empty string, never null.
        /// </summary>
        public class ManagerStartupInfo
        {
            private const string PARAM_NAME_ACTION = "action";
            private const string PARAM_NAME_TEMPLATE_PATH = "tmplpath";
            private const string PARAM_NAME_NEWAPPMODE = "newappmode";
            private const string PARAM_INSTANCE_ID = "instanceid";
            private const string PARAM_NAME_SILENTINSTALLTEMPLATE = "SilentInstallTemplate";
            private const string NEWAPPMODE_REMOTE_SERVER = "RemoteServer";
            private const string PARAM_NAME_CONFIG_NAME = "configName";
            private const string PARAM_NAME_ONE_C_CONFIG_ID = "oneCconfigId";
            private const string PARAM_NAME_ONE_C_CONFIG_NAME = "oneCconfigName";
            private const string PARAM_NAME_ONE_C_CONFIG_VERSION = "oneCconfigVersion";
            private const string PARAM_NAME_TSD_CONNECTION_TYPE = "tsdConnectionType";
            private const string PARAM_NAME_WORKSCHEME = "workScheme";
            private const string PARAM_NAME_TSD_WORKMODE = "tsdWorkMode";
            private const string PARAM_NAME_GATE_OPTION = "internetGateOption";
			private const string PARAM_NAME_MARKING = "marking";
			private const string PARAM_NAME_OPTIONNAME = "optionName";
			private const string PARAM_NAME_PRODUCTNAME = "productName";

			private const string PARAM_NAME_ATTACH_EXISTING_FOLDER = "existingFolder";
            private const string PARAM_NAME_ATTACH_REMOTE_BASE = "remoteBase";

            private const string PARAM_NAME_AFTER_INSTALL = "afterInstall";

            /// <summary>
            /// Keys compare case-insensitively with the invariant culture, so "InstanceId=5" and
            /// "instanceid=5" fill the same entry, and a later duplicate overwrites an earlier one.
            /// </summary>
            private Dictionary<string, string> _parameters =
               new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            public ManagerStartupType StartupType
            {
                get
                {
                    // An empty or unparseable action falls back to Common. Enum.Parse also accepts
                    // numeric text, so "action=2" gives UpdateDBByTemplate.
                    string action = GetParameter(PARAM_NAME_ACTION);
                    try
                    {
                        object niew = null;
                        if (!string.IsNullOrEmpty(action))
                            niew = Enum.Parse(typeof(ManagerStartupType), action, true);

                        return (ManagerStartupType)(niew ?? ManagerStartupType.Common);
                    }
                    catch
                    {
                        return ManagerStartupType.Common;
                    }
                }
            }

            public AfterInstallAction AfterInstall
            {
                get
                {
                    // Same scheme as StartupType: no afterInstall value, or one that names no
                    // AfterInstallAction, means Run.
                    string action = GetParameter(PARAM_NAME_AFTER_INSTALL);
                    try
                    {
                        object niew = null;
                        if (!string.IsNullOrEmpty(action))
                            niew = Enum.Parse(typeof(AfterInstallAction), action, true);

                        return (AfterInstallAction)(niew ?? AfterInstallAction.Run);
                    }
                    catch
                    {
                        return AfterInstallAction.Run;
                    }
                }
            }

            public string TemplatePath
            {
                get
                {
                    return GetParameter(PARAM_NAME_TEMPLATE_PATH);
                }
            }

            public string LocalFolder
            {
                get
                {
                    return GetParameter(PARAM_NAME_ATTACH_EXISTING_FOLDER);
                }
            }

            public string RemoteBase
            {
                get
                {
                    return GetParameter(PARAM_NAME_ATTACH_REMOTE_BASE);
                }
            }

            public bool HasNewAppMode
            {
                get
                {
                    // True for any non-blank value, including RemoteServer and text that
                    // NewAppMode cannot parse.
                    return !string.IsNullOrEmpty(GetParameter(PARAM_NAME_NEWAPPMODE));
                }
            }

            public string InstanceId
            {
                get
                {
                    return GetParameter(PARAM_INSTANCE_ID);
                }
            }

            public string OneCconfigId
            {
                get
                {
                    return GetParameter(PARAM_NAME_ONE_C_CONFIG_ID);
                }
            }

            public string OneCconfigName
            {
                get
                {
                    return GetParameter(PARAM_NAME_ONE_C_CONFIG_NAME);
                }
            }

            public string ConfigName
            {
                get
                {
                    return GetParameter(PARAM_NAME_CONFIG_NAME);
                }
            }

            public string OneCconfigVersion
            {
                get
                {
                    return GetParameter(PARAM_NAME_ONE_C_CONFIG_VERSION);
                }
            }
            public string TsdConnectionType
            {
                get
                {
                    return GetParameter(PARAM_NAME_TSD_CONNECTION_TYPE);
                }
            }

            public string TsdWorkMode
            {
                get
                {
                    return GetParameter(PARAM_NAME_TSD_WORKMODE);
                }
            }

            public string InternetGateOption
            {
                get
                {
                    return GetParameter(PARAM_NAME_GATE_OPTION);
                }
            }

            public string WorkScheme
            {
                get
                {
                    return GetParameter(PARAM_NAME_WORKSCHEME);
                }
            }

            public string Marking
            {
                get
                {
                    return GetParameter(PARAM_NAME_MARKING);
                }
            }

            public string OptionName
            {
                get
                {
                    return GetParameter(PARAM_NAME_OPTIONNAME);
                }
            }

            public string ProductName
            {
                get
                {
                    return GetParameter(PARAM_NAME_PRODUCTNAME);
                }
            }

            public IDictionary<string, string> GetCustomParameters()
            {
                // Copies every key that starts with "custom_" into a new dictionary with the
                // prefix removed, so "custom_port=8080" yields port → 8080. The prefix test is
                // case-sensitive even though lookup in _parameters is not, and the result uses the
                // default case-sensitive comparer.
                Dictionary<string, string> result = new Dictionary<string, string>();
                if (_parameters != null)
                {
                    foreach (string key in _parameters.Keys)
                    {
                        if (key != null && key.StartsWith("custom_"))
                        {
                            string value = _parameters[key];
                            // The value is stored as given, without the trimming that GetParameter
                            // applies.
                            result[key.Substring("custom_".Length)] = value;
                        }
                    }
                }
                return result;
            }

            public AppInstanceMode NewAppMode
            {
                get
                {
                    string newAppMode = GetParameter(PARAM_NAME_NEWAPPMODE);
                    // A missing value and RemoteServer both map to Local. NewAppIsRemoteServer is
                    // the separate way to detect the remote case.
                    if (string.IsNullOrEmpty(newAppMode)) return AppInstanceMode.Local;
                    if (string.Compare(NEWAPPMODE_REMOTE_SERVER, newAppMode, true) == 0) return AppInstanceMode.Local;
                    try
                    {
                        // Unlike the action parse, this one is case-sensitive, so a value
                        // differing only in case throws and ends in the Local fallback.
                        object niew = Enum.Parse(typeof(AppInstanceMode), newAppMode);
                        return (AppInstanceMode)(niew ?? AppInstanceMode.Local);
                    }
                    catch
                    {
                        return AppInstanceMode.Local;
                    }
                }
            }

            public bool IsSilentInstallTemplate
            {
                get
                {
                    // Only the key's presence counts, so a bare "SilentInstallTemplate" argument
                    // with no '=' or value turns it on.
                    return _parameters.ContainsKey(PARAM_NAME_SILENTINSTALLTEMPLATE);
                }
            }

            public bool NewAppIsRemoteServer
            {
                get
                {
                    string newAppMode = GetParameter(PARAM_NAME_NEWAPPMODE);
                    if (string.IsNullOrEmpty(newAppMode)) return false;
                    if (string.Compare(NEWAPPMODE_REMOTE_SERVER, newAppMode, true) == 0) return true;
                    return false;
                }
            }

            /// <summary>
            /// Values are trimmed by default; pass trimSpaces false to keep surrounding spaces. An
            /// absent key returns an empty string.
            /// </summary>
            public string GetParameter(string paramName, bool trimSpaces = true)
            {
                string result = "";
                if (!_parameters.TryGetValue(paramName, out result)) return "";
                return trimSpaces ? result.Trim() : result;
            }

            public void SetParameter(string paramName, string paramValue)
            {
                _parameters[paramName] = paramValue;
            }


            /// <summary>
            /// Rebuilds the parameter table from scratch on each call. The template argument must
            /// be an existing file with a .mstmpl extension in any letter case, and it is expected
            /// only in first position.
            /// </summary>
            public void InitByArguments(string[] args)
            {
                _parameters.Clear();
                if (args == null)
                    return;
                if (args.Length == 0)
                    return;
                string templatePath = args[0];
                int startIndex = 0;
                if (File.Exists(templatePath) && string.Equals(Path.GetExtension(templatePath), ".mstmpl", StringComparison.OrdinalIgnoreCase))
                {
                    // The template path is not a key=value pair, so it is skipped instead of being
                    // stored as a key with an empty value.
                    startIndex = 1;
                }
                for (int i = startIndex; i < args.Length; i++)
                {
                    _processCommandLineArg(args[i]);
                }
                // This runs after all pairs are parsed, so it can see instanceid and overrides any
                // action= given on the command line. Example: args "a.mstmpl instanceid=7" give
                // action UpdateDBByTemplate and tmplpath a.mstmpl. An empty "instanceid=" still
                // counts as present.
                if (File.Exists(templatePath) && string.Equals(Path.GetExtension(templatePath), ".mstmpl", StringComparison.OrdinalIgnoreCase))
                {
                    if (_parameters.ContainsKey(PARAM_INSTANCE_ID))
                    {
                        // обновить БД, если есть ID приложения
                        SetParameter(PARAM_NAME_ACTION, ManagerStartupType.UpdateDBByTemplate.ToString());
                    }
                    else
                    {
                        // создать новое, если нет ID приложения
                        SetParameter(PARAM_NAME_ACTION, ManagerStartupType.NewAppByTemplate.ToString());
                    }

                    SetParameter(PARAM_NAME_TEMPLATE_PATH, templatePath);
                }
            }


            private void _processCommandLineArg(string arg)
            {
                // Only the first '=' separates key from value. "a=b=c" splits into three parts,
                // and the join from index 1 rebuilds the value as "b=c". A bare "flag" gets an
                // empty value.
                string[] strParts = arg.Split(new char[] { '=' }, StringSplitOptions.None);

                if (strParts == null || strParts.Length < 1)
                    return;
                string value = "";
                if (strParts.Length > 2)
                    value = string.Join("=", strParts, 1, strParts.Length - 1);
                else if (strParts.Length == 2)
                    value = strParts[1];
                // Only the key is trimmed here; the value keeps its spaces until GetParameter
                // trims it.
                SetParameter(strParts[0].Trim(), value);
            }

        }

        public enum ManagerStartupType
        {
            Common,
            NewAppByTemplate,
            UpdateDBByTemplate,
            AttachExistingFolder,
            /// <summary>
            /// An alias that shares AttachExistingFolder's value, so parsing either name gives the
            /// same member.
            /// </summary>
            AttachBase = AttachExistingFolder,
            DetachBase
        }

        public enum AfterInstallAction
        {
            Run,
            Exit
        }

        /// <summary>
        /// One shared instance for the whole process. OnStartup fills it, and other code reads it
        /// through StartupInfo.
        /// </summary>
        private static ManagerStartupInfo _startupInfo = new ManagerStartupInfo();
        public static ManagerStartupInfo StartupInfo => _startupInfo;
        public App()
            : base()
        {
        }

        /// <summary>
        /// Set once in OnStartup. It is true when another process already held the named mutex.
        /// </summary>
        public static bool AlreadyExistsAppForm { get; private set; }

        /// <summary>
        /// Kept in a static field so the mutex this process creates stays referenced while the
        /// process runs and other instances can detect it.
        /// </summary>
        private static Mutex mutex = null;
        internal static void SHowExistAppForm()
        {
            // Broadcasts the registered WM_SHOWME message to all top-level windows. Only windows
            // that listen for that registered id react; PostMessage returns without waiting.
            NativeMethods.PostMessage(
                (IntPtr)NativeMethods.HWND_BROADCAST,
                NativeMethods.WM_SHOWME,
                IntPtr.Zero,
                IntPtr.Zero);
        }
        private bool CheckExistAppForm()
        {
            bool Result = false;
            // see if there is another copy running.
            try
            {
                bool createdNew;
                // With initiallyOwned true, createdNew is false when another process already
                // created a mutex of this name. In that case the running instance is signalled to
                // come forward.
                mutex = new Mutex(true, "{6823BC38-1D0A-4819-B722-B5407EC312AC}", out createdNew);
                if (!createdNew)
                {
                    SHowExistAppForm();
                    Result = true;
                }
            }
            catch
            {
            }

            // Any exception from creating the mutex is swallowed, so this instance is treated as
            // the first one.
            return Result;
        }
        protected override void OnStartup(StartupEventArgs e)
        {
            // обязательно первой строчкой!!!
            var _trickyLoadingLRAssembly = LR.Loaded;




            // Resolvers are hooked before anything else loads, so assemblies from the program
            // folder or the Connectivity folder can be found during the rest of startup.
            AssemblyCommonPathResolver.Register();
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
            AlreadyExistsAppForm = CheckExistAppForm();
            // Only a plain launch with no arguments yields to an existing instance. A launch with
            // arguments, such as opening a template, runs even when another copy is open.
            if (e.Args == null || e.Args.Count() == 0)
            {
                if (AlreadyExistsAppForm)
                {
                    App.Current.Shutdown(0);
                    return;
                }

            }
            Log.Initialize(FolderInfo.GetLogFilePath(FolderInfo.LevelType.Local, FolderInfo.LogFunction.Common), logDebug: false, logLevel: "All", showLogFormAtStart: false);
            // Arguments are parsed after logging is initialized, and before base.OnStartup raises
            // the Startup event, so startup handlers can already read StartupInfo.
            _startupInfo.InitByArguments(e.Args);

            base.OnStartup(e);

            //KeyDown - используется для определения нажатия ENTER. 
            //По умолчанию ENTER вызывает нажатие кнопки по умолчанию (раньше никогда с этим не сталкивался)
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.KeyDownEvent, new RoutedEventHandler(TextBox_KeyDown));
            //Выделение всей строки при переходе на TextBox
            //Однако, кору пользователь вручную переходит на TextBox и выделяет часть текста, свойтво SelectAll затирается
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));

            // The rest only inspects the first argument or the whole line as a file path. It ends
            // without further action whether or not the file matches.
            if (e.Args.Length == 0)
            {
                return;
            }

            string filePath = "";
            if (File.Exists(e.Args[0]))
            {
                filePath = e.Args[0];
            }
            else
            {
                // Joining with spaces rebuilds a path that the shell split into several arguments
                // because it was passed unquoted.
                filePath = string.Join(" ", e.Args);
            }

            if (!File.Exists(filePath))
            {
                return;
            }
            string ext = Path.GetExtension(filePath);
            // проверка на входящее расширение
            if (ext != ".mstmpl")
            {
                return;
            }

        }

        #region OnStart
        /// <summary>
        /// Runs for every TextBox in the application, because it is registered as a class handler.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        /// <summary>
        /// Makes Enter act like Tab in single-line text boxes, instead of triggering the window's
        /// default button.
        /// </summary>
        private void TextBox_KeyDown(object sender, RoutedEventArgs e)
        {
            if (!(e is KeyEventArgs))
                return;

            var kargs = e as KeyEventArgs;

            // Both sides test Key.Return, which is the same key as Enter in WPF.
            if (kargs.Key == System.Windows.Input.Key.Return || kargs.Key == System.Windows.Input.Key.Return)
            {
                //Если нажат ENTER и находимся в TextBox
                // фокус на след. TextBox

                var sel = e.OriginalSource as UIElement;

                var txtBox = sel as TextBox;
                if (txtBox == null)
                {
                    return;
                }

                // исключить DataGrid из этого обработка
                if (sel as System.Windows.Controls.DataGrid != null) return;
                // Edit boxes hosted inside a DataGrid keep the grid's own Enter handling, which
                // moves between rows.
                if ((sel as FrameworkElement) != null && (sel as FrameworkElement).FindParent<System.Windows.Controls.DataGrid>() != null) return;

                //Внутренние условия работы
                //1) TextBox является многострочным (Возможен переход на следующую линию при нажатии Enter, поэтому не переходим на другой TextBox)
                if (txtBox.AcceptsReturn)
                    return;
                // A wrapping box with a visible vertical scrollbar is treated as multi-line, so
                // Enter is left to it.
                if (txtBox.VerticalScrollBarVisibility == ScrollBarVisibility.Visible && txtBox.TextWrapping == TextWrapping.Wrap)
                    return;

                (sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
        #endregion

        #region OpenPage

        /// <summary>
        /// Starts an executable, or opens a file, folder or link, and returns the process, or null
        /// if starting it throws. The caller is blocked for one second while the code checks
        /// whether the process exited early.
        /// </summary>
        public static System.Diagnostics.Process OpenPage(string url, string args = "")
        {
            try
            {
                System.Diagnostics.ProcessStartInfo processCmd = null;

                //если указывается конкретный exe то запрусать exe напрямую, 
                //иначе через explorer.exe, ибо бывают приколы
                if (url.EndsWith("exe"))
                {
                    // The match on the "exe" suffix is case-sensitive and does not check for a
                    // dot. Only this branch passes args on.
                    processCmd = new System.Diagnostics.ProcessStartInfo(url, args);
                }
                else
                {
                    // Non-http targets are quoted so that a path with spaces reaches explorer.exe
                    // as a single argument; args are ignored in this branch.
                    if (!url.StartsWith("http")) url = "\"" + url + "\"";
                    processCmd = new System.Diagnostics.ProcessStartInfo("explorer.exe", url);
                }
                var prc = System.Diagnostics.Process.Start(processCmd);
                // The one-second wait lets a process that fails at once be logged with its exit
                // code.
                System.Threading.Thread.Sleep(1000);
                if (prc.HasExited)
                {
                    Log.Write(string.Format(MultiLang.TR.Translate(@"_Installwizard", "Installwizard exited with {0}"), prc.ExitCode));
                }

                return prc;

            }
            catch (Exception ex)
            {
                // Any failure, including a bad path, is logged and reported as null instead of
                // being thrown.
                Log.Write(ex.ToString());
                return null;
            }



        }
        #endregion

        /// <summary>
        /// Any exception from resolving becomes null, which tells the runtime this handler could
        /// not supply the assembly.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                return ResolveAssembly(new System.Reflection.AssemblyName(args.Name));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Looks for AssemblyName.Name plus ".dll" first beside this program's own assembly, then
        /// in the Connectivity folder under the platform install directory. Returns null when
        /// neither file exists. The version and public key of the request are not checked.
        /// </summary>
        private static System.Reflection.Assembly ResolveAssembly(System.Reflection.AssemblyName assemblyName)
        {
            // find dll in main folder first, then in the connectivity folder
            var fullPath = new Uri(typeof(App).Assembly.CodeBase);
            // CodeBase is a file URI, so it is converted to a local path before the directory is
            // taken.
            string folder = Path.GetDirectoryName(fullPath.LocalPath);

			// From here on, folder holds the full candidate DLL path, not a directory.
			folder = Path.Combine(folder, assemblyName.Name + ".dll");
            Assembly assembly = null;
            if (File.Exists(folder))
            {
                // LoadFile loads from this exact path, bypassing normal probing.
                assembly = Assembly.LoadFile(folder);
            }
            else
            {
                try
                {
                    string connectivityFolder = Path.Combine(FolderInfo.GetPlatformInstallDir(), "Connectivity");

                    string connectivityDllPath = Path.Combine(connectivityFolder, assemblyName.Name + ".dll");
                    if (File.Exists(connectivityDllPath))
                    {
                        assembly = Assembly.LoadFile(connectivityDllPath);
                    }
                }
                catch (FileNotFoundException)
                {
                    throw new Exception(string.Format(MultiLang.TR.Translate(@"AVPGRg-15", "File '{0}' in folder '{1}' not found.  Check driver installation components – you may need to reinstall it."),
                        Path.GetFileName(folder),
                        Path.Combine(FolderInfo.GetPlatformInstallDir(), "Connectivity")));
                }
            }

            return assembly;
        }

        internal class NativeMethods
        {
            [DllImport("user32")]
            public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

            [DllImport("user32")]
            public static extern int RegisterWindowMessage(string message);

            public const int HWND_BROADCAST = 0xffff;
            /// <summary>
            /// Registering the same string returns the same message id in every process. That is
            /// how a running instance can recognize the broadcast from SHowExistAppForm.
            /// </summary>
            public static readonly int WM_SHOWME = RegisterWindowMessage("WM_SHOWME");
        }

		
	}
}
