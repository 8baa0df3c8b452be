/*
 * Declares an event processor that is initialized from a configuration, started and stopped, and
 * fed events one at a time.
 */
using Alnotor.Infrastructure.Statistics.Event;

namespace Alnotor.Infrastructure.Statistics.Processor
{
    public interface IEventProcessor
    {
        bool Enabled { get; }

        void Init(IStatisticConfiguration configuration);
        bool ProcessEvent(IEvent evnt);
        
        void Start();
        void Stop();
    }
}
