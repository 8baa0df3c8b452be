/*
 * Picks a versioned controller for OData routes by appending a suffix, registered per route name,
 * to the controller name the default selector resolves. Callers fill RouteVersionSuffixMapping;
 * for example, route "v2" mapped to "V2" sends a request for "Orders" to "OrdersV2". Requests with
 * no route name, no mapping or no such suffixed controller keep the default name.
 */
using Microsoft.OData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;

using V1 = Alnotor.ZalvaVik.API.V1;
using Microsoft.AspNet.OData.Formatter.Deserialization;

namespace Alnotor.ZalvaVik.API.Extensions {
    public class ODataVersionControllerSelector : DefaultHttpControllerSelector {
        private readonly Dictionary<string,string> _routeVersionSuffixMapping = new Dictionary<string,string>();

        public ODataVersionControllerSelector(HttpConfiguration configuration) : base(configuration) { }

        public Dictionary<string,string> RouteVersionSuffixMapping => _routeVersionSuffixMapping;

        public override string GetControllerName(HttpRequestMessage request) {
            var result = base.GetControllerName(request);

            if (String.IsNullOrEmpty(result))
                return result;

            var routeName = request.ODataProperties().RouteName;

            if (String.IsNullOrEmpty(routeName))
                return result;

            var controllerMapping = GetControllerMapping();

            if (!_routeVersionSuffixMapping.ContainsKey(routeName))
                return result;

            // The suffix is only used when the default controller name is non-empty.
            var resultWithSuffix = result + _routeVersionSuffixMapping[routeName];

            // The existence check stops a missing versioned controller from hiding the unversioned
            // one.
            if (!controllerMapping.ContainsKey(resultWithSuffix))
                return result;

            return resultWithSuffix;
        }
    }
}
