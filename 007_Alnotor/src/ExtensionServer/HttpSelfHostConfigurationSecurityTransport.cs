/*
 * Self-host configuration that turns on transport security when the base address is HTTPS and
 * leaves HTTP addresses with the default binding.
 */
using System;
using System.Linq;
using System.ServiceModel.Channels;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.SelfHost;
using System.Web.Http.SelfHost.Channels;

namespace Alnotor.ExtensionServer
{
    /// <summary>
    /// Для оборачивания протоколов http и https
    /// </summary>
    public class HttpSelfHostConfigurationSecurityTransport : HttpSelfHostConfiguration
    {
        public HttpSelfHostConfigurationSecurityTransport(string baseAddress) : base(baseAddress)
        {
        }

        public HttpSelfHostConfigurationSecurityTransport(Uri baseAddress) : base(baseAddress)
        {
        }

        protected override BindingParameterCollection OnConfigureBinding(HttpBinding httpBinding)
        {
            var isHttps = BaseAddress.ToString().ToLower().Contains("https://");
            if (isHttps)
            {
                httpBinding.Security.Mode = HttpBindingSecurityMode.Transport;
            }
            return base.OnConfigureBinding(httpBinding);
        }
    }
}
