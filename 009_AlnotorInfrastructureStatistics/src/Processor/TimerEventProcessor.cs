/*
 * Buffers events in a collector and writes them to storage in batches on a one-shot timer, then
 * hands the storage to the sender once its period has passed. ProcessEvent only adds to the
 * collector and arms the timer. OnTime disarms the timer and queues the batch on a thread pool
 * thread, which arms it again when done. When a regulator is present, it sets the interval, the
 * collector capacity and the batch size, and it can veto a run. Aggregate events with the same
 * name are merged before storing, and counts of processed and rejected events are stored as extra
 * events.
 */
#region

using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Processor.Regulator;
using Alnotor.Infrastructure.Statistics.Sender;
using Alnotor.Infrastructure.Statistics.Storage;
using System;
using System.Collections.Generic;
using System.Threading;

#endregion

namespace Alnotor.Infrastructure.Statistics.Processor
{
    public class TimerEventProcessor : IEventProcessor, IDisposable
    {
        /// <summary>
        /// Время по умолчанию для сбора событий статистики
        /// </summary>
        private const int DEFAULT_TIMER_INTERVAL = 100000;


        /// <summary>
        /// Максимальное количество на одну подачу статистики
        /// </summary>
        private const int MAX_EVENT_PER_ITERATION = 100000;

        /// <summary>
        /// Guards changes to Enabled and _timeStarted, so Start, Stop and the timer code see them
        /// together.
        /// </summary>
        private readonly object _lockObject = new object();
        private readonly IEventCollector _collector;
        private readonly IProcessorEventRegulator _regulator;
        /// <summary>
        /// Created without a due time, so it fires only after Change. It is always armed with
        /// period -1, which means every tick must be re-armed through StartTimer.
        /// </summary>
        private readonly Timer _timer;
        private IStatisticConfiguration _configuration;

        /// <summary>
        /// True while the timer is armed. It is set from the result of Timer.Change and cleared by
        /// StopTimer.
        /// </summary>
        private bool _timeStarted;

        /// <summary>
        /// True while a tick or its queued batch is running, so ProcessEvent does not re-arm the
        /// timer mid-run; the batch re-arms it itself when it finishes.
        /// </summary>
        private volatile bool _inProcess;

        /// <summary>
        /// Either argument may be null. Without a collector every event is refused; without a
        /// regulator the built-in interval and batch size apply.
        /// </summary>
        public TimerEventProcessor(IEventCollector collector, IProcessorEventRegulator regulator)
        {
            _collector = collector;
            _regulator = regulator;
            _timer = new Timer(OnTime);
        }

        public event EventHandler OnBeforeProcess;
        public event EventHandler OnAfterStart;

        private IStatisticSender Sender => _configuration?.Sender;

        private IStatisticStorage Storage => _configuration?.Storage;

        public bool Enabled { get; private set; }

