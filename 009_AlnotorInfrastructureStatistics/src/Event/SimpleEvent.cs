/*
 * Wraps a single IData as an event. Important is never assigned here, so it stays false.
 */
using System.Collections.Generic;
using Alnotor.Infrastructure.Statistics.Storage;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class SimpleEvent : IEvent
    {
        IData _data;

        public SimpleEvent(IData data)
        {
            _data = data;
        }

        public bool Important { get; }

        public IEnumerable<IData> GetData()
        {
            yield return _data;
        }
    }
}
