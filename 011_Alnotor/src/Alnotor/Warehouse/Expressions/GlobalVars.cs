using System.Collections.Generic;

namespace Alnotor.Warehouse.Expressions
{
    /// <summary>
    /// Глобальные переменные клиента: значения по имени, общие для всех действий.
    /// </summary>
    public class GlobalVars
    {
        private static readonly GlobalVars one = new GlobalVars();
        private readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public static GlobalVars GetOne()
        {
            return one;
        }

        public object GetField(string name)
        {
            lock (fields)
            {
                object value;
                return fields.TryGetValue(name, out value) ? value : null;
            }
        }

        public void SetField(string name, object value)
        {
            lock (fields)
                fields[name] = value;
        }
    }
}
