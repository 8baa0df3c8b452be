using System;
using System.IO;
using Alnotor.DataCollection.Xml;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Описание приложения базы: файл AppDescription.xml в папке базы.
    /// </summary>
    public class AppDescription
    {
        public const string FILE_NAME = "AppDescription.xml";

        public AppDescription()
        {
            BatchModeSupported = true;
            ServerModeSupported = true;
        }

        public string AppId { get; set; }
        public string AppName { get; set; }
        public Version AppVersion { get; set; }
        public string UpdateId { get; set; }
        public string MainModule { get; set; }
        public string UpdatesPath { get; set; }
        public bool BatchModeSupported { get; set; }
        public bool ServerModeSupported { get; set; }
        public int DefaultServerPort { get; set; }
        public Version MinPlatformVersion { get; set; }
        public string AppSupportLink { get; set; }
        public string AppVersionsLink { get; set; }
        public string ApkUpdateLink { get; set; }
        public bool OnlineCallsSupported { get; set; }
        public bool DesktopReqPayment { get; set; }
        public string ConfigId { get; set; }
        public string Comment { get; set; }
        public string AppLink { get; set; }
        public string AboutLicLink { get; set; }
        public Version ClientVersion { get; set; }
        public Version PanelVersion { get; set; }
        public Version MainServerVersion { get; set; }
        public Version AppServerVersion { get; set; }
        public Version MinPlatform35Version { get; set; }

        /// <summary>
        /// Показывать QR-код подключения к базе.
        /// </summary>
        public bool ConnectionQRCode { get; set; }
        public string VersionProductWizard { get; set; }

        public string GetDisplayString()
        {
            return AppVersion == null ? AppName : AppName + " " + AppVersion;
        }

        public static AppDescription LoadFromFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return null;
            string path = Path.Combine(folder, FILE_NAME);
            if (!File.Exists(path))
                return null;
            return new XmlSerializer().DeserializeFile(path) as AppDescription;
        }

        /// <summary>
        /// Сохраняет в папку описание приложения базы id с главного сервера serverAddress.
        /// </summary>
        public static void SaveFromServer(string folder, string serverAddress, string id)
        {
            string data = AppsManager.CallManagerService(serverAddress, "GetServerAppDescriptionFileById", "id", id);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, FILE_NAME), Convert.FromBase64String(data));
        }

        public void SaveToFolder(string folder)
        {
            new XmlSerializer().Serialize(this, Path.Combine(folder, FILE_NAME));
        }
    }
}
