using System;

namespace Alnotor.Common.API
{
    /// <summary>
    /// Свойство, которое API не читает из запроса (Read), не отдаёт в ответе (Write) или и то и другое (Both)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ApiNonSerializableAttribute : Attribute
    {
        public enum ApiNonSerializableType
        {
            Hidden,
            WriteOnly,
            ReadOnly,
            Both,
            Read,
            Write
        }

        public ApiNonSerializableAttribute()
            : this(ApiNonSerializableType.Both)
        {
        }

        public ApiNonSerializableAttribute(ApiNonSerializableType type)
        {
            NonSerializableType = type;
        }

        public ApiNonSerializableType NonSerializableType { get; private set; }
    }
}
