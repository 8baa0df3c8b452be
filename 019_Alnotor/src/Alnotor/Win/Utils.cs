using System;

namespace Alnotor.Win
{
    public static class Utils
    {
        /// <summary>
        /// Имя компьютера клиента: в терминальной сессии - CLIENTNAME, иначе имя этого компьютера.
        /// </summary>
        public static string GetClientMachineName()
        {
            string name = System.Environment.GetEnvironmentVariable("CLIENTNAME");
            return string.IsNullOrEmpty(name) || name == "Console" ? System.Environment.MachineName : name;
        }

        /// <summary>
        /// Программа запущена в терминальной (RDP) сессии
        /// </summary>
        public static bool IsRDPSession()
        {
            return System.Windows.Forms.SystemInformation.TerminalServerSession;
        }
    }
}
