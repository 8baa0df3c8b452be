using System;

namespace Special.Configuration
{
    public static class AppSettingsSectionExtensions
    {
        /// <summary>
        /// Значение ключа как bool; defaultValue, если ключа нет или значение не разобрано
        /// </summary>
        public static bool GetBoolean(this ConfigurationFile.AppSettingsSection section, string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(section[key], out value) ? value : defaultValue;
        }
    }
}
