using Alnotor.Log;
using Microsoft.OData.UriParser;
using System.Net.Http;
using System.Web.OData.Extensions;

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
