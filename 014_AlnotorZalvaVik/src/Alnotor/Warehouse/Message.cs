using System.Collections.ObjectModel;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Сообщение базы для внешней системы
    /// </summary>
    public class Message
    {
        public string Id { get; set; }

        public string Text { get; set; }
    }

    public class MessageCollection : Collection<Message>
    {
    }
}
