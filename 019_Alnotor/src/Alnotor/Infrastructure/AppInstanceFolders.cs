using System;
using System.IO;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Папки базы.
    /// </summary>
    public class AppInstanceFolders
    {
        public AppInstanceFolders(AppInstance instance)
        {
            Instance = instance;
        }

        public AppInstance Instance { get; private set; }

        string Sub(string name)
        {
            return Path.Combine(Instance.Folder, name);
        }

        public string MainDataFolder { get { return Sub("Data"); } }
        public string MainTablesFolder { get { return Sub("Tables"); } }
        public string MainBackupFolder { get { return Sub("Backup"); } }
        public string BackupPath { get { return MainBackupFolder; } }
        public string MainLogFolder { get { return Sub("Logs"); } }
        public string MainConnectionFolder { get { return Sub("Connections"); } }
        public string LicenseFolder { get { return Sub("Licenses"); } }
        public string LabelTemplatesFolder { get { return Sub("LabelTemplates"); } }
        public string UpdatePath { get { return Sub("Update"); } }
        public string ImagesPath { get { return Sub("Images"); } }
        public string DocumentsImagesPath { get { return Path.Combine(MainDataFolder, "Images"); } }
        public string DataProcessorsFolder { get { return Sub("DataProcessors"); } }
        public string Processings1CFolder { get { return Sub("Обработки"); } }
        public string XlsCsvFolder { get { return Sub("XlsCsv"); } }
        public string WinClientDocumentsDir { get { return Sub("WinClient"); } }

        public string PlatformLicenseDir { get { return FolderInfo.GetPlatformLicenseDir(); } }
        public string PlatformDefaultBasesDir { get { return FolderInfo.GetPlatformDefaultBasesDir(); } }
        public string FavoriteControlPanelExePath { get { return Path.Combine(FolderInfo.GetPlatformInstallDir(), "Alnotor.ZalvaVik.ControlPanel.exe"); } }
        public string FavoriteClientInstallExePath { get { return Path.Combine(FolderInfo.GetPlatformInstallDir(), "Alnotor.PocketSetup.exe"); } }

        /// <summary>
        /// Копия сервера данных в папке базы (см. AppInstance.BindDataServiceToDBFolder).
        /// </summary>
        public string DbDataServicePath { get { return Sub("DataService"); } }
        public string DbPrintServicePath { get { return Sub("PrintService"); } }

        public bool IsDataServiceInCurrentFolder { get { return Directory.Exists(DbDataServicePath); } }
        public bool IsPrintServiceInCurrentFolder { get { return Directory.Exists(DbPrintServicePath); } }

        public string DataServicePath
        {
            get { return IsDataServiceInCurrentFolder ? DbDataServicePath : FolderInfo.GetPlatformDataServiceDir(); }
        }

        public string PrintServicePath
        {
            get { return IsPrintServiceInCurrentFolder ? DbPrintServicePath : FolderInfo.GetPlatformPrintServiceDir(); }
        }

        public string GetMainLogFilePath()
        {
            return Path.Combine(MainLogFolder, "main.log");
        }

        public string GetMainLogFilePath(FolderInfo.LogFunction function)
        {
            return Path.Combine(MainLogFolder, function + ".log");
        }
    }
}
