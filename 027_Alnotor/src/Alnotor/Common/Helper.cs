using System;
using System.Collections.Generic;

namespace Alnotor.Common
{
    public static class Helper
    {
        /// <summary>
        /// Все значения перечисления
        /// </summary>
        public static List<T> GetEnumValues<T>()
        {
            List<T> result = new List<T>();
            foreach (object value in Enum.GetValues(typeof(T)))
                result.Add((T)value);
            return result;
        }
    }
}
