using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Alnotor.DataCollection.Xml;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Настройки базы: файл settings.xml в папке базы.
    /// </summary>
    public class AppInstanceSettings
    {
        public const string SETTINGS_FILE_NAME = "settings.xml";

        public AppInstanceSettings()
        {
            Mode = AppInstanceMode.Local;
            ExchangeFolders = new List<ExchangeFolderSettings>();
            Values = new List<SettingsValueNode>();
        }

        public AppInstanceMode Mode { get; set; }

        public AppInstanceServerSettings ServerSettings { get; set; }

        /// <summary>
        /// Id базы на сервере (для подключения к удалённому серверу).
        /// </summary>
        public string ServerAppInstanceId { get; set; }

        /// <summary>
        /// Имя базы на сервере (для подключения к удалённому серверу).
        /// </summary>
        public string ServerAppInstanceName { get; set; }

        /// <summary>
        /// Адрес главного сервера (для подключения к удалённому серверу).
        /// </summary>
        public string MSServerAddress { get; set; }

        public bool HasServerAuth { get; set; }

        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPassword { get; set; }

        public List<ExchangeFolderSettings> ExchangeFolders { get; set; }

        /// <summary>
        /// Пользовательские настройки базы.
        /// </summary>
        public List<SettingsValueNode> Values { get; set; }

        public bool HasServerSettings
        {
            get { return ServerSettings != null; }
        }

        /// <summary>
        /// Работа через сервер (свой или удалённый).
        /// </summary>
        public bool ServerMode
        {
            get { return Mode == AppInstanceMode.Server || RemoteServerMode; }
        }

        /// <summary>
        /// Сервер базы запускается на этом компьютере.
        /// </summary>
        public bool LocalServerMode
        {
            get { return Mode == AppInstanceMode.Server; }
        }

        public bool RemoteServerMode
        {
            get { return Mode == AppInstanceMode.RemoteServer || Mode == AppInstanceMode.RemoteClient; }
        }

        /// <summary>
        /// Обмен через папки.
        /// </summary>
        public bool FolderMode
        {
            get { return Mode == AppInstanceMode.Local || Mode == AppInstanceMode.StandAlone; }
        }

        /// <summary>
        /// Прямое подключение устройства к этому компьютеру.
        /// </summary>
        public bool DeviceMode
        {
            get { return Mode == AppInstanceMode.Direct || Mode == AppInstanceMode.Proxy; }
        }

        public SettingsValueNode GetSetting(string name)
        {
            return Values.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public string GetValue(string name)
        {
            SettingsValueNode node = GetSetting(name);
            return node == null ? null : node.Value;
        }

        public void SetValue(string name, object value)
        {
            SettingsValueNode node = GetSetting(name);
            if (node == null)
                Values.Add(new SettingsValueNode { Name = name, Value = value?.ToString() });
            else
                node.Value = value?.ToString();
        }

        /// <summary>
        /// Значение пользовательской настройки или def, если её нет.
        /// </summary>
        public object TryGetValue(string name, object def)
        {
            SettingsValueNode node = GetSetting(name);
            return node == null ? def : node.Value;
        }

        public bool Remove(string name)
        {
            return Values.RemoveAll(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public IEnumerable<SettingsValueNode> GetAllSettingsWithDefaults()
        {
            return Values;
        }

        /// <summary>
        /// Адрес сервера данных базы.
        /// </summary>
        public string GetDataServerAddress()
        {
            if (RemoteServerMode)
                return MSServerAddress;
            if (ServerSettings == null || ServerSettings.DataService == null)
                return null;
            return ServerSettings.DataService.GetAddress("localhost");
        }

        /// <summary>
        /// Клиент сервера данных базы (подключение, через которое уже выполнен вход, если оно на тот же адрес).
        /// </summary>
        public DataStorage GetDataStorage()
        {
            string url = GetDataServerAddress();
            if (!RemoteServerMode && url != null)
                url += "/ZalvaVik/DataStorage.asmx"; // веб-сервис сервера данных базы
            return DataStorage.GetInternalDataStorageInstance(url) ?? new DataStorage { Url = url };
        }

        public string GetPrintServerAddress()
        {
            if (ServerSettings == null || ServerSettings.PrintService == null)
                return null;
            return ServerSettings.PrintService.GetAddress("localhost");
        }

        public static AppInstanceSettings CreateNewForLocalDB(AppDescription descr)
        {
            AppInstanceSettings s = new AppInstanceSettings();
            s.Mode = (descr == null || descr.ServerModeSupported) ? AppInstanceMode.Server : AppInstanceMode.Direct;
            s.ServerSettings = new AppInstanceServerSettings();
            s.ServerSettings.GenerateFreePorts(descr != null && descr.DefaultServerPort > 0 ? (ushort)descr.DefaultServerPort : AppInstanceServerSettings.DEFAULT_PORT);
            return s;
        }

        public static AppInstanceSettings CreateNewForRemoteConnection()
        {
            AppInstanceSettings s = new AppInstanceSettings();
            s.Mode = AppInstanceMode.RemoteServer;
            return s;
        }

        public static AppInstanceSettings LoadSettings(string path)
        {
            if (Directory.Exists(path))
                path = Path.Combine(path, SETTINGS_FILE_NAME);
            if (!File.Exists(path))
                return null;
            return (AppInstanceSettings)new XmlSerializer().DeserializeFile(path);
        }

        /// <summary>
        /// Записывает настройки в settings.xml папки базы (createFolder: создать папку, если её нет).
        /// </summary>
        public static void SaveSettings(AppInstanceSettings settings, string folder, bool createFolder)
        {
            if (createFolder)
                Directory.CreateDirectory(folder);
            settings.SaveSettings(Path.Combine(folder, SETTINGS_FILE_NAME));
        }

        public void SaveSettings(string path)
        {
            if (Directory.Exists(path))
                path = Path.Combine(path, SETTINGS_FILE_NAME);
            new XmlSerializer().Serialize(this, path);
        }
    }

    /// <summary>
    /// Настройки серверов базы (сервер данных и сервер печати).
    /// </summary>
    public class AppInstanceServerSettings
    {
        public const ushort DEFAULT_PORT = 8700;

        public AppInstanceServerSettings()
        {
            DataService = new ServiceSettings();
            PrintService = new ServiceSettings();
        }

        public ServiceSettings DataService { get; set; }
        public ServiceSettings PrintService { get; set; }

        static HashSet<int> GetBusyPorts()
        {
            HashSet<int> busy = new HashSet<int>();
            try
            {
                foreach (IPEndPoint ep in IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners())
                    busy.Add(ep.Port);
            }
            catch (Exception)
            {
            }
            foreach (AppInstance inst in new AppsManager().GetAppInstances(false))
            {
                AppInstanceSettings s = inst.CacheSettings;
                if (s != null && s.ServerSettings != null && s.LocalServerMode)
                {
                    busy.Add(s.ServerSettings.DataService.Port);
                    busy.Add(s.ServerSettings.PrintService.Port);
                }
            }
            return busy;
        }

        /// <summary>
        /// Первый свободный порт, начиная с заданного.
        /// </summary>
        public ushort GetNextFreePort(ushort port)
        {
            HashSet<int> busy = GetBusyPorts();
            while (port < ushort.MaxValue && busy.Contains(port))
                port++;
            return port;
        }

        public void GenerateFreePorts(ushort startPort)
        {
            DataService.Port = GetNextFreePort(startPort);
            PrintService.Port = GetNextFreePort((ushort)(DataService.Port + 1));
        }

        /// <summary>
        /// Заменяет занятые порты свободными.
        /// </summary>
        public void ValidateServersPorts()
        {
            if (DataService.Port == 0 || DataService.Port != GetNextFreePort(DataService.Port))
                DataService.Port = GetNextFreePort(DataService.Port == 0 ? DEFAULT_PORT : DataService.Port);
            if (PrintService.Port == 0 || PrintService.Port == DataService.Port || PrintService.Port != GetNextFreePort(PrintService.Port))
                PrintService.Port = GetNextFreePort((ushort)(DataService.Port + 1));
        }
    }

    public class ServiceSettings
    {
        public ServiceSettings()
        {
            Enabled = true;
        }

        public bool Enabled { get; set; }
        public ushort Port { get; set; }
        public bool UseHttps { get; set; }

        public bool IsEqualTo(ServiceSettings other)
        {
            return other != null && other.Enabled == Enabled && other.Port == Port && other.UseHttps == UseHttps;
        }

        public string GetAddress(string host)
        {
            return (UseHttps ? "https://" : "http://") + host + ":" + Port;
        }
    }

    /// <summary>
    /// Папка обмена для компьютера и пользователя Windows.
    /// </summary>
    public class ExchangeFolderSettings
    {
        public string Folder { get; set; }
        public bool ForceDirectExcange { get; set; }
        public string MachineName { get; set; }
        public string WindowsUserName { get; set; }

        public string MachineNameView
        {
            get { return string.IsNullOrEmpty(MachineName) ? "*" : MachineName; }
        }

        public string WindowsUserNameView
        {
            get { return string.IsNullOrEmpty(WindowsUserName) ? "*" : WindowsUserName; }
        }
    }

    /// <summary>
    /// Пользовательская настройка базы.
    /// </summary>
    public class SettingsValueNode
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public List<string> List { get; set; }
    }
}
