/*
 * Declares a sender that sends a storage's data, works out the wait before the next send, and
 * stores and reads the last send date in that storage.
 */
using Alnotor.Infrastructure.Statistics.Storage;
using System;

namespace Alnotor.Infrastructure.Statistics.Sender
{
    public interface IStatisticSender
    {
        bool IsEnabled { get; }
        bool Send(IStatisticStorage storage);
        TimeSpan GetNextPeriod(DateTime lastSendTime);

        void StoreLastSendDate(IStatisticStorage storage, DateTime date);
        DateTime GetLastSendDate(IStatisticStorage storage);
    }
}
