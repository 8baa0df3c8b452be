/*
 * Buffers events up to a capacity without locks: producers call AddEvent from any thread and a
 * consumer drains the buffer through GetDataToStore. _realcount tracks queued events apart from
 * the queue so that the capacity check and the reservation happen as one atomic step.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class ConcurrentQueueEventCollector : IEventCollector
    {
        int _maxCapacity;
        /// <summary>
        /// Counts reserved or queued events; TryReserve raises it before each enqueue and each
        /// dequeue lowers it.
        /// </summary>
        volatile int _realcount;
        volatile int _rejected;

        readonly ConcurrentQueue<IEvent> _queue = new ConcurrentQueue<IEvent>();

        public ConcurrentQueueEventCollector()
        {
            _maxCapacity = int.MaxValue;
        }

        public ConcurrentQueueEventCollector(int maxCapacity)
        {
            _maxCapacity = maxCapacity;
        }

        public int MaxCapacity
        {
            get { return _maxCapacity; }
            set
            {
                _maxCapacity = value;
            }
        }

        public bool AddEvent(IEvent evnt)
        {
            if (evnt == null) return false;
            if (!TryReserve())
            {
                // Counts refused events; the counter wraps to 0 on reaching int.MaxValue.
                _rejected++;
                if (_rejected == int.MaxValue)
                {
                    _rejected = 0;
                }
                return false;
            }

            _queue.Enqueue(evnt);
            return true;
        }

        /// <summary>
        /// Uses a compare-and-swap loop that retries if another thread changed the count between
        /// the read and the swap. With capacity 2 and three concurrent adders, exactly one is
        /// refused.
        /// </summary>
        bool TryReserve()
        {
            int current;
            do
            {
                current = _realcount;
                if (current >= _maxCapacity) return false;
            } while (Interlocked.CompareExchange(ref _realcount, current + 1, current) != current);
            return true;
        }

        /// <summary>
        /// Lazily dequeues up to maxCount events, where 0 means no limit. The slot is released
        /// before each yield, and the loop ends once the queue is empty.
        /// </summary>
        public IEnumerable<IEvent> GetDataToStore(int maxCount)
        {
            int count = 0;
            while (true)
            {
                if (_queue.IsEmpty)
                {
                    break;
                }
                if (maxCount != 0 && count >= maxCount)
                {
                    break;
                }

                IEvent evnt;
                if (_queue.TryDequeue(out evnt))
                {
                    Interlocked.Decrement(ref _realcount);
                    yield return evnt;
                    count++;
                }
            }
        }

        public int GetRejectedCount()
        {
            return _rejected;
        }
    }
}
