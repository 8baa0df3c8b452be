// Stand-in for the http.sys configuration store (HTTP Server API, httpapi.dll): where the files that
// keep SSL bindings and URL ACLs live. HTTPSYS_CONFIG_DIR names the folder; by default it is
// <CommonApplicationData>/http.sys.
using System;
using System.Collections.Generic;
using System.IO;

namespace Alnotor.Common.SSL.SSLConfig
{
    internal static class HttpSysFiles
    {
        internal static string PathOf(string name)
        {
            string dir = Environment.GetEnvironmentVariable("HTTPSYS_CONFIG_DIR");
            if (string.IsNullOrEmpty(dir))
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "http.sys");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>Reads "key TAB value" lines.</summary>
        internal static Dictionary<string, string> Read(string name)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string path = PathOf(name);
            if (!File.Exists(path))
                return result;
            foreach (string line in File.ReadAllLines(path))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                    result[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
            return result;
        }

        internal static void Write(string name, Dictionary<string, string> entries)
        {
            var lines = new List<string>();
            foreach (var e in entries)
                lines.Add(e.Key + "\t" + e.Value);
            File.WriteAllLines(PathOf(name), lines.ToArray());
        }
    }
}
