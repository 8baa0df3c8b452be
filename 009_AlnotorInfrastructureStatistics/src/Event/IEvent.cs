/*
 * Declares a basic event: an importance flag plus the data records it produces.
 */
using Alnotor.Infrastructure.Statistics.Storage;
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public interface IEvent
    {
        bool Important { get; }
        IEnumerable<IData> GetData();
    }
}
