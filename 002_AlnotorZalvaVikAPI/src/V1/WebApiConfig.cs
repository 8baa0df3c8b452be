/*
 * Sets up the version 1 OData endpoint under api/v1 and its Swagger documentation. InitApi
 * installs a version-aware controller selector, calls Register and finalizes the configuration,
 * logging any failure instead of rethrowing it. Register builds the model and installs custom
 * routing, parsing, serialization and validation services for the OData route. It also enables
 * query options and maps the route name to the V1 controller suffix. Swagger is configured with
 * XML comments, operation filters, grouping by entity set and a root URL rebuilt from forwarding
 * headers.
 */
using Alnotor.ZalvaVik.API.Docs;
using Alnotor.ZalvaVik.API.Extensions;
using Alnotor.Warehouse;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using Swashbuckle.Application;
using Swashbuckle.OData;
using Swashbuckle.Swagger;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Description;
using System.Web.Http.Dispatcher;
using System.Web.Http.Validation;
using Microsoft.AspNet.OData.Batch;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Formatter.Deserialization;
using Microsoft.AspNet.OData.Formatter.Serialization;
using Microsoft.AspNet.OData.Routing;
using Microsoft.AspNet.OData.Routing.Conventions;

namespace Alnotor.ZalvaVik.API.V1
{
    public static class WebApiConfig
    {
        /// <summary>
        /// GroupByNameOfEntitySet uses its length to cut entity-set names out of relative paths.
        /// </summary>
        private const string _apiPrefix = "api/v1";
        /// <summary>
        /// Replaced on each Register and cleared by OnModelChanged.
        /// </summary>
        private static OperationDocumentation _operationFilter;
        private static ModelBuilder _builder;

        public static void InitApi()
        {
            try
            {
                var config = GlobalConfiguration.Configuration;
                config.AddODataQueryFilter();
                var versionSelector = new ODataVersionControllerSelector(config);
                // Installed before Register so the selector Register looks up is this instance and
                // receives the V1 suffix mapping.
                config.Services.Replace(typeof(IHttpControllerSelector), versionSelector);
                Register(config);
                config.EnsureInitialized();
            }
            catch (Exception ex)
            {
                Log.Write("ApiInit faild", ex);
            }
        }

        /// <summary>
        /// Passed to the model builder as its change callback, so the Swagger operation filter is
        /// cleared whenever the model changes.
        /// </summary>
        private static void OnModelChanged()
        {
            if (_operationFilter != null)
                _operationFilter.Clear();
        }

