/*
 * Routes each statistics event to several processors: an immediate processor that is always
 * created, an optional default processor from the configuration, and optional additional
 * processors. The additional processors see every enabled event first. After that, an important
 * event goes to the immediate processor and any other event goes to the default one, and that
 * call's result is returned. Events flagged for the metrics processor only skip every processor of
 * another type. StartAll and StopAll switch all processors together.
 */
#region

using System.Collections.Generic;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.StatisticConfigurations;

#endregion

namespace Alnotor.Infrastructure.Statistics.Processor
{
    public class EventProcessorFactory
    {
        /// <summary>
        /// The immediate processor is initialised even when the configuration is null. Default
        /// stays null unless the configuration supplies a processor.
        /// </summary>
        public EventProcessorFactory(IStatisticConfiguration configuration)
        {
            Immediately = new ImmediatelyEventProcessor();
            Immediately.Init(configuration);

            if ((configuration != null) && (configuration.EventProcessor != null))
            {
                Default = configuration.EventProcessor;
                Default.Init(configuration);
            }
        }

        /// <summary>
        /// Runs the single-configuration constructor first, then initialises each additional
        /// processor with the same configuration.
        /// </summary>
        public EventProcessorFactory(IMultiProcessorsStatisticConfiguration configuration) : this((IStatisticConfiguration)configuration)
        {
            if (configuration == null)
            {
                return;
            }

            if (configuration.AdditionalProcessors != null)
            {
                AdditionalProcessors = configuration.AdditionalProcessors;
                foreach (IEventProcessor processor in AdditionalProcessors)
                {
                    processor.Init(configuration);
                }
            }
        }

        public ImmediatelyEventProcessor Immediately { get; }

        public IEventProcessor Default { get; }

        public IEnumerable<IEventProcessor> AdditionalProcessors { get; }

        public bool SendEventToProcessor(IEvent evnt)
        {
            if (evnt == null)
            {
                return false;
            }

            // Only a YandexMetricaEvent with ForYandexProcessorOnly set limits delivery to
            // YandexMetricaEventProcessor instances.
            bool onlyYandexMetricaEvent = false;
            YandexMetricaEvent yaMEvt = evnt as YandexMetricaEvent;
            if ((yaMEvt != null) && (yaMEvt.ForYandexProcessorOnly))
            {
                onlyYandexMetricaEvent = true;
            }

            if (AdditionalProcessors != null)
            {
                // Results from the additional processors are ignored and never decide the return
                // value.
                foreach (IEventProcessor processorItem in AdditionalProcessors)
                {
                    if ((processorItem != null) && processorItem.Enabled)
                    {
                        if (!onlyYandexMetricaEvent || (processorItem is YandexMetricaEventProcessor))
                        {
                            processorItem.ProcessEvent(evnt);
                        }
                    }
                }
            }

            // When the immediate processor is running, an important event stops here and never
            // reaches Default.
            if (evnt.Important && Immediately.Enabled && !onlyYandexMetricaEvent)
            {
                return Immediately.ProcessEvent(evnt);
            }

            if ((Default != null) && Default.Enabled)
            {
                if (!onlyYandexMetricaEvent || (Default is YandexMetricaEventProcessor))
                {
                    return Default.ProcessEvent(evnt);
                }
            }

            // Returns false when nothing took the event, for example a metrics-only event whose
            // Default is some other processor type.
            return false;
        }

        public void StopAll()
        {
            Immediately.Stop();
            if (Default != null)
            {
                Default.Stop();
            }
            if (AdditionalProcessors != null)
            {
                foreach (IEventProcessor processor in AdditionalProcessors)
                {
                    processor.Stop();
                }
            }
        }

        public void StartAll()
        {
            Immediately.Start();
            if (Default != null)
            {
                Default.Start();
            }
            if (AdditionalProcessors != null)
            {
                foreach (IEventProcessor processor in AdditionalProcessors)
                {
                    processor.Start();
                }
            }
        }
    }
}
