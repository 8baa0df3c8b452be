using System;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// События сервера, которые получают коннекторы
    /// </summary>
    public enum EventType
    {
        AfterSaveDocumentOnServer,
        NewExternalDocumentList,
        OnProductsUploaded,
        EnvironmentUpdated,
        AfterLicenseUpload
    }

    /// <summary>
    /// Метод коннектора - обработчик события сервера
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EventProcessorAttribute : Attribute
    {
        public EventType EventType { get; set; }
    }

    /// <summary>
    /// Метод коннектора - обработчик события документа; DocumentType "*" - любой тип
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class DocumentEventProcessorAttribute : EventProcessorAttribute
    {
        public string DocumentType { get; set; }
    }

    /// <summary>
    /// Свойство коннектора с именем операции - обработчика события
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EventHandlerPropertyAttribute : Attribute
    {
        public EventHandlerPropertyAttribute(EventType eventType, bool serverHosted)
        {
            EventType = eventType;
            ServerHosted = serverHosted;
        }

        public EventType EventType { get; private set; }

        public bool ServerHosted { get; private set; }
    }
}
