using System;
using Alnotor.Common;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Правила брандмауэра Windows для портов серверов базы.
    /// </summary>
    public static class SettingsToFirewallRuleHelper
    {
        /// <summary>
        /// Открывать ли порты при сохранении настроек.
        /// </summary>
        public static bool ProcessRules { get; set; }

        /// <summary>
        /// Правила для портов базы, если включена их обработка (менеджер баз).
        /// </summary>
        public static void SyncRulesUtil(AppInstance instance, AppInstanceSettings settings)
        {
            if (ProcessRules)
                SyncRules(instance, settings);
        }

        /// <summary>
        /// Правила для портов серверов базы (администратор серверов): те же правила, что ставит проверка требований
        /// (FirewallProblem, имя "&lt;имя базы&gt;_&lt;код&gt;").
        /// </summary>
        public static void SyncRules(AppInstance instance, AppInstanceSettings settings)
        {
            if (settings == null || !settings.LocalServerMode || settings.ServerSettings == null)
                return;
            string name = string.Format("{0}_{1}", instance.Name, instance.Id);
            try
            {
                if (settings.ServerSettings.DataService.Enabled)
                    FirewallHelper.AllowForDataServer(name, settings.ServerSettings.DataService.Port.ToString());
                if (settings.ServerSettings.PrintService.Enabled)
                    FirewallHelper.AllowForPrintServer(name, settings.ServerSettings.PrintService.Port.ToString());
            }
            catch (Exception ex)
            {
                Log.Write("SyncRulesUtil " + name, ex);
            }
        }
    }
}
