/*
 * Configuration that adds a list of extra event processors to the plain configuration.
 * EventProcessorFactory initialises, feeds, starts and stops each of them alongside the default
 * processor.
 */
#region

using System.Collections.Generic;
using Alnotor.Infrastructure.Statistics.Processor;

#endregion

namespace Alnotor.Infrastructure.Statistics.StatisticConfigurations
{
    public class MultiProcStatisticConfiguration : PocoStatisticConfiguration, IMultiProcessorsStatisticConfiguration
    {
        public MultiProcStatisticConfiguration(TargetStatisticType type) : base(type)
        {
        }

        public IEnumerable<IEventProcessor> AdditionalProcessors { get; set; }
    }
}
