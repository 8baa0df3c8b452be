using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using Special.Configuration;
using Alnotor.Infrastructure;

namespace Alnotor.ZalvaVik
{
    /// <summary>
    /// Класс настроек
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// ключ настройки формата файла обмена
        /// </summary>
        private const string KEY_EXCHANGE_FORMAT = "exchangeformat";

        /// <summary>
        /// ключ настройки кодировки
        /// </summary>
        private const string KEY_ENCODING = "encoding";

        /// <summary>
        /// ключ настройки языка
        /// </summary>
        private const string KEY_CULTURE_INFO = "cultureInfo";
        
        /// <summary>
        ///  ключ настройки контроля
        /// </summary>
        private const string KEY_CHECK_LINE = "checkLine";

        /// <summary>
        ///  ключ настройки неудаления завершенных документов
        /// </summary>
        private const string KEY_NOT_DELETE_COMPLETED_DOCUMENTS = "notDeleteCompletedDocuments";

        /// <summary>
        /// ключ настройки пропуска первой строки
        /// </summary>
        private const string KEY_NOT_READ_FIRST_STRING = "notReadFirstString";

        /// <summary>
        ///  ключ настройки перезаписи номенклатуры
        /// </summary>
        private const string KEY_OVERWRITE_PRODUCTS = "overwriteProducts";

        /// <summary>
        /// ключ настройки перезаписи ячеек
        /// </summary>
        private const string KEY_OVERWRITE_CELLS = "overwriteCells";

        /// <summary>
        /// Название папки "На терминал"
        /// </summary>
        private const string FOLDER_UPLOAD = "На терминал";

        /// <summary>
        /// Название папки "С терминала"
        /// </summary>
        private const string FOLDER_DOWNLOAD = "С терминала";

        /// <summary>
        /// Название папки "Архив"
        /// </summary>
        private const string FOLDER_ARCHIVE = "Архив";

        /// <summary>
        /// Название папки "Шаблоны импорта"
        /// </summary>
        private const string FOLDER_TEMPLATES_UPLOAD = @"Templates\Upload";

        /// <summary>
        /// Название папки "Шаблоны экспорта"
        /// </summary>
        private const string FOLDER_TEMPLATES_DOWNLOAD = @"Templates\Download";

        /// <summary>
        /// Путь к рабочей папке обмена
        /// </summary>
        private string _strXlsCsvPath;        

        /// <summary>
        /// Файл конфигурации
        /// </summary>
        private ConfigurationFile _cf;

        /// <summary>
        /// Формат обмена
        /// </summary>
        private ExchangeFormat _format;

        /// <summary>
        /// Кодировка файла exchangeformat
        /// </summary>
        private Encoding _encoding = Encoding.UTF8;

        /// <summary>
        /// Язык файла exchangeformat
        /// </summary>
        private CultureInfo _cultureInfo = CultureInfo.CurrentCulture;

        /// <summary>
        /// Контролировать строку
        /// </summary>
        private string _strCheckLine = string.Empty;

        /// <summary>
        ///  Не удалять завершенные документы
        /// </summary>
        private bool _fNotDeleteCompletedDocuments = false;

        /// <summary>
        /// Не читать первую строку
        /// </summary>
        private bool _fNotReadFirstString = false;

        /// <summary>
        /// Перезаписывать номенклатуру 
        /// </summary>
        private bool _fOverwriteProducts = true;

        /// <summary>
        /// Перезаписывать ячейки
        /// </summary>
        private bool _fOverwriteCells = true;

        /// <summary>
        /// Путь к папке, содержащей файлы для загрузки на терминал
        /// </summary>
        public string UploadFolder;

        /// <summary>
        /// Путь к папке, содержащей файлы для выгрузки с терминала
        /// </summary>
        public string DownloadFolder;

        /// <summary>
        /// Путь к папке с архивом файлов для загрузки на терминал
        /// </summary>
        public string UploadArchiveFolder;

        /// <summary>
        /// Путь к папке с архивом файлов выгруженных с терминала
        /// </summary>
        public string DownloadArchiveFolder;

