using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Alnotor.DataCollection.Xml
{
    /// <summary>
    /// Сериализатор объектов в XML, не требующий знать тип заранее: корневой элемент называется по типу объекта
    /// (атрибут type хранит полное имя типа). Пишутся открытые свойства с get и set, открытые поля и
    /// свойства-списки только для чтения (они заполняются на месте); элемент называется по члену или по его [XmlElement].
    /// [XmlIgnore] и [NonSerialized] пропускаются.
    /// Элементы списка называются по типу элемента; значение другого типа, чем объявлен, получает атрибут type.
    /// IXmlSelfSerializable пишет себя сам (WriteObjectData) и читается своим конструктором (schema, formatter).
    /// </summary>
    public class XmlSerializer
    {
        const string TYPE_ATTRIBUTE = "type";
        const string NULL_ATTRIBUTE = "null";

        readonly TypeProvider _typeProvider = new TypeProvider();

        public TypeProvider TypeProvider
        {
            get { return _typeProvider; }
        }

        public string Serialize(object obj)
        {
            return ToElement(obj).ToString();
        }

        public void Serialize(object obj, string fileName)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            new XDocument(new XDeclaration("1.0", "utf-8", null), ToElement(obj)).Save(fileName);
        }

        public object Deserialize(string xml)
        {
            return FromElement(XElement.Parse(xml));
        }

        public object Deserialize(Stream stream)
        {
            return FromElement(XDocument.Load(stream).Root);
        }

        public object DeserializeFile(string fileName)
        {
            return FromElement(XDocument.Load(fileName).Root);
        }

        public static XmlReader CreateReader(string fileName)
        {
            return XmlReader.Create(fileName, new XmlReaderSettings { IgnoreComments = true, IgnoreWhitespace = true });
        }

        XElement ToElement(object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            Type type = obj.GetType();
            XElement root = new XElement(ElementName(type));
            root.SetAttributeValue(TYPE_ATTRIBUTE, type.FullName);
            WriteContent(root, obj, type);
            return root;
        }

        object FromElement(XElement root)
        {
            string typeName = (string)root.Attribute(TYPE_ATTRIBUTE);
            Type type = (typeName != null ? _typeProvider.Find(typeName) : null) ?? _typeProvider.Find(root.Name.LocalName);
            if (type == null)
                throw new SerializationTypeException(typeName ?? root.Name.LocalName);
            return ReadValue(root, type);
        }

        static string ElementName(Type type)
        {
            string name = type.Name;
            int tick = name.IndexOf('`');
            if (tick > 0)
                name = name.Substring(0, tick);
            if (type.IsArray)
                name = "ArrayOf" + ElementName(type.GetElementType());
            return XmlConvert.EncodeLocalName(name);
        }

        static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(Guid) || type == typeof(TimeSpan) || type == typeof(Version)
                || type == typeof(Uri) || type == typeof(byte[]);
        }

        static IEnumerable<MemberInfo> Members(Type type)
        {
            foreach (PropertyInfo p in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.GetIndexParameters().Length > 0 || !p.CanRead || Ignored(p))
                    continue;
                bool settable = p.CanWrite && p.GetSetMethod() != null;
                if (settable || (typeof(IList).IsAssignableFrom(p.PropertyType) && !p.PropertyType.IsArray))
                    yield return p;
            }
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!f.IsInitOnly && !Ignored(f))
                    yield return f;
            }
        }

        static bool Ignored(MemberInfo m)
        {
            return m.IsDefined(typeof(System.Xml.Serialization.XmlIgnoreAttribute), true) || m.IsDefined(typeof(NonSerializedAttribute), true);
        }

        static string MemberName(MemberInfo m)
        {
            var element = (System.Xml.Serialization.XmlElementAttribute)Attribute.GetCustomAttribute(m, typeof(System.Xml.Serialization.XmlElementAttribute));
            return element != null && !string.IsNullOrEmpty(element.ElementName) ? element.ElementName : m.Name;
        }

        static Type MemberType(MemberInfo m)
        {
            PropertyInfo p = m as PropertyInfo;
            return p != null ? p.PropertyType : ((FieldInfo)m).FieldType;
        }

        static object GetMember(MemberInfo m, object obj)
        {
            PropertyInfo p = m as PropertyInfo;
            return p != null ? p.GetValue(obj, null) : ((FieldInfo)m).GetValue(obj);
        }

        static bool CanSet(MemberInfo m)
        {
            PropertyInfo p = m as PropertyInfo;
            return p == null || (p.CanWrite && p.GetSetMethod() != null);
        }

        static void SetMember(MemberInfo m, object obj, object value)
        {
            PropertyInfo p = m as PropertyInfo;
            if (p != null)
                p.SetValue(obj, value, null);
            else
                ((FieldInfo)m).SetValue(obj, value);
        }

        static Type ItemType(Type listType)
        {
            if (listType.IsArray)
                return listType.GetElementType();
            for (Type t = listType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericArguments().Length == 1)
                    return t.GetGenericArguments()[0];
            }
            foreach (Type i in listType.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))
                    return i.GetGenericArguments()[0];
            }
            return typeof(object);
        }

        void WriteValue(XElement element, object value, Type declared)
        {
            Type type = value.GetType();
            Type plain = Nullable.GetUnderlyingType(declared) ?? declared;
            if (type != plain)
                element.SetAttributeValue(TYPE_ATTRIBUTE, type.FullName);
            WriteContent(element, value, type);
        }

        void WriteContent(XElement element, object value, Type type)
        {
            if (IsSimple(type))
            {
                element.Value = SimpleToString(value);
            }
            else if (value is IDictionary)
            {
                IDictionary dict = (IDictionary)value;
                Type[] args = type.IsGenericType ? type.GetGenericArguments() : new Type[] { typeof(object), typeof(object) };
                foreach (DictionaryEntry entry in dict)
                {
                    XElement item = new XElement("Item");
                    XElement key = new XElement("Key");
                    WriteValue(key, entry.Key, args[0]);
                    item.Add(key);
                    if (entry.Value != null)
                    {
                        XElement val = new XElement("Value");
                        WriteValue(val, entry.Value, args.Length > 1 ? args[1] : typeof(object));
                        item.Add(val);
                    }
                    element.Add(item);
                }
            }
            else if (value is IEnumerable && (value is IList || type.IsArray))
            {
                Type itemType = ItemType(type);
                foreach (object item in (IEnumerable)value)
                {
                    if (item == null)
                    {
                        XElement nullItem = new XElement(ElementName(itemType));
                        nullItem.SetAttributeValue(NULL_ATTRIBUTE, "true");
                        element.Add(nullItem);
                        continue;
                    }
                    XElement child = new XElement(ElementName(item.GetType()));
                    WriteValue(child, item, itemType);
                    element.Add(child);
                }
            }
            else if (value is IXmlSelfSerializable)
            {
                ((IXmlSelfSerializable)value).WriteObjectData(new XmlSerializationSchema(type), new XmlSerializationFormatter(element));
            }
            else
            {
                foreach (MemberInfo m in Members(type))
                {
                    object memberValue = GetMember(m, value);
                    if (memberValue == null)
                        continue;
                    XElement child = new XElement(XmlConvert.EncodeLocalName(MemberName(m)));
                    WriteValue(child, memberValue, MemberType(m));
                    element.Add(child);
                }
            }
        }

        object ReadValue(XElement element, Type declared)
        {
            if ((string)element.Attribute(NULL_ATTRIBUTE) == "true")
                return null;
            Type type = declared;
            string typeName = (string)element.Attribute(TYPE_ATTRIBUTE);
            if (typeName != null)
            {
                type = _typeProvider.Find(typeName);
                if (type == null)
                    throw new SerializationTypeException(typeName);
            }
            type = Nullable.GetUnderlyingType(type) ?? type;

            if (IsSimple(type))
                return SimpleFromString(element.Value, type);

            if (type.IsArray)
            {
                Type itemType = type.GetElementType();
                List<object> items = element.Elements().Select(e => ReadItem(e, itemType)).ToList();
                Array array = Array.CreateInstance(itemType, items.Count);
                for (int i = 0; i < items.Count; i++)
                    array.SetValue(items[i], i);
                return array;
            }

            if (typeof(IXmlSelfSerializable).IsAssignableFrom(type))
            {
                ConstructorInfo reading = type.GetConstructor(new[] { typeof(XmlSerializationSchema), typeof(XmlSerializationFormatter) });
                if (reading != null)
                    return reading.Invoke(new object[] { new XmlSerializationSchema(type), new XmlSerializationFormatter(element) });
            }

            object obj = Activator.CreateInstance(type, true);
            Populate(element, obj, type);
            return obj;
        }

        object ReadItem(XElement element, Type itemType)
        {
            if (element.Attribute(TYPE_ATTRIBUTE) == null && element.Name.LocalName != ElementName(itemType) && !IsSimple(itemType))
            {
                Type named = _typeProvider.Find(XmlConvert.DecodeName(element.Name.LocalName));
                if (named != null && itemType.IsAssignableFrom(named))
                    return ReadValue(element, named);
            }
            return ReadValue(element, itemType);
        }

        void Populate(XElement element, object obj, Type type)
        {
            if (obj is IDictionary)
            {
                IDictionary dict = (IDictionary)obj;
                Type[] args = type.IsGenericType ? type.GetGenericArguments() : new Type[] { typeof(object), typeof(object) };
                foreach (XElement item in element.Elements("Item"))
                {
                    object key = ReadValue(item.Element("Key"), args[0]);
                    XElement val = item.Element("Value");
                    dict[key] = val == null ? null : ReadValue(val, args.Length > 1 ? args[1] : typeof(object));
                }
                return;
            }
            if (obj is IList)
            {
                IList list = (IList)obj;
                Type itemType = ItemType(type);
                foreach (XElement item in element.Elements())
                    list.Add(ReadItem(item, itemType));
                return;
            }
            Dictionary<string, MemberInfo> members = Members(type).GroupBy(MemberName).ToDictionary(g => g.Key, g => g.First());
            foreach (XElement child in element.Elements())
            {
                MemberInfo m;
                if (!members.TryGetValue(XmlConvert.DecodeName(child.Name.LocalName), out m))
                    continue;
                Type memberType = MemberType(m);
                if (!CanSet(m))
                {
                    IList target = GetMember(m, obj) as IList;
                    if (target != null)
                    {
                        target.Clear();
                        Populate(child, target, target.GetType());
                    }
                    continue;
                }
                SetMember(m, obj, ReadValue(child, memberType));
            }
        }

        static string SimpleToString(object value)
        {
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is DateTimeOffset)
                return ((DateTimeOffset)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "true" : "false";
            IFormattable f = value as IFormattable;
            if (f != null && !(value is Enum))
                return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }

        static object SimpleFromString(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(byte[]))
                return Convert.FromBase64String(text);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(bool))
                return XmlConvert.ToBoolean(text.ToLowerInvariant());
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(DateTimeOffset))
                return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(Guid))
                return new Guid(text);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(Version))
                return new Version(text);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Тип, названный в XML, не найден.
    /// </summary>
    public class SerializationTypeException : Exception
    {
        public SerializationTypeException(string typeName)
            : base("Type '" + typeName + "' is not known to the serializer.")
        {
        }
    }
}
