// Stand-in for System.Web.Http.SelfHost.HttpSelfHostServer of ASP.NET Web API's self-host (not served by NuGet):
// opens the configuration's base address with the OWIN HttpListener host and hands every request to this
// HttpServer (the configuration's message handlers, routes and controllers).
using System.Net;
using System.Threading.Tasks;
using System.Web.Http.SelfHost.Channels;
using Microsoft.Owin.Hosting;
using Owin;

namespace System.Web.Http.SelfHost
{
    public class HttpSelfHostServer : HttpServer
    {
        private readonly HttpSelfHostConfiguration _configuration;
        private IDisposable _host;

        public HttpSelfHostServer(HttpSelfHostConfiguration configuration) : base(configuration)
        {
            _configuration = configuration;
        }

        public Task OpenAsync()
        {
            return Task.Run(() =>
            {
                var binding = new HttpBinding();
                _configuration.OnConfigureBinding(binding);

                var address = new UriBuilder(_configuration.BaseAddress)
                {
                    Scheme = binding.Security.Mode == HttpBindingSecurityMode.Transport ? Uri.UriSchemeHttps : Uri.UriSchemeHttp
                };
                _host = WebApp.Start(new StartOptions(address.Uri.ToString()), app =>
                {
                    app.Use(async (context, next) =>
                    {
                        // A POST or PUT with neither Content-Length nor a chunked body: Mono's HttpListener has
                        // answered it (411 Length Required) and closed its response. Starting the body marks the
                        // OWIN response as sent, so the host does not answer again on the closed response (an
                        // ObjectDisposedException on a pool thread that ends the process).
                        if ((context.Request.Method == "POST" || context.Request.Method == "PUT") && !context.Request.Headers.ContainsKey("Content-Length")
                            && (context.Request.Headers.Get("Transfer-Encoding") ?? "").IndexOf("chunked", StringComparison.OrdinalIgnoreCase) < 0)
                        {
                            try { context.Response.Body.Write(new byte[0], 0, 0); }
                            catch (ObjectDisposedException) { }
                            return;
                        }
                        if (context.Request.Headers.ContainsKey("Content-Length")
                            && long.Parse(context.Request.Headers.Get("Content-Length")) > binding.MaxReceivedMessageSize)
                        {
                            context.Response.StatusCode = (int)HttpStatusCode.RequestEntityTooLarge;
                            return;
                        }
                        await next();
                    });
                    app.UseWebApi(this);
                });
            });
        }

        public Task CloseAsync()
        {
            return Task.Run(() =>
            {
                _host?.Dispose();
                _host = null;
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _host?.Dispose();
                _host = null;
            }
            base.Dispose(disposing);
        }
    }
}
