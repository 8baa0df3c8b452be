using System;

namespace Alnotor.DataCollection.Xml
{
    /// <summary>
    /// Как член класса сохраняется сериализатором
    /// </summary>
    public enum XmlSerializationType
    {
        Property,
        Forbidden,
        CustomMember
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class XmlSerializableAttribute : Attribute
    {
        public XmlSerializableAttribute(XmlSerializationType type)
        {
            Type = type;
        }

        public XmlSerializationType Type { get; private set; }
    }
}
