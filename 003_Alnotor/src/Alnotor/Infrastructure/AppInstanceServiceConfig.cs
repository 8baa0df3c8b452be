using System.IO;
using Alnotor.DataCollection.Xml;
using Alnotor.ZalvaVik;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Параметры сервера базы: уровень журнала, отладчик, журнал запросов.
    /// </summary>
    public class ServiceConfigValues
    {
        public ServiceConfigValues()
        {
            LogLevel = Log.LogType.Error;
            LoggerDebugSettings = new LoggerDebugSettings();
        }

        public Log.LogType LogLevel { get; set; }
        public bool EnableServerDebuger { get; set; }
        public int ServerDebuggerPort { get; set; }
        public LoggerDebugSettings LoggerDebugSettings { get; set; }
        public string ImpersonatePassword { get; set; }
    }

    /// <summary>
    /// Настройки сервера базы (сервер данных или сервер печати): файл &lt;AppId&gt;.config.xml каталога сервера базы
    /// (каталог базы, если сервер привязан к ней, иначе каталог платформы). Пока файла нет, действуют значения из
    /// каталога платформы.
    /// </summary>
    public abstract class AppInstanceServiceConfig
    {
        private readonly string _path;
        private readonly string _platformDir;
        private readonly string _fileName;

        protected AppInstanceServiceConfig(string appId, string path, string platformDir)
        {
            _path = path;
            _platformDir = platformDir;
            _fileName = appId + ".config.xml";
            Config = Load(Path.Combine(path, _fileName)) ?? Load(Path.Combine(platformDir, _fileName)) ?? new ServiceConfigValues();
        }

        public ServiceConfigValues Config { get; private set; }

        public string ImpersonatePassword
        {
            get { return Config.ImpersonatePassword; }
            set { Config.ImpersonatePassword = value; }
        }

        /// <summary>
        /// Сервер установлен: в его каталоге или в каталоге платформы есть конфигурация.
        /// </summary>
        public bool HasAnyConfig
        {
            get
            {
                return File.Exists(Path.Combine(_path, _fileName)) || File.Exists(Path.Combine(_path, "Web.config"))
                    || File.Exists(Path.Combine(_platformDir, _fileName)) || File.Exists(Path.Combine(_platformDir, "Web.config"));
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(_path);
            new XmlSerializer().Serialize(Config, Path.Combine(_path, _fileName));
        }

        private static ServiceConfigValues Load(string file)
        {
            if (!File.Exists(file))
                return null;
            return new XmlSerializer().DeserializeFile(file) as ServiceConfigValues;
        }
    }

    public class AppInstanceDataServiceConfig : AppInstanceServiceConfig
    {
        public AppInstanceDataServiceConfig(string appId, string path, string platformDir)
            : base(appId, path, platformDir)
        {
        }
    }

    public class AppInstancePrintServiceConfig : AppInstanceServiceConfig
    {
        public AppInstancePrintServiceConfig(string appId, string path, string platformDir)
            : base(appId, path, platformDir)
        {
        }
    }
}
