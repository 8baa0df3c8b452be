/*
 * Decides whether an update should be allowed on a date, using weekends and a holiday calendar,
 * and picks a warning text when it should not. GetHolyDayResource reads that year's calendar XML
 * from embedded resources. Its text is passed to WeekEndChecker, which builds a HollyDays instance
 * that parses it into two sets of "MM.dd" keys. CanUpdate and GetWarningUpdate then ask HollyDays
 * about the date and the days after it. The calendar is filled only under a Russian UI culture,
 * and only that culture gets the late-December block; otherwise only plain weekend rules apply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Alnotor.XmlExtension;

namespace Alnotor.Infrastructure
{

    /// <summary>
    /// Keys carry no year, so a loaded calendar matches any year of the dates asked about.
    /// </summary>
    public class HollyDays
    {
        // Нерабочие дни
        HashSet<string> holidays = new HashSet<string>();

        // Рабочие выходные
        HashSet<string> workingHolidays = new HashSet<string>();

        /// <summary>
        /// Null or empty input, any parse failure or a non-Russian UI culture leaves both sets
        /// empty. Exceptions are swallowed.
        /// </summary>
        public HollyDays(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return;
            }
            try
            {
                // Проверим ее на сигнатуру UTF8
                string BOM = Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble());
                // Strips a leading byte-order-mark character so the XML parser starts at the
                // markup.
                if (str.Length >= BOM.Length && str[0] == BOM[0])
                    str = str.Remove(0, BOM.Length);

                var dict = XmlToDynamic.ParseXML(str);

                // The parse comes before this check, so malformed XML fails into the empty catch
                // under any culture.
                if (!WeekEndChecker.CheckCultureUIisRu()) return;

                loadCalendar(dict);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Expects calendar, days and day nodes, with d and t on each day. A missing key throws to
        /// the constructor's catch, and any days added before it stay in the sets.
        /// </summary>
        void loadCalendar(Dictionary<string, object> dict)
        {
            var products = dict["calendar"] as Dictionary<string, object>;
            var days = products["days"] as Dictionary<string, object>;

            foreach (Dictionary<string, object> day in (List<object>)days["day"])
            {
                // t - тип дня: 1 - нерабочий, 2 - рабочий, сокращенный на 1 час, 3 - рабочий праздничный день.

                string d = (string)day["d"]; // mm.dd
                // Only t=2 goes to workingHolidays. Every other value, including unknown ones, is
                // treated as a holiday.
                if (day["t"].Equals("2"))
                {
                    workingHolidays.Add(d);
                }
                else // t=1 t=3
                {
                    holidays.Add(d);
                }
            }
        }

        /// <summary>
        /// Only the holidays set is consulted; ordinary weekends do not count here.
        /// </summary>
        public bool IsHollyDay(DateTime dt)
        {
            string d = dt.ToString("MM.dd");
            return holidays.Contains(d);
        }


        /// <summary>
        /// A listed holiday always wins. Otherwise Saturday or Sunday counts unless its key is in
        /// workingHolidays, and a weekday listed there returns false like any weekday.
        /// </summary>
        public bool IsWeekEndOrHollyDay(DateTime dt)
        {
            string d = dt.ToString("MM.dd");
            if (holidays.Contains(d)) return true;

            DayOfWeek dayOfWeek = dt.DayOfWeek;
            if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday)
            {
                if (workingHolidays.Contains(d)) return false;
                return true;
            }
            return false;
        }
        bool isNonWorkingWeekEnd(DateTime dt)
        {

            DayOfWeek dayOfWeek = dt.DayOfWeek;
            if (dayOfWeek == DayOfWeek.Saturday || dayOfWeek == DayOfWeek.Sunday)
            {
                string d = dt.ToString("MM.dd");
                if (workingHolidays.Contains(d)) return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the next two days for a holiday, and if a non-working weekend day lies there it
        /// recurses from that day, so a holiday right after a weekend is found. Example: from
        /// Friday with Monday a holiday, Saturday recurses and sees Monday as tm2, giving true. A
        /// plain weekend ends the recursion at Sunday with false.
        /// </summary>
        public bool AreHolidaysComing(DateTime dt)
        {
            DateTime tm1 = dt.AddDays(1);
            DateTime tm2 = dt.AddDays(2);
            if (IsHollyDay(tm1) || IsHollyDay(tm2)) return true;

            if (isNonWorkingWeekEnd(tm1)) { return AreHolidaysComing(tm1); }
            if (isNonWorkingWeekEnd(tm2)) { return AreHolidaysComing(tm2); }
            return false;
        }
    }
    public class WeekEndChecker
    {
        readonly HollyDays hollyDays;

        /// <summary>
        /// str is calendar XML such as GetHolyDayResource returns; null gives an empty calendar.
        /// </summary>
        public WeekEndChecker(String str)
        {
            hollyDays = new HollyDays(str);
        }

        public bool CanUpdate()
        {
            DateTime dt = DateTime.Today;
            return CanUpdate(dt);    

        }
        /// <summary>
        /// Under Russian UI, false from 20 December on or when the day after tomorrow is a holiday.
        /// In any culture, false when today or tomorrow is a weekend or holiday or
        /// AreHolidaysComing is true. Example: Friday fails because Saturday follows, while
        /// Thursday passes unless Friday through Tuesday holds a holiday. An exception yields true.
        /// </summary>
        public bool CanUpdate(DateTime toDay)
        {
            try
            {
                if (CheckCultureUIisRu())
                {
                    if ((toDay.Month == 12 && toDay.Day >= 20) || hollyDays.IsHollyDay(toDay.AddDays(2))) return false;
                }

                if (hollyDays.IsWeekEndOrHollyDay(toDay) || hollyDays.IsWeekEndOrHollyDay(toDay.AddDays(1)) || hollyDays.AreHolidaysComing(toDay))
                    return false;

            }
            catch (Exception)
            {

            }
            return true;
        }

        /// <summary>
        /// Only picks the text; it does not call CanUpdate. Under Russian UI, late December and
        /// coming holidays take precedence. Otherwise today being a weekend or holiday gives the
        /// weekend text, and every other date gets the "weekend is coming" text.
        /// </summary>
        public string GetWarningUpdate(DateTime toDay)
        {
            var calendar = hollyDays;

            if (CheckCultureUIisRu())
            {
                if (toDay.Month == 12 && toDay.Day >= 20)
                {
                    return MultiLang.TR.Translate("AVPIVg-76", "New Year is coming!\r\nAlnotor technical support does not work on New Year holidays.\r\nNeither do your own specialists, perhaps.\r\nDo you really want to update before New Year holidays (with all that may follow)?");
                }
                else if (calendar.AreHolidaysComing(toDay))
                {
                    return MultiLang.TR.Translate("AVPIWA-77", "Holidays are coming!\r\nMost probably, Alnotor technical support won’t work on holidays.k\r\nNeither will your own specialists, perhaps.\r\nDo you really want to update before holidays (with all that may follow)?");
                }
            }

            if (calendar.IsWeekEndOrHollyDay(toDay))
            {
                return MultiLang.TR.Translate("AVPIXg-79", "Alnotor technical support does not work on weekends.\r\nNeither do your own specialists, perhaps.\r\nDo you really want to update on the weekend (with all that may follow)?");
            }
            else
            {
                return MultiLang.TR.Translate("AVPIXA-78", "Weekend is coming!\r\nAlnotor technical support does not work on weekends.\r\nNeither do your own specialists, perhaps.\r\nDo you really want to update on the weekend (with all that may follow)?");
            }
        }

        public string GetWarningUpdate()
        {
            DateTime toDay = DateTime.Today;
            return GetWarningUpdate(toDay);
        }

        public void TestGetWarningUpdate()
        {
            CanUpdate(new DateTime(2020, 12, 21));
            CanUpdate(new DateTime(2020, 1, 1));
            CanUpdate(new DateTime(2020, 2, 23));
            CanUpdate(new DateTime(2020, 2, 24));
            CanUpdate(new DateTime(2020, 5, 4));
        }

        public static string GetHolyDayResource(Type type)
        {
            DateTime dt = DateTime.Today;
            return GetHolyDayResource(type, dt);
        }

        /// <summary>
        /// The resource name is the type's namespace plus ".calendarYYYY.xml", e.g.
        /// "N.calendar2021.xml" for namespace N in 2021. A missing resource or any error returns
        /// null.
        /// </summary>
        public static string GetHolyDayResource(Type type, DateTime today)
        {
            try
            {
                Assembly assembly = type.Assembly;
                int year = today.Year;
                string file = type.Namespace + String.Format(".calendar{0}.xml", year);
                Stream stream = assembly.GetManifestResourceStream(file);
                if (stream == null) return null;
                stream.Position = 0;
                using (StreamReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Matches only ru-RU or neutral ru; other Russian regional cultures do not count.
        /// </summary>
        public static bool CheckCultureUIisRu()
        {
            return CultureInfo.CurrentUICulture.Equals(CultureInfo.GetCultureInfo("ru-RU")) ||
                CultureInfo.CurrentUICulture.Equals(CultureInfo.GetCultureInfo("ru"));
        }

    }


}
