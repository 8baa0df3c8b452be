using System.Threading;

namespace Alnotor.Diagnostics
{
    public delegate void MethodInvoker();

    class ThreadTimeChecker
    {
        int callsCount;
        Timer timer;
        MethodInvoker action;
        int interval;
        object lockObject = new object();

        internal ThreadTimeChecker(MethodInvoker action, int interval)
        {
            this.action = action;
            this.interval = interval;
            CreateTimer();
        }

        void CreateTimer()
        {
            lock (lockObject)
            {
                if (timer == null)
                {
                    callsCount = 0;
                    this.timer = new Timer(Timer_Tick, null, interval, interval);
                }
                else
                {
                    callsCount++;
                }
            }
        }

        private void Timer_Tick(object state)
        {
            lock (lockObject)
            {
                if (callsCount > 0)
                {
                    callsCount = 0;
                    return;
                }

                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }

            action.Invoke();
        }

        internal void Add()
        {
            CreateTimer();
        }

        internal bool IsIdle
        {
            get
            {
                return timer == null;
            }
        }
    }
}
