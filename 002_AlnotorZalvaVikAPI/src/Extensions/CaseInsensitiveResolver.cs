/*
 * Resolves OData type names with case-insensitive matching and two fallbacks: it first retries the
 * name with a "Default." prefix. It then looks for an entity set whose name has a slash and whose
 * part after the first slash equals the type name, ignoring case, and resolves that set's element
 * type.
 */
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;

using System;
using System.Linq;

namespace Alnotor.ZalvaVik.API.Extensions
{
    /// <summary>
    /// The resolver which solve the problem "https://github.com/OData/WebApi/issues/135"
    /// </summary>
    public class CaseInsensitiveResolver : UnqualifiedODataUriResolver
    {
        /// <summary>
        /// Always true; the setter drops any value, so this resolver can't be switched back to
        /// case-sensitive matching.
        /// </summary>
        public override bool EnableCaseInsensitive
        {
            get
            {
                return true;
            }
            set { }
        }

        public override IEdmSchemaType ResolveType(IEdmModel model, string typeName)
        {
            var resolveType = base.ResolveType(model, typeName) ?? base.ResolveType(model, "Default." + typeName);

            if (resolveType == null)
            {
                foreach (var p in model.EntityContainer.Elements)
                {
                    if (p is EdmEntitySet &&
                       p.Name.Contains('/'))
                    {
                        try
                        {
                            string[] split = p.Name.Split('/');
                            // For a set named "Docs/order", a requested name "ORDER" matches
                            // split[1] and yields the set's element type.
                            if (split.Length > 1 && string.Equals(split[1], typeName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                resolveType = base.ResolveType(model, ((EdmEntitySet)p).Type.AsElementType().FullTypeName());
                            }
                            if (resolveType != null) break;
                        }
                        catch { };
                    }
                }
            }

            return resolveType;
        }
    }
}
