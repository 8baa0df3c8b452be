/*
 * Declares an event buffer with capacity-limited AddEvent, batched GetDataToStore draining and a
 * rejected-event count.
 */
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public interface IEventCollector
    {
        int MaxCapacity { get; set; }
        bool AddEvent(IEvent evnt);
        IEnumerable<IEvent> GetDataToStore(int maxCount);
        int GetRejectedCount();
    }
}
