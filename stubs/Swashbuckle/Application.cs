// Stand-in for Swashbuckle.Core's configuration API (Swashbuckle.Application): EnableSwagger and
// EnableSwaggerUi run the host's configuration and keep what it sets on the HttpConfiguration.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Description;
using Swashbuckle.Swagger;

namespace Swashbuckle.Application
{
    public class VersionInfoBuilder
    {
        internal readonly Dictionary<string, string> Versions = new Dictionary<string, string>();

        public void Version(string version, string title)
        {
            Versions[version] = title;
        }
    }

    public class SwaggerDocsConfig
    {
        internal readonly VersionInfoBuilder VersionInfo = new VersionInfoBuilder();
        internal readonly List<string> XmlCommentFiles = new List<string>();
        internal readonly List<Func<IOperationFilter>> OperationFilters = new List<Func<IOperationFilter>>();
        internal readonly List<Func<ISchemaFilter>> SchemaFilters = new List<Func<ISchemaFilter>>();
        internal Func<ApiDescription, string, bool> VersionSupportResolver;
        internal Func<ApiDescription, string> GroupingKeySelector;
        internal Func<HttpRequestMessage, string> RootUrlResolver;
        internal Func<ISwaggerProvider, ISwaggerProvider> CustomProviderFactory;
        internal bool IgnoreObsolete;

        public void MultipleApiVersions(Func<ApiDescription, string, bool> versionSupportResolver, Action<VersionInfoBuilder> configure)
        {
            VersionSupportResolver = versionSupportResolver;
            configure(VersionInfo);
        }

        public void IncludeXmlComments(string xmlCommentsPath)
        {
            XmlCommentFiles.Add(xmlCommentsPath);
        }

        public void OperationFilter(Func<IOperationFilter> factory)
        {
            OperationFilters.Add(factory);
        }

        public void SchemaFilter<TFilter>() where TFilter : ISchemaFilter, new()
        {
            SchemaFilters.Add(() => new TFilter());
        }

        public void GroupActionsBy(Func<ApiDescription, string> keySelector)
        {
            GroupingKeySelector = keySelector;
        }

        public void RootUrl(Func<HttpRequestMessage, string> rootUrlResolver)
        {
            RootUrlResolver = rootUrlResolver;
        }

        public void IgnoreObsoleteProperties()
        {
            IgnoreObsolete = true;
        }

        public void CustomProvider(Func<ISwaggerProvider, ISwaggerProvider> customProviderFactory)
        {
            CustomProviderFactory = customProviderFactory;
        }
    }

    public class SwaggerUiConfig
    {
        internal bool ValidatorDisabled;

        public void DisableValidator()
        {
            ValidatorDisabled = true;
        }
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;

        internal SwaggerEnabledConfiguration(HttpConfiguration config)
        {
            _config = config;
        }

        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure = null)
        {
            var ui = new SwaggerUiConfig();
            if (configure != null)
                configure(ui);
            _config.Properties[typeof(SwaggerUiConfig)] = ui;
        }
    }

    public static class HttpConfigurationExtensions
    {
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, Action<SwaggerDocsConfig> configure = null)
        {
            var docs = new SwaggerDocsConfig();
            if (configure != null)
                configure(docs);
            config.Properties[typeof(SwaggerDocsConfig)] = docs;
            if (docs.CustomProviderFactory != null)
                config.Properties[typeof(ISwaggerProvider)] = docs.CustomProviderFactory(null);
            return new SwaggerEnabledConfiguration(config);
        }
    }
}
