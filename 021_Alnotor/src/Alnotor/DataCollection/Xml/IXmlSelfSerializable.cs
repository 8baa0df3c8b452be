using System;
using System.Globalization;
using System.Xml.Linq;

namespace Alnotor.DataCollection.Xml
{
    /// <summary>
    /// Объект, который сам пишет свои данные (WriteObjectData) и читает их конструктором (XmlSerializationSchema, XmlSerializationFormatter)
    /// </summary>
    public interface IXmlSelfSerializable
    {
        void WriteObjectData(XmlSerializationSchema schema, XmlSerializationFormatter formater);
    }

    /// <summary>
    /// Описание сериализуемого типа
    /// </summary>
    public class XmlSerializationSchema
    {
        public XmlSerializationSchema(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    /// <summary>
    /// Чтение и запись атрибутов элемента самосериализуемого объекта
    /// </summary>
    public class XmlSerializationFormatter
    {
        public XmlSerializationFormatter(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; private set; }

        /// <summary>
        /// Значение атрибута; null, если его нет
        /// </summary>
        public string ReadAttribute(XmlSerializationSchema schema, string name, bool encoded)
        {
            return (string)Element.Attribute(name);
        }

        /// <summary>
        /// Пишет значение в атрибут; null не пишется
        /// </summary>
        public void WriteAttribute(XmlSerializationSchema schema, string name, object value, bool encoded)
        {
            if (value == null)
                return;
            if (value is DateTime)
                Element.SetAttributeValue(name, ((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            else
                Element.SetAttributeValue(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
