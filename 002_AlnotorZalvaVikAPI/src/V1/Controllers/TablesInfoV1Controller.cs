/*
 * Serves the table descriptions kept in Environment.Instance.Tables over OData, for the
 * Administrator and Observer roles. Reads and writes all locate a description through FindTable,
 * which tries the name first and then the Uni. Post, Put, Patch and Delete change the shared
 * collection in place, then call Environment.UpdateEnvironmentVersion(true, true). Delete also
 * looks up the stored data table through GetTable without creating one, and removes it from
 * TableStorage before dropping the description.
 */
namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    using Alnotor.Collections;
    using Alnotor.ZalvaVik.API.Secutity;
    using Alnotor.ZalvaVik.API.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alnotor.Warehouse;
    using System.Reflection;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Query;
    using Microsoft.AspNet.OData.Routing;
    using System.Web.Http;
    using Swashbuckle.Swagger.Annotations;
    using System.Net;
    using Environment = Alnotor.Warehouse.Environment;
    using RoleUserGroup = Alnotor.Security.RoleUserGroup;

    [ODataRoutePrefix("TablesInfo")]
    [AuthorizationPermit(RoleUserGroup.Administrator, RoleUserGroup.Observer)]
    public class TablesInfoV1Controller : ODataController
    {
        /// <summary>
        /// MaxNodeCount limits the parsed OData query to 1000 nodes, so larger $filter or $orderby
        /// expressions are rejected before they run.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<DocumentTableInfo> Get()
        {
            // Unlike the user endpoints, no ToList snapshot is taken; query options from
            // EnableQuery are applied to the returned queryable after the action returns.
            var list = Environment.Instance.Tables.AsQueryable();
            return list;
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(DocumentTableInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var entity = FindTable(key);
            if (entity == null)
            {
                return NotFound();
            }
            return Ok(entity);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(DocumentTableInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(DocumentTableInfo entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // Upsert keyed on the body's Name: a match, by name or by a Uni equal to that name,
            // gets its properties overwritten; otherwise the posted object itself becomes the
            // stored description.
            var table = FindTable(entity.Name);
            if (table != null)
            {
                UpdateEntity(table, entity);
            }
            else
            {
                Environment.Instance.Tables.Add(entity);
            }
            Environment.UpdateEnvironmentVersion(true, true);
            return Created(entity);
        }

        /// <summary>
        /// Each item goes through Post, so a list of three tables bumps the environment version
        /// three times. Per-item results are discarded, and Ok is returned once ModelState passes.
        /// </summary>
        public IHttpActionResult PostList(IEnumerable<DocumentTableInfo> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            foreach(var table in value)
            {
                Post(table);
            }
            return Ok();
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, DocumentTableInfo update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The URL key is used only for lookup; when nothing matches, the body is added as
            // sent, with whatever Name it carries.
            var table = FindTable(key);
            if (table != null)
            {
                UpdateEntity(table, update);
            }
            else
            {
                Environment.Instance.Tables.Add(update);
            }
            Environment.UpdateEnvironmentVersion(true, true);
            return Updated(update);
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<DocumentTableInfo> utable)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var entity = FindTable(key);
            if (entity == null)
                return NotFound();

            // Delta copies only the properties present in the request body onto the stored
            // description; the others keep their values.
            utable.Patch(entity);
            Environment.UpdateEnvironmentVersion(true, true);
            return Updated(entity);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            var entity = FindTable(key);
            if (entity != null)
            {
                // Passing false stops GetTable from creating storage just to delete it. Any
                // exception from the storage lookup or removal is swallowed, so the description is
                // still removed and the version still bumped.
                try
                {
                    DocumentTable table = GetTable(entity.Name, false);
                    if (table != null)
                        TableStorage.RemoveTable(table);
                }
                catch (Exception) { }
                Environment.Instance.Tables.Remove(entity);
                Environment.UpdateEnvironmentVersion(true, true);
            }
            
            // NoContent is returned whether or not the key matched anything.
            return StatusCode(HttpStatusCode.NoContent);
        }
        
        /// <summary>
        /// Returns the stored table whose Uni is name. If there is none and
        /// TablesV1Controller.GetTableInfo finds a description by Uni, it creates an empty
        /// DocumentTable with that description's Name and registers it through
        /// TableStorage.SetTable, but only when createIfNotExist is true. Otherwise it returns
        /// null.
        /// </summary>
        internal static DocumentTable GetTable(string name, bool createIfNotExist = true)
        {
            var table = TableStorage.GetTableByUni(name);
            if (table == null)
            {
                var tableInfo = TablesV1Controller.GetTableInfo(name);
                if (tableInfo != null && createIfNotExist)
                {
                    table = new DocumentTable();
                    table.Name = tableInfo.Name;
                    TableStorage.SetTable(table);
                }
            }

            return table;
        }
        /// <summary>
        /// Copies by reflection: for every property of toUpdate that has a set accessor, it reads
        /// the same-named property of entity, case-insensitively, and assigns it. Because every
        /// such property is copied, including Name, a property left null in the body overwrites the
        /// stored value with null.
        /// </summary>
        private void UpdateEntity(DocumentTableInfo toUpdate, DocumentTableInfo entity)
        {
            if(toUpdate != null && entity != null)
            {
                foreach (PropertyInfo item in toUpdate.GetType().GetProperties())
                {
                    if (item.SetMethod != null)
                    {
                        item.SetValue(toUpdate, entity.GetType().GetProperty(item.Name, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static).GetValue(entity,null));                        
                    }
                }                
            }
        }
        private DocumentTableInfo FindTable(string key)
        {
            DocumentTableInfo entity = Environment.Instance.Tables.FindByName(key);
            if (entity == null)
            {
                entity = Environment.Instance.Tables.FindByUni(key);
            }
            return entity;
        }        
    }
}
