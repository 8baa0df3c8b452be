/*
 * Answers a GET on the base-info route with the current runtime context's application instance
 * wrapped in an AppInstanceWrapper, for the Administrators and Users role groups.
 */
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.Security;
using Alnotor.Warehouse;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    [AuthorizationPermit(RoleUserGroup.Administrators, RoleUserGroup.Users)]
    public class BaseInfoV1Controller : ODataController
    {
        public IHttpActionResult Get()
        {
            return Ok(new AppInstanceWrapper(BaseRuntimeContext.Current.AppInstance));
        }
    }
}
