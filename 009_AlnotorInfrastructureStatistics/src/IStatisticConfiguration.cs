/*
 * Declares what a statistics setup supplies: the target kind, an autostart flag, and the storage,
 * sender and event processor it wires together.
 */
using Alnotor.Infrastructure.Statistics.Storage;
using Alnotor.Infrastructure.Statistics.Processor;
using Alnotor.Infrastructure.Statistics.Sender;
using Alnotor.Infrastructure.Statistics.Processor.Regulator;

namespace Alnotor.Infrastructure.Statistics
{
    public interface IStatisticConfiguration
    {
        TargetStatisticType TargetType { get; }
        bool AutoStart { get; set; }
        IStatisticStorage Storage { get; }

        IStatisticSender Sender { get; }

        IEventProcessor EventProcessor { get; }
    }

    /// <summary>
    /// Unknown is the first member, so a default value of this enum is Unknown.
    /// </summary>
    public enum TargetStatisticType
    {
        Unknown,
        ClientCom,
        ClientCE,
        ClientAndroid,
        ClientWin,
        ClientPanel,
        ServerPrint,
        ServerBase,
        Server,
        Wizard,
        WH15Wizard,
        Retail15Wizard,
        All
    }
}
