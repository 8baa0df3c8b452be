// Stand-in for System.Web.Http.SelfHost.Channels.HttpBinding of ASP.NET Web API's self-host (not served by NuGet):
// what the server listens with: its security mode (Transport = https) and its message size limit.
namespace System.Web.Http.SelfHost.Channels
{
    public class HttpBinding
    {
        public HttpBinding()
        {
            Security = new HttpBindingSecurity();
        }

        public HttpBindingSecurity Security { get; private set; }

        public long MaxReceivedMessageSize { get; set; }
    }

    public class HttpBindingSecurity
    {
        public HttpBindingSecurityMode Mode { get; set; }
    }

    public enum HttpBindingSecurityMode
    {
        None,
        Transport,
        TransportCredentialOnly
    }
}
