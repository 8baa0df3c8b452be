using System;
using System.Configuration;
using System.IO;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Папки платформы. Корень данных платформы задаётся настройкой PlatformFolder в .config программы
    /// или переменной окружения ALNOTOR_PLATFORM_DIR; иначе это CommonApplicationData\Alnotor\ZalvaVik.
    /// Папка установки задаётся настройкой PlatformInstallFolder (ALNOTOR_INSTALL_DIR); иначе это папка программы.
    /// </summary>
    public static class FolderInfo
    {
        public enum LevelType
        {
            Global,
            CommonLevel,
            Platform,
            Program,
            Local,
            SpecificLevel,
            Server,
            ManagerService
        }

        public enum LogFunction
        {
            Common,
            Manager,
            Wizard,
            Support,
            ServerMessages,
            XlsCsvUtil
        }

        public const string PLATFORM_DIR_SETTING = "PlatformFolder";
        public const string PLATFORM_DIR_VARIABLE = "ALNOTOR_PLATFORM_DIR";
        public const string INSTALL_DIR_SETTING = "PlatformInstallFolder";
        public const string INSTALL_DIR_VARIABLE = "ALNOTOR_INSTALL_DIR";

        static string ReadSetting(string setting, string variable)
        {
            string value = System.Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(value))
            {
                try
                {
                    value = ConfigurationManager.AppSettings[setting];
                }
                catch (ConfigurationErrorsException)
                {
                    value = null;
                }
            }
            return string.IsNullOrEmpty(value) ? null : value;
        }

        static string Ensure(string dir)
        {
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Корень данных платформы (список баз, настройки главного сервера, лицензии, журналы).
        /// </summary>
        public static string GetPlatformDir()
        {
            string dir = ReadSetting(PLATFORM_DIR_SETTING, PLATFORM_DIR_VARIABLE);
            if (dir == null)
                dir = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Alnotor", "ZalvaVik");
            return Ensure(dir);
        }

        /// <summary>
        /// Папка установки платформы (программы и службы).
        /// </summary>
        public static string GetPlatformInstallDir()
        {
            string dir = ReadSetting(INSTALL_DIR_SETTING, INSTALL_DIR_VARIABLE);
            if (dir == null)
                dir = AppDomain.CurrentDomain.BaseDirectory;
            return dir;
        }

        public static string GetPlatformLogsDir()
        {
            return Ensure(Path.Combine(GetPlatformDir(), "Logs"));
        }

        public static string GetPlatformLicenseDir()
        {
            return Ensure(Path.Combine(GetPlatformDir(), "Licenses"));
        }

        public static string GetPlatformDataDir()
        {
            return Ensure(Path.Combine(GetPlatformDir(), "Data"));
        }

        public static string GetPlatformStatsDir()
        {
            return Ensure(Path.Combine(GetPlatformDir(), "Stats"));
        }

        public static string GetPlatformSupportDir()
        {
            return Ensure(Path.Combine(GetPlatformDir(), "Support"));
        }

        public static string GetPlatformDefaultBasesDir()
        {
            return Path.Combine(GetPlatformDir(), "Bases");
        }

        public static string GetPlatformInfrastructureDir()
        {
            return Path.Combine(GetPlatformInstallDir(), "Infrastructure");
        }

        public static string GetPlatformServerDir()
        {
            return Path.Combine(GetPlatformInstallDir(), "Server");
        }

        public static string GetPlatformDataServiceDir()
        {
            return Path.Combine(GetPlatformServerDir(), "DataService");
        }

        public static string GetPlatformPrintServiceDir()
        {
            return Path.Combine(GetPlatformServerDir(), "PrintService");
        }

        public static string GetPlatformServerExe()
        {
            return Path.Combine(GetPlatformServerDir(), "Alnotor.ZalvaVik.Server.exe");
        }

        public static string GetPlatformServerAdminExe()
        {
            return Path.Combine(GetPlatformInfrastructureDir(), "Alnotor.ZalvaVik.ServerAdmin.exe");
        }

        public static string GetLogFilePath(LevelType level)
        {
            return GetLogFilePath(level, LogFunction.Common, "", null);
        }

        public static string GetLogFilePath(LevelType level, LogFunction function)
        {
            return GetLogFilePath(level, function, "", null);
        }

        /// <summary>
        /// Путь файла журнала: журналы базы лежат в её папке Logs, остальные - в папке журналов платформы.
        /// </summary>
        public static string GetLogFilePath(LevelType level, LogFunction function, string suffix, AppInstance instance)
        {
            string dir;
            if (instance != null && !string.IsNullOrEmpty(instance.Folder))
                dir = instance.Folders.MainLogFolder;
            else
                dir = GetPlatformLogsDir();

            // журнал главного сервера администратор серверов ищет как mainserver*.log в папке журналов платформы
            string name = level == LevelType.ManagerService ? "mainserver" : level == LevelType.Server ? level.ToString() : level + "." + function;
            if (!string.IsNullOrEmpty(suffix))
                name += "." + suffix;
            return Path.Combine(Ensure(dir), name + ".log");
        }
    }
}
