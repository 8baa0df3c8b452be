/*
 * Forwards events to the Yandex Metrica library as named events with JSON payloads. Init sets the
 * library's working folder, an optional custom app version and crash tracking, then activates the
 * library with the API key given to the constructor. Events are reported only between Start and
 * Stop. The first constructor processes only YandexMetricaEvent instances, and the three-argument
 * constructor processes all events by default.
 */
#region

using System;
using System.IO;
using System.Linq;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Storage;

#endregion


namespace Alnotor.Infrastructure.Statistics.Processor
{
    public class YandexMetricaEventProcessor : IEventProcessor
    {
        public bool Enabled { get; private set; }
        /// <summary>
        /// True with the first constructor, as passed with the second, and false by default with
        /// the third.
        /// </summary>
        public bool ProcessOnlyYandexMetricaEvent { get; set; } = true;

        private readonly String _customVersion;
        private readonly String _apiKey;

        public YandexMetricaEventProcessor(string API_KEY)
        {
            _apiKey = API_KEY;
        }

        public YandexMetricaEventProcessor(string API_KEY, bool processOnlyYandexMetricaEvent)
        {
            _apiKey = API_KEY;
            ProcessOnlyYandexMetricaEvent = processOnlyYandexMetricaEvent;
        }

        public YandexMetricaEventProcessor(string API_KEY, string customVersion, bool processOnlyYandexMetricaEvent = false)
        {
            _apiKey = API_KEY;
            ProcessOnlyYandexMetricaEvent = processOnlyYandexMetricaEvent;
            _customVersion = customVersion;
        }

        /// <summary>
        /// The configuration argument is not used. The folder and options are set before Activate
        /// is called.
        /// </summary>
        public void Init(IStatisticConfiguration configuration)
        {
            ConfigureYandexMetricaModule();
            Yandex.Metrica.YandexMetrica.Activate(_apiKey);
        }

        /// <summary>
        /// Uses a Statistic\YandexMetrica folder under the common application data "Alnotor" folder
        /// when that folder exists, otherwise a folder in the temp path, creating it if missing.
        /// Version.Parse throws on a malformed custom version, so Init then fails before
        /// activation.
        /// </summary>
        private void ConfigureYandexMetricaModule()
        {
            string folderYM = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Alnotor");
            if (Directory.Exists(folderYM))
            {
                folderYM = System.IO.Path.Combine(folderYM, @"Statistic\YandexMetrica");
            }
            else
            {
                folderYM = System.IO.Path.Combine(System.IO.Path.GetTempPath(),@"YandexMetricaTemp");
            }
            if (!Directory.Exists(folderYM))
            {
                Directory.CreateDirectory(folderYM);
            }

            Yandex.Metrica.YandexMetricaFolder.SetCurrent(folderYM);

            if (!String.IsNullOrEmpty(_customVersion))
            {
                Yandex.Metrica.YandexMetrica.Config.CustomAppVersion = Version.Parse(_customVersion);
            }

            Yandex.Metrica.YandexMetrica.Config.CrashTracking = true;
        }

        /// <summary>
        /// Each IData is reported under its Table name. Every JSON string from YandexMetricaData is
        /// sent as is. Non-empty Fields become a dictionary with nulls turned into empty strings,
        /// plus the Id field when present, serialized to JSON. Data with no fields adds nothing
        /// beyond its JSON items. Any exception is reported to the library as an error and returns
        /// false.
        /// </summary>
        public bool ProcessEvent(IEvent evnt)
        {
            try
            {
                if (!Enabled)
                {
                    return false;
                }
                if (evnt == null)
                {
                    return false;
                }
                //Если мы всё таки хотим отправить только данные для YandexMetrica, то отменяем все прочие варианты
                if (ProcessOnlyYandexMetricaEvent)
                {
                    if (!(evnt is YandexMetricaEvent))
                    {
                        return false;
                    }
                }
                bool result = true;
                foreach (IData data in evnt.GetData())
                {
                    String eventName = data.Table;

                    if (data is YandexMetricaData)
                    {
                        var evntJson = ((YandexMetricaData)data).GetJsonData();

                        if (evntJson.Any()) result = true;

                        foreach (var jsonItem in evntJson)
                            Yandex.Metrica.YandexMetrica.ReportEvent(eventName, jsonItem);
                    }

                    if (data.Fields.Any())
                    {
                        var dict = data.Fields.ToDictionary(pair => pair.Key, pair =>
                        {
                            if (pair.Value == null)
                            {
                                return "";
                            }
                            else
                            {
                                return pair.Value;
                            }
                        });
                        if (data.Id != null)
                        {
                            // Add throws if a field already uses the Id's name; the catch below
                            // then reports that exception and returns false.
                            dict.Add(data.Id.FieldName, data.Id.Value.ToString());
                        }

                        string eventJson = Newtonsoft.Json.JsonConvert.SerializeObject(dict);
                        Yandex.Metrica.YandexMetrica.ReportEvent(eventName, eventJson);
                    }
                    else
                    {
                        continue;
                    }
                }
                return result;
            }
            catch (Exception exc)
            {
                Yandex.Metrica.YandexMetrica.ReportError("Exception", exc);
                return false;
            }
        }

        public void Start()
        {
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }

        /// <summary>
        /// Passes the exception to the library's unhandled-exception report and needs no instance.
        /// </summary>
        public static void SendCrashReport(Exception exception)
        {
            Yandex.Metrica.YandexMetrica.ReportUnhandledException(exception);
        }
    }
}
