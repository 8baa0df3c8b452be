/*
 * Reports process performance. Each enumeration of GetData yields the time elapsed since
 * StartTime, and every seventh enumeration also yields process and memory counters built through
 * CreateDoubleAVGCounter. The gate counter is a static field, so every instance shares it. Send
 * creates a fresh instance and passes it to Statistic.Instance.SendEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.VisualBasic.Devices;
using System.Diagnostics;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class PerformanceInfoEvent : IAggregateEvent
    {
        /// <summary>
        /// The host must assign this before sending, because working time is measured from it.
        /// </summary>
        public static DateTime StartTime;
        private static int startCount = 0;

        /// <inheritdoc />
        public bool Important => false;

        /// <inheritdoc />
        public string Name => "Performance";

        /// <inheritdoc />
        public IAggregateEvent Aggregate(IAggregateEvent data)
        {
            return this;
        }

        /// <inheritdoc />
        IEnumerable<Storage.IData> IEvent.GetData()
        {
            yield return GetWorkingTime();
            // The check uses the value before the increment: counts 0 to 5 fail, the seventh
            // enumeration sees 6 and passes. The counter resets to 0 only after all counters have
            // been yielded.
            if (startCount++ > 5)
            {
                var pair = Performance();
                foreach (var kvp in pair)
                {
                    var value = kvp.Value;
                    yield return Storage.DictionaryAggregateData.CreateDoubleAVGCounter(Name, kvp.Key, value, value);
                }
                startCount = 0;
            }
        }

        /// <summary>
        /// Value is the TimeSpan's default string, e.g. "1.02:03:04.5000000".
        /// </summary>
        private Storage.IData GetWorkingTime()
        {
            var data = new Storage.DictionaryData("ComputerInfo", true){Id = new Storage.IDField("Name", "WorkingTime")};
            data.Add("Value", (DateTime.Now - StartTime).ToString());
            return data;
        }

        /// <summary>
        /// Process times are in milliseconds and sizes in megabytes. An exception keeps the entries
        /// added before it.
        /// </summary>
        private Dictionary<string, double> Performance()
        {
            Dictionary<string, double> dict = new Dictionary<string, double>();
            try
            {
                using (Process currentProcess = Process.GetCurrentProcess())
                {
                    dict.Add("Process Working memory(MB)", ConvertBytesToMegabytes(currentProcess.WorkingSet64));
                    dict.Add("VirtualMemorySize(MB)", ConvertBytesToMegabytes(currentProcess.VirtualMemorySize64));
                    dict.Add("TotalProcessorTime", currentProcess.TotalProcessorTime.TotalMilliseconds);
                    dict.Add("UserProcessorTime", currentProcess.UserProcessorTime.TotalMilliseconds);
                    dict.Add("PrivateMemorySize64(MB)", ConvertBytesToMegabytes(currentProcess.PrivateMemorySize64));
                    dict.Add("HandleCount", Convert.ToDouble(currentProcess.HandleCount));
                }

                var c = new Microsoft.VisualBasic.Devices.ComputerInfo();
                dict.Add("AvailablePhysicalMemory", ConvertBytesToMegabytes(Convert.ToInt64(c.AvailablePhysicalMemory)));
            }
            catch (Exception)
            {

            }
            return dict;
        }
        /// <summary>
        /// Divides by 1024 twice and rounds to two decimals, so 1572864 bytes gives 1.5.
        /// </summary>
        public static double ConvertBytesToMegabytes(long bytes)
        {
            return (double)Math.Round(bytes / 1024f / 1024f, 2);
        }

        public static void Send()
        {
            var evnt = new PerformanceInfoEvent();
            Statistic.Instance.SendEvent(evnt);
        }
        
    }
}
