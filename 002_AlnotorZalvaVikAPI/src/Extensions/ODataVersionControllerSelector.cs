/*
 * Routes OData requests to version-specific controllers by adding a per-route suffix from
 * RouteVersionSuffixMapping to the default controller name. The suffixed name is returned only
 * when the route has a mapping and a controller registered under that name exists; otherwise the
 * default name is kept.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http;
using Microsoft.AspNet.OData.Extensions;
using System;
using System.Collections;
using Newtonsoft.Json.Linq;
using Microsoft.AspNet.OData;

namespace Alnotor.ZalvaVik.API.Extensions
{
	public class ODataVersionControllerSelector: DefaultHttpControllerSelector
	{
		private readonly Dictionary<string,string> _routeVersionSuffixMapping=new Dictionary<string,string>();

		public ODataVersionControllerSelector(HttpConfiguration configuration) : base(configuration)
		{
			
		}

		public Dictionary<string,string> RouteVersionSuffixMapping=>_routeVersionSuffixMapping;

		public override string GetControllerName(HttpRequestMessage request)
		{
			string result = base.GetControllerName(request);

			if (String.IsNullOrEmpty(result))
				return result;

      string routeName=request.ODataProperties().RouteName;

			if(String.IsNullOrEmpty(routeName))
				return result;

			IDictionary<string, HttpControllerDescriptor> controllerMapping=GetControllerMapping();

			if(!_routeVersionSuffixMapping.ContainsKey(routeName))
				return result;

			// Example: route "v3" mapped to "V3" turns "Customers" into "CustomersV3".
			string resultWithSuffix=result+_routeVersionSuffixMapping[routeName];

			if(!controllerMapping.ContainsKey(resultWithSuffix))
				return result;

			return resultWithSuffix;
		}
	}
}
