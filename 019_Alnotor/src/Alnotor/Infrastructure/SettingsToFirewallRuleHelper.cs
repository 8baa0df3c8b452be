using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Alnotor.Infrastructure
{
    /// <summary>
    /// Правила брандмауэра Windows для портов серверов базы (netsh advfirewall).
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
        /// Правила для портов серверов базы (администратор серверов).
        /// </summary>
        public static void SyncRules(AppInstance instance, AppInstanceSettings settings)
        {
            if (settings == null || !settings.LocalServerMode || settings.ServerSettings == null)
                return;
            List<ushort> ports = new List<ushort>();
            if (settings.ServerSettings.DataService.Enabled)
                ports.Add(settings.ServerSettings.DataService.Port);
            if (settings.ServerSettings.PrintService.Enabled)
                ports.Add(settings.ServerSettings.PrintService.Port);
            foreach (ushort port in ports)
            {
                string rule = "ZalvaVik " + instance.Id + " " + port;
                try
                {
                    RunNetsh("advfirewall firewall delete rule name=\"" + rule + "\"");
                    RunNetsh("advfirewall firewall add rule name=\"" + rule + "\" dir=in action=allow protocol=TCP localport=" + port);
                }
                catch (Exception ex)
                {
                    Log.Write("SyncRulesUtil " + rule, ex);
                }
            }
        }

        static void RunNetsh(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("netsh", args) { UseShellExecute = false, CreateNoWindow = true }))
                p.WaitForExit();
        }
    }
}
