/*
 * Reads OData request bodies while skipping properties marked as not readable. For each CLR type
 * it builds a list of lowercase property names to skip once and caches it. Any incoming property
 * whose lowercased name is in that list is never applied. Other properties pass through
 * ConvertValueIfUntyped, which turns untyped values holding a JSON string literal into plain
 * strings, before the base class applies them.
 */
using Alnotor.Common.API;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Microsoft.AspNet.OData.Formatter.Deserialization;

namespace Alnotor.ZalvaVik.API.Extensions
{
    /// <summary>
    /// Удаление ненужных свойст из DTO при десереализации из потока данных,
    /// атрибут которых содержит [ApiNonSerializable] с типом Both или Read
    /// </summary>
    public class MSODataResourceDeserializer : ODataResourceDeserializer
    {
        /// <summary>
        /// Json.NET settings used only to parse untyped string literals.
        /// </summary>
        private static readonly JsonSerializerSettings _deserializerSettings =
         new JsonSerializerSettings
         {
             StringEscapeHandling = StringEscapeHandling.Default
         };

        /// <summary>
        /// Per-type cache of skipped names; it is never modified after publication: a writer copies
        /// it, adds one type and swaps the reference, so readers outside the lock always see a
        /// complete dictionary.
        /// </summary>
        private volatile Dictionary<Type, List<string>> ignoredProps = new Dictionary<Type, List<string>>();
        private readonly object _lock = new object();

        public MSODataResourceDeserializer(ODataDeserializerProvider deserializerProvider)
            : base(deserializerProvider)
        { }

        public override void ApplyStructuralProperty(object resource, ODataProperty structuralProperty, IEdmStructuredTypeReference structuredType, ODataDeserializerContext readContext)
        {
            // A null resource has no type to check, so its property goes straight to the base
            // class.
            var resType = resource?.GetType();
            if (resType != null)
            {
                // Double-checked: the first test avoids the lock once a type is cached, the second
                // stops two threads from adding the same type, which Dictionary.Add would reject
                // with an exception.
                if (!ignoredProps.ContainsKey(resType))
                {
                    lock (_lock)
                    {
                        if (!ignoredProps.ContainsKey(resType))
                        {
                            var propNames = new List<string>();
                            var properties = resType.GetProperties();
                            foreach (var p in properties)
                            {
                                var customAttributes = p.GetCustomAttributes(typeof(ApiNonSerializableAttribute), true);
                                if (customAttributes != null)
                                {
                                    foreach (var attr in customAttributes)
                                    {
                                        var customAttrib = customAttributes[0] as ApiNonSerializableAttribute;
                                        if (customAttrib != null && customAttrib.NonSerializableType == ApiNonSerializableAttribute.ApiNonSerializableType.Both
                                            || customAttrib != null && customAttrib.NonSerializableType == ApiNonSerializableAttribute.ApiNonSerializableType.Read)
                                        {
                                            propNames.Add(p.Name.ToLower());
                                        }
                                    }
                                }
                            }
                            var updated = new Dictionary<Type, List<string>>(ignoredProps);
                            updated.Add(resType, propNames);
                            ignoredProps = updated;
                        }
                    };
                }

                // Both sides are lowercased, so "Name" in the payload matches a property declared
                // as "name" or "NAME".
                if (ignoredProps[resType].Contains(structuralProperty.Name.ToLower()))
                {
                    // Returning early leaves the resource's property untouched.
                    return;
                }
            }

            base.ApplyStructuralProperty(resource, ConvertValueIfUntyped(structuralProperty), structuredType, readContext);
        }

        private static ODataProperty ConvertValueIfUntyped(ODataProperty structuralProperty)
        {
            if (structuralProperty is null)
            {
                return structuralProperty;
            }
            if (structuralProperty.Value is ODataUntypedValue untypedValue)
            {
                string rawValue = untypedValue.RawValue;
                if (!string.IsNullOrEmpty(rawValue) && rawValue.StartsWith("\"") && rawValue.EndsWith("\""))
                {
                    string str = JsonConvert.DeserializeObject<string>(rawValue, _deserializerSettings);
                    structuralProperty.Value = str;
                }
            }
            return structuralProperty;
        }
    }
}