        public void Init(IStatisticConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// Does nothing until Init has supplied a configuration. Arms the timer under the lock,
        /// then raises OnAfterStart outside it and swallows any handler exception.
        /// </summary>
        public void Start()
        {
            if (_configuration == null)
            {
                return;
            }

            lock (_lockObject)
            {
                Enabled = true;
                StartTimer();
            }

            try
            {
                if (OnAfterStart != null)
                {
                    OnAfterStart.Invoke(this, EventArgs.Empty);
                }
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// Disarms the timer. A batch already running stops at its next check of Enabled in
        /// ProcessList.
        /// </summary>
        public void Stop()
        {
            lock (_lockObject)
            {
                Enabled = false;
                StopTimer();
            }
        }

        /// <summary>
        /// Returns the collector's verdict on the event. The timer is re-armed only when it is
        /// neither armed nor in the middle of a run.
        /// </summary>
        public bool ProcessEvent(IEvent evnt)
        {
            if (!Enabled)
            {
                return false;
            }
            if (_collector == null)
            {
                return false;
            }

            bool result = _collector.AddEvent(evnt);
            if (!_timeStarted && !_inProcess)
            {
                StartTimer();
            }

            return result;
        }

        /// <summary>
        /// Takes the smaller of the regulator or default interval and the time left until the
        /// sender's next send, then clamps it at zero. For example, a regulator interval of 60000
        /// ms with 15000 ms left until sending gives 15000. A negative period gives 0, so the timer
        /// fires at once.
        /// </summary>
        private Int32 GetNextTime()
        {
            var result = _regulator?.GetTimerInterval() ?? DEFAULT_TIMER_INTERVAL;

            if (Sender != null)
            {
                int senderInterval = Convert.ToInt32(Sender.GetNextPeriod(LastSendDateTime()).TotalMilliseconds);
                if (senderInterval < result)
                {
                    result = senderInterval;
                }

            }
            if (result < 0)
            {
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Computes the interval before taking the lock, because the sender may open storage to
        /// read the last send date. The collector capacity is refreshed from the regulator just
        /// before arming. Any exception leaves the timer marked as not armed.
        /// </summary>
        private void StartTimer()
        {
            try
            {
                var interval = GetNextTime();
                lock (_lockObject)
                {
                    if (!_timeStarted)
                    {
                        if (Enabled)
                        {
                            if ((interval >= 0))
                            {
                                if ((_regulator!=null)&&(_collector!=null))
                                {
                                    _collector.MaxCapacity = _regulator.GetMaxCapacity();
                                }
                                _timeStarted = _timer.Change(interval, -1);
                            }
                        }
                    }
                }
            }
            catch
            {
                lock (_lockObject)
                {
                    _timeStarted = false;
                }
            }
        }

        /// <summary>
        /// Change(-1, -1) disables the timer without disposing it.
        /// </summary>
        private void StopTimer()
        {
            lock (_lockObject)
            {
                _timer.Change(-1, -1);
                _timeStarted = false;
            }
        }


        /// <summary>
        /// Marks a run in progress and disarms the timer before anything else, so ticks cannot
        /// overlap. A stopped processor returns here without queuing work or re-arming.
        /// </summary>
        private void OnTime(Object state)
        {
            try
            {
                _inProcess = true;

                StopTimer();
                lock (_lockObject)
                {
                    if (!Enabled)
                    {
                        return;
                    }
                }

                // Work runs on a background pool thread at the lowest priority. Its finally always
                // calls StartTimer, which itself checks Enabled, and then clears _inProcess.
                ThreadPool.QueueUserWorkItem(s =>
                {
                    try
                    {

                        Thread.CurrentThread.IsBackground = true;
                        Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                        Thread.CurrentThread.Name = "Statistic Data Processor";

                        if (OnBeforeProcess != null)
                        {
                            try
                            {
                                OnBeforeProcess(this, EventArgs.Empty);
                            }
                            catch
                            {

                            }
                        }

                        // The regulator may veto the run; returning here still reaches the
                        // finally, so the timer is re-armed for a later try. Regulator exceptions
                        // are swallowed and the run goes on.
                        if ((_regulator != null) && (_collector != null))
                        {
                            try
                            {
                                _collector.MaxCapacity = _regulator.GetMaxCapacity();
                                if (!_regulator.CanProcessData())
                                {
                                    return;
                                }
                            }
                            catch
                            {

                            }

                        }

                        var maxCount = _regulator?.GetMaxEventPerIteration() ?? MAX_EVENT_PER_ITERATION;

                        if (Storage != null)
                        {
                            bool needClose = false;
                            try
                            {
                                // Storage is opened lazily on the first event yielded. If it
                                // cannot open, that event goes back to the collector and
                                // cancelation is set. Every later event, including the merged
                                // aggregates, is then also returned to the collector, and the
                                // count events are skipped.
                                bool onlyOne = true;

                                CancelationProcess cancelation = new CancelationProcess();

                                foreach (IEvent evnt in ProcessList(maxCount, cancelation))
                                {
                                    if (onlyOne)
                                    {
                                        if (cancelation.Cancel || !(needClose = Storage.Open(true)))
                                        {
                                            _collector.AddEvent(evnt);
                                            cancelation.Cancel = true;
                                            continue;
                                        }
                                        else
                                        {
                                            onlyOne = false;
                                        }
                                    }

                                    try
                                    {
                                        // A failed Store is swallowed so one bad event does not
                                        // stop the batch; the event is still disposed.
                                        Storage.Store(evnt.GetData());
                                    }
                                    catch
                                    {
                                    }

                                    try
                                    {
                                        if (evnt is IDisposable)
                                        {
                                            ((IDisposable)evnt).Dispose();
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }

                                // Sends only after the batch is stored and the sender's period has
                                // passed. The send time is recorded whatever Send returns.
                                if ((Sender != null) && (Sender.GetNextPeriod(LastSendDateTime()) <= TimeSpan.Zero))
                                {
                                    Sender.Send(Storage);
                                    StoreLastSendTime();
                                }
                            }
                            catch { }
                            finally
                            {
                                // Closes the storage only if this run opened it.
                                if (needClose)
                                {
                                    Storage.Close();
                                }
                            }
                        }
                    }
                    catch
                    {
                        // пофиг
                    }
                    finally
                    {
                        StartTimer();
                        _inProcess = false;
                    }
                });
            }
            catch
            {
                lock (_lockObject)
                {
                    _inProcess = false;
                }
            }
        }

        /// <summary>
        /// A flag shared between the loop in OnTime and the ProcessList iterator, so the consumer
        /// can stop the producer partway through enumeration.
        /// </summary>
        class CancelationProcess
        {
            public Boolean Cancel { get; set; }
        }

        /// <summary>
        /// Asks the collector for a batch limited by maxCount. Plain events are yielded as they
        /// arrive. Aggregate events with a non-empty Name are held back, merged per name, and
        /// yielded after the loop; a null merge result drops that name. Unless the run was
        /// cancelled, it then adds a rejected-count event if the collector's count changed, and a
        /// processed-count event if count &gt; 0. For example, 3 plain events plus 4 aggregates
        /// named "A" give count 4.
        /// </summary>
        private IEnumerable<IEvent> ProcessList(int maxCount, CancelationProcess cancelation)
        {
            Int32 count = 0;
            Dictionary<String, IAggregateEvent> aggr = new Dictionary<string, IAggregateEvent>();
            if (_collector == null)
            {
                yield break;
            }

            var events = _collector.GetDataToStore(maxCount);

            foreach (IEvent evnt in events)
            {
                if (evnt != null)
                {
                    if (evnt is IAggregateEvent)
                    {
                        var aggrEvnt = evnt as IAggregateEvent;
                        if (!String.IsNullOrEmpty(aggrEvnt.Name))
                        {
                            if (aggr.ContainsKey(aggrEvnt.Name))
                            {
                                try
                                {
                                    // The incoming event's Aggregate receives the stored one, and
                                    // its result replaces the stored entry. An exception keeps the
                                    // previous entry.
                                    var res = ((IAggregateEvent)evnt).Aggregate(aggr[aggrEvnt.Name]);
                                    if (res == null)
                                    {
                                        aggr.Remove(aggrEvnt.Name);
                                    }
                                    else
                                    {
                                        aggr[aggrEvnt.Name] = res;
                                    }
                                }
                                catch
                                {
                                }
                            }
                            else
                            {
                                aggr.Add(aggrEvnt.Name, (IAggregateEvent)evnt);
                            }
                            continue;
                        }

                    }

                    yield return evnt;
                    count++;

                    // Checked after the yield, so a cancellation set while the consumer handled
                    // this event stops the loop before the next plain event; the held aggregates
                    // are still yielded.
                    if (!Enabled || cancelation.Cancel)
                    {
                        // обработка была принудительно остановлена
                        break;
                    }

                }
            }

            foreach (var pair in aggr)
            {
                yield return pair.Value;
                count++;
            }

            if (!cancelation.Cancel)
            {
                var rejected = _collector.GetRejectedCount();
                if (_rejected != rejected)
                {
                    yield return new SimpleEvent(DictionaryAggregateData.CreateIntAVGCounter("StatInfo", "RejectedEvent", rejected, rejected));
                    _rejected = rejected;
                }

                if (count > 0)
                {
                    yield return new SimpleEvent(DictionaryAggregateData.CreateIntAVGCounter("StatInfo", "Processed", count, count));
                }
            }
        }

        /// <summary>
        /// The rejected count reported last time; a new rejected event is produced only when the
        /// count changes.
        /// </summary>
        private Int32 _rejected;

        public void Dispose()
        {
            if (_timer!=null)
            {
                _timer.Dispose();
            }
        }

        /// <summary>
        /// Any failure, including a null Sender, gives the current time.
        /// </summary>
        private DateTime LastSendDateTime()
        {
            try
            {
                return Sender.GetLastSendDate(Storage);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Failures are swallowed; the next LastSendDateTime then reads whatever the storage still
        /// holds.
        /// </summary>
        private void StoreLastSendTime()
        {
            try
            {
                Sender.StoreLastSendDate(Storage, DateTime.Now);
            }
            catch
            {
                
            }
        }
    }
}
