/*
 * Holds a record whose flat Fields follow the IData contract and whose separate nested dictionary
 * GetJsonData serializes to JSON. The Link methods add top-level nested entries, while
 * SetNestedValue replaces the whole nested dictionary with a single key path.
 */
using Alnotor.Infrastructure.Statistics.Storage;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alnotor.Infrastructure.Statistics.Event
{
    public class YandexMetricaData : IData
    {
        Dictionary<string, object> _fields;
        Dictionary<string, object> _nestedData;

        public YandexMetricaData(string table)
        {
            Table = table;
            _fields = new Dictionary<string, object>();
            _nestedData = new Dictionary<string, object>();
        }

        public string Table { get; set; }

        public IDField Id { get; set; }

        public bool Replace { get; set; }

        public IEnumerable<KeyValuePair<string, object>> Fields
        {
            get
            {
                if (_fields == null)
                {
                    _fields = new Dictionary<string, object>();
                }
                return _fields;
            }
        }

        public Dictionary<string, object> NestedDataList => _nestedData;

        public IEnumerable<string> GetJsonData()
        {
            // Only the nested dictionary is serialized; the flat fields are not part of this JSON.
            yield return JsonConvert.SerializeObject(NestedDataList);
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        public void Add(string key, string value)
        {
            _fields.Add(key, value);
        }

        public void Add(string key, double value)
        {
            _fields.Add(key, value);
        }
        /// <summary>
        /// Stores a string rather than an object, so serialization emits it as an escaped JSON
        /// string; type Int32 gives "{\"__type\": \"Int32:#System\" }". Returns false if the key
        /// already exists.
        /// </summary>
        public bool LinkFieldTypeToNestedData(string key, string type)
        {
            if (NestedDataList.ContainsKey(key))
                return false;

            NestedDataList.Add(key, "{\"__type\": \"" + type + ":#System\" }");

            return true;

        }

        /// <summary>
        /// Adds a top-level numeric entry and returns false for a key that already exists.
        /// </summary>
        public bool LinkFieldsToNestedData(string key, double value)
        {
            if (NestedDataList.ContainsKey(key))
                return false;

            NestedDataList.Add(key, value);

            return true;
        }

        /// <summary>
        /// Discards earlier nested data and builds one chain of 1 to 5 keys, e.g. ["a","b","c"]
        /// with "x" becomes {"a":{"b":{"c":"x"}}}. A null or out-of-range array returns false.
        /// </summary>
        public bool SetNestedValue(string[] keys,string value)
        {
            if (keys == null)
                return false;

            if (keys.Length > 5 || keys.Length == 0)
                return false;

            try
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();

                _nestedData = dict;

                int i = 0;
                // Each key except the last gets a fresh child dictionary that becomes the current
                // level; the loop leaves i at the last index.
                for (i = 0; i < keys.Length - 1; i++)
                {
                    dict.Add(keys[i], new Dictionary<string, object>());

                    dict = (Dictionary<string, object>)dict[keys[i]];
                }
                dict.Add(keys[i], value);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Works like the string overload but stores a double as the leaf.
        /// </summary>
        public bool SetNestedValue(string[] keys, double value)
        {
            if (keys == null)
                return false;

            if (keys.Length > 5 || keys.Length == 0)
                return false;

            try
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();

                _nestedData = dict;

                int i = 0;
                for (i = 0; i < keys.Length-1; i++)
                {
                    dict.Add(keys[i],new Dictionary<string,object>());

                   dict =(Dictionary<string, object>) dict[keys[i]];
                }
                dict.Add(keys[i], value);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
