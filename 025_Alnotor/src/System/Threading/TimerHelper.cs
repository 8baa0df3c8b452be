/*
 * Wraps one-shot timers: every method here passes an infinite period, so each callback fires once
 * and must be re-armed with Set, while Stop disarms the timer.
 */
namespace System.Threading
{
  public static class TimerHelper
  {
    public static Timer GetTimer(TimerCallback timerCallback, int dueTime)
    {
      return new Timer(timerCallback, null, dueTime, Timeout.Infinite);
    }

    public static void Set(this Timer timer, int dueTime)
    {
      timer.Change(dueTime, Timeout.Infinite);
    }

    public static void Stop(this Timer timer)
    {
      timer.Change(Timeout.Infinite, Timeout.Infinite);
    }
  }
}
