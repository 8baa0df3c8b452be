using System;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace Alnotor.Connectivity.CloudLite.Helpers
{
    /// <summary>
    /// Идентификатор компьютера из его оборудования (процессор, материнская плата, BIOS)
    /// </summary>
    public static class WinMachineHardwareId
    {
        private static string Query(string wmiClass, string property)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                    return string.Join(",", searcher.Get().Cast<ManagementObject>().Select(o => Convert.ToString(o[property])));
            }
            catch (Exception)
            {
                // WMI нет (не Windows): остаётся имя компьютера
                return "";
            }
        }

        public static string Value()
        {
            string data = Query("Win32_Processor", "ProcessorId") + "|" + Query("Win32_BaseBoard", "SerialNumber") + "|"
                + Query("Win32_BIOS", "SerialNumber") + "|" + System.Environment.MachineName;
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(data)).Select(b => b.ToString("X2")));
        }
    }
}
