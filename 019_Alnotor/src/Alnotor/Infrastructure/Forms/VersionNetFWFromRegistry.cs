using System;
using System.Text;
using Microsoft.Win32;

namespace Alnotor.Infrastructure.Forms
{
    public static class VersionNetFWFromRegistry
    {
        /// <summary>
        /// Установленные версии .NET Framework из ключа NET Framework Setup\NDP, по строке на версию.
        /// </summary>
        public static string GetVersionFromRegistry()
        {
            StringBuilder sb = new StringBuilder();
            using (RegistryKey ndp = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\", false))
            {
                if (ndp == null)
                    return sb.AppendLine(System.Environment.Version.ToString()).ToString();
                foreach (string name in ndp.GetSubKeyNames())
                {
                    if (!name.StartsWith("v"))
                        continue;
                    using (RegistryKey key = ndp.OpenSubKey(name))
                    {
                        string version = key.GetValue("Version") as string;
                        if (version == null)
                        {
                            using (RegistryKey full = key.OpenSubKey("Full"))
                                version = full == null ? null : full.GetValue("Version") as string;
                        }
                        sb.AppendLine(version == null ? name : name + " " + version);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
