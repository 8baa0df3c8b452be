/*
 * Helpers for copying entity data and for setting the result type of an OData request.
 * UpdateEntity copies the settable public properties of one IExpandable onto another, then its
 * dynamic Fields entries, so a field whose name matches a property is written last.
 * SetOkReturnType looks up the model type whose CLR annotation equals the given type. For an
 * IEnumerable<T> it uses a collection of T's model type instead, and it writes the result into the
 * request's OData path by reflection; ToEdmTypeReference and ExtractGenericInterface support that
 * lookup.
 */
using Alnotor.Warehouse;
using Microsoft.OData.Edm;
using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing;

namespace Alnotor.ZalvaVik.API.Extensions
{
    public static class ExpandableExtension
    {

        /// <summary>
        /// Returns update itself; nothing is copied when either side is null.
        /// </summary>
        public static IExpandable UpdateEntity(this IExpandable update, IExpandable from)
        {
            if (update != null && from != null)
            {
                foreach (var prop in from.GetType().GetProperties())
                {
                    // The Fields collection itself is not copied as a value; its entries are
                    // applied one by one in the next loop.
                    if (prop.Name != "Fields" && prop.SetMethod != null)
                    {
                        update.SetField(prop.Name, from.GetField(prop.Name));
                    }
                }
                foreach (FieldValue field in from.Fields)
                {
                    update.SetField(field.FieldName, field.Value);
                }

            }
            return update;
        }

        public static void SetOkReturnType(Type type, HttpRequestMessage request)
        {
            ODataPath path = request.ODataProperties().Path;

            IEdmModel model = request.GetModel();

            IEdmType returnType = null;
            // For a type such as List<Cell> the matching interface is IEnumerable<Cell>, so the
            // return type becomes a nullable collection of Cell's model type.
            Type genericType = ExtractGenericInterface(type, typeof(System.Collections.Generic.IEnumerable<>));
            if (genericType != null) {
                Type genericArgument = genericType.GetGenericArguments()[0];
                returnType = new EdmCollectionType(ToEdmTypeReference(
                       model.SchemaElements.OfType<IEdmType>()
                       .Select(edmType => new { EdmType = edmType, Annotation = model.GetAnnotationValue<ClrTypeAnnotation>(edmType) })
                       .Where(tuple => tuple.Annotation != null && tuple.Annotation.ClrType == genericArgument)
                       .Select(tuple => tuple.EdmType)
                        .SingleOrDefault(),
                       true));
            }
            else
            {                        
                // SingleOrDefault gives null when no model type maps to the CLR type and throws
                // when more than one does.
                returnType = model.SchemaElements.OfType<IEdmType>()
                    .Select(edmType => new { EdmType = edmType, Annotation = model.GetAnnotationValue<ClrTypeAnnotation>(edmType) })
                    .Where(tuple => tuple.Annotation != null && tuple.Annotation.ClrType == type)
                    .Select(tuple => tuple.EdmType)
                    .SingleOrDefault();
            }
            // The lookup is by name, so this depends on ODataPath having a non-public instance
            // field called _edmType.
            path.GetType().GetField("_edmType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(path, returnType);
        }

        /// <summary>
        /// Converts to EdmTypeReference.
        /// </summary>
        /// <param name="edmType">The Edm type.</param>
        /// <param name="isNullable">True, if nullable.</param>
        /// <returns>The EdmTypeReference.</returns>
        public static IEdmTypeReference ToEdmTypeReference(IEdmType edmType, bool isNullable)
        {
            switch (edmType.TypeKind)
            {
                case EdmTypeKind.Collection:
                    // A collection reference takes no nullability, so isNullable is ignored for
                    // collections.
                    return new EdmCollectionTypeReference(edmType as IEdmCollectionType);
                case EdmTypeKind.Complex:
                    return new EdmComplexTypeReference(edmType as IEdmComplexType, isNullable);
                case EdmTypeKind.Entity:
                    return new EdmEntityTypeReference(edmType as IEdmEntityType, isNullable);
                case EdmTypeKind.EntityReference:
                    return new EdmEntityReferenceTypeReference(edmType as IEdmEntityReferenceType, isNullable);
                case EdmTypeKind.Enum:
                    return new EdmEnumTypeReference(edmType as IEdmEnumType, isNullable);
                case EdmTypeKind.Primitive:
                    return EdmCoreModel.Instance.GetPrimitive((edmType as IEdmPrimitiveType).PrimitiveKind, isNullable);
            }
            // Any other kind, such as TypeDefinition or Untyped, throws.
            throw new ArgumentOutOfRangeException("edmType");
        }

        private static Type ExtractGenericInterface(Type queryType, Type interfaceType)
        {
            Func<Type, bool> matchesInterface = t => t.IsGenericType && t.GetGenericTypeDefinition() == interfaceType;
            // Returns queryType itself when it is the closed generic interface, otherwise the
            // first such interface it implements, or null.
            return matchesInterface(queryType) ? queryType : queryType.GetInterfaces().FirstOrDefault(matchesInterface);
        }

    }
}
