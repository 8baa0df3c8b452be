// Stand-in for Swashbuckle.OData's provider (Swashbuckle.OData): keeps the OData documentation
// settings that the host configures.
using System;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Swashbuckle.Application;
using Swashbuckle.Swagger;

namespace Swashbuckle.OData
{
    public class ODataSwaggerDocsConfig
    {
        internal bool NavigationProperties;
        internal IAssembliesResolver AssembliesResolver;

        public void IncludeNavigationProperties()
        {
            NavigationProperties = true;
        }

        public void SetAssembliesResolver(IAssembliesResolver resolver)
        {
            AssembliesResolver = resolver;
        }
    }

    public class ODataSwaggerProvider : ISwaggerProvider
    {
        private readonly ISwaggerProvider _defaultProvider;
        private readonly SwaggerDocsConfig _docsConfig;
        private readonly HttpConfiguration _httpConfig;
        private readonly ODataSwaggerDocsConfig _odataConfig = new ODataSwaggerDocsConfig();

        public ODataSwaggerProvider(ISwaggerProvider defaultProvider, SwaggerDocsConfig swaggerDocsConfig, HttpConfiguration httpConfig)
        {
            _defaultProvider = defaultProvider;
            _docsConfig = swaggerDocsConfig;
            _httpConfig = httpConfig;
        }

        public ODataSwaggerProvider Configure(Action<ODataSwaggerDocsConfig> configure)
        {
            configure(_odataConfig);
            return this;
        }
    }
}
