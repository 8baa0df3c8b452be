using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Alnotor.ExtensionServer
{
    public class AuthenticateMessageHandler : DelegatingHandler
    {
        /// <summary>
        /// Перехватчик запроса для авторизаций пользователя
        /// </summary>
        /// <param name="request">HTTP запрос</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
            CancellationToken cancellationToken)
        {
            return base.SendAsync(request, cancellationToken);
        }
    }
}
