using System;
using System.IO;
using System.Text;

namespace Alnotor.Infrastructure.Helpers.Config
{
    public static class SystemInfo
    {
        /// <summary>
        /// Дописывает в журнал сведения о системе: ОС, разрядность, процессоры, версия среды; и текст extra, если он есть.
        /// </summary>
        public static void SaveSystemInfoFromSC(string logPath, string extra)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0:s} System info", DateTime.Now).AppendLine();
            sb.AppendFormat("OS: {0}, {1}", System.Environment.OSVersion, System.Environment.Is64BitOperatingSystem ? "x64" : "x86").AppendLine();
            sb.AppendFormat("Machine: {0}, processors: {1}", System.Environment.MachineName, System.Environment.ProcessorCount).AppendLine();
            sb.AppendFormat("CLR: {0}, process {1}", System.Environment.Version, System.Environment.Is64BitProcess ? "x64" : "x86").AppendLine();
            if (!string.IsNullOrEmpty(extra))
                sb.AppendLine(extra);
            Directory.CreateDirectory(Path.GetDirectoryName(logPath));
            File.AppendAllText(logPath, sb.ToString());
        }
    }
}
