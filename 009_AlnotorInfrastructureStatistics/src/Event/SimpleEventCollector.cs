/*
 * Buffers events up to a capacity behind a lock on the queue: AddEvent enqueues while the count is
 * below MaxCapacity, and GetDataToStore drains the queue lazily.
 */
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class SimpleEventCollector : IEventCollector
    {
        int _maxCapacity;
        volatile int _realcount;
        volatile int _rejected;

        readonly Queue<IEvent> _queue = new Queue<IEvent>();

        public SimpleEventCollector()
        {
            _maxCapacity = int.MaxValue;
        }
        public SimpleEventCollector(int maxCapacity)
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
            bool added = false;
            lock (_queue)
            {
                // Check and enqueue happen under one lock, so concurrent adders cannot push the
                // count past the capacity.
                if (_realcount < _maxCapacity)
                {
                    _queue.Enqueue(evnt);
                    _realcount++;
                    added = true;
                }
            }
            if (!added)
            {
                // Counted outside the lock; the counter wraps to 0 on reaching int.MaxValue.
                _rejected++;
                if (_rejected == int.MaxValue)
                {
                    _rejected = 0;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Yields up to maxCount events, where 0 means unlimited. Each dequeue holds the lock only
        /// briefly and releases it before yielding, so producers are not blocked while the consumer
        /// handles an event.
        /// </summary>
        public IEnumerable<IEvent> GetDataToStore(int maxCount)
        {
            int count = 0;
            while (true)
            {
                if (maxCount != 0 && count >= maxCount)
                    break;

                IEvent evnt;
                lock (_queue)
                {
                    if (_queue.Count == 0)
                    {
                        break;
                    }
                    evnt = _queue.Dequeue();
                    _realcount--;
                }
                yield return evnt;
                count++;
            }
        }

        public int GetRejectedCount()
        {
            return _rejected;
        }
    }
}
