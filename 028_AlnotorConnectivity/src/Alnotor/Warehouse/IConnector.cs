using Alnotor.Infrastructure;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Коннектор, методы которого вызывают сценарии сервера
    /// </summary>
    public interface IConnector
    {
        object InvokeMethod(string methodName, object[] args);

        int Timeout { get; set; }

        TimeoutBehavaior TimeoutBehavaior { get; set; }

        bool IsSelfTimeoutBehavior { get; }

        bool IsSupportDeviceInfoInArgs { get; }

        string ConnectionUrl { get; set; }
    }

    /// <summary>
    /// Коннектор, который обрабатывает события сервера (методы с атрибутами EventProcessor/DocumentEventProcessor)
    /// </summary>
    public interface IEventsProcessor
    {
    }
}
