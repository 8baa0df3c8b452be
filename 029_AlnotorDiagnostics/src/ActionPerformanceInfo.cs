using System;
using System.Text;

namespace Alnotor.Diagnostics
{
    public class ActionPerformanceInfo
    {
        protected string _id;
        protected string _name;
        protected string _className;
        protected long _callCount;
        protected long _totalTime;
        protected long _lastTime;
        protected bool _started;
        protected DateTime _beginDate;
        protected DateTime _endDate;
        protected long minTime = long.MaxValue;
        protected long maxTime = -1;

        protected long MaxTime
        {
            get
            {
                if (maxTime == -1)
                    return TimeFirstCall;

                return maxTime;
            }
        }

        protected long MinTime
        {
            get
            {
                if (minTime == long.MaxValue)
                    return TimeFirstCall; 

                return minTime;
            }
        }

         public virtual void Begin()
         {
            _lastTime = Environment.TickCount;
            _started = true;
            _beginDate = DateTime.Now;
         }

        public bool End()
        {
            if (!_started)
                return false;

            _lastTime = Environment.TickCount - _lastTime;
            _totalTime += _lastTime;
            if (_callCount == 0)
                TimeFirstCall = _lastTime;
            _callCount++;
            _started = false;
            _endDate = DateTime.Now;
            
            if (_callCount > 1)
            {
                if (_lastTime < minTime)
                    minTime = _lastTime;
                if (_lastTime > maxTime)
                    maxTime = _lastTime;
            }

            return true;
        }

        public virtual bool EndWithParent(ActionPerformanceInfo parentActionPerformanceInfo)
        {
            if (!_started)
                return false;

            _lastTime = Environment.TickCount - _lastTime;
            _totalTime += _lastTime;
            if (_callCount == 0)
            {
                TimeFirstCall = _lastTime;
                SelfTimeFirstCall = _lastTime - TotalTimeInnerMethods;
            }

            _callCount++;
            _started = false;
            _endDate = DateTime.Now;

            if (_callCount > 1)
            {
                if (_lastTime < minTime)
                    minTime = _lastTime;
                if (_lastTime > maxTime)
                    maxTime = _lastTime;
            }

            if (parentActionPerformanceInfo != null)
            {
                parentActionPerformanceInfo.TotalTimeInnerMethods += _lastTime;
            }

            return true;
        }

        public override string ToString()
        {
            return string.Format(
                "DIAGNOSTICS ACTION: '{0}'-{1}. Last call = {2}. Total call count = {3}. Total time = {4}. Avg Time = {5}",
                string.IsNullOrEmpty(Name) ? Id : Name, ClassName, _lastTime, _callCount, _totalTime, AvgTime
                );
        }

        public string GetCsvString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(FormatDateTime(_beginDate)).Append(";");
            sb.Append(FormatDateTime(_endDate)).Append(";");
            sb.Append(Id).Append(";");
            sb.Append(Name).Append(";");
            sb.Append(ClassName).Append(";");
            sb.Append(_lastTime).Append(";");
            sb.Append(_callCount).Append(";");
            sb.Append(_totalTime).Append(";");
            sb.Append(AvgTime).Append(";");

            return sb.ToString();
        }

        public string GetCsvString2()
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(Id).Append(";");
            sb.Append(_callCount).Append(";");
            sb.Append(_totalTime).Append(";");
            sb.Append(_totalTime - TotalTimeInnerMethods).Append(";");
            sb.Append(MinTime).Append(";");
            sb.Append(MaxTime).Append(";");
            sb.Append(TimeFirstCall).Append(";");
            sb.Append(SelfTimeFirstCall).Append(";");
            
            return sb.ToString();
        }

        public static string GetCsvHeader()
        {
            return "Начало;Конец;ИД;Имя;Класс;Тек. время;Кол-во;Сум. время;Сред.Время;";
        }

        static string FormatDateTime(DateTime dt)
        {
            return string.Format("{0:D2}.{1:D2}.{2:D2} {3:D2}:{4:D2}:{5:D2}", dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute, dt.Second);
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string ClassName
        {
            get
            {
                return _className;
            }
            set
            {
                _className = value;
            }
        }

        public long CallCount
        {
            get
            {
                return _callCount;
            }
            set
            {
                _callCount = value;
            }
        }

        public long TotalTime
        {
            get
            {
                return _totalTime;
            }
            set
            {
                _totalTime = value;
            }
        }

        public long LastTime
        {
            get
            {
                return _lastTime;
            }
            set
            {
                _lastTime = value;
            }
        }

        public long AvgTime
        {
            get
            {
                if (CallCount != 0)
                return (long)((double)TotalTime / (double)CallCount);

                return 0;
            }
        }

        public long TotalTimeInnerMethods { get; set; }

        public long TimeFirstCall { get; set; }
        
        public long SelfTimeFirstCall { get; set; }
    }
}