        public static void Register(HttpConfiguration config)
        {
            _operationFilter = new OperationDocumentation();
            _builder = new ModelBuilder();
            _builder.Init();
            InitFormatter(config);

            var routes = ODataRoutingConventions.CreateDefaultWithAttributeRouting("V1RouteVersioning", config);
            // Inserted first so it is tried before the default conventions.
            routes.Insert(0, new SubRoutingConvention());
            var batchHandler = new DefaultODataBatchHandler(GlobalConfiguration.DefaultServer);
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Default;
            // OData 7 reads "Docs/{type}" as a key by default; the sub-routes need it read as a cast.
            config.SetUrlKeyDelimiter(ODataUrlKeyDelimiter.Parentheses);

            config.MapODataServiceRoute("V1RouteVersioning", _apiPrefix, builder =>
            {
                // The model service is transient, so each resolve calls _builder.GetModelE. The
                // URI path parser is scoped per request, and the other services are singletons.
                builder.AddService(Microsoft.OData.ServiceLifetime.Transient, sp => _builder.GetModelE(OnModelChanged))
                       .AddService<IEnumerable<IODataRoutingConvention>>(Microsoft.OData.ServiceLifetime.Singleton, sp => routes)
                       .AddService<Microsoft.OData.UriParser.ODataUriResolver, CaseInsensitiveResolver>(Microsoft.OData.ServiceLifetime.Singleton)
                       .AddService<ODataResourceSetDeserializer, MSODataResourceSetDeserializer>(Microsoft.OData.ServiceLifetime.Singleton)
                       .AddService<ODataResourceDeserializer, MSODataResourceDeserializer>(Microsoft.OData.ServiceLifetime.Singleton)
                       .AddService<ODataResourceSerializer, MSODataResourceSerializer>(Microsoft.OData.ServiceLifetime.Singleton)
                       .AddService<UriPathParser, SubRoutingPathParser>(Microsoft.OData.ServiceLifetime.Scoped)
                       .AddService<IODataPathHandler, CustomODataPathHandler>(Microsoft.OData.ServiceLifetime.Singleton)
                       .AddService(Microsoft.OData.ServiceLifetime.Singleton, typeof(ODataBatchHandler), sp => batchHandler);
            });

            config.Services.Replace(typeof(IBodyModelValidator), new CustomBodyModelValidator());

            // Enables $count, $filter, $orderby, $expand and $select; null lifts the $top limit.
            config.Count().Filter().OrderBy().Expand().Select().MaxTop(null);

            // The cast gives null if the selector from InitApi was replaced, and the mapping is
            // then skipped.
            var v = config.Services.GetService(typeof(IHttpControllerSelector)) as ODataVersionControllerSelector;
            if (v != null)
                v.RouteVersionSuffixMapping.Add("V1RouteVersioning", "V1");

            // In the data server's web application the database comes later (InitializeService), after Application_Start.
            var appName = Alnotor.Warehouse.Main.AppInstance == null ? null : Alnotor.Warehouse.Main.AppInstance.AppName;
            config
              .EnableSwagger(c =>
              {
                  // Only the v1 document is produced, titled with the application name; without an
                  // app instance the title is just " API".
                  c.MultipleApiVersions((apiDesc, targetApiVersion) => ResolveVersionSupportByRouteConstraint(apiDesc, targetApiVersion),
                      (vc) =>
                      {
                          vc.Version("v1", appName + " API");
                      });

                  // The XML docs of this assembly and of the assembly holding Document are read
                  // from the bin folder under the application base directory.
                  var bin = AppDomain.CurrentDomain.BaseDirectory;
                  var selfXml = Assembly.GetExecutingAssembly().GetName().Name + ".XML";
                  var documentSpinnerXml = typeof(Document).Assembly.GetName().Name + ".XML";
                  var xmlpath = Path.Combine(bin, "bin", selfXml);
                  documentSpinnerXml = Path.Combine(bin, "bin", documentSpinnerXml);
                  c.IncludeXmlComments(xmlpath);
                  c.IncludeXmlComments(documentSpinnerXml);

                  c.OperationFilter(() => _operationFilter);
                  c.OperationFilter(() => new AddODataToOperation());
                  c.OperationFilter(() => new AddOperationParams());

                  c.GroupActionsBy(GroupByNameOfEntitySet);
                  c.RootUrl(RootUrlResolver);

                  c.SchemaFilter<ModelDocumentation>();

                  c.IgnoreObsoleteProperties();
                  c.CustomProvider(defaultProvider => new ODataSwaggerProvider(defaultProvider, c, GlobalConfiguration.Configuration)
                      .Configure(odataConfig =>
                      {
                          odataConfig.IncludeNavigationProperties();
                          odataConfig.SetAssembliesResolver(new DefaultAssembliesResolver());
                      }));

              })
              .EnableSwaggerUi(conf =>
              {
                  conf.DisableValidator();
              });
        }

