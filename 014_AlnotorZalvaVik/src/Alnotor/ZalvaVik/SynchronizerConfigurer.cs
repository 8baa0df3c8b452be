using System;
using System.IO;
using System.Text;
using Alnotor.Data.Convertion;
using Alnotor.Infrastructure;
using Special.Configuration;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Настраивает синхронизатор утилиты обмена для базы: выбор базы, файл настроек базы
    /// (XlsCsv\XlsCsvUtil.exe.config), папки обмена, флаги и конвертеры форматов.
    /// </summary>
    public class SynchronizerConfigurer
    {
        public XmlConverter xmlConverter;
        public XlsConverterNPOI xlsConverter;
        public XlsxConverter xlsxConverter;
        public CsvConverter csvConverter;
        public CsvConverter csvCommaConverter;

        public AppInstance SelectSyncingApplication(Synchronizer synchronizer, string appId, string startupPath)
        {
            return synchronizer.SelectApp(appId);
        }

        /// <summary>
        /// Вход в базу: утилита работает от имени владельца базы, без отдельного входа
        /// </summary>
        public string DoAuthentification(Synchronizer synchronizer, AppInstance app, out bool isResult)
        {
            synchronizer.InitAfterAuth();
            isResult = true;
            return null;
        }

        /// <summary>
        /// Файл настроек утилиты в папке XlsCsv базы; при первом запуске копируется из настроек программы
        /// </summary>
        public ConfigurationFile LoadOptions(AppInstance app, string executablePath, string defaultConfigPath, out Encoding encoding)
        {
            Directory.CreateDirectory(app.Folders.XlsCsvFolder);
            string configPath = Path.Combine(app.Folders.XlsCsvFolder, Path.GetFileName(executablePath) + ".config");
            if (!File.Exists(configPath) && File.Exists(defaultConfigPath + ".config"))
                File.Copy(defaultConfigPath + ".config", configPath);
            var cf = new ConfigurationFile(configPath);
            encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(cf.AppSettings["encoding"]))
                encoding = Encoding.GetEncoding(cf.AppSettings["encoding"]);
            return cf;
        }

        public void ProcessConfiguration(AppInstance app, Synchronizer synchronizer, ConfigurationFile cf, out string checkLine, out ExchangeFormat format, Encoding encoding)
        {
            var settings = new Settings(app);
            settings.Load();
            checkLine = settings.CheckLine;
            format = settings.Format;

            var appSettings = cf.AppSettings;
            synchronizer.UploadFolder = string.IsNullOrEmpty(appSettings["uploadFolder"]) ? settings.UploadFolder : appSettings["uploadFolder"];
            synchronizer.DownloadFolder = string.IsNullOrEmpty(appSettings["downloadFolder"]) ? settings.DownloadFolder : appSettings["downloadFolder"];
            synchronizer.UploadArchiveFolder = settings.UploadArchiveFolder;
            synchronizer.LicenseFolder = settings.PlatformLicenseFolder;
            synchronizer.SecondLicenseFolder = settings.LicenseFolder;
            synchronizer.NotDeleteCompletedDocuments = settings.NotDeleteCompletedDocuments;
            synchronizer.NotReadFirstString = settings.NotReadFirstString;
            synchronizer.OverwriteExistingProducts = settings.OverwriteProducts;
            synchronizer.OverwriteExistingCells = settings.OverwriteCells;
            synchronizer.OverwriteExistingUsers = appSettings.GetBoolean("overwriteUsers", true);
            synchronizer.IsGoodBad = settings.IsGoodBad;
            synchronizer.OverwriteOutputFiles = appSettings.GetBoolean("OverwriteOutputFiles", false);
            synchronizer.CreateProductsNameLookup = appSettings.GetBoolean("createProductsNameLookup", true);
            IncorrectRowBehaviorEnum behavior;
            if (Enum.TryParse(appSettings["incorrectRowBehavior"] ?? "", true, out behavior))
                synchronizer.IncorrectRowBehavior = behavior;

            IStorageAccessProvider provider = synchronizer.ExchangeProvider;
            csvConverter = new CsvConverter(provider) { CheckLine = checkLine };
            csvCommaConverter = new CsvConverter(provider) { CheckLine = checkLine, Separator = ',' };
            xlsConverter = new XlsConverterNPOI(provider);
            xlsxConverter = new XlsxConverter(provider);
            xmlConverter = new XmlConverter(provider);
            foreach (ConverterBase converter in new ConverterBase[] { csvConverter, csvCommaConverter, xlsConverter, xlsxConverter, xmlConverter })
            {
                converter.Configuration = cf;
                converter.UploadFolder = synchronizer.UploadFolder;
                converter.DownloadFolder = synchronizer.DownloadFolder;
                converter.UploadTemplatesFolder = settings.UploadTemplatesFolder;
                converter.DownloadTemplatesFolder = settings.DownloadTemplatesFolder;
                converter.IsGoodBad = synchronizer.IsGoodBad;
                converter.OverwriteOutputFiles = synchronizer.OverwriteOutputFiles;
                converter.NotReadFirstString = synchronizer.NotReadFirstString;
                converter.CreateProductsNameLookup = synchronizer.CreateProductsNameLookup;
                converter.IncorrectRowBehavior = synchronizer.IncorrectRowBehavior;
                converter.SetEncoding(encoding);
            }
        }

        IDataConverter GetConverter(ExchangeFormat format)
        {
            switch (format)
            {
                case ExchangeFormat.Csv: return csvConverter;
                case ExchangeFormat.CsvComma: return csvCommaConverter;
                case ExchangeFormat.Xls: return xlsConverter;
                case ExchangeFormat.Xlsx: return xlsxConverter;
                default: return xmlConverter;
            }
        }

        /// <summary>
        /// Формат обмена из ключа exchangeformat (без учёта регистра)
        /// </summary>
        public void SetExchangeFormat(ConfigurationFile cf, Action<ExchangeFormat> setFormat)
        {
            ExchangeFormat format;
            if (Enum.TryParse(cf.AppSettings["exchangeformat"] ?? "", true, out format))
                setFormat(format);
        }

        /// <summary>
        /// Форматы, в которые выгружаются документы (ключ outputFormats, через ';'), и типы
        /// выгружаемых документов (ключ outputDocumentTypes, через ';')
        /// </summary>
        public void SetOutputFormat(ConfigurationFile cf, Synchronizer synchronizer)
        {
            synchronizer.OutputDataConverters.Clear();
            foreach (string name in (cf.AppSettings["outputFormats"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                ExchangeFormat format;
                if (Enum.TryParse(name.Trim(), true, out format))
                    synchronizer.OutputDataConverters.Add(GetConverter(format));
            }
            synchronizer.OutputDocumentTypeNames.Clear();
            foreach (string name in (cf.AppSettings["outputDocumentTypes"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                synchronizer.OutputDocumentTypeNames.Add(name.Trim());
        }
    }
}
