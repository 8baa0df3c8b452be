/*
 * Manages Authorization.Users over OData for the Administrator and Observer roles, calling
 * Authorization.Persist after every write. Lookups and changes to the user collection happen under
 * _lockUsers. Post, PostList and Put go through AddOrUpdate, which decides whether Password and
 * Barcode from the body are new values or echoes of stored ones. NormalizeEntity then gives users
 * without an Id a fresh Guid.
 */
namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    using Alnotor.Collections;
    using Alnotor.ZalvaVik.API.Extensions;
    using Alnotor.ZalvaVik.API.Secutity;
    using Alnotor.Warehouse;
    using Authorization = Alnotor.Warehouse.Authorization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Query;
    using Microsoft.AspNet.OData.Routing;
    using Swashbuckle.Swagger.Annotations;
    using System.Net;
    using RoleUserGroup = Alnotor.Security.RoleUserGroup;

    [ODataRoutePrefix("Users")]
    [AuthorizationPermit(RoleUserGroup.Administrator, RoleUserGroup.Observer)]
    public class UsersV1Controller : ODataController
    {
        /// <summary>
        /// Internal so UserGroupsV1Controller can take the same lock when it reads a group's users.
        /// </summary>
        internal static readonly object _lockUsers = new object();

        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<User> Get()
        {
            // The snapshot is taken inside the lock, so the query runs on a copy that later
            // changes to the collection cannot affect.
            lock (_lockUsers)
                return Authorization.Users.ToList().AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, "OK", Type = typeof(User))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            User result;
            lock (_lockUsers)
                result = Authorization.Users.FindById(key);

            if (result == null)
            {
                return NotFound();
            }
            return Ok(result);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "OK", Type = typeof(User))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(User entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The response carries the stored user, which for an existing Id is the merged old
            // object, not the posted body.
            var added = AddOrUpdate(entity);
            Authorization.Persist();
            return Created(added);
        }

        /// <summary>
        /// The whole upsert runs under the lock. An existing user is merged and gets
        /// SetAuthorizationHash with the normalized Password and Barcode. A new user is added
        /// exactly as posted, without that call. Both paths then run NormalizeEntity, so a new user
        /// with an empty Id gets a Guid after it has already been added.
        /// </summary>
        User AddOrUpdate(User entity)
        {
            lock (_lockUsers)
            {
                var user = Authorization.Users.FindById(entity.Id);
                if (user != null)
                {
                    string password, barcode;
                    NormalizeDoubleHash(user, entity, out password, out barcode);
                    user.UpdateEntity(entity);
                    user.SetAuthorizationHash(password, barcode);
                }
                else
                {
                    Authorization.Users.Add(entity);
                    user = entity;
                }
                NormalizeEntity(user);
                return user;
            }
        }

        /// <summary>
        /// For each field, the stored value is kept if the incoming value equals MD5.CreatePassword
        /// applied to the stored one; otherwise the incoming value is used. For example, with
        /// stored Password p and incoming MD5.CreatePassword(p), the result is p.
        /// </summary>
        private void NormalizeDoubleHash(User oldUser, User newUser, out string password, out string barcode)
        {
            password = "";
            barcode = "";
            if (newUser.Password == MD5.CreatePassword(oldUser.Password))
                password = oldUser.Password;
            else
                password = newUser.Password;

            if (newUser.Barcode == MD5.CreatePassword(oldUser.Barcode))
                barcode = oldUser.Barcode;
            else
                barcode = newUser.Barcode;
        }

        public IHttpActionResult PostList(IEnumerable<User> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // A null list is rejected; otherwise every user is upserted, and Persist runs once at
            // the end.
            if (value == null)
            {
                return BadRequest();
            }
            foreach (var user in value)
            {
                AddOrUpdate(user);
            }
            Authorization.Persist();
            return Ok();
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, User update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The URL key overrides the body Id, so Put always targets the user named in the URL.
            if (key != update.Id)
            {
                update.Id = key;
            }
            var added = AddOrUpdate(update);
            Authorization.Persist();
            return Updated(added);
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<User> entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // Only the lookup is locked; Patch, NormalizeEntity and the Id reset run outside the
            // lock. SetAuthorizationHash is not called here, so a patched Password or Barcode is
            // stored as sent.
            User user;
            lock (_lockUsers)
                user = Authorization.Users.FindById(key);
            if (user == null)
            {
                return NotFound();
            }
            entity.Patch(user);
            NormalizeEntity(user);
            // Restoring the key means a body that tries to change Id has no lasting effect.
            if (key != user.Id)
            {
                user.Id = key;
            }

            Authorization.Persist();
            return Updated(user);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            // NoContent is returned whether or not a user with that key existed.
            lock (_lockUsers)
                Authorization.Users.Remove(Authorization.Users.FindById(key));
            Authorization.Persist();
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// A null or empty Id is replaced with a new Guid string; any other Id is left as it is.
        /// </summary>
        private void NormalizeEntity(User entity)
        {
            if (string.IsNullOrEmpty(entity.Id))
            {
                entity.Id = Guid.NewGuid().ToString();
            }
        }
    }
}
