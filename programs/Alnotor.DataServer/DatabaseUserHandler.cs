using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Alnotor.Warehouse;
using Authorization = Alnotor.Warehouse.Authorization;

namespace Alnotor.DataServer
{
    /// <summary>
    /// Joins the database's users to the requests: "Authorization: Basic name:password" of a user of the
    /// database gives the request a principal in the role of the user's group; anything else leaves the
    /// request without a principal (AuthorizationPermitAttribute then answers 401).
    /// </summary>
    class DatabaseUserHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            AuthenticationHeaderValue header = request.Headers.Authorization;
            if (header != null && string.Equals(header.Scheme, "Basic", StringComparison.OrdinalIgnoreCase) && header.Parameter != null)
            {
                string[] pair;
                try
                {
                    pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter)).Split(new[] { ':' }, 2);
                }
                catch (FormatException)
                {
                    pair = new string[0];
                }
                User user = pair.Length == 2 ? Authorization.Users.FindByName(pair[0]) : null;
                if (user != null && user.CheckPassword(pair[1]))
                {
                    UserGroup group = Authorization.Groups.FindByName(user.GroupName);
                    string[] roles = group == null ? new string[0] : new[] { group.Role.ToString() };
                    var principal = new GenericPrincipal(new GenericIdentity(user.Name, "Basic"), roles);
                    request.GetRequestContext().Principal = principal;
                    Thread.CurrentPrincipal = principal;
                }
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
