using System;
using System.Collections.Generic;
using System.Globalization;

namespace Alnotor.Printing.Labels
{
    public partial class DesignPageInfo
    {
        /// <summary>
        /// The value under key as T (a boxed T, or a value that converts to T, such as "40" for an
        /// int); null when the key is missing or the value does not convert.
        /// </summary>
        public static T? GetValueFromDictionary<T>(Dictionary<string, object> dict, string key) where T : struct
        {
            object value;
            if (dict == null || !dict.TryGetValue(key, out value) || value == null)
            {
                return null;
            }
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
