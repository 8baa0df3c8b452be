using System;
using Alnotor.Warehouse;
using Alnotor.ZalvaVik.API.Extensions;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.OData;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;
using Xunit;

namespace Alnotor.Tests.DataServer
{
    public class SubRouteParsingTests
    {
        [Theory] // "Docs/{type}" and "Tables/{table}" reach the controllers as a cast named by the sub-route
        [InlineData("Docs/order", "~/entityset/cast")]
        [InlineData("Docs/order%28%27d1%27%29", "~/entityset/cast/key")]
        public void Sub_routes_are_read_as_casts(string path, string template)
        {
            var builder = new ODataConventionModelBuilder();
            builder.EntitySet<Document>("Docs").EntityType.Ignore(p => p.Fields);
            builder.EntitySet<Document>("Docs/order");
            IEdmModel model = builder.GetEdmModel();
            var container = new DefaultContainerBuilder();
            container.AddDefaultODataServices();
            container.AddService(Microsoft.OData.ServiceLifetime.Singleton, sp => model);
            container.AddService<ODataUriResolver, CaseInsensitiveResolver>(Microsoft.OData.ServiceLifetime.Singleton);
            container.AddService<ODataUriParserSettings>(Microsoft.OData.ServiceLifetime.Singleton);
            container.AddService<UriPathParser, SubRoutingPathParser>(Microsoft.OData.ServiceLifetime.Singleton);
            var odataPath = new CustomODataPathHandler().Parse("http://localhost/api/v1/", path, container.BuildContainer());
            Assert.Equal(template, odataPath.PathTemplate);
            Assert.Equal("order", odataPath.Segments[1].Identifier);
        }
    }
}
