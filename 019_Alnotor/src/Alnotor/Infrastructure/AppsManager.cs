using System;
using System.Collections.Generic;
using System.IO;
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
