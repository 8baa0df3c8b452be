/*
 * Presents an object as a string-keyed dictionary of its properties or, while no object is
 * wrapped, as a plain dictionary of values. ObjectWrapper owns a DictionaryWrapper that checks the
 * wrapper's Doc on every call. With Doc set, keys are public property names with a lower-cased
 * first letter, lookups ignore case and writes convert values to the property type through
 * reflection. GetUpdatedObject copies the collected values onto another object, which is how
 * values gathered without a document are applied to one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Alnotor.ZalvaVik.API.Extensions {
    public class ObjectWrapper {
        /// <summary>
        /// While null, values live in the DictionaryWrapper's own dictionary; once set, reads and
        /// writes go to this object's properties.
        /// </summary>
        internal object Doc;
        /// <summary>
        /// Field that Id reads and writes; when a document is wrapped, enumeration and Count skip
        /// it.
        /// </summary>
        private string idFieldName = "Id";
        private readonly IDictionary<string,object> _vals;

        public ObjectWrapper() {
            // No document is set, so the wrapper starts in plain-dictionary mode.
            _vals = new DictionaryWrapper(this, idFieldName);
        }

        public ObjectWrapper(object obj) {
            Doc = obj;
            _vals = new DictionaryWrapper(this, idFieldName);
        }

        public ObjectWrapper(object obj, string idName) {
            idFieldName = idName;
            Doc = obj;
            _vals = new DictionaryWrapper(this, idFieldName);
        }

        public virtual string Id {
            // A missing or null id comes back as an empty string.
            get { return (GetInnerField(idFieldName) ?? "").ToString(); }
            set { SetInnerField(idFieldName, value); }
        }

        public object GetInnerField(string fieldName) {
            if (!_vals.ContainsKey(fieldName)) {
                return null;
            }
            return _vals[fieldName];
        }

        /// <summary>
        /// In document mode both branches reach SetField, so a name matching no property is
        /// ignored. In dictionary mode an existing key, matched case-insensitively, is overwritten
        /// and a new one added.
        /// </summary>
        public void UpdateField(string fieldName, object value) {
            if(_vals.ContainsKey(fieldName)) {
                _vals[fieldName] = value;
            } else
                _vals.Add(fieldName,value);
        }

        public void SetInnerField(string fieldName, object value) {
            UpdateField(fieldName, value);
        }

        /// <summary>
        /// Returns obj itself, changed in place. In document mode the id key is left out of
        /// enumeration and not copied; dictionary mode copies every stored key.
        /// </summary>
        public object GetUpdatedObject(object obj, string idName) {
            ObjectWrapper wrapper = new ObjectWrapper(obj,idName);
            foreach(var val in _vals) {
                wrapper.UpdateField(val.Key,val.Value);
            }
            return wrapper.Doc;
        }

        public IDictionary<string,object> ValuesDictsp1 { get => _vals; }
    }


    public class DictionaryWrapper: IDictionary<string,object> {
        private readonly System.Collections.Generic.Dictionary<string,object> _dict = new System.Collections.Generic.Dictionary<string,object>();
        private readonly ObjectWrapper _wrp;
        private string _id;

        public DictionaryWrapper(ObjectWrapper wrp, string idName) {
            _id = idName;
            _wrp=wrp;
        }

        public IEnumerator<KeyValuePair<string,object>> GetEnumerator() {
            // Document mode snapshots current property values into a new dictionary, so later
            // changes to the object don't show up in an enumeration already started.
            return _wrp.Doc !=null 
                ? Keys.Where(x=>!string.Equals(x,_id,StringComparison.OrdinalIgnoreCase)).ToDictionary(x=>x,x => GetField(x)).GetEnumerator()
                : _dict.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<string,object> item)
        {
            if (_wrp.Doc!=null)
                SetField(item.Key,item.Value);
            else
                _dict.Add(item.Key,item.Value);
        }

        public void Clear()
        {
            // Clear does nothing when a document is wrapped.
            if (_wrp.Doc==null)
                _dict.Clear();
        }

        public bool Contains(KeyValuePair<string,object> item)
        {
            // Only the key is compared; the pair's value is ignored.
            return _wrp.Doc != null 
                ? Keys.Any(x=>String.Equals(x,item.Key,StringComparison.OrdinalIgnoreCase))
                : _dict.Any(x => String.Equals(x.Key, item.Key, StringComparison.OrdinalIgnoreCase));
        }

        public void CopyTo(KeyValuePair<string,object>[] array, int arrayIndex)
        {
            foreach (var pair in this)
                array[arrayIndex++] = pair;
        }

        public bool Remove(KeyValuePair<string,object> item)
        {
            if (_wrp.Doc != null) {
                // In document mode removing means writing null through SetField, and true is
                // returned whether or not a property matched.
                SetField(item.Key, null);
                return true;
            }

            return _dict.Remove(item.Key);
        }

        /// <summary>
        /// Example: properties Id, Name and Price with "Id" as the id field give a count of 2 in
        /// document mode.
        /// </summary>
        public int Count => _wrp.Doc!=null ? Keys.Count(x=>!string.Equals(x,_id,StringComparison.OrdinalIgnoreCase)) : _dict.Count;

        public bool IsReadOnly => false;

        public bool ContainsKey(string key)
        {
            return _wrp.Doc != null 
                ? Keys.Any(x=>String.Equals(x, key, StringComparison.OrdinalIgnoreCase)) 
                : _dict.Any(x=>String.Equals(x.Key,key,StringComparison.OrdinalIgnoreCase));
        }

        public void Add(string key, object value)
        {
            if (_wrp.Doc != null)
                SetField(key,value);
            else
                _dict.Add(key, value);
        }

        public bool Remove(string key)
        {
            if (_wrp.Doc != null)
            {
                SetField(key, null);
                return true;
            }

            return _dict.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            value = null;

            if (_wrp.Doc != null)
            {
                value = GetField(key);
                // True with a null value is possible when the matching property holds null.
                return ContainsKey(key);
            }

            if (_dict.ContainsKey(key))
            {
                value = _dict[key];
                return true;
            }

            return false;
        }

        public object this[string key] 
        {
            // In dictionary mode the stored key is found case-insensitively, so after Add("Name",
            // x) the indexer "name" returns x; an unknown key throws KeyNotFoundException.
            get => _wrp.Doc != null ? GetField(key) : _dict[Keys.FirstOrDefault(x=>String.Equals(x,key,StringComparison.OrdinalIgnoreCase)) ?? key];
            set {
                if (_wrp.Doc != null)
                    SetField(key, value);
                else
                    _dict[Keys.FirstOrDefault(x=>String.Equals(x,key,StringComparison.OrdinalIgnoreCase)) ?? key]=value;
            }
        }

        private void SetField(string name,object value) {

            // The name is matched against the camel-cased Keys, ignoring case.
            var nameField = Keys.FirstOrDefault(x => String.Equals(x, name, StringComparison.OrdinalIgnoreCase));

            if (!String.IsNullOrEmpty(nameField))
            {

                var prop = _wrp.Doc.GetType().GetProperties().FirstOrDefault(x => String.Equals(x.Name, nameField, StringComparison.OrdinalIgnoreCase));

                // Plain scalar path: the property must be settable and the value must not be a
                // list.
                if (prop != null && prop.SetMethod != null && !(value is IList))
                {
                    var typ = prop.PropertyType;
                    // if type of property is genericstructure and this type is Nullable<T> that use NullableConverter type for convert
                    if (typ.IsGenericType && typ.GetGenericTypeDefinition().Equals(typeof(Nullable<>)))
                    {
                        if (value == null)
                        {
                            prop.SetValue(_wrp.Doc, null, null);
                            return;
                        }
                        // Example: for an int? property, null clears it; "5" gives the underlying
                        // int, and Convert.ChangeType turns it into 5.
                        typ = new NullableConverter(prop.PropertyType).UnderlyingType;
                    }
                    // Convert
                    prop.SetValue(_wrp.Doc, typ.IsEnum ? Enum.Parse(typ, value.ToString()) : typ == typeof(Guid) ? new Guid(value.ToString()) : Convert.ChangeType(value, typ), null);
                    return;
                }
                // List properties keep their existing list instance: its items are replaced with
                // the incoming ones without calling the setter, so a property whose list is null
                // is left unchanged.
                if (prop != null && prop.PropertyType.GetInterfaces().Contains(typeof(IList)))
                    if (value != null && value is IList)
                    {
                        var list = prop.GetValue(_wrp.Doc) as IList;
                        if (list != null) {
                            list.Clear();
                            foreach(var item in ((IList)value)) {
                                list.Add(item);
                            }
                        }
                    }
                return;
            }
        }

        private object GetField(String name) {

            var nameField = Keys.FirstOrDefault(x => String.Equals(x, name, StringComparison.OrdinalIgnoreCase));

            if (!String.IsNullOrEmpty(nameField))
            {
                // The property is matched against the requested name case-insensitively.
                var prop = _wrp.Doc.GetType().GetProperties().FirstOrDefault(x => String.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

                if (prop != null)
                    return prop.GetValue(_wrp.Doc);
            }

            return null;
        }

        public ICollection<string> Keys
        {
            get
            {
                // Rebuilt on each call; for example, properties Id and OrderDate give "id" and
                // "orderDate".
                return _wrp.Doc != null ? _wrp.Doc.GetType().GetProperties().Select(x => ToCamelCase(x.Name)).ToList() : _dict.Keys;
            }
        }

        private string ToCamelCase(string st)
        {
            if (st == null) return st;
            if (st.Length == 0) return st;
            // Only the first character is lowered: "URL" becomes "uRL".
            if (!Char.IsUpper(st[0])) return st;
            st = Char.ToLower(st[0]) + (st.Length > 1 ? st.Substring(1) : "");
            return st;
        }

        /// <summary>
        /// In document mode this follows Keys, so unlike enumeration it includes the id field's
        /// value.
        /// </summary>
        public ICollection<object> Values => _wrp.Doc != null ? Keys.Select(GetField).ToList() : _dict.Values;
    }
}