        /// <summary>
        /// Путь к папке, содержащей шаблоны файлов для загрузки на терминал
        /// </summary>
        public string UploadTemplatesFolder;

        /// <summary>
        /// Путь к папке, содержащей шаблоны файлов для выгрузки с терминала
        /// </summary>
        public string DownloadTemplatesFolder;

        /// <summary>
        /// Путь к папке для хранения лицензии самого MS
        /// </summary>
        public string PlatformLicenseFolder;

        /// <summary>
        /// Путь к папке для хранения лицензий плагинов MS
        /// </summary>
        public string LicenseFolder;

        /// <summary>
        /// Импортировать БИ/КИ товара
        /// </summary>
        public bool IsGoodBad;

        /// <summary>
        /// Типы свойств
        /// </summary>
        public enum Property
        {
            /// <summary>
            /// Формат обмена
            /// </summary>
            ExchangeFormat,
            /// <summary>
            /// Кодировка
            /// </summary>
            Encoding,
            /// <summary>
            /// Язык
            /// </summary>
            CultureInfo,
            /// <summary>
            /// Контроль строки
            /// </summary>
            CheckLine,
            /// <summary>
            /// Не удалять завершенные документы
            /// </summary>
            NotDeleteCompletedDocuments,
            /// <summary>
            /// Не читать первую строку
            /// </summary>
            NotReadFirstString,
            /// <summary>
            /// Перезаписывать номенклатуру или партии
            /// </summary>
            OverwriteProducts,
            /// <summary>
            /// Перезаписывать ячейки
            /// </summary>
            OverwriteCells,
            /// <summary>
            /// Путь к папке, содержащей файлы для загрузки на терминал
            /// </summary>
            UploadFolder,
            /// <summary>
            /// Путь к папке, содержащей файлы для выгрузки с терминала
            /// </summary>
            DownloadFolder,
            /// <summary>
            /// Путь к папке с архивом файлов для загрузки на терминал
            /// </summary>
            UploadArchiveFolder,
            /// <summary>
            /// Путь к папке с архивом файлов выгруженных с терминала
            /// </summary>
            DownloadArchiveFolder,
            /// <summary>
            /// Путь к папке, содержащей шаблоны файлов для загрузки на терминал
            /// </summary>
            UploadTemplatesFolder,
            /// <summary>
            /// Путь к папке, содержащей шаблоны файлов для выгрузки с терминала
            /// </summary>
            DownloadTemplatesFolder,
        }

        /// <summary>
        /// Делегат оповещения об изменении настроек
        /// </summary>
        /// <param name="property">Свойство</param>
        /// <param name="oldValue">Предыдущее значение</param>
        /// <param name="newValue">Новое значение</param>
        public delegate void PropertyChangedCallback(Property property, object oldValue, object newValue);

        /// <summary>
        /// Обработчик события оповещающего об изменении значений настроек
        /// </summary>
        public event PropertyChangedCallback PropertyChanged;

