/*
 * Formats a TimeSpan as abbreviated Russian text, omitting zero days, hours and minutes; for
 * example, 1 day, 2 hours and 5.007 s give "1 дн.,2 ч.,05.007 c.".
 */
using System;
using System.Text;

namespace Alnotor.ZalvaVik
{
    public static class TimeSpanHelper
    {
        public static string ToHRString(this TimeSpan span)
        {
            StringBuilder sb = new StringBuilder();
            if (span.Days > 0) sb.AppendFormat("{0} дн.,", span.Days);
            if (span.Hours > 0) sb.AppendFormat("{0} ч.,", span.Hours);
            if (span.Minutes > 0) sb.AppendFormat("{0} мин.,", span.Minutes);
            sb.AppendFormat("{0:d2}.{1:d3} c.", span.Seconds, span.Milliseconds);
            return sb.ToString();
        }
    }
}
