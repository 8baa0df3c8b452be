using System;

namespace Alnotor.Warehouse.Design
{
    /// <summary>
    /// Имя типа модуля, которое показывает редактор конфигурации
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DisplayTypeNameAttribute : Attribute
    {
        public DisplayTypeNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public virtual string DisplayName { get; private set; }
    }
}
