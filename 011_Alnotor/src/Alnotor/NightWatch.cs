using System.Collections.Generic;
using System.Threading;

namespace Alnotor
{
    /// <summary>
    /// Надзор за потоками клиента: раз в интервал (секунды, настройка "nightwatchinterval") записывает в журнал
    /// ещё работающие потоки из AddThreadRef и забывает завершившиеся.
    /// </summary>
    public static class NightWatch
    {
        private static readonly List<Thread> threads = new List<Thread>();
        private static Timer timer;

        public static void Start(int interval)
        {
            Stop();
            timer = new Timer(Check, null, interval * 1000, interval * 1000);
        }

        public static void Stop()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        public static void AddThreadRef(Thread thread)
        {
            lock (threads)
                threads.Add(thread);
        }

        private static void Check(object state)
        {
            lock (threads)
            {
                threads.RemoveAll(t => (t.ThreadState & (ThreadState.Stopped | ThreadState.Unstarted)) == ThreadState.Stopped);
                foreach (Thread t in threads)
                    Log.Write("NightWatch: thread " + t.ManagedThreadId + " " + t.ThreadState);
            }
        }
    }
}
