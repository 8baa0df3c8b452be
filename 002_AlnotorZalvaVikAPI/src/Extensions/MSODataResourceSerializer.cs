/*
 * Writes OData responses without the properties marked as not writable. CreateResource removes
 * such complex and navigation properties from the select/expand node before the base class builds
 * the resource, and CreateStructuralProperty returns null for each such structural property.
 * CheckProperty decides both cases. It finds the CLR type behind the property's declaring type and
 * checks the lowercase name against a per-type cache built once from the property attributes.
 * Every resource built here also gets a type annotation.
 */
using Alnotor.Common.API;
using Microsoft.OData;
using Microsoft.OData.Edm;
using System;
using System.Collections.Generic;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Formatter.Serialization;


namespace Alnotor.ZalvaVik.API.Extensions
{
    /// <summary>
    /// Удаление ненужных свойст из DTO при сериализации в поток данных,
    /// атрибут которых содержит [ApiNonSerializable] с типом Both или Write
    /// </summary>
    public class MSODataResourceSerializer : ODataResourceSerializer
    {
        /// <summary>
        /// Per-type list of lowercase names to leave out, replaced as a whole under _lock so
        /// readers outside the lock always see a complete dictionary.
        /// </summary>
        private volatile Dictionary<Type, List<string>> ignoredProps = new Dictionary<Type, List<string>>();
        private readonly object _lock = new object();
        public MSODataResourceSerializer(ODataSerializerProvider serializerProvider) : base(serializerProvider)
        {
        }

        public override ODataResource CreateResource(SelectExpandNode selectExpandNode, ResourceContext resourceContext)
        {
            List<IEdmProperty> removedProps = new List<IEdmProperty>();

            ODataResource resoure;
            // A null set is treated as empty; removals are collected first because removing from
            // the set while enumerating it would throw.
            foreach (IEdmStructuralProperty prop in selectExpandNode.SelectedComplexProperties ?? new HashSet<IEdmStructuralProperty>())
            {
                if (!CheckProperty(prop.DeclaringType, prop.Name.ToLower(), resourceContext))
                {
                    removedProps.Add(prop);
                }
            }
            if (removedProps.Count > 0)
            {
                foreach (IEdmStructuralProperty prop in removedProps)
                {
                    // The node is changed in place, so the base call below works with the reduced
                    // selection.
                    selectExpandNode.SelectedComplexProperties.Remove(prop);
                }
                // Cleared so the same list collects the navigation properties next.
                removedProps.Clear();
            }

            foreach (IEdmNavigationProperty prop in selectExpandNode.SelectedNavigationProperties ?? new HashSet<IEdmNavigationProperty>())
            {
                if (!CheckProperty(prop.DeclaringType, prop.Name.ToLower(), resourceContext))
                {
                    removedProps.Add(prop);
                }
            }
            if (removedProps.Count > 0)
            {
                foreach (IEdmProperty prop in removedProps)
                {
                    selectExpandNode.SelectedNavigationProperties.Remove(prop as IEdmNavigationProperty);
                }
                removedProps.Clear();
            }

            resoure = base.CreateResource(selectExpandNode, resourceContext);
            // A type annotation with a null type name is set when the base left none; with a null
            // name no odata.type is written for the resource.
            if (resoure.TypeAnnotation == null)
            {
                resoure.TypeAnnotation = new ODataTypeAnnotation(null);
            }

            return resoure;
        }

        public override ODataProperty CreateStructuralProperty(IEdmStructuralProperty structuralProperty, ResourceContext resourceContext)
        {
            // Returns null instead of building the property when its name is excluded.
            if (!CheckProperty(structuralProperty.DeclaringType, structuralProperty.Name.ToLower(), resourceContext))
            {
                return null;
            }
            return base.CreateStructuralProperty(structuralProperty, resourceContext);
        }

        private bool CheckProperty(IEdmStructuredType declaringType, string name, ResourceContext resourceContext)
        {
            Type resType = null;
            try
            {
                // The CLR type comes from the model's annotation on the declaring type; without
                // one, the runtime type of the resource instance is used.
                var clrType = resourceContext.EdmModel.GetAnnotationValue<ClrTypeAnnotation>(declaringType); 
                if (clrType != null)
                {                    
                    resType = clrType.ClrType;
                }
                else
                {
                    resType = resourceContext.ResourceInstance?.GetType();                    
                }
            }
            catch { }

            // If no type was found, including when the lookup threw, the property is kept.
            if (resType != null)
            {
                if (!ignoredProps.ContainsKey(resType))
                {
                    lock (_lock)
                    {
                        // Checked again inside the lock so two threads can't both add the same
                        // type, which Dictionary.Add would reject.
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
                                            || customAttrib != null && customAttrib.NonSerializableType == ApiNonSerializableAttribute.ApiNonSerializableType.Write)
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

                // Each caller passes name already lowercased, so the match ignores case.
                if (ignoredProps[resType].Contains(name))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
