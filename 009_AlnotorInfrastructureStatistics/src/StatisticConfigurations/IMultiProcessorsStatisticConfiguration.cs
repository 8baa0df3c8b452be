/*
 * Extends the statistics configuration with additional event processors beyond the main
 * EventProcessor.
 */
using System.Collections.Generic;
using Alnotor.Infrastructure.Statistics.Processor;

namespace Alnotor.Infrastructure.Statistics.StatisticConfigurations
{
    public interface IMultiProcessorsStatisticConfiguration : IStatisticConfiguration
    {
        IEnumerable<IEventProcessor> AdditionalProcessors { get; }
    }
}
