/*
 * OData controller for the Warehouses route, open to the Supervisor and Operator roles, that reads
 * and changes the shared Warehouse.Environment.Warehouses collection. Each write changes the
 * collection and then calls Environment.Persist(false). Post, PostList and Put are upserts: an
 * unknown warehouse is added. A warehouse with the same Id is updated through UpdateEntity, which
 * copies its fields and merges its cells by Id. Only Post also raises Environment.Version and sets
 * LastUpdate.
 */
using Alnotor.ZalvaVik.API.Extensions;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.Security;
using Swashbuckle.Swagger.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    /// <summary>
    /// Выдача данных склада
    /// </summary>
    [ODataRoutePrefix("Warehouses")]
    [AuthorizationPermit(RoleUserGroup.Supervisor, RoleUserGroup.Operator)]
    public class WarehousesV1Controller : ODataController
    {
        /// <summary>
        /// EnableQuery applies $filter, $orderby and the other query options to the returned
        /// IQueryable; queries with more than 1000 nodes are rejected.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Warehouse.Warehouse> Get()
        {
            return Warehouse.Environment.Warehouses.AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, "OK", typeof(Warehouse.Warehouse))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri]string key)
        {
            var data = Warehouse.Environment.Warehouses.FindById(key);
            if (data == null) return NotFound();
            return Ok(data);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, "OK", typeof(Warehouse.Warehouse))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(Warehouse.Warehouse entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            AddOrUpdate(entity);

            // Version and LastUpdate (local time) change for updates as well as additions.
            Warehouse.Environment.Version++;
            Warehouse.Environment.Instance.LastUpdate = DateTime.Now;
            Warehouse.Environment.Persist(false);

            // The response carries the posted object even when an existing warehouse was updated
            // from it.
            return Created(entity);
        }

        public IHttpActionResult PostList(IEnumerable<Warehouse.Warehouse> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            if (value == null)
            {
                return BadRequest();
            }

            // Entities are applied in order, so two entries with the same Id mean the first is
            // added and the second is merged into it.
            foreach(var entity in value)
            { 
                AddOrUpdate(entity);
            }           
            Warehouse.Environment.Persist(false);

            return Ok();
        }

        private void AddOrUpdate(Warehouse.Warehouse entity)
        {
            var toUpdate = Warehouse.Environment.Warehouses.FindById(entity.Id);
            if (toUpdate == null)
            {
                Warehouse.Environment.Warehouses.Add(entity);
            }
            else
            {
                UpdateEntity(toUpdate, entity);
            }
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, Warehouse.Warehouse update)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The route key overrides any Id in the body, so an unknown key adds the body under
            // that key.
            update.Id = key;
            var toUpdate = Warehouse.Environment.Warehouses.FindById(key);
            if (toUpdate == null)
            {
                Warehouse.Environment.Warehouses.Add(update);
            }
            else
            {
                UpdateEntity(toUpdate, update);
            }
            Warehouse.Environment.Persist(false);

            return Updated(update);
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<Warehouse.Warehouse> product)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var entity = Warehouse.Environment.Warehouses.FindById(key);
            if (entity == null)
            {
                return NotFound();
            }

            // Delta.Patch copies only the properties present in the request onto the stored
            // warehouse.
            product.Patch(entity);
            Warehouse.Environment.Persist(false);

            return Updated(entity);
        }


        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            Warehouse.Environment.Warehouses.Remove(Warehouse.Environment.Warehouses.FindById(key));
            Warehouse.Environment.Persist(false);
            return StatusCode(HttpStatusCode.NoContent);
        }


        private void UpdateEntity(Warehouse.Warehouse toUpdate, Warehouse.Warehouse entity)
        {
            if (toUpdate != null && entity != null)
            {
                toUpdate.Id = entity.Id;
                toUpdate.Name = entity.Name;
                toUpdate.StorageId = entity.StorageId;

                // Each incoming cell updates the existing cell with the same Id or is added; isNew
                // is set when such a cell is found.
                Warehouse.Cell[] lstNewCells = entity.Cells.ToArray();
                foreach (var cell in lstNewCells)
                {
                    bool isNew = false;
                    foreach (var exCell in toUpdate.Cells)
                    {
                        if (exCell.Id == cell.Id)
                        {
                            exCell.UpdateEntity(cell);
                            isNew = true;
                            break;
                        }
                    }
                    if (!isNew)
                    {
                        toUpdate.Cells.Add(cell);
                    }
                }

                // The snapshot is needed because cells are removed from toUpdate.Cells inside the
                // loop. This pass runs after the additions, so it drops only existing cells absent
                // from the incoming list: existing 1 and 2 with incoming 2 and 3 end as 2
                // (updated) and 3.
                Warehouse.Cell[] lstExistsCells = toUpdate.Cells.ToArray();
                foreach (var exCell in lstExistsCells)
                {
                    bool notDel = false;
                    foreach (var cell in entity.Cells)
                    {
                        if (cell.Id == exCell.Id)
                        {
                            notDel = true;
                            break;
                        }
                    }
                    if (!notDel)
                    {
                        toUpdate.Cells.Remove(exCell);
                    }
                }
            }
        }
    }
}
