/*
 * Writes an event's data to the configured storage synchronously on the calling thread, opening
 * and closing the storage around each event. Events are accepted only between Start and Stop.
 * Without a configuration that has a storage, every event is refused.
 */
#region

using System;
using System.Collections.Generic;
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Storage;

#endregion

namespace Alnotor.Infrastructure.Statistics.Processor
{
    public class ImmediatelyEventProcessor : IEventProcessor
    {
        private IStatisticConfiguration _configuration;

        private IStatisticStorage StatisticStorage => _configuration?.Storage;

        public bool Enabled { get; private set; }

        public void Init(IStatisticConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Start()
        {
            Enabled = true;
        }

        public void Stop()
        {
            Enabled = false;
        }

        /// <summary>
        /// Returns true only when the storage opened and the event's data was handed to Store.
        /// Close runs in the finally even when Open returned false or Store threw; an exception
        /// from Store still propagates to the caller.
        /// </summary>
        public bool ProcessEvent(IEvent evnt)
        {
            if (!Enabled)
            {
                return false;
            }
            if (evnt == null)
            {
                return false;
            }
            if (StatisticStorage != null)
            {
                try
                {
                    if (StatisticStorage.Open(true))
                    {
                        IEnumerable<IData> datas = evnt.GetData();
                        if (datas != null)
                        {
                            StatisticStorage.Store(datas);
                        }

                        // Errors from Dispose are swallowed, so they cannot turn an already stored
                        // event into a failure.
                        if (evnt is IDisposable)
                        {
                            try
                            {
                                ((IDisposable)evnt).Dispose();
                            }
                            catch
                            {

                            }
                        }
                        return true;
                    }
                }
                finally
                {
                    StatisticStorage.Close();
                }
            }
            return false;
        }
    }
}
