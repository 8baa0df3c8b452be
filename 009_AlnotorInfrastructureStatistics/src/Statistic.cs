/*
 * Keeps one process-wide statistics hub, created lazily, that must be given a configuration
 * through Init before anything else does work. Init stores the configuration once, builds an
 * EventProcessorFactory from it and can start it at once; Start, Stop and SendEvent then delegate
 * to that factory, while RequestSend hands the configured storage to the configured sender.
 * Exceptions are caught throughout, so callers see false or an unchanged state rather than an
 * error. Dispose releases the processor, sender and storage that implement IDisposable and clears
 * the configuration, after which Init can be called again on the same instance.
 */
using Alnotor.Infrastructure.Statistics.Event;
using Alnotor.Infrastructure.Statistics.Processor;
using Alnotor.Infrastructure.Statistics.StatisticConfigurations;
using System;

namespace Alnotor.Infrastructure.Statistics
{
    public class Statistic : IDisposable
    {
        /// <summary>
        /// Объект синхронизации потоков
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Единственный экземпляр класса
        /// </summary>
        private static Statistic _instance;

        /// <summary>
        /// Конфигурация планировщика статистики
        /// </summary>
        private IStatisticConfiguration _config;

        /// <summary>
        /// Фабрика декордеров событий
        /// </summary>
        private EventProcessorFactory _factory;

        /// <summary>
        /// Конструктор
        /// </summary>
        private Statistic()
        {
            IsInitialized = false;
        }

        /// <summary>
        /// Вся статистика
        /// </summary>
        public static Statistic Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test keeps two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_lockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new Statistic();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Выводит информацию о том, инициализирован единственный экземпляр класса или нет
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Инициализация статистики, задание конфигурации запуска
        /// </summary>
        /// <param name="config">Конфигурация запуска</param>
        public void Init(IStatisticConfiguration config)
        {
            if (config == null)
            {
                return;
            }
            try
            {
                lock (_lockObject)
                {
                    // Only the first successful Init takes effect; later calls with any
                    // configuration return without changing it, until Dispose resets the flag.
                    if (IsInitialized)
                    {
                        return;
                    }
                    _config = config;
                    _factory = new EventProcessorFactory(_config);
                    // The flag must be set before Start, because Start returns at once while the
                    // instance is not initialized.
                    IsInitialized = true;
                    if (_config.AutoStart)
                    {
                        Start();
                    }
                }
            }
            catch 
            {
                // Reached when the factory constructor throws (Start catches its own errors),
                // leaving the instance uninitialized so Init can be tried again.
                IsInitialized = false;
            }          
        }

        /// <summary>
        /// Инициализация статистики, задание конфигурации запуска для нескольких типов статистики
        /// </summary>
        /// <param name="config">Конфигурация запуска</param>
        public void Init(IMultiProcessorsStatisticConfiguration config)
        {
            if (config == null)
            {
                return;
            }
            try
            {
                lock (_lockObject)
                {
                    if (IsInitialized)
                    {
                        return;
                    }
                    _config = config;
                    _factory = new EventProcessorFactory(config);
                    IsInitialized = true;
                    if (_config.AutoStart)
                    {
                        Start();
                    }
                }
            }
            catch
            {
                IsInitialized = false;
            }          
        }

        /// <summary>
        /// Запуск всех планировщиков статистики
        /// </summary>
        public void Start()
        {
            lock (_lockObject)
            {
                // Calls made before Init, or after Dispose, do nothing.
                if (!IsInitialized)
                {
                    return;
                }
                try
                {
                    _factory.StartAll();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Остановка всех планировщиков статистики
        /// </summary>
        public void Stop()
        {
            lock (_lockObject)
            {
                if (!IsInitialized)
                {
                    return;
                }
                try
                {
                    _factory.StopAll();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Передает событие для статистики
        /// </summary>
        /// <param name="evnt">Само событие</param>
        public bool SendEvent(IEvent evnt)
        {
            // Runs without taking the lock; returns false when uninitialized, when the event is
            // null or when the factory throws, otherwise whatever the factory reports.
            if (!IsInitialized || evnt == null)
            {
                return false;
            }
            try
            {
                return _factory.SendEventToProcessor(evnt);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Запрос у обработчика отправки данных
        /// </summary>
        /// <returns>Отправил он что или нет</returns>
        public bool RequestSend()
        {
            try
            {
                // The checks run in this order so each later member access sees a non-null object;
                // a disabled sender is treated like a missing one.
                if (!IsInitialized || _config == null || _config.Sender == null || !_config.Sender.IsEnabled)
                {
                    return false;
                }
                // The sender receives the storage from the same configuration, which may be null.
                return _config.Sender.Send(_config.Storage);
            }
            catch
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (_config != null)
            {
                if (_config.EventProcessor != null && _config.EventProcessor is IDisposable)
                {
                    (_config.EventProcessor as IDisposable).Dispose();
                }

                if (_config.Sender != null && _config.Sender is IDisposable)
                {
                    (_config.Sender as IDisposable).Dispose();
                }

                if (_config.Storage != null && _config.Storage is IDisposable)
                {
                    (_config.Storage as IDisposable).Dispose();
                }
            }
            // Clearing the configuration and the flag turns Start, Stop, SendEvent and RequestSend
            // into no-ops; the singleton itself stays in place and accepts a fresh Init.
            _config = null;
            IsInitialized = false;
        }
    }
}
