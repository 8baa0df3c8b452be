using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Сообщение для пользователей устройств
    /// </summary>
    public class MessageInfo : Expandable
    {
        public string Id { get; set; }

        public string Text { get; set; }

        /// <summary>
        /// Кому: имя пользователя или устройства, пусто - всем
        /// </summary>
        public string Recipient { get; set; }

        public string Sender { get; set; }

        public DateTime Created { get; set; }
    }

    public class MessageInfoCollection : Collection<MessageInfo>
    {
        public MessageInfo FindById(string id)
        {
            return this.FirstOrDefault(m => m.Id == id);
        }
    }

    /// <summary>
    /// Активные сообщения базы (файл messages.json)
    /// </summary>
    public static class MessageCenter
    {
        private const string FileName = "messages.json";
        private static readonly object _lock = new object();

        public static MessageInfoCollection ActiveMessages { get; private set; } = new MessageInfoCollection();

        internal static void Load()
        {
            ActiveMessages = StorageManager.ReadFile<MessageInfoCollection>(FileName) ?? new MessageInfoCollection();
        }

        /// <summary>
        /// Удаляет доставленные получателю сообщения
        /// </summary>
        public static void RemoveMessages(string recipient, string[] ids)
        {
            lock (_lock)
            {
                foreach (var m in ActiveMessages.Where(m => m.Recipient == recipient && ids.Contains(m.Id)).ToList())
                    ActiveMessages.Remove(m);
                StorageManager.WriteFile(FileName, ActiveMessages);
            }
        }

        public static void AddNewMessage(MessageInfo message)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(message.Id))
                    message.Id = Guid.NewGuid().ToString();
                if (message.Created == default(DateTime))
                    message.Created = DateTime.Now;
                ActiveMessages.Add(message);
                StorageManager.WriteFile(FileName, ActiveMessages);
            }
        }
    }
}
