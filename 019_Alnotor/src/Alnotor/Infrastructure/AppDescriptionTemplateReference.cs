using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Alnotor.DataCollection.Xml;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Ход установки по шаблону, в процентах.
    /// </summary>
    public delegate void InstallationProcessCallBack(int percent);

    /// <summary>
    /// Типовая конфигурация: файл .mstmpl - zip-архив с файлами базы. В нём обязательно AppDescription.xml
    /// (описание приложения) и, если есть, settings.xml (настройки новой базы по умолчанию).
    /// </summary>
    public class AppDescriptionTemplateReference
    {
        public const string TEMPLATE_EXTENSION = ".mstmpl";
        public const string BACKUP_FOLDER_NAME = "Backup";

        public AppDescriptionTemplateReference(string templateFileName)
        {
            TemplateFileName = templateFileName;
            using (ZipArchive zip = ZipFile.OpenRead(templateFileName))
            {
                ZipArchiveEntry entry = zip.GetEntry(AppDescription.FILE_NAME);
                if (entry == null)
                    throw new InvalidDataException(string.Format("Template {0} has no {1}", templateFileName, AppDescription.FILE_NAME));
                AppDescription = (AppDescription)ReadEntry(entry);
                entry = zip.GetEntry(AppInstanceSettings.SETTINGS_FILE_NAME);
                if (entry != null)
                    defaultSettingsXml = ReadText(entry);
            }
        }

        string defaultSettingsXml;

        public string TemplateFileName { get; private set; }

        public AppDescription AppDescription { get; private set; }

        /// <summary>
        /// Настройки новой базы из шаблона (каждый раз новый объект); null, если в шаблоне их нет.
        /// </summary>
        public AppInstanceSettings DefaultSettings
        {
            get { return defaultSettingsXml == null ? null : (AppInstanceSettings)new XmlSerializer().Deserialize(defaultSettingsXml); }
        }

        static string ReadText(ZipArchiveEntry entry)
        {
            using (StreamReader reader = new StreamReader(entry.Open()))
                return reader.ReadToEnd();
        }

        static object ReadEntry(ZipArchiveEntry entry)
        {
            return new XmlSerializer().Deserialize(ReadText(entry));
        }

        /// <summary>
        /// Правило шаблона: в папке не должно быть базы другого приложения.
        /// </summary>
        bool CheckFolder(AppInstance instance, out string error)
        {
            error = null;
            AppDescription existing = AppDescription.LoadFromFolder(instance.Folder);
            if (existing != null && existing.AppId != AppDescription.AppId)
                error = string.Format("Folder {0} holds a database of {1}, the template is {2}", instance.Folder, existing.AppName, AppDescription.AppName);
            return error == null;
        }

        /// <summary>
        /// Распаковывает файлы шаблона (кроме settings.xml) в папку базы.
        /// </summary>
        void Extract(string folder, bool overwrite, InstallationProcessCallBack callBack, StringWriter log)
        {
            Directory.CreateDirectory(folder);
            using (ZipArchive zip = ZipFile.OpenRead(TemplateFileName))
            {
                var files = zip.Entries.Where(e => e.Name.Length > 0 && !string.Equals(e.FullName, AppInstanceSettings.SETTINGS_FILE_NAME, StringComparison.OrdinalIgnoreCase)).ToList();
                int done = 0;
                foreach (ZipArchiveEntry entry in files)
                {
                    string target = Path.Combine(folder, entry.FullName.Replace('/', Path.DirectorySeparatorChar));
                    if (overwrite || !File.Exists(target))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        entry.ExtractToFile(target, true);
                        if (log != null)
                            log.WriteLine(entry.FullName);
                    }
                    done++;
                    if (callBack != null)
                        callBack(done * 100 / files.Count);
                }
            }
        }

        /// <summary>
        /// Устанавливает базу по шаблону в папку экземпляра. False - установка отменена правилами шаблона.
        /// </summary>
        public bool InstallByTemplate(AppInstance instance, AppInstanceSettings settings, InstallationProcessCallBack callBack, out TemplateInstallCallbacks callbacks)
        {
            callbacks = null;
            string error;
            if (!CheckFolder(instance, out error))
            {
                Log.Write("InstallByTemplate: " + error);
                return false;
            }
            Extract(instance.Folder, true, callBack, null);
            instance.AppId = AppDescription.AppId;
            instance.AppName = AppDescription.AppName;
            callbacks = new TemplateInstallCallbacks(this);
            return true;
        }

        /// <summary>
        /// Обновляет базу по шаблону: копия папки базы в Backup (если backup), затем файлы шаблона поверх.
        /// Настройки базы остаются. В log - что сделано или почему нет.
        /// </summary>
        public bool UpdateByTemplate(AppInstance instance, bool backup, bool silent, InstallationProcessCallBack callBack, out string log)
        {
            StringWriter writer = new StringWriter();
            try
            {
                string error;
                if (!CheckFolder(instance, out error))
                {
                    writer.WriteLine(error);
                    return false;
                }
                if (backup)
                {
                    string backupDir = instance.Folders.MainBackupFolder;
                    Directory.CreateDirectory(backupDir);
                    string backupFile = Path.Combine(backupDir, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".zip");
                    using (ZipArchive zip = ZipFile.Open(backupFile, ZipArchiveMode.Create))
                    {
                        foreach (string file in Directory.GetFiles(instance.Folder, "*", SearchOption.AllDirectories))
                        {
                            string rel = file.Substring(instance.Folder.TrimEnd(Path.DirectorySeparatorChar).Length + 1);
                            if (rel.StartsWith(BACKUP_FOLDER_NAME + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                                continue;
                            zip.CreateEntryFromFile(file, rel.Replace(Path.DirectorySeparatorChar, '/'));
                        }
                    }
                    writer.WriteLine("Backup: " + backupFile);
                }
                Extract(instance.Folder, true, callBack, writer);
                instance.AppName = AppDescription.AppName;
                writer.WriteLine(AppDescription.GetDisplayString());
                return true;
            }
            catch (Exception ex)
            {
                Log.Write("UpdateByTemplate", ex);
                writer.WriteLine(ex.Message);
                return false;
            }
            finally
            {
                log = writer.ToString();
                Log.Write("UpdateByTemplate " + instance.Name + ": " + log);
            }
        }

        /// <summary>
        /// Дополняет папку существующей базы недостающими файлами шаблона (файлы базы не трогает).
        /// </summary>
        internal bool InstallIntoFolder(AppInstance instance)
        {
            string error;
            if (!CheckFolder(instance, out error))
            {
                Log.Write("InstallByFolder: " + error);
                return false;
            }
            Extract(instance.Folder, false, null, null);
            instance.AppName = AppDescription.AppName;
            return true;
        }

        public override string ToString()
        {
            return AppDescription.GetDisplayString();
        }
    }
}
