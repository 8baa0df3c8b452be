/*
 * Web API authorization filter that admits a request only when its principal is in at least one
 * listed role. The constructor joins the role enum names into the comma-separated Roles string and
 * splits it into a trimmed array. IsAuthorized rebuilds that array from Roles if it is still null.
 */
using Alnotor.Security;
using System;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;

namespace Alnotor.ZalvaVik.API.Secutity
{
    /// <summary>
    /// Аттрибут поверки авторизованности пользователя и его роли
    /// </summary>
    public class AuthorizationPermitAttribute : AuthorizeAttribute
    {
        private string[] _rolesPermit;

        /// <summary>
        /// Аттрибут поверки авторизованности пользователя и его роли
        /// </summary>
        /// <param name="roleNames"></param>
        public AuthorizationPermitAttribute(params RoleUserGroup[] roleNames)
        {
            string roles = string.Empty;
            foreach (RoleUserGroup role in roleNames)
            {
                // Each name gets a trailing comma, so Supervisor and Operator give
                // "Supervisor,Operator,", which splits into three entries, the last one empty.
                roles += role.ToString() + ",";
            }
            this.Roles = roles;
            FillRolesPermit();
        }

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            IPrincipal sessionUser = actionContext.RequestContext.Principal;
            // A missing principal is refused; base.IsAuthorized is not called, so only role
            // membership decides.
            if (sessionUser == null) return false;

            if (_rolesPermit == null && !string.IsNullOrEmpty(this.Roles) && !string.IsNullOrWhiteSpace(this.Roles))
            {
                FillRolesPermit();
            }

            if (_rolesPermit == null) return false;

            foreach (var role in _rolesPermit)
            {
                if (sessionUser.IsInRole(role))
                {
                    return true;
                }
            }

            return false;
        }

        private void FillRolesPermit()
        {
            string[] roles = this.Roles.Split(',');
            _rolesPermit = new string[roles.Length];
            for (int i = 0; i < _rolesPermit.Length; i++)
            {
                _rolesPermit[i] = roles[i].Trim();
            }
        }
    }
}
