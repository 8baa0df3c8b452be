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
    }
}
