/*
 * Declares an event that has a Name and can merge with another aggregate event.
 */
namespace Alnotor.Infrastructure.Statistics.Event
{
    public interface IAggregateEvent : IEvent
    {
        string Name { get; }

        IAggregateEvent Aggregate(IAggregateEvent data);
    }
}
