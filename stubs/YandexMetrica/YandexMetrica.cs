// Stand-in for the AppMetrica (Yandex.Metrica) .NET library: instead of sending reports to the AppMetrica
// service, it appends each report as one line to reports.log in the folder set by YandexMetricaFolder.SetCurrent.
using System;
using System.IO;

namespace Yandex.Metrica
{
    public static class YandexMetricaFolder
    {
        internal static string Current = Path.GetTempPath();

        public static void SetCurrent(string folder)
        {
            Directory.CreateDirectory(folder);
            Current = folder;
        }
    }

    public class YandexMetricaConfig
    {
        public Version CustomAppVersion { get; set; }
        public bool CrashTracking { get; set; }
    }

    public static class YandexMetrica
    {
        private static readonly object Sync = new object();
        private static string _apiKey;

        public static YandexMetricaConfig Config { get; } = new YandexMetricaConfig();

        public static void Activate(string apiKey)
        {
            if (string.IsNullOrEmpty(apiKey)) throw new ArgumentException("API key is empty", nameof(apiKey));
            _apiKey = apiKey;
        }

        public static void ReportEvent(string name, string json) => Write("event", name, json);

        public static void ReportError(string name, Exception error) => Write("error", name, error?.ToString());

        public static void ReportUnhandledException(Exception error)
        {
            if (Config.CrashTracking) Write("crash", error?.GetType().FullName, error?.ToString());
        }

        private static void Write(string kind, string name, string body)
        {
            if (_apiKey == null) return; // not activated: AppMetrica drops reports
            string version = Config.CustomAppVersion?.ToString() ?? "";
            lock (Sync)
                File.AppendAllText(Path.Combine(YandexMetricaFolder.Current, "reports.log"),
                    string.Join("\t", kind, version, name, (body ?? "").Replace("\r", " ").Replace("\n", " ")) + Environment.NewLine);
        }
    }
}
