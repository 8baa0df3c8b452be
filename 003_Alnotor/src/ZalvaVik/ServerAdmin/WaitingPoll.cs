using System;
using System.Diagnostics;
using System.Threading;

namespace Alnotor.ZalvaVik.ServerAdmin {
    /// <summary>
    /// Ожидание условия: условие проверяется через заданный интервал.
    /// </summary>
    public class WaitingPoll {

        private readonly TimeSpan _interval;
        private readonly Func<bool> _condition;

        public WaitingPoll(TimeSpan interval, Func<bool> condition) {
            _interval = interval;
            _condition = condition;
        }

        /// <summary>
        /// true - условие не выполнилось за время timeout.
        /// </summary>
        public bool IsTimeout(TimeSpan timeout) {
            Stopwatch watch = Stopwatch.StartNew();
            while(!_condition()) {
                if(watch.Elapsed >= timeout)
                    return true;
                Thread.Sleep(_interval);
            }
            return false;
        }
    }
}
