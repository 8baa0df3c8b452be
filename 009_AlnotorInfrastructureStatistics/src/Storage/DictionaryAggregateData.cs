/*
 * Holds one record as a mutable key/value dictionary and merges it with a previously stored
 * record. Aggregate passes each field of the old record to a per-field callback, then runs a
 * finish callback once and returns this record; the callbacks share local variables that are set
 * during the scan and read in the finish step, where they rewrite this record's own fields. The
 * static factories build such records for a maximum counter, integer and floating-point averaging
 * counters, and a per-day counter with daily, weekly and monthly averages, each keyed by an
 * IDField named Name that holds the group.
 */
using System;
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Storage
{
    /// <summary>
    /// Класс словарных данных
    /// </summary>
    public class DictionaryAggregateData : IAggregateData
    {
        /// <summary>
        /// Called once per field of the previous record with its key and value; the other callback
        /// runs once after all fields.
        /// </summary>
        private Action<string, object> _act;
        private Action _onFinish;

        public DictionaryAggregateData(string table, Action<string, object> aggreagte, Action onFinish = null)
        {
            Table = table;
            Dictionary = new Dictionary<string, object>();
            // Fields and Dictionary are the same object, so Add and Remove are seen through Fields
            // as well.
            Fields = Dictionary;
            _act = aggreagte;
            Replace = false;
            _onFinish = onFinish;
        }

        /// <summary>
        /// Словарь данных
        /// </summary>
        public Dictionary<string, object> Dictionary { get; private set; }

        /// <summary>
        /// Идентификатор записи
        /// </summary>
        public IDField Id { get; set; }

        /// <summary>
        /// Ключи и значения
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> Fields { get; private set; }

        /// <summary>
        /// Имя таблицы куда нужно записать данные
        /// </summary>
        public string Table { get; private set; }

        /// <summary>
        /// Доступна ли перезапись данных
        /// </summary>
        public virtual bool Replace { get; set; }

        /// <summary>
        /// Добавление данных
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="value">Значение</param>
        public void Add(string key, object value)
        {
            // Unlike Dictionary.Add, an existing key is overwritten instead of throwing; the
            // finish callbacks rely on this to replace values set at construction, such as AVG.
            if (Dictionary.ContainsKey(key))
            {
                Dictionary[key] = value;
            }
            else
            {
                Dictionary.Add(key, value);
            }
        }

        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }

        /// <summary>
        /// A null previous record, or one with null Fields, runs no callback and returns this
        /// record unchanged; an exception in one callback is swallowed so the remaining fields are
        /// still scanned.
        /// </summary>
        public IData Aggregate(IData lastData)
        {
            if (lastData != null)
            {
                if (lastData.Fields != null)
                {
                    foreach (var ff in lastData.Fields)
                    {
                        try
                        {
                            _act?.Invoke(ff.Key, ff.Value);
                        }
                        catch { }
                    }
                    try
                    {
                        _onFinish?.Invoke();
                    }
                    catch { }
                }
            }
            return this; 
        }

        /// <summary>
        /// Example: a value of 5 with a max of 3 raises the max to 5; if the stored MaxValue is the
        /// int 7, the flag is set and MaxValue and MaxValueDate are dropped from this record, while
        /// a stored 4 leaves the new maximum 5 in place.
        /// </summary>
        public static IAggregateData CreateIntMaxCounter(string tableName, string group, int curentInt, int curentIntMax)
        {
            if (curentInt > curentIntMax)
            {
                curentIntMax = curentInt;
            }
            // Declared first as null so the callbacks can capture the variable; they run only from
            // Aggregate, after the assignment below.
            DictionaryAggregateData DictData = null;

            bool remove = false;
            DictData = new DictionaryAggregateData(tableName, (k,v) =>
            {
                if (k == "MaxValue")
                {
                    // Only a stored value boxed as int is compared; any other type, including long
                    // or double, never sets the flag.
                    if (v is int && (int)v >= curentIntMax)
                    {
                        remove = true;
                    }
                }
                
            },()=> {
                if(remove) {
                    DictData.Remove("MaxValue");
                    DictData.Remove("MaxValueDate");
                }
            });
            // Records of the same group get IDField keys that compare equal, so a store keyed by
            // IDField, such as the in-memory table, treats them as one row.
            DictData.Id = new IDField("Name", group);
            DictData.Add("Value", curentInt);
            DateTime dt = DateTime.Now;
            DictData.Add("ValueDate", dt);
            DictData.Add("MaxValue", curentIntMax);
            DictData.Add("MaxValueDate", dt);
            return DictData;
        }

        /// <summary>
        /// Example: value 4, max 10, stored MaxValue 12 and AVG 6: the maximum fields are dropped
        /// and AVG becomes Math.Round((6 + 4) / 2, 2) = 5.
        /// </summary>
        public static IAggregateData CreateDoubleAVGCounter(string tableName, string group, double curentInt, double curentIntMax)
        {
            if (curentInt > curentIntMax)
            {
                curentIntMax = curentInt;
            }
            DictionaryAggregateData DictData = null;

            bool removeMax = false;
            double prevAvg = 0;
            DictData = new DictionaryAggregateData(tableName, (k, v) =>
            {
                if (k == "MaxValue")
                {
                    double vd = Convert.ToDouble(v);
                    if (vd - curentIntMax >= 0)
                    {
                        removeMax = true;
                    }
                }
                else if (k == "AVG")
                {
                    prevAvg = Convert.ToDouble(v);
                }

            }, () =>
            {
                if (removeMax)
                {
                    DictData.Remove("MaxValue");
                    DictData.Remove("MaxValueDate");
                }
                // A stored AVG of zero or less counts as no history, so the current value alone
                // becomes the average.
                if (prevAvg > 0)
                {
                    // Only the stored average and the new value are averaged, so each new value
                    // carries half the weight: from 5, a value of 8 gives 6.5, then a value of 2
                    // gives 4.25.
                    double avg = Math.Round(( prevAvg+ curentInt) / 2, 2);
                    DictData.Add("AVG", avg);
                }
                else
                {
                    DictData.Add("AVG", curentInt);
                }
            });
            DictData.Id = new IDField("Name", group);
            DictData.Add("Value", curentInt);
            DateTime dt = DateTime.Now;
            DictData.Add("ValueDate", dt);
            DictData.Add("MaxValue", curentIntMax);
            DictData.Add("MaxValueDate", dt);
            DictData.Add("AVG", 0);
            return DictData;
        }

        /// <summary>
        /// Same scheme with integers; the division truncates, so a stored AVG of 5 and a value of 8
        /// give 6, not 6.5.
        /// </summary>
        public static IAggregateData CreateIntAVGCounter(string tableName, string group, int curentInt, int curentIntMax)
        {
            if (curentInt > curentIntMax)
            {
                curentIntMax = curentInt;
            }
            DictionaryAggregateData DictData = null;

            bool removeMax = false;
            int prevAvg = 0;
            DictData = new DictionaryAggregateData(tableName, (k, v) =>
            {
                if (k == "MaxValue")
                {
                    int vd = Convert.ToInt32(v);
                    if (vd - curentIntMax >= 0)
                    {
                        removeMax = true;
                    }
                }
                else if (k == "AVG")
                {
                    prevAvg = Convert.ToInt32(v);
                }

            }, () =>
            {
                if (removeMax)
                {
                    DictData.Remove("MaxValue");
                    DictData.Remove("MaxValueDate");
                }
                if (prevAvg > 0)
                {
                    int avg = (prevAvg + curentInt) / 2;
                    DictData.Add("AVG", avg);
                }
                else
                {
                    DictData.Add("AVG", curentInt);
                }
            });
            DictData.Id = new IDField("Name", group);
            DictData.Add("Value", curentInt);
            DateTime dt = DateTime.Now;
            DictData.Add("ValueDate", dt);
            DictData.Add("MaxValue", curentIntMax);
            DictData.Add("MaxValueDate", dt);
            DictData.Add("AVG", 0);
            return DictData;
        }

        /// <summary>
        /// Counts occurrences per group and day. Within one day the count is added to or replaced;
        /// when the day changes, the previous day's total becomes LastDayValue and is folded into
        /// the overall, weekly and monthly averages, and the stored day, week and month strings let
        /// the next merge detect such changes.
        /// </summary>
        public static IAggregateData CreatePerDayCounter(string tableName, string group, DateTime date, bool replace = false, int value=1)
        {
            DictionaryAggregateData DictData = null;
            bool changeDay = false;
            bool changeWeek = false;
            bool changeMonth = false;
            // ToShortDateString and the calendar below follow the current thread culture, so
            // stored day strings match only under the same culture.
            string dayStr = date.ToShortDateString();
            int weekInt = System.Threading.Thread.CurrentThread.CurrentCulture.Calendar.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            DateTime weekDate = date;
            // Early January days can fall in week 52 or 53 of the previous year and late December
            // days in week 1 of the next; moving seven days puts weekDate in the year the week
            // belongs to, so the yyyy part matches it.
            if (date.Month == 1 && weekInt > 50)
            {
                weekDate = date.AddDays(-7);
            }
            else if (date.Month == 12 && weekInt == 1)
            {
                weekDate = date.AddDays(7);
            }
            // Characters that are not custom format specifiers are copied unchanged, so the result
            // is the year, a dash, W and the week number.
            string weekStr = weekDate.ToString("yyyy-W" + weekInt.ToString());
            string monthStr = date.ToString("MM.yyyy");
            int lastValue = 0;
            int prevAvg = 0;
            int prevWeekAvg = 0;
            int prevMonthAvg = 0;
            DictData = new DictionaryAggregateData(tableName, (k, v) =>
            {
                // Stored values are compared as strings with null taken as an empty string, so a
                // missing or different string marks a change of day, week or month.
                if (k == "ValueDateTime" && (v == null ? "" : v.ToString()) != dayStr)
                {
                    changeDay = true;
                }
                else if (k == "WeekValueDateTime" && (v == null ? "" : v.ToString()) != weekStr)
                {
                    changeWeek = true;
                }
                else if (k == "MonthValueDateTime" && (v == null ? "" : v.ToString()) != monthStr)
                {
                    changeMonth = true;
                }
                else if (k == "Value" && v is int)
                {
                    lastValue = (int)v;
                }
                else if (k == "WeekAVGValue" && v is int)
                {
                    prevWeekAvg = (int)v;
                }
                else if (k == "MonthAVGValue" && v is int)
                {
                    prevMonthAvg = (int)v;
                }
                else if (k == "AVG")
                {
                    prevAvg = Convert.ToInt32(v);
                }
            }, () => {
                // Same day: replace stores the new value, otherwise it is added, e.g. a stored 3
                // plus the default 1 gives 4.
                if (!changeDay)
                {
                    if (replace)
                    {
                        DictData.Add("Value", value);
                    }
                    else
                    {
                        DictData.Add("Value", lastValue + value);
                    }
                    // With a nonzero stored average, this record is cut down to Value and its Id,
                    // leaving out the day string, LastDayValue, the averages and the period
                    // strings; with a zero average they keep their construction values.
                    if (prevAvg != 0)
                    {
                        DictData.Remove("LastDayValue");
                        DictData.Remove("ValueDateTime");
                        DictData.Remove("AVG");
                        DictData.Remove("WeekAVGValue");
                        DictData.Remove("MonthAVGValue");
                        DictData.Remove("WeekValueDateTime");
                        DictData.Remove("MonthValueDateTime");
                    }
                }
                else
                {
                    // Day changed: Value keeps the constructor's value for the new day, and AVG
                    // becomes the stored total when there was no average, otherwise (prevAvg +
                    // lastValue) / 2, e.g. 10 and 6 give 8.
                    DictData.Add("LastDayValue", lastValue);
                    int inAVG = 0;
                    if(prevAvg == 0)
                    {
                        inAVG = lastValue;
                    }
                    else
                    {
                        inAVG = (prevAvg + lastValue) / 2;
                    }
                    DictData.Add("AVG", inAVG);
                    // Same week: the week average is updated the way AVG is and the week string is
                    // dropped; in a new week WeekAVGValue stays 0 and the new week string is
                    // written. The month fields below follow the same pattern.
                    if (!changeWeek)
                    {
                        if(prevWeekAvg == 0)
                        {
                            inAVG = lastValue;
                        }
                        else
                        {
                            inAVG = (prevWeekAvg + lastValue) / 2;
                        }
                        DictData.Add("WeekAVGValue", inAVG);
                        DictData.Remove("WeekValueDateTime");
                    }
                    if (!changeMonth)
                    {
                        if (prevMonthAvg == 0)
                        {
                            inAVG = lastValue;
                        }
                        else
                        {
                            inAVG = (prevMonthAvg + lastValue) / 2;
                        }
                        DictData.Add("MonthAVGValue", inAVG);
                        DictData.Remove("MonthValueDateTime");
                    }
                }
            });

            DictData.Id = new IDField("Name", group);
            DictData.Add("ValueDateTime", dayStr);
            DictData.Add("Value", value);
            DictData.Add("LastDayValue", 0);
            DictData.Add("WeekValueDateTime", weekStr);
            DictData.Add("WeekAVGValue", 0);
            DictData.Add("MonthValueDateTime", monthStr);
            DictData.Add("MonthAVGValue", 0);
            DictData.Add("AVG", 0);
            return DictData;
        }
    }
}
