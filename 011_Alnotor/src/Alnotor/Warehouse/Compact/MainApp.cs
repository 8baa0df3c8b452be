using System.IO;
using Alnotor.Infrastructure;
using Special.Configuration;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Состояние клиента: выбранная база и настройки программы.
    /// </summary>
    public static class MainApp
    {
        private static ConfigurationFile configuration;

        /// <summary>
        /// Выбранная база (приложение).
        /// </summary>
        public static AppInstanceInfo CurrentApp { get; set; }

        /// <summary>
        /// Настройки клиента (ZalvaVik.exe.config в папке программы); загружаются при первом обращении.
        /// </summary>
        public static ConfigurationFile Configuration
        {
            get
            {
                if (configuration == null)
                    LoadDefaultConfig();
                return configuration;
            }
        }

        public static void LoadDefaultConfig()
        {
            configuration = new ConfigurationFile(Path.Combine(PathConfiguration.MainPath, "ZalvaVik.exe.config"));
        }
    }
}
