/*
 * Manages Authorization.Groups over OData for the Administrator and Observer roles, calling
 * Authorization.Persist after every write. Post, PostList and Put upsert by group Id through
 * UpdateEntity, which copies fields into the existing object. Patch applies only the sent
 * properties. GetUsers reads a group's members under UsersV1Controller._lockUsers, the lock the
 * user endpoints hold while touching user data.
 */
namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    using System;
    using Alnotor.Collections;
    using Alnotor.ZalvaVik.API.Extensions;
    using Alnotor.ZalvaVik.API.Secutity;
    using Alnotor.Warehouse;
    using Authorization = Alnotor.Warehouse.Authorization;
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Query;
    using Microsoft.AspNet.OData.Routing;
    using System.Web.Http;
    using Swashbuckle.Swagger.Annotations;
    using System.Net;
    using RoleUserGroup = Alnotor.Security.RoleUserGroup;

    [ODataRoutePrefix("UserGroups")]
    [AuthorizationPermit(RoleUserGroup.Administrator, RoleUserGroup.Observer)]
    public class UserGroupsV1Controller : ODataController
    {
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<UserGroup> Get()
        {
            // ToList takes a snapshot, so the query options run on a copy of the group list.
            var list = Authorization.Groups.ToList().AsQueryable();
            return list;
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, "OK", Type = typeof(UserGroup))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            // key is matched against the group Id only.
            var group = Authorization.Groups.FindById(key);
            if (group != null)
            {
                return Ok(group);
            }
            return NotFound();
        }

        [HttpGet]
        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, "OK", Type = typeof(User))]
        [SwaggerResponseRemoveDefaults]
        public IQueryable<User> GetUsers([FromODataUri] string key)
        {
            var group = Authorization.Groups.FindById(key);
            if (group == null)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
            // The lock is released on return, before query processing and serialization enumerate
            // the members.
            lock (UsersV1Controller._lockUsers)
                return group.Users.AsQueryable();
        }


        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "OK", Type = typeof(UserGroup))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(UserGroup entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            AddOrUpdate(entity);
            Authorization.Persist();
            return Created(entity);
        }

        public IHttpActionResult PostList(IEnumerable<UserGroup> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // Unlike the table list endpoint, Persist runs once after all groups are applied.
            foreach (var utype in value)
            {
                AddOrUpdate(utype);
            }
            Authorization.Persist();
            return Ok();
        }

        /// <summary>
        /// Looks the group up by the body's Id. A new group is stored as the given object; an
        /// existing one is updated in place and keeps its identity.
        /// </summary>
        private void AddOrUpdate(UserGroup entity)
        {
            var group = Authorization.Groups.FindById(entity.Id);
            if (group == null)
            {
                Authorization.Groups.Add(entity);
            }
            else
            {
                UpdateEntity(group, entity);
            }
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, UserGroup update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The URL key wins over the body Id: a body Id of "a" sent to key "b" creates or
            // updates group "b".
            update.Id = key;
            var group = Authorization.Groups.FindById(key);
            if (group == null)
            {
                Authorization.Groups.Add(update);
            }
            else
            {
                UpdateEntity(group, update);                
            }
            Authorization.Persist();
            return Updated(update);
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<UserGroup> product)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            var group = Authorization.Groups.FindById(key);
            if (group == null)
            {
                return NotFound();
            }
            // Only the properties present in the body change, including Id if the body sends one.
            product.Patch(group);

            Authorization.Persist();
            return Updated(group);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            // NoContent is returned whether or not a group with that key was found.
            Authorization.Groups.Remove(Authorization.Groups.FindById(key));
            Authorization.Persist();
            return StatusCode(HttpStatusCode.NoContent);
        }
        /// <summary>
        /// Copies the listed fields one by one. DocumentTypeNames is cleared and refilled rather
        /// than replaced, so the existing collection instance is kept, and an empty list in the
        /// body empties it.
        /// </summary>
        private void UpdateEntity(UserGroup toUpdate, UserGroup entity)
        {
            if (toUpdate != null && entity != null)
            {
                toUpdate.Id = entity.Id;
                toUpdate.Name = entity.Name;
                toUpdate.BatchMode = entity.BatchMode;
                toUpdate.OnFinishHandlerName = entity.OnFinishHandlerName;
                toUpdate.OnStartHandlerName = entity.OnStartHandlerName;
                toUpdate.Role = entity.Role;
                toUpdate.ServerSideInventory = entity.ServerSideInventory;
                
                // Clearing first makes the result match the body exactly, with no names left over
                // from before.
                toUpdate.DocumentTypeNames.Clear();
                
                foreach(var item in entity.DocumentTypeNames)
                {
                    toUpdate.DocumentTypeNames.Add(item);
                }
            }
        }        
    }
}
