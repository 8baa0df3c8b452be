/*
 * Parses OData request paths with two adjustments around the default parser. QualifySubRoute looks
 * at the path up to the end of the segment after the first slash; when that text names an entity
 * set, it rewrites the segment into the set's qualified type name. It changes the path by
 * reference, so both parse attempts see the rewrite, and SetSubRoute then puts the original
 * segment text back on the resulting type segment. If the first parse throws, the path is parsed
 * again with its parenthesised key rewritten by CorrectKey into a quoted, escaped string.
 */
using System;
using System.Linq;
using Microsoft.OData.Edm;
using TypeSegment = Microsoft.OData.UriParser.TypeSegment;
using System.Web;
using Microsoft.AspNet.OData.Routing;

namespace Alnotor.ZalvaVik.API.Extensions
{
    public class CustomODataPathHandler : DefaultODataPathHandler
    {
        public override ODataPath Parse(string serviceRoot, string odataPath, IServiceProvider requestContainer)
        {
            // OData 7 reads a cast only from a qualified type name: a sub-route such as "Docs/order" is
            // parsed as a cast to its entity set's type, and the cast segment gets the sub-route name back.
            string subRoute = QualifySubRoute(ref odataPath, requestContainer);
            try
            {
                return SetSubRoute(base.Parse(serviceRoot, odataPath, requestContainer), subRoute);
            }
            catch
            {
                return SetSubRoute(base.Parse(serviceRoot, CorrectKey(odataPath), requestContainer), subRoute);
            }
        }

        private static string QualifySubRoute(ref string odataPath, IServiceProvider requestContainer)
        {
            // A missing slash or one at position 0 means there is no sub-route; the null result
            // tells SetSubRoute to leave the parsed path alone.
            int slash = odataPath.IndexOf('/');
            if (slash <= 0)
            {
                return null;
            }
            // The path comes escaped ("(" may stand as "%28") and with its query string.
            int end = odataPath.IndexOfAny(new[] { '/', '(', '?' }, slash + 1);
            // An escaped "%28" ends the segment when it comes before any '/', '(' or '?', so
            // "Docs/order%28'5'%29" gives the name "order".
            int escaped = odataPath.IndexOf("%28", slash + 1, StringComparison.OrdinalIgnoreCase);
            if (end < 0 || (escaped >= 0 && escaped < end))
            {
                end = escaped;
            }
            if (end < 0)
            {
                end = odataPath.Length;
            }
            string name = Uri.UnescapeDataString(odataPath.Substring(slash + 1, end - slash - 1));
            var model = requestContainer.GetService(typeof(IEdmModel)) as IEdmModel;
            // A name with a dot is taken as already qualified and is left unchanged.
            if (name.Length == 0 || name.Contains(".") || model == null || model.EntityContainer == null)
            {
                return null;
            }
            // The set name keeps the sub-route, so "Docs/order(5)" looks up a set named
            // "Docs/order" and becomes "Docs/" plus its entity type's full name plus "(5)".
            string setName = Uri.UnescapeDataString(odataPath.Substring(0, end));
            var set = model.EntityContainer.EntitySets().FirstOrDefault(x => string.Equals(x.Name, setName, StringComparison.OrdinalIgnoreCase));
            if (set == null)
            {
                return null;
            }
            odataPath = odataPath.Substring(0, slash + 1) + set.EntityType().FullTypeName() + odataPath.Substring(end);
            return name;
        }

        private static ODataPath SetSubRoute(ODataPath path, string subRoute)
        {
            if (subRoute != null && path != null && path.Segments.Count > 1 && path.Segments[1] is TypeSegment)
            {
                path.Segments[1].Identifier = subRoute;
            }
            return path;
        }

        private string CorrectKey(string odataPath)
        {
            // IndexOf returns -1 when there is no '(', so 0 here means there is no key to correct.
            var fPrnth = odataPath.IndexOf('(') + 1;
            if (fPrnth == 0)
            {
                return odataPath;
            }
            var key = odataPath.Substring(fPrnth);

            var lPrnth = odataPath.LastIndexOf(')');
            if (lPrnth >= fPrnth)
            {
                key = odataPath.Substring(fPrnth, lPrnth - fPrnth);
            }


            // Surrounding single quotes are stripped, then the key is URL-decoded and re-escaped:
            // "Items(a%20b)" becomes "Items('a%20b')", and a '+' decodes to a space before
            // escaping.
            key = HttpUtility.UrlDecode(key.Trim('\''));
            key = Uri.EscapeDataString(key);

            // Without a closing ')' after the '(' the key runs to the end of the path and nothing
            // follows the closing quote.
            return odataPath.Substring(0, fPrnth) + "'" + key + "'" + (lPrnth >= fPrnth ? odataPath.Substring(lPrnth) : string.Empty);
        }
    }
}
