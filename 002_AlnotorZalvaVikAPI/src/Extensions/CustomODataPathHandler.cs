using System;
using System.Web;
using Microsoft.AspNet.OData.Routing;

namespace Alnotor.ZalvaVik.API.Extensions
{
    public class CustomODataPathHandler : DefaultODataPathHandler
    {
        public override ODataPath Parse(string serviceRoot, string odataPath, IServiceProvider requestContainer)
        {
            try
            {
                return base.Parse(serviceRoot, odataPath, requestContainer);
            }
            catch
            {
                return base.Parse(serviceRoot, CorrectKey(odataPath), requestContainer);
            }
        }

        private string CorrectKey(string odataPath)
        {
            var fPrnth = odataPath.IndexOf('(') + 1;
            if (fPrnth == 0)
            {
                return odataPath;
            }
            var key = odataPath.Substring(fPrnth);

            var lPrnth = odataPath.LastIndexOf(')');
            if (lPrnth > -1)
            {
                key = odataPath.Substring(fPrnth, lPrnth - fPrnth);
            }


            key = HttpUtility.UrlDecode(key.Trim('\''));
            key = Uri.EscapeDataString(key);

            return odataPath.Substring(0, fPrnth) + "'" + key + "'" + odataPath.Substring(lPrnth);
        }
    }
}
