/*
 * Turns an OData resource-set payload into a sequence whose elements are cast to a CLR type looked
 * up by the EDM element type's full name. For target types assignable to IEnumerable, Read
 * resolves the expected EDM collection type, opens a resource-set reader bound to the current
 * path's entity set, reads the payload into a wrapper tree and lets the inherited ReadInline build
 * the objects. Other target types go straight to the base Read. GetEdmType prefers the type
 * already on the read context and otherwise asks a non-public Web API OData helper through
 * reflection.
 */
using System;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using System.Collections;
using System.Reflection;
using Microsoft.OData;
using Microsoft.OData.Edm;
using System.Linq;
using Alnotor.ZalvaVik.API.V1;
using Microsoft.AspNet.OData;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.Extensions {
    public class MSODataResourceSetDeserializer : Microsoft.AspNet.OData.Formatter.Deserialization.ODataResourceSetDeserializer {
        public MSODataResourceSetDeserializer(ODataDeserializerProvider deserializerProvider) : base(deserializerProvider){	}

        public override object Read(ODataMessageReader messageReader, Type type, ODataDeserializerContext readContext) {
            if (typeof(IEnumerable).IsAssignableFrom(type)) {
                object result = null;
                try {
                    if (messageReader == null) {
                        throw new ArgumentNullException("messageReader");
                    }
                    IEdmTypeReference expectedType = GetEdmType(type, readContext);
                    // Only collections of structured (entity or complex) elements are accepted;
                    // anything else is rejected before the payload is touched.
                    if (!expectedType.IsCollection() || !expectedType.AsCollection().ElementType().IsStructured()) {
                        throw new ArgumentException(
                            "edmType" + EdmTypeKind.Complex + " or " + EdmTypeKind.Entity);
                    }

                    // Only an entity set or another IEdmEntitySetBase survives the `as` cast; any
                    // other navigation source is passed on as null.
                    var edmNavigationSource = readContext.Path.NavigationSource as IEdmEntitySetBase;

                    // The reader is keyed to the base type of the element type.
                    var resourceSetReader = messageReader.CreateODataResourceSetReader(edmNavigationSource, expectedType.AsCollection().ElementType().AsStructured().BaseType());

                    // Reads the whole payload into an in-memory wrapper tree before any CLR
                    // objects are built.
                    var resourceSetWrapper = resourceSetReader.ReadResourceOrResourceSet();
                    result = ReadInline(resourceSetWrapper, expectedType, readContext);
                    // The EDM full name must equal a CLR namespace-qualified name:
                    // "Alnotor.ZalvaVik.API.V1.Foo" is searched in the assembly holding
                    // ModelBuilder, and any other name, such as one under Alnotor.Warehouse, in
                    // the assembly holding Document. A name with no matching type yields null.
                    var actualType = (expectedType.AsCollection().ElementType().AsStructured().Definition as IEdmSchemaType).FullName()
                                                .StartsWith("Alnotor.ZalvaVik.API") ? typeof(ModelBuilder).Assembly.GetType((expectedType.AsCollection().ElementType().AsStructured().Definition as IEdmSchemaType).FullName()) : typeof(Document).Assembly.GetType((expectedType.AsCollection().ElementType().AsStructured().Definition as IEdmSchemaType).FullName());
                    if (actualType != null) {
                        // The element type is known only at run time, so Enumerable.Cast<T> is
                        // built and invoked by reflection. Elements are cast lazily as the caller
                        // enumerates.
                        return typeof(System.Linq.Enumerable).GetMethod("Cast").MakeGenericMethod(actualType).Invoke(null,new object[] { result }) as IEnumerable;
                    }
                    // With no matching CLR type, the untyped ReadInline result is returned.
                    return result;
                } catch (Exception) {
                    throw;
                    
                }

            }

            return base.Read(messageReader, type, readContext);
        }

        internal static IEdmTypeReference GetEdmType(Type type, ODataDeserializerContext readContext) {
            if (readContext.ResourceEdmType != null) {
                return readContext.ResourceEdmType;
            }

            // GetExpectedPayloadType derives the EDM type from the CLR type, the OData path and
            // the model. It is internal to the OData assembly, hence the lookup by name.
            return typeof(ODataResourceSetDeserializer).Assembly.GetType("Microsoft.AspNet.OData.Formatter.EdmLibHelpers").GetMethod("GetExpectedPayloadType",BindingFlags.Static|BindingFlags.NonPublic).Invoke(null, new object[] { type, readContext.Path, readContext.Model }) as IEdmTypeReference;
        }
    }
}
