/*
 * Lists license files over OData by loading them from the application's license folder and the
 * platform license folder. Both reads reload from disk on each request, so nothing is cached
 * between calls. A failure while loading is swallowed, so reads answer with an empty list or 404
 * rather than an error. Both reads build the same two-folder list, so a change to where licenses
 * live must be made in both places.
 */
using System;
using System.Linq;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.Warehouse;
using Alnotor.Security;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Alnotor.Licensing;
using Swashbuckle.Swagger.Annotations;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    [AuthorizationPermit(RoleUserGroup.SuperVisors, RoleUserGroup.Operators)]
    [ODataRoutePrefix("Licenses")]
    public class LicensesV1Controller : ODataController
    {
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<LicensingInfo> Get()
        {
            try
            {
                // Both folders are passed in one call, and the combined result is what $filter and
                // the other EnableQuery options then work on.
                var allLicenceInformations = LicenseManager.LoadLicenses(new[]
                                                                         {
                                                                             Main.AppInstance.Folders.LicenseFolder, 
                                                                             Main.AppInstance.Folders.PlatformLicenseDir
                                                                         });
                return allLicenceInformations.AsQueryable();
            }
            catch
            {
            }
            // Reached only when loading throws, giving clients an empty collection instead of a
            // server error.
            return (new System.Collections.Generic.List<LicensingInfo>()).AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(LicensingInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            LicensingInfo res = null;
            try
            {
                var allLicenceInformations = LicenseManager.LoadLicenses(new[]
                                                                         {
                                                                             Main.AppInstance.Folders.LicenseFolder, 
                                                                             Main.AppInstance.Folders.PlatformLicenseDir
                                                                         });
                // Keys are matched against FilePath exactly first. If that fails, forward slashes
                // are turned into backslashes, so a key "lic/a.lic" also finds a license stored as
                // "lic\a.lic".
                res = allLicenceInformations.FirstOrDefault(x => x.FilePath == key);
                if (res == null)
                {
                    res = allLicenceInformations.FirstOrDefault(x => x.FilePath == key.Replace('/', '\\'));
                }
            }
            catch
            {
            } 
            // res stays null both when nothing matches and when loading throws, and either way the
            // client gets 404.
            if (res == null)
            {
                return NotFound();
            }
            return Ok(res);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(LicensingInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(LicensingInfo entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            return Created(entity);
        }

        public IHttpActionResult PostList(System.Collections.Generic.IEnumerable<Product> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            return Ok();
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, LicensingInfo update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            return Updated(update);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            return StatusCode(HttpStatusCode.NoContent);
        }

    }
}
