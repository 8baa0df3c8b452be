using System.Collections.ObjectModel;

namespace Alnotor.Warehouse.Compact
{
    /// <summary>
    /// Действие операции клиента
    /// </summary>
    public class Action
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Действие ждёт пользователя (показывает экран)
        /// </summary>
        public bool Interactive { get; set; }

        /// <summary>
        /// Выполняет действие в ходе операции
        /// </summary>
        public virtual void Execute(ActionWorkflow workflow)
        {
        }
    }

    public class ActionCollection : Collection<Action>
    {
    }
}
