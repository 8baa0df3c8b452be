/*
 * Declares a record that can merge itself with a given earlier record.
 */
namespace Alnotor.Infrastructure.Statistics.Storage
{
    public interface IAggregateData : IData
    {
        IData Aggregate(IData lastData);
    }
}
