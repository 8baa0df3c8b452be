/*
 * Decides when statistics are due and uploads the storage's data as a gzip-compressed HTTP POST.
 * The due time is the last send date plus a period, seven days unless one is given. That date is
 * kept as a local variable in the storage itself, written as text and parsed back. A disabled
 * sender reports no due time and refuses to send.
 */
using System;
using System.IO;
using System.Management;
using System.Net;
using Alnotor.Infrastructure.Statistics.Storage;
using Newtonsoft.Json;
using System.IO.Compression;
#pragma warning disable CS3008


namespace Alnotor.Infrastructure.Statistics.Sender
{
    /// <summary>
    /// Сервис внедряемый в Statistic automation, который отсылает данные об используемых настройках синхронизации и прочих параметрах на указанный в конфигурации сервер
    /// </summary>
    public  class PeriodicSender : IStatisticSender
    {

        /// <summary>
        /// Ссылка на сервис куда шлём статистику
        /// </summary>
        private const string URL = "http://stats-server.example/statistics";

        /// <summary>
        /// размер буфера для отправки файла.
        /// </summary>
        private const int BUFFER_SIZE = 1024*8;

        /// <summary>
        /// Name of the storage variable that holds the last send time as text.
        /// </summary>
        public const String LAST_DATE_VAR = "LastSendTime";

        private readonly String _url = "";
        private readonly TimeSpan _period = TimeSpan.FromDays(7); 


        public bool IsEnabled { get; set;} = true;
       

        public PeriodicSender(TimeSpan period) : this(period, true)
        {
        }

        public PeriodicSender(bool enabled) : this(TimeSpan.FromDays(7), enabled)
        {
        }

        public PeriodicSender(string url, TimeSpan period) : this(url, period, true)
        {
           
        }

        public PeriodicSender(TimeSpan period, bool enabled):this(URL,period, enabled)
        {
           
        }

        /// <summary>
        /// Every other constructor ends here: those without a url use the URL constant, and those
        /// without a period use seven days.
        /// </summary>
        public PeriodicSender(String url, TimeSpan period, bool enabled)
        {
            _url = url;
            _period = period;
            IsEnabled = enabled;
        }

       
        /// <summary>
        /// Returns TimeSpan.Zero once overdue, otherwise the time left. For example, with a last
        /// send at 10:00, a one-hour period and a call at 10:20, it returns 40 minutes. When
        /// disabled it returns TimeSpan.MinValue.
        /// </summary>
        public TimeSpan GetNextPeriod(DateTime lastSendTime)
        {
            if (!IsEnabled)
            {
                return TimeSpan.MinValue;
            }

            DateTime sendTime = lastSendTime + _period;
            DateTime now = DateTime.Now;
            if (sendTime < now)
            {
                return TimeSpan.Zero;
            }
            return sendTime - now;
        }

        /// <summary>
        /// Copies the storage stream in 8 KB chunks through gzip into the request body. The
        /// GZipStream leaves the request stream open and is disposed first, flushing the compressed
        /// tail before the request stream closes. Returns true only on HTTP 200; any exception,
        /// including an error status raised by GetResponse, gives false.
        /// </summary>
        public bool Send(IStatisticStorage storage)
        {
            if (!IsEnabled || String.IsNullOrEmpty(_url) || storage == null)
            {
                return false;
            }

            Stream stream = storage.GetStreamToSend();
            if (stream == null)
            {
                return false;
            }

            try
            {
                HttpWebRequest req = (HttpWebRequest) WebRequest.Create(_url);
                req.Method = "POST";
                using (stream)
                {
                    using (Stream requestStream = req.GetRequestStream())
                    {
                        using (GZipStream gzipStream = new GZipStream(requestStream, CompressionMode.Compress, true))
                        {
                            //Сразу сжимаем и передаём на сервер 
                            byte[] buffer = new byte[BUFFER_SIZE];
                            int readCount = 0;
                            do
                            {
                                // Read returns 0 at the end of the stream; writing zero bytes
                                // changes nothing and ends the loop.
                                readCount = stream.Read(buffer, 0, buffer.Length);
                                gzipStream.Write(buffer, 0, readCount);
                            } while (readCount > 0);
                        }
                    }
                }

                using (HttpWebResponse res = (HttpWebResponse) req.GetResponse())
                {
                    if (res.StatusCode != HttpStatusCode.OK)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The date is written with DateTime.ToString in the current culture, which GetLastSendDate
        /// parses back with TryParse. Close runs even when Open fails.
        /// </summary>
        public void StoreLastSendDate(IStatisticStorage storage, DateTime date)
        {
            if (storage != null)
            {
                try
                {
                    if (storage.Open(false))
                    {
                        storage.StoreLocalVar(LAST_DATE_VAR, date.ToString(), true);
                    }
                }
                finally
                {
                    storage.Close();
                }
            }
        }

        /// <summary>
        /// Returns the stored date when it parses. A missing or unparsable value is replaced with
        /// the current time, and that time is returned, so a first run starts the period now
        /// instead of sending at once. A null storage or a failed Open also returns the current
        /// time without writing.
        /// </summary>
        public DateTime GetLastSendDate(IStatisticStorage storage)
        {
            if (storage != null)
            {
                try
                {
                    if (storage.Open(false))
                    {
                        DateTime date;
                        string value = storage.GetLoacalVar(LAST_DATE_VAR);
                        if (value != null)
                        {
                            if (DateTime.TryParse(value, out date))
                            {
                                return date;
                            }
                            else
                            {
                                storage.StoreLocalVar(LAST_DATE_VAR, DateTime.Now.ToString(), false);
                            }
                        }
                        else
                        {
                            // first run: the period starts now
                            storage.StoreLocalVar(LAST_DATE_VAR, DateTime.Now.ToString(), false);
                        }
                    }
                }
                finally
                {

                    storage.Close();

                }
            }
            return DateTime.Now;
        }
    }
}
