/*
 * Wraps one YandexMetricaData record as a never-important event. Its ForYandexProcessorOnly flag
 * stays false unless the two-argument constructor or the setter changes it.
 */
using System.Collections.Generic;
using Alnotor.Infrastructure.Statistics.Storage;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class YandexMetricaEvent : IEvent
    {
        IData _data;
        public YandexMetricaEvent(YandexMetricaData data)
        {
            _data = data;
        }

        public YandexMetricaEvent(YandexMetricaData data, bool forYandexProcessorOnly)
        {
            _data = data;
            ForYandexProcessorOnly = forYandexProcessorOnly;
        }

        public bool Important => false;

        public bool ForYandexProcessorOnly { get; set; }

        public IEnumerable<IData> GetData()
        {
            yield return _data;
        }
    }
}
