/*
 * Subclass of UriPathParser that only passes the given ODataUriParserSettings to the base parser
 * and adds no parsing behavior of its own.
 */
using Microsoft.OData.UriParser;
using System.Net.Http;
using Microsoft.AspNet.OData.Extensions;

namespace Alnotor.ZalvaVik.API.Extensions
{
    public class SubRoutingPathParser : UriPathParser
    {
        public SubRoutingPathParser(ODataUriParserSettings settings)
            : base(settings)
        {
        }
    }
}
