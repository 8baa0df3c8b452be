/*
 * Reports the current process's resource use to the statistics pipeline. Every enumeration of
 * GetData yields the working time since the static StartTime; if StartTime is never assigned, the
 * span is measured from DateTime.MinValue. Process and memory counters are added only on every
 * seventh enumeration, counted by a static field shared by all instances. ConvertBytesToMegabytes
 * is also used by ComputerInfoEvent for drive sizes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Alnotor.Infrastructure.Statistics;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Storage;
using Microsoft.VisualBasic.Devices;

namespace Alnotor.ZalvaVik.ManagerService.Statistic
{
    public class PerformanceInfoEvent : IAggregateEvent
    {
        public static DateTime StartTime;


        public bool Important
        {
            get { return false; }
        }

        public string Name
        {
            get { return "Performance"; }
        }

        public IAggregateEvent Aggregate(IAggregateEvent data)
        {
            return this;
        }

        private static int startCount;
        IEnumerable<IData> IEvent.GetData()
        {
            yield return GetWorkingTime();
            // startCount is compared before it is incremented: calls that see 0 to 5 skip, and the
            // seventh sees 6, so counters appear on the 7th, 14th and later enumerations. The
            // reset runs only if the enumerator is driven past the last counter. A consumer that
            // stops earlier leaves the count above 5, so the next enumeration sends counters
            // again.
            if (startCount++ > 5)
            {
                var dataDuration = Performance();
                foreach (var duration in dataDuration)
                {
                    var value = duration.Value;
                    // Each sample is passed as both of the last two arguments of the counter
                    // record.
                    yield return DictionaryAggregateData.CreateDoubleAVGCounter(Name, duration.Key, value, value);
                }
                startCount = 0;
            }

        }

        private IData GetWorkingTime()
        {
            var dataEvent = new DictionaryData("ComputerInfo", true) { Id = new IDField("Name", "WorkingTime") };
            // TimeSpan.ToString gives d.hh:mm:ss plus a fraction when it is nonzero, e.g.
            // 1.02:30:00 after one day and two and a half hours.
            dataEvent.Add("Value", (DateTime.Now - StartTime).ToString());
            return dataEvent;
        }

        private Dictionary<string, double> Performance()
        {
            var dictonary = new Dictionary<string, double>();
            try
            {
                using (var proc = Process.GetCurrentProcess())
                {
                    dictonary.Add("Process Working memory(MB)", ConvertBytesToMegabytes(proc.WorkingSet64));
                    dictonary.Add("VirtualMemorySize(MB)", ConvertBytesToMegabytes(proc.VirtualMemorySize64));
                    // The processor times are in milliseconds, not megabytes, despite sharing the
                    // dictionary with the memory sizes.
                    dictonary.Add("TotalProcessorTime", proc.TotalProcessorTime.TotalMilliseconds);
                    dictonary.Add("UserProcessorTime", proc.UserProcessorTime.TotalMilliseconds);
                    dictonary.Add("PrivateMemorySize64(MB)", ConvertBytesToMegabytes(proc.PrivateMemorySize64));
                    dictonary.Add("HandleCount", Convert.ToDouble(proc.HandleCount));
                }

                // Available memory is added last, so if ComputerInfo fails the process counters
                // above are still returned. An exception midway keeps the entries added before it.
                ComputerInfo info = new ComputerInfo();
                dictonary.Add("AvailablePhysicalMemory", ConvertBytesToMegabytes(Convert.ToInt64(info.AvailablePhysicalMemory)));
            }
            catch (Exception)
            {
            }
            return dictonary;
        }

        public static double ConvertBytesToMegabytes(long bytes)
        {
            // The division is done in float before rounding to two decimals, e.g. 1500000 bytes
            // give 1.43.
            return Math.Round(bytes / 1024f / 1024f, 2);
        }

        public static void Send()
        {
            Alnotor.Infrastructure.Statistics.Statistic.Instance.SendEvent(new PerformanceInfoEvent());
        }

    }
}