        /// <summary>
        /// Гейтер и сеттер формата обмена
        /// </summary>
        public ExchangeFormat Format
        {
            get
            {
                return this._format;
            }
            set
            {
                if (_format == value)
                    return;

                OnPropertyChanged(Property.ExchangeFormat, _format, value);
                this._format = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер кодировки
        /// </summary>
        public Encoding Encoding
        {
            get
            {
                return this._encoding;
            }
            set
            {
                if (_encoding == value)
                    return;
                
                OnPropertyChanged(Property.Encoding, _encoding, value);
                this._encoding = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер культурной информации
        /// </summary>
        public CultureInfo CultureInfo
        {
            get
            {
                return this._cultureInfo;
            }
            set
            {
                if (_cultureInfo == value)
                    return;

                OnPropertyChanged(Property.CultureInfo, _cultureInfo, value);
                this._cultureInfo = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер строки контроля
        /// </summary>
        public string CheckLine
        {
            get
            {
                return this._strCheckLine;
            }
            set
            {
                if (_strCheckLine == value)
                    return;

                OnPropertyChanged(Property.CheckLine, _strCheckLine, value);
                this._strCheckLine = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер не удалять завершенные документы
        /// </summary>
        public bool NotDeleteCompletedDocuments
        {
            get
            {
                return this._fNotDeleteCompletedDocuments;
            }
            set
            {
                if (_fNotDeleteCompletedDocuments == value)
                    return;

                OnPropertyChanged(Property.NotDeleteCompletedDocuments, _fNotDeleteCompletedDocuments, value);
                this._fNotDeleteCompletedDocuments = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер не читать первую строку при чтении файла exchangeformat
        /// </summary>
        public bool NotReadFirstString
        {
            get
            {
                return this._fNotReadFirstString;
            }
            set
            {
                if (_fNotReadFirstString == value)
                    return;
                
                OnPropertyChanged(Property.NotReadFirstString, _fNotReadFirstString, value);
                this._fNotReadFirstString = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер Перезаписывать номенклатуру или партии
        /// </summary>
        public bool OverwriteProducts
        {
            get
            {
                return this._fOverwriteProducts;
            }
            set
            {
                if (_fOverwriteProducts == value)
                    return;

                OnPropertyChanged(Property.OverwriteProducts, _fOverwriteProducts, value);
                this._fOverwriteProducts = value;
            }
        }

        /// <summary>
        /// Гетер и сеттер Перезаписывать ячейки
        /// </summary>
        public bool OverwriteCells
        {
            get
            {
                return this._fOverwriteCells;
            }
            set
            {
                if (_fOverwriteCells == value)
                    return;

                OnPropertyChanged(Property.OverwriteCells, _fOverwriteCells, value);
                this._fOverwriteCells = value;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="app">Экземпляр приложения с путями к рабочим папкам</param>
        public Settings(AppInstance app)
        {
            _strXlsCsvPath = app.Folders.XlsCsvFolder;
            PlatformLicenseFolder = app.Folders.PlatformLicenseDir;
            LicenseFolder = app.Folders.LicenseFolder;

            string configPath = Path.Combine(_strXlsCsvPath, Path.GetFileName(Application.ExecutablePath) + ".config");           

            if (!File.Exists(configPath))
            {
                string mainModifileConfigName = Application.ExecutablePath + ".config";
                if (File.Exists(mainModifileConfigName))
                    File.Copy(mainModifileConfigName, configPath);
            }

            _cf = new ConfigurationFile(configPath);
        }

        /// <summary>
        /// Загрузить настройки
        /// </summary>
        public void Load()
        {
            // Формат обмена
            try
            {
                string strExchangeFormat = _cf.AppSettings[KEY_EXCHANGE_FORMAT];
                if (!String.IsNullOrEmpty(strExchangeFormat))
                    this.Format = (ExchangeFormat)Enum.Parse(typeof(ExchangeFormat), strExchangeFormat);
            }
            catch
            {
            }

            // Кодировка
            try
            {
                string strEncoding = _cf.AppSettings[KEY_ENCODING];
                if (!String.IsNullOrEmpty(strEncoding))
                    this.Encoding = Encoding.GetEncoding(strEncoding);
            }
            catch
            {
            }

            // Язык
            try
            {
                string strCultureInfo = _cf.AppSettings[KEY_CULTURE_INFO];
                if (!String.IsNullOrEmpty(strCultureInfo))
                    this.CultureInfo = CultureInfo.GetCultureInfo(strCultureInfo);
            }
            catch
            {
            }

            // Контроль строки
            try
            {
                this.CheckLine = _cf.AppSettings[KEY_CHECK_LINE];
                if (CheckLine == null)
                    CheckLine = string.Empty;
            }
            catch
            {
            }

            // Не удалять завершенные документы
            try
            {
                if (!Boolean.TryParse(_cf.AppSettings[KEY_NOT_DELETE_COMPLETED_DOCUMENTS], out _fNotDeleteCompletedDocuments))
                    this._fNotDeleteCompletedDocuments = false;
            }
            catch
            {
            }

            // Не читать первую строку
            try
            {
                if (!Boolean.TryParse(_cf.AppSettings[KEY_NOT_READ_FIRST_STRING], out this._fNotReadFirstString))
                    this._fNotReadFirstString = false;
            }
            catch
            {
            }

            // Перезаписывать номенклатуру
            try
            {
                if (!Boolean.TryParse(_cf.AppSettings[KEY_OVERWRITE_PRODUCTS], out this._fOverwriteProducts))
                    this._fOverwriteProducts = true;
            }
            catch
            {
            }

            // Перезаписывать ячейки
            try
            {
                if (!Boolean.TryParse(_cf.AppSettings[KEY_OVERWRITE_CELLS], out this._fOverwriteCells))
                    this._fOverwriteCells = true;
            }
            catch
            {
            }

            // Каталоги для обмена
            UploadFolder = Path.Combine(_strXlsCsvPath, FOLDER_UPLOAD);
            if (!Directory.Exists(UploadFolder))
                Directory.CreateDirectory(UploadFolder);

            DownloadFolder = Path.Combine(_strXlsCsvPath, FOLDER_DOWNLOAD);
            if (!Directory.Exists(DownloadFolder))
                Directory.CreateDirectory(DownloadFolder);

            UploadArchiveFolder = Path.Combine(UploadFolder, FOLDER_ARCHIVE);
            if (!Directory.Exists(UploadArchiveFolder))
                Directory.CreateDirectory(UploadArchiveFolder);

            DownloadArchiveFolder = Path.Combine(DownloadFolder, FOLDER_ARCHIVE);
            if (!Directory.Exists(DownloadArchiveFolder))
                Directory.CreateDirectory(DownloadArchiveFolder);

            UploadTemplatesFolder = Path.Combine(_strXlsCsvPath, FOLDER_TEMPLATES_UPLOAD);
            
            if (!Directory.Exists(UploadTemplatesFolder))
                Directory.CreateDirectory(UploadTemplatesFolder);

            DownloadTemplatesFolder = Path.Combine(_strXlsCsvPath, FOLDER_TEMPLATES_DOWNLOAD);

            if (!Directory.Exists(DownloadTemplatesFolder))
                Directory.CreateDirectory(DownloadTemplatesFolder);

            this.IsGoodBad = _cf.AppSettings.GetBoolean("IsGoodBad", false);
            
        }

        /// <summary>
        /// Сохранить настройки
        /// </summary>
        public void Save()
        {
            // Формат обмена
            _cf.AppSettings[KEY_EXCHANGE_FORMAT] = Format.ToString();

            // Кодировка
            _cf.AppSettings[KEY_ENCODING] = Encoding.HeaderName;

            // Язык
            _cf.AppSettings[KEY_CULTURE_INFO] = CultureInfo.Name;

            // Контроль строки
            _cf.AppSettings[KEY_CHECK_LINE] = CheckLine;

            // Не удалять завершенные документы
            _cf.AppSettings[KEY_NOT_DELETE_COMPLETED_DOCUMENTS] = NotDeleteCompletedDocuments.ToString();

            // Не читать первую строку
            _cf.AppSettings[KEY_NOT_READ_FIRST_STRING] = NotReadFirstString.ToString();

            // Перезапись номенклатуры или партий
            _cf.AppSettings[KEY_OVERWRITE_PRODUCTS] = OverwriteProducts.ToString();

            // Перезапись ячеек
            _cf.AppSettings[KEY_OVERWRITE_CELLS] = OverwriteCells.ToString();

            _cf.SaveDocument();
        }

        /// <summary>
        /// Отправка оповещения об изменении настроек
        /// </summary>
        /// <param name="property">Свойство</param>
        /// <param name="oldValue">Старое значение</param>
        /// <param name="newValue">Новое значение</param>
        void OnPropertyChanged(Property property, object oldValue, object newValue)
        {
            try
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(property, oldValue, newValue);
            }
            catch
            {
            }
        }

    }
}