        private static string RootUrlResolver(HttpRequestMessage request)
        {
            // X-Forwarded-Host header holds the original client requested hostname
            // when HTTP requests are routed through proxies or load balancers.
            string forwardedHost = GetHeaderValue(request, "X-Forwarded-Host");

            // reflects the request url and isn't always ideal. 
            string actualHost = string.Empty;
            string actualPort = string.Empty;

            // X-Forwarded-Proto header holds the original HTTP protocol used by the client to 
            // talk to the load balancers.
            string proto = GetHeaderValue(request, "X-Forwarded-Proto") ?? request.RequestUri.Scheme;

            // X-Forwarded-Host header holds the original client requested hostname
            // when HTTP requests are routed through proxies or load balancers.
            actualHost = forwardedHost ?? request.RequestUri.Host;

            // X-Forwarded-Port holds the original client's requested port, when behind
            // a load balancer.
            actualPort = GetHeaderValue(request, "X-Forwarded-Port")
                            ?? request.RequestUri.Port.ToString(CultureInfo.InvariantCulture);
            // X-Forwarded-Host may not be specified. It can have multiple hostnames, so we take
            // first one and check for ":port" in this hostname.
            if (string.IsNullOrEmpty(forwardedHost))
            {
                // Only a Host header of exactly name:port overrides host and port; a value with
                // more colons keeps the URI's host and the port found so far.
                var host = request.Headers.Host;
                if (!string.IsNullOrEmpty(host) && host.Contains(":"))
                {
                    var parts = host.Split(':');
                    if (parts.Length == 2)
                    {
                        actualHost = parts[0];
                        actualPort = parts[1];
                    }
                }
            }
            // allow overriding on both host and base virtual path
            var forwardedPrefix = GetHeaderValue(request, "X-Forwarded-Prefix") ?? string.Empty;
            // The prefix is put before the virtual root, e.g. /gw and /app form /gw/app.
            var backProxyRoot = request.GetConfiguration().VirtualPathRoot;
            var uriBuilder = new UriBuilder(
                proto,
                actualHost,
                int.Parse(actualPort),
                forwardedPrefix + backProxyRoot);
            return uriBuilder.Uri.AbsoluteUri.TrimEnd('/');
        }

        private static void InitFormatter(HttpConfiguration config)
        {
            JsonMediaTypeFormatter formatter = config.Formatters.JsonFormatter;
            if (formatter != null && formatter.SerializerSettings != null)
            {
                // With this set, Json.NET serializes types by their members instead of through
                // ISerializable.
                JsonContractResolver jsonResolver = formatter.SerializerSettings.ContractResolver as JsonContractResolver;
                if (jsonResolver != null)
                    jsonResolver.IgnoreSerializableInterface = true;
            }
        }

        /// <summary>
        /// Names the Swagger group of an operation. If a slash follows api/v1/, the text up to the
        /// last "(" is used: api/v1/Docs('5')/Items gives Docs. Without "(", a trailing action-name
        /// segment is dropped: api/v1/Docs/Post with action Post gives Docs. If no slash follows,
        /// the controller name loses a trailing V1: DocsV1 gives Docs.
        /// </summary>
        private static string GroupByNameOfEntitySet(ApiDescription description)
        {
            var ctrlName = description.ActionDescriptor.ControllerDescriptor.ControllerName;
            // 6 characters of api/v1 plus the slash gives 7.
            var prefixLength = _apiPrefix.Length + 1; //api/v1/

            if (description.RelativePath.IndexOf("/", prefixLength) > 0)
            {
                var index = description.RelativePath.LastIndexOf("(");
                if (index > 0)
                    ctrlName = description.RelativePath.Substring(prefixLength, index - prefixLength);
                else
                {
                    ctrlName = description.RelativePath.Substring(prefixLength);
                    if (ctrlName.EndsWith(description.ActionDescriptor.ActionName))
                    {
                        var i = ctrlName.LastIndexOf("/");
                        if (i > 0)
                            ctrlName = ctrlName.Substring(0, i);
                    }
                }
            }
            else
            {
                if (ctrlName.EndsWith("V1"))
                    ctrlName = ctrlName.Substring(0, ctrlName.Length - 2);
            }
            return ctrlName;
        }

        private static string GetHeaderValue(HttpRequestMessage request, string headerName)
        {
            IEnumerable<string> headers;
            if (request.Headers.TryGetValues(headerName, out headers))
            {
                return headers.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Each API description belongs to v1, the only declared version.
        /// </summary>
        private static bool ResolveVersionSupportByRouteConstraint(ApiDescription apiDesc, string targetApiVersion)
        {
            if (targetApiVersion.Equals("v1"))
                return true;
            return false;
        }

    }
}
