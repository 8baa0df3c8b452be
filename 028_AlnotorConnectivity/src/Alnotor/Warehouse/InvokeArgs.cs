using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alnotor.Warehouse
{
    /// <summary>
    /// Именованные аргументы вызова метода коннектора
    /// </summary>
    public class InvokeArgs
    {
        private readonly Dictionary<string, object> _args = new Dictionary<string, object>();

        public object this[string name]
        {
            get { return GetArg(name); }
            set { _args[name] = value; }
        }

        /// <summary>
        /// Все аргументы по имени (так их пишет и читает XmlSerializer)
        /// </summary>
        public Dictionary<string, object> Items
        {
            get { return _args; }
            set
            {
                _args.Clear();
                if (value != null)
                    foreach (KeyValuePair<string, object> pair in value)
                        _args[pair.Key] = pair.Value;
            }
        }

        public bool Contains(string name)
        {
            return _args.ContainsKey(name);
        }

        public object GetArg(string name)
        {
            object value;
            return _args.TryGetValue(name, out value) ? value : null;
        }

        public T GetValue<T>(string name)
        {
            object value = GetArg(name);
            if (value == null)
                return default(T);
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public string GetString(string name)
        {
            object value = GetArg(name);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int GetInt(string name)
        {
            return GetValue<int>(name);
        }

        public bool GetBoolean(string name)
        {
            return GetValue<bool>(name);
        }
    }

    /// <summary>
    /// Результат вызова метода коннектора: Result и именованные значения
    /// </summary>
    public class InvokeResult : InvokeArgs
    {
        public object Result { get; set; }

        public InvokeArgs Results
        {
            get { return this; }
        }
    }
}
