using System;

namespace Alnotor.DataServer
{
    /// <summary>
    /// Controllers of the API are looked up in the API's and OData's namespaces only: the library also holds WPF types,
    /// which Mono cannot load.
    /// </summary>
    static class ApiControllers
    {
        public static bool IsApiController(Type type)
        {
            return type.Namespace != null
                && (type.Namespace.StartsWith("Alnotor.ZalvaVik.API", StringComparison.Ordinal) || type.Namespace == "Microsoft.AspNet.OData")
                && type.IsClass && type.IsPublic && !type.IsAbstract
                && typeof(System.Web.Http.Controllers.IHttpController).IsAssignableFrom(type)
                && type.Name.EndsWith("Controller", StringComparison.OrdinalIgnoreCase);
        }
    }
}
