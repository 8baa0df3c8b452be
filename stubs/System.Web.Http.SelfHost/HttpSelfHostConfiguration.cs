// Stand-in for System.Web.Http.SelfHost.HttpSelfHostConfiguration of ASP.NET Web API's self-host (not served by NuGet):
// the configuration of a self-hosted server at a base address; it configures the server's HttpBinding.
using System.ServiceModel.Channels;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.SelfHost.Channels;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostConfiguration : HttpConfiguration
    {
        public HttpSelfHostConfiguration(string baseAddress) : this(new Uri(baseAddress, UriKind.Absolute))
        {
        }

        public HttpSelfHostConfiguration(Uri baseAddress)
        {
            BaseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
            MaxReceivedMessageSize = 64 * 1024;
            MaxBufferSize = 64 * 1024;
            // The controller scan looks at every type of the loaded assemblies; under Mono a type whose base class
            // lives in an assembly Mono lacks (WPF) throws there, so such a type is skipped, as a type that failed to load is.
            Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(IsControllerType));
        }

        private static bool IsControllerType(Type type)
        {
            try
            {
                return type.IsClass && !type.IsAbstract && typeof(IHttpController).IsAssignableFrom(type)
                    && type.Name.Length > "Controller".Length && type.Name.EndsWith("Controller", StringComparison.OrdinalIgnoreCase);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public Uri BaseAddress { get; private set; }

        public long MaxReceivedMessageSize { get; set; }

        public int MaxBufferSize { get; set; }

        /// <summary>Called by the server before it opens: sets the binding from this configuration.</summary>
        protected internal virtual BindingParameterCollection OnConfigureBinding(HttpBinding httpBinding)
        {
            httpBinding.MaxReceivedMessageSize = MaxReceivedMessageSize;
            return null;
        }
    }
}
