/*
 * Exposes entity groups contributed by plugins as one OData entity set. Each group is addressed by
 * its Id, and the entities inside it through the GetSub actions and a related key. GetGroups walks
 * the loaded plugins and yields the ApiGroup entries of those that implement IApiExtenderPlugin.
 * GetGroup picks one of those groups by Id, and every keyed action starts with that lookup.
 * Outgoing entities are wrapped in ObjectWrapper. For incoming wrappers, a fresh instance from
 * CreateNewEntity is passed to GetUpdatedObject, and the result goes to the group.
 */
namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    using System.Collections.Generic;
    using System.Linq;
    using Alnotor.ZalvaVik.API.Extensions;
    using Alnotor.ZalvaVik.API.Secutity;
    using Alnotor.Security;
    using Alnotor.Warehouse;
    using Alnotor.Warehouse.Plugins;
    using Alnotor.Warehouse.Plugins.APIExtender;
    using Alnotor.WebServiceHost;
    using System.Net;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Routing;
    using Swashbuckle.Swagger.Annotations;

    [ODataRoutePrefix("Plugins")]
    [AuthorizationPermit(RoleUserGroup.Admins, RoleUserGroup.Agents)]
    public class PluginsV1Controller : ODataController
    {
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<ObjectWrapper> Get()
        {
            // Groups are wrapped without an id field name, unlike the entities returned by GetSub.
            return GetGroups().Select(t => new ObjectWrapper(t)).AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(ObjectWrapper))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var group = GetGroup(key);
            if (group == null)
            {
                return NotFound();
            }
            return Ok(new ObjectWrapper(group));
        }

        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<ObjectWrapper> GetSub([FromODataUri]string key)
        {
            IApiGroup entity = GetGroup(key);
            if (entity == null)
            {
                // An unknown group yields an empty list rather than 404, unlike every other keyed
                // action here.
                return new List<ObjectWrapper>().AsQueryable();
            }
            return entity.GetList().Select(t=>new ObjectWrapper(t, entity.GetEntityIdFieldName())).AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult GetSub([FromODataUri] string key, string relatedKey)
        {
            var group = GetGroup(key);
            if (group == null)
            {
                return NotFound();
            }
            // A missing group and a missing entity both produce 404, so the status alone does not
            // tell which one was absent.
            var value = group.Get(relatedKey);
            if (value == null)
            {
                return NotFound();
            }
            return Ok(new ObjectWrapper(value, group.GetEntityIdFieldName()));
        }
        [HttpPost]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(string key, ObjectWrapper objectWrapper)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var group = GetGroup(key);
            if (group == null)
            {
                return NotFound();
            }
            // The fresh entity and the group's id field name go to GetUpdatedObject, and its
            // result is what group.Post receives. A null body skips that step and passes null. A
            // null return from group.Post is reported as 404.
            object entity = group.CreateNewEntity();
            object updatedObject = objectWrapper == null
                ? null
                : objectWrapper.GetUpdatedObject(entity, group.GetEntityIdFieldName());
            var newValue = group.Post(updatedObject);
            if (newValue == null)
            {
                return NotFound();
            }
            return Created(new ObjectWrapper(newValue));
        }
        public IHttpActionResult PostList(string key, IEnumerable<ObjectWrapper> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            if (value == null)
            {
                return BadRequest();
            }

            foreach (var objectWrapper in value)
            {
                var result = Post(key, objectWrapper);
                // Stops at the first item whose Post result is not Created and returns that
                // result, such as a 404. Items posted before it are not undone here. A full run
                // returns 200 with no body.
                if (!(result is Microsoft.AspNet.OData.Results.CreatedODataResult<ObjectWrapper>))
                {
                    return result;
                }
            }
            return Ok();
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, string relatedKey, ObjectWrapper objectWrapper)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var group = GetGroup(key);
            if (group == null)
            {
                return NotFound();
            }
            // The object is built the same way as in Post, then passed to group.Put under
            // relatedKey. What happens for an unknown relatedKey depends on the group; a null
            // return becomes 404.
            object entity = group.CreateNewEntity();
            object updatedObject = objectWrapper == null
                ? null
                : objectWrapper.GetUpdatedObject(entity, group.GetEntityIdFieldName());
            var newValue = group.Put(relatedKey, updatedObject);
            if (newValue == null)
            {
                return NotFound();
            }
            return Updated(new ObjectWrapper(newValue));
        }
        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key, string relatedKey)
        {
            var group = GetGroup(key);
            if (group == null)
            {
                return NotFound();
            }

            // The outcome of group.Delete is not checked, so 204 is returned whenever the group
            // exists.
            group.Delete(relatedKey);
            return StatusCode(HttpStatusCode.NoContent);
        }

        private IApiGroup GetGroup(string groupName)
        {
            // GetGroups is enumerated again on each lookup. The Id comparison is ordinal and
            // case-sensitive, and the first group found wins if two share an Id.
            foreach (var apiGroup in GetGroups())
            {
                if (groupName == apiGroup.Id)
                {
                    return apiGroup;
                }
            }

            return null;
        }

        private IEnumerable<IApiGroup> GetGroups()
        {
            // Yields groups lazily, in plugin order and then in each plugin's ApiGroup order;
            // other plugins are skipped.
            foreach (var plugin in BaseRuntimeContext.Current.PluginManager.AllPlugins)
            {
                if (plugin is IApiExtenderPlugin)
                {
                    foreach (var apiGroup in ((IApiExtenderPlugin)plugin).ApiGroup)
                    {
                        yield return apiGroup;
                    }                    
                }
            }
        }
    }

}
