using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Настройки главного сервера: файл MainServerSettings.json в папке платформы.
    /// Undo возвращает значения, прочитанные последним Load (или записанные последним Save).
    /// </summary>
    public class MainServerSettings
    {
        const int DEFAULT_HTTP_PORT = 8080;
        const int DEFAULT_HTTPS_PORT = 8443;

        static MainServerSettings _current;
        string _saved;

        public MainServerSettings()
        {
            SetDefaults();
        }

        void SetDefaults()
        {
            HostName = "localhost";
            HttpPort = DEFAULT_HTTP_PORT;
            HttpsPort = DEFAULT_HTTPS_PORT;
            IsHttps = false;
            ExternalAddress = "";
            HideDBList = false;
            ConnectionWatchDogTimeout = 60;
            ProcessModelAutoConfig = true;
            IsCustomProcessModelSettings = false;
            ResetProcessModelToRecomendationSettings();
        }

        public static MainServerSettings Current
        {
            get
            {
                if (_current == null)
                    _current = LoadFrom(AppsManager.GetServerSettingsPath());
                return _current;
            }
        }

        public string HostName { get; set; }
        public int HttpPort { get; set; }
        public int HttpsPort { get; set; }
        public bool IsHttps { get; set; }
        public string ExternalAddress { get; set; }
        public bool HideDBList { get; set; }
        public int ConnectionWatchDogTimeout { get; set; }

        public bool ProcessModelAutoConfig { get; set; }
        public bool IsCustomProcessModelSettings { get; set; }
        public int MaxWorkerThreads { get; set; }
        public int MaxIOThreads { get; set; }
        public int MinFreeThreads { get; set; }
        public int MinLocalRequestFreeThreads { get; set; }

        /// <summary>
        /// Порт, на котором работает главный сервер.
        /// </summary>
        [JsonIgnore]
        public int Port
        {
            get { return IsHttps ? HttpsPort : HttpPort; }
        }

        [JsonIgnore]
        public string ServiceURL
        {
            get { return (IsHttps ? "https" : "http") + "://" + HostName + ":" + Port + "/"; }
        }

        /// <summary>
        /// 0 - автонастройка модели процессов, 1 - свои значения.
        /// </summary>
        [JsonIgnore]
        public int ProcessModelAutoconfigIndex
        {
            get { return ProcessModelAutoConfig ? 0 : 1; }
            set { ProcessModelAutoConfig = value == 0; }
        }

        public void ResetProcessModelToRecomendationSettings()
        {
            MaxWorkerThreads = 100;
            MaxIOThreads = 100;
            MinFreeThreads = 88 * System.Environment.ProcessorCount;
            MinLocalRequestFreeThreads = 76 * System.Environment.ProcessorCount;
        }

        public static MainServerSettings LoadFrom(string path)
        {
            MainServerSettings s = new MainServerSettings();
            if (File.Exists(path))
            {
                s._saved = File.ReadAllText(path);
                JsonConvert.PopulateObject(s._saved, s);
            }
            else
            {
                s._saved = JsonConvert.SerializeObject(s, Formatting.Indented);
            }
            return s;
        }

        public void Load()
        {
            _saved = File.Exists(AppsManager.GetServerSettingsPath()) ? File.ReadAllText(AppsManager.GetServerSettingsPath()) : null;
            Undo();
        }

        public void Save()
        {
            _saved = JsonConvert.SerializeObject(this, Formatting.Indented);
            File.WriteAllText(AppsManager.GetServerSettingsPath(), _saved);
        }

        public void Undo()
        {
            SetDefaults();
            if (!string.IsNullOrEmpty(_saved))
                JsonConvert.PopulateObject(_saved, this);
        }

        /// <summary>
        /// Удаляет файл настроек: главный сервер возвращается к значениям по умолчанию.
        /// </summary>
        public static void ResetMainServerSettings()
        {
            string path = AppsManager.GetServerSettingsPath();
            if (File.Exists(path))
                File.Delete(path);
            _current = null;
        }

        /// <summary>
        /// IPv4-адреса узла.
        /// </summary>
        public static List<string> HostIpByName(string host)
        {
            List<string> result = new List<string>();
            try
            {
                foreach (IPAddress ip in Dns.GetHostAddresses(host))
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                        result.Add(ip.ToString());
                }
            }
            catch (SocketException)
            {
            }
            return result;
        }
    }
}
