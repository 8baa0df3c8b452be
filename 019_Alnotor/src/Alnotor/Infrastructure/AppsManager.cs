using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alnotor.DataCollection.Xml;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Список баз платформы: файл AppInstances.xml в папке платформы (FolderInfo.GetPlatformDir).
    /// </summary>
    public class AppsManager
    {
        public const string APP_INSTANCES_FILE_NAME = "AppInstances.xml";
        public const string SERVER_SETTINGS_FILE_NAME = "MainServerSettings.json";
        public const string TEMPLATES_FOLDER_NAME = "Templates";

        static readonly object _sync = new object();
        AppInstanceCollection _instances;

        public string GetAppInstancesListPath()
        {
            return Path.Combine(FolderInfo.GetPlatformDir(), APP_INSTANCES_FILE_NAME);
        }

        public string GetTemplatesPath()
        {
            return Path.Combine(FolderInfo.GetPlatformDir(), TEMPLATES_FOLDER_NAME);
        }

        public static string GetServerSettingsPath()
        {
            return Path.Combine(FolderInfo.GetPlatformDir(), SERVER_SETTINGS_FILE_NAME);
        }

        public static bool HasMainServerSettingsFile
        {
            get { return File.Exists(GetServerSettingsPath()); }
        }

        public MainServerSettings LoadMainServerSettings()
        {
            return MainServerSettings.LoadFrom(GetServerSettingsPath());
        }

        /// <summary>
        /// Базы платформы. refresh: перечитать список из файла.
        /// </summary>
        public AppInstanceCollection GetAppInstances(bool refresh = false)
        {
            lock (_sync)
            {
                if (_instances == null || refresh)
                {
                    string path = GetAppInstancesListPath();
                    AppInstanceCollection list = null;
                    if (File.Exists(path))
                        list = new XmlSerializer().DeserializeFile(path) as AppInstanceCollection;
                    _instances = list ?? new AppInstanceCollection();
                }
                return _instances;
            }
        }

        public AppInstance FindById(string id)
        {
            return GetAppInstances(true).FindById(id);
        }

        public void SaveAppInstances()
        {
            lock (_sync)
            {
                SaveObjectToFile(GetAppInstances(false), GetAppInstancesListPath());
            }
        }

        public void AddInstance(AppInstance instance)
        {
            lock (_sync)
            {
                AppInstanceCollection list = GetAppInstances(true);
                if (list.FindById(instance.Id) != null)
                    throw new InvalidOperationException("Database " + instance.Id + " is already in the list.");
                list.Add(instance);
                SaveAppInstances();
            }
        }

        /// <summary>
        /// Убирает базу из списка (папка базы остаётся).
        /// </summary>
        public Task RemoveInstanceAsync(AppInstance instance)
        {
            return Task.Run(() =>
            {
                lock (_sync)
                {
                    AppInstanceCollection list = GetAppInstances(true);
                    list.RemoveAll(i => string.Equals(i.Id, instance.Id, StringComparison.OrdinalIgnoreCase));
                    SaveAppInstances();
                }
            });
        }

        public string GenerateUniqueAppInstanceName(string baseName)
        {
            AppInstanceCollection list = GetAppInstances(true);
            string name = baseName;
            for (int i = 2; list.FindByName(name).Count > 0; i++)
                name = baseName + " (" + i + ")";
            return name;
        }

        /// <summary>
        /// Типовые конфигурации (*.mstmpl) из папки шаблонов платформы. Нечитаемые пропускаются.
        /// </summary>
        public List<AppDescriptionTemplateReference> GetAppTemplateList()
        {
            List<AppDescriptionTemplateReference> list = new List<AppDescriptionTemplateReference>();
            string dir = GetTemplatesPath();
            if (!Directory.Exists(dir))
                return list;
            foreach (string file in Directory.GetFiles(dir, "*" + AppDescriptionTemplateReference.TEMPLATE_EXTENSION))
            {
                try
                {
                    list.Add(new AppDescriptionTemplateReference(file));
                }
                catch (Exception ex)
                {
                    Log.Write("GetAppTemplateList: " + file, ex);
                }
            }
            return list;
        }

        public const string MANAGER_SERVICE_PATH = "/ManagerService.asmx";
        const string MANAGER_SERVICE_NAMESPACE = "http://warehouse.example/EasyWarehouse";

        /// <summary>
        /// Вызов метода службы главного сервера (SOAP 1.1); возвращает текст результата.
        /// </summary>
        internal static string CallManagerService(string serverAddress, string method, string argName = null, string argValue = null)
        {
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + method + " xmlns=\"" + MANAGER_SERVICE_NAMESPACE + "\">"
                + (argName == null ? "" : "<" + argName + ">" + System.Security.SecurityElement.Escape(argValue) + "</" + argName + ">")
                + "</" + method + "></soap:Body></soap:Envelope>";
            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                client.Headers[System.Net.HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"" + MANAGER_SERVICE_NAMESPACE + "/" + method + "\"";
                string answer = client.UploadString(serverAddress.TrimEnd('/') + MANAGER_SERVICE_PATH, body);
                System.Xml.Linq.XElement result = System.Xml.Linq.XDocument.Parse(answer).Descendants(System.Xml.Linq.XName.Get(method + "Result", MANAGER_SERVICE_NAMESPACE)).FirstOrDefault();
                return result == null ? null : result.Value;
            }
        }

        /// <summary>
        /// Базы удалённого главного сервера.
        /// </summary>
        public AppInstanceInfoList GetRemoteAppInstanceInfos(string serverAddress)
        {
            string xml = CallManagerService(serverAddress, "GetServerAppInstanceInfos");
            AppInstanceInfoList list = string.IsNullOrEmpty(xml) ? null : LoadObjectFromString(xml) as AppInstanceInfoList;
            return list ?? new AppInstanceInfoList();
        }

        /// <summary>
        /// Главные серверы, которые отвечают: серверы подключённых удалённых баз и сервер этого компьютера.
        /// </summary>
        public MSServerInfoList GetRemoteMSServers()
        {
            List<string> candidates = new List<string>();
            foreach (AppInstance inst in GetAppInstances(true))
            {
                AppInstanceSettings s = inst.CacheSettings;
                if (s != null && s.RemoteServerMode && !string.IsNullOrEmpty(s.MSServerAddress))
                    candidates.Add(s.MSServerAddress.TrimEnd('/'));
            }
            MainServerSettings local = MainServerSettings.Current;
            if (local != null)
                candidates.Add((local.IsHttps ? "https" : "http") + "://localhost:" + local.Port);

            MSServerInfoList result = new MSServerInfoList();
            foreach (string address in candidates.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                try
                {
                    CallManagerService(address, "Ping");
                    result.Add(new MSServerInfo { Address = address });
                }
                catch (Exception ex)
                {
                    Log.Write("GetRemoteMSServers: " + address, ex, Log.LogType.Debug);
                }
            }
            return result;
        }

        public static string SaveObjectToString(object obj)
        {
            return new XmlSerializer().Serialize(obj);
        }

        public static void SaveObjectToFile(object obj, string path)
        {
            new XmlSerializer().Serialize(obj, path);
        }

        public static object LoadObjectFromString(string xml)
        {
            return new XmlSerializer().Deserialize(xml);
        }
    }
}
