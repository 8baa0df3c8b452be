using Alnotor.Infrastructure.Statistics.Processor;
using Alnotor.Infrastructure.Statistics.Sender;
using Alnotor.Infrastructure.Statistics.Storage;

namespace Alnotor.Infrastructure.Statistics
{
    /// <summary>
    /// Конфигурация настроек статистики
    /// </summary>
    public class PocoStatisticConfiguration : IStatisticConfiguration
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="type">Тип статистики</param>
        public PocoStatisticConfiguration(TargetStatisticType type)
        {
            TargetType = type;
            AutoStart = true;
        }

        /// <summary>
        /// Тип статистики
        /// </summary>
        public TargetStatisticType TargetType { get; private set; }

        /// <summary>
        /// Нужно ли автоматический запускать статистику при её инициализации
        /// </summary>
        public bool AutoStart { get; set; }

        /// <summary>
        /// Хранитель статистики 
        /// </summary>
        public IStatisticStorage Storage { get; set; }

        /// <summary>
        /// Тот кто отсылает статистику
        /// </summary>
        public IStatisticSender Sender { get; set; }

        /// <summary>
        /// Процессор событий за статистикой
        /// </summary>
        public virtual IEventProcessor EventProcessor { get; set; }
    }
}
