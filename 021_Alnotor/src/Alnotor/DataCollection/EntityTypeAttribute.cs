using System;

namespace Alnotor.DataCollection
{
    /// <summary>
    /// Вид сущности данных, которую описывает класс
    /// </summary>
    public enum EntityTypeCode
    {
        Table
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EntityTypeAttribute : Attribute
    {
        public EntityTypeAttribute(EntityTypeCode code)
        {
            Code = code;
        }

        public EntityTypeCode Code { get; private set; }
    }

    /// <summary>
    /// Имя, под которым сущность известна хранилищу
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityBindAttribute : Attribute
    {
        public EntityBindAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Первичный ключ сущности
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryAttribute : Attribute
    {
    }
}
