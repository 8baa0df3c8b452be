/*
 * Serves the devices in DeviceStorage.Devices as an OData entity set keyed by device id, with
 * actions to read, create, bulk create, patch, replace and delete. Every write action changes the
 * collection first and then calls DeviceStorage.Persist. Create and replace both remove the old
 * entry and add the new one rather than merging fields.
 */
namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Routing;
    using Alnotor.ZalvaVik.API.Secutity;
    using Alnotor.Security;
    using Alnotor.Warehouse;
    using Authorization = Alnotor.Warehouse.Authorization;
    using System.Net;
    using Swashbuckle.Swagger.Annotations;

    [ODataRoutePrefix("Devices")]
    [AuthorizationPermit(RoleUserGroup.Admins, RoleUserGroup.Agents)]
    public class DevicesV1Controller : ODataController
    {
        /// <summary>
        /// The whole collection is returned unfiltered; EnableQuery applies the client's query
        /// options on top and rejects queries whose expression exceeds 1000 nodes.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<DeviceInfo> Get()
        {
            return DeviceStorage.Devices.AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(DeviceInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            DeviceInfo entity = DeviceStorage.Devices.FindByDeviceId(key);
            if (entity == null)
            {
                return NotFound();
            }
            return Ok(entity);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(DeviceInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(DeviceInfo entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // A device with the same DeviceId is replaced, and the response is still 201 Created.
            AddOrUpdateEntity(entity);
            DeviceStorage.Persist();
            return Created(entity);
        }

        public IHttpActionResult PostList(IEnumerable<DeviceInfo> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // Items are applied in order, so of two items with the same DeviceId the later one is
            // kept; Persist runs once, after the whole list.
            foreach (var device in value)
            {
                AddOrUpdateEntity(device);
            }
            DeviceStorage.Persist();
            return Ok();
        }

        /// <summary>
        /// Replaces by removal and re-add instead of copying fields, so the posted device fully
        /// supersedes the stored one, including properties the client left unset.
        /// </summary>
        private void AddOrUpdateEntity(DeviceInfo entity)
        {
            var existingDevice = DeviceStorage.Devices.FindByDeviceId(entity.DeviceId);
            if (existingDevice != null)
            {
                DeviceStorage.Devices.Remove(existingDevice);
            }

            DeviceStorage.Devices.Add(entity);
        }


        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<DeviceInfo> product)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            DeviceInfo entity = DeviceStorage.Devices.FindByDeviceId(key);
            if (entity == null)
            {
                return NotFound();
            }
            // Delta copies only the properties sent in the request body onto the stored instance;
            // omitted properties keep their current values.
            product.Patch(entity);
            DeviceStorage.Persist();
            return Updated(entity);
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(string))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, DeviceInfo update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The lookup uses the URL key, not update.DeviceId. If the body carries a different
            // id, the entry under the key is removed and the body is stored under its own id. If
            // the key is unknown, the body is still added, so PUT also creates.
            DeviceInfo entity = DeviceStorage.Devices.FindByDeviceId(key);
            if (entity != null)
            {
                DeviceStorage.Devices.Remove(entity);
            }

            DeviceStorage.Devices.Add(update);

            DeviceStorage.Persist();

            return Updated(update);
        }


        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            DeviceInfo entity = DeviceStorage.Devices.FindByDeviceId(key);
            // An unknown id returns 204 as well; Persist runs only when something was removed.
            if (entity != null)
            {
                DeviceStorage.Devices.Remove(entity);
                DeviceStorage.Persist();
            }
            return StatusCode(HttpStatusCode.NoContent);
        }
    }
}
