using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Объект с расширяемым набором полей: свойства класса и дополнительные поля по имени
    /// </summary>
    public interface IExpandable
    {
        FieldValueCollection Fields { get; }
        object GetField(string name);
        void SetField(string name, object value);
        bool Contains(string name);
    }

    /// <summary>
    /// Значение поля
    /// </summary>
    public class FieldValue
    {
        public FieldValue()
        {
        }

        public FieldValue(string fieldName, object value)
        {
            FieldName = fieldName;
            Value = value;
        }

        public string FieldName { get; set; }

        public object Value { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as FieldValue;
            if (other == null)
                return false;
            return FieldName == other.FieldName && object.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return (FieldName ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Коллекция значений полей
    /// </summary>
    public class FieldValueCollection : Collection<FieldValue>
    {
        public FieldValue FindByFieldName(string fieldName)
        {
            return this.FirstOrDefault(f => string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        }

        public void Add(string fieldName, object value)
        {
            Add(new FieldValue(fieldName, value));
        }

        public object this[string fieldName]
        {
            get
            {
                var field = FindByFieldName(fieldName);
                return field == null ? null : field.Value;
            }
            set
            {
                var field = FindByFieldName(fieldName);
                if (field == null)
                    Add(new FieldValue(fieldName, value));
                else
                    field.Value = value;
            }
        }
    }

    /// <summary>
    /// Базовый класс объектов с дополнительными полями
    /// </summary>
    public class Expandable : IExpandable
    {
        private FieldValueCollection _fields = new FieldValueCollection();

        [JsonProperty]
        public FieldValueCollection Fields
        {
            get { return _fields; }
            private set { _fields = value ?? new FieldValueCollection(); }
        }

        /// <summary>
        /// Дополнительные поля в виде словаря (динамические свойства API)
        /// </summary>
        [JsonIgnore]
        public IDictionary<string, object> FieldsEngDictionary
        {
            get { return new FieldsDictionary(_fields); }
        }

        private PropertyInfo FindProperty(string name)
        {
            var prop = GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop == null || prop.Name == "Fields" || prop.Name == "FieldsEngDictionary" || prop.GetIndexParameters().Length > 0)
                return null;
            return prop;
        }

        public bool Contains(string name)
        {
            return FindProperty(name) != null || _fields.FindByFieldName(name) != null;
        }

        public object GetField(string name)
        {
            var prop = FindProperty(name);
            if (prop != null)
                return prop.GetValue(this);
            return _fields[name];
        }

        public virtual void SetField(string name, object value)
        {
            var prop = FindProperty(name);
            if (prop != null && prop.CanWrite)
            {
                if (value != null && !prop.PropertyType.IsInstanceOfType(value))
                {
                    var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                        value = Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
                }
                prop.SetValue(this, value);
                return;
            }
            if (prop != null)
                return;
            _fields[name] = value;
        }
    }

    /// <summary>
    /// Проверка объекта с дополнительными полями перед сохранением
    /// </summary>
    public static class ExpandableChecker<T> where T : IExpandable
    {
        /// <summary>
        /// Пустые имена полей не допускаются, повторяющиеся имена сводятся к последнему значению
        /// </summary>
        public static void Check(T item)
        {
            if (item == null)
                return;
            var fields = item.Fields;
            for (int i = fields.Count - 1; i >= 0; i--)
            {
                var field = fields[i];
                if (string.IsNullOrEmpty(field.FieldName))
                    throw new InvalidOperationException("Поле без имени в объекте " + typeof(T).Name);
                for (int j = 0; j < i; j++)
                {
                    if (string.Equals(fields[j].FieldName, field.FieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        fields.RemoveAt(j);
                        i--;
                        j--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Словарь поверх коллекции значений полей
    /// </summary>
    internal class FieldsDictionary : IDictionary<string, object>
    {
        private readonly FieldValueCollection _fields;

        public FieldsDictionary(FieldValueCollection fields)
        {
            _fields = fields;
        }

        public object this[string key]
        {
            get
            {
                var f = _fields.FindByFieldName(key);
                if (f == null)
                    throw new KeyNotFoundException(key);
                return f.Value;
            }
            set { _fields[key] = value; }
        }

        public ICollection<string> Keys { get { return _fields.Select(f => f.FieldName).ToList(); } }
        public ICollection<object> Values { get { return _fields.Select(f => f.Value).ToList(); } }
        public int Count { get { return _fields.Count; } }
        public bool IsReadOnly { get { return false; } }

        public void Add(string key, object value)
        {
            if (ContainsKey(key))
                throw new ArgumentException("Duplicate field " + key);
            _fields.Add(new FieldValue(key, value));
        }

        public void Add(KeyValuePair<string, object> item) { Add(item.Key, item.Value); }
        public void Clear() { _fields.Clear(); }
        public bool Contains(KeyValuePair<string, object> item) { return ContainsKey(item.Key) && Equals(this[item.Key], item.Value); }
        public bool ContainsKey(string key) { return _fields.FindByFieldName(key) != null; }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            foreach (var pair in this)
                array[arrayIndex++] = pair;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _fields.Select(f => new KeyValuePair<string, object>(f.FieldName, f.Value)).ToList().GetEnumerator();
        }

        public bool Remove(string key)
        {
            var f = _fields.FindByFieldName(key);
            return f != null && _fields.Remove(f);
        }

        public bool Remove(KeyValuePair<string, object> item) { return Remove(item.Key); }

        public bool TryGetValue(string key, out object value)
        {
            var f = _fields.FindByFieldName(key);
            value = f == null ? null : f.Value;
            return f != null;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
