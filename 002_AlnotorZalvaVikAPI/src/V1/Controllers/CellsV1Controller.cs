/*
 * Exposes warehouse cells as an OData set for the Administrators and Users groups. Reads gather
 * the cells of every warehouse into CellWrapper objects on each request, so query, lookup by key
 * and delete all work on a freshly built in-memory list. Post, PostList and Put do not write to
 * storage directly: they wrap cells in a CellCollection and hand it to one static
 * ObjectSaveScheduler keyed by warehouse id, right after a BeginUpdate call for that id. The bound
 * actions BeginUpdate, EndUpdate and ResetUpdate and their Overwrite counterparts let a client
 * open, finish or drop a batch per warehouse, with the Overwrite variants passing true as the
 * scheduler's overwrite flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.ZalvaVik.API.V1.Saver;
using Alnotor.Security;
using Alnotor.Warehouse;
using Swashbuckle.Swagger.Annotations;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    [ODataRoutePrefix("Cells")]
    [AuthorizationPermit(RoleUserGroup.Administrators, RoleUserGroup.Users)]
    public class CellsV1Controller : ODataController
    {
        /// <summary>
        /// Static, so one scheduler and whatever it keeps per warehouse id is shared by all
        /// requests and controller instances; it is built with the cell-specific saver provider.
        /// </summary>
        private static ObjectSaveScheduler<string, CellCollection> _scheduler =
            new ObjectSaveScheduler<string, CellCollection>(new Saver.Providers.CellSchedullerSaverProvider());


        /// <summary>
        /// MaxNodeCount caps the parsed OData query at 1000 nodes; the query then runs in memory
        /// over the full list from GetAllCells.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<CellWrapper> Get()
        {
            return GetAllCells().AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(CellWrapper))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var allCells = GetAllCells();
            // Ids are compared across all warehouses at once; if two warehouses held the same id,
            // the cell from the warehouse enumerated first is returned.
            var first = allCells.FirstOrDefault(x => x.Id == key);
            if (first == null)
            {
                return NotFound();
            }

            return Ok(first);
        }

        /// <summary>
        /// Добавление новой Ячейки.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.Created, Type = typeof(CellWrapper))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(CellWrapper entity)
        {
            // A cell without WarehouseId is rejected because the warehouse id is the scheduler
            // key; in that case the returned ModelState can be valid and carry no errors.
            if (!ModelState.IsValid ||string.IsNullOrEmpty(entity.WarehouseId))
            {
                return BadRequest(ModelState);
            }
            CellCollection collection = new CellCollection();
            collection.Add(entity.GetItem());

            // BeginUpdate with overwrite false is called before each Update for the same warehouse
            // id; this method never calls EndUpdate, closing the batch is left to the EndUpdate or
            // EndOverwrite actions.
            _scheduler.BeginUpdate(entity.WarehouseId,false);
            _scheduler.Update(entity.WarehouseId, collection);
            
            // The response echoes the posted wrapper, not a value read back from storage.
            return Created(entity);
        }

        public IHttpActionResult PostList(IEnumerable<CellWrapper> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            if (value == null)
            {
                return BadRequest();
            }

            var cellCollection = new CellCollection();
            var warehouseId = "";
            // Sorting by WarehouseId groups the cells so the loop can flush one CellCollection per
            // warehouse. Example: input warehouse ids B, A, B become A, B, B; the A cell is
            // scheduled when the first B arrives, and the two B cells after the loop.
            value = value.OrderBy(x => x.WarehouseId);
            foreach (var cellWrapper in value)
            {
                // The emptiness check skips a flush on the first item, when no warehouse has been
                // seen yet.
                if (!string.IsNullOrEmpty(warehouseId) && warehouseId != cellWrapper.WarehouseId)
                {
                    _scheduler.BeginUpdate(warehouseId, false);
                    _scheduler.Update(warehouseId, cellCollection);
                    cellCollection = new CellCollection();
                }
                warehouseId = cellWrapper.WarehouseId;
                cellCollection.Add(cellWrapper.GetItem());
            }
            // Flushes the last group; with an empty input list nothing is scheduled and Ok is
            // still returned.
            if (cellCollection.Count > 0)
            {
                _scheduler.BeginUpdate(warehouseId, false);
                _scheduler.Update(warehouseId, cellCollection);
            }
            
            return Ok();
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, CellWrapper update)
        {
            if (!ModelState.IsValid || string.IsNullOrEmpty(update.WarehouseId))
            {
                return BadRequest(ModelState);
            }
            // The key from the URI overrides any Id in the body, so the scheduled cell is the one
            // the route addresses.
            update.Id = key;
            CellCollection collection = new CellCollection();
            collection.Add(update.GetItem());

            _scheduler.BeginUpdate(update.WarehouseId,false);
            _scheduler.Update(update.WarehouseId,collection);

            return Updated(update);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key)
        {
            // The cell is looked up first only to learn its warehouse, since the cell manager's
            // upload session below is opened per warehouse.
            var cell = GetAllCells().FirstOrDefault(x => x.Id == key);
            if (cell == null)
            {
                // An unknown key also answers 204, so deleting the same id twice gives the same
                // response.
                return StatusCode(HttpStatusCode.NoContent);
            }
            string warehouseId = cell.WarehouseId;
            IStorageUploadManager<CellCollection> uploadManager = BaseRuntimeContext.Current.CellManager;
            // Removal is wrapped in BeginUpload and EndUpload for the cell's warehouse, bypassing
            // the scheduler; the second argument, which the saver providers use for the overwrite
            // flag, is false in both calls.
            uploadManager.BeginUpload(warehouseId, false, false, false, true);
            BaseRuntimeContext.Current.CellManager.RemoveCellsByIds( new StringCollection(new string[]{key}));
            uploadManager.EndUpload(warehouseId, false, false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndUpdate(ODataActionParameters parameters)
        {
            // The warehouseId action parameter is cast straight to string; EndUpdate passes false
            // as the overwrite flag, while EndOverwrite passes true.
            var warehouseId = (string) parameters["warehouseId"];
            
            _scheduler.EndUpdate(warehouseId, false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetUpdate(ODataActionParameters parameters)
        {
            var warehouseId = (string)parameters["warehouseId"];
            // ResetUpdate and ResetOverwrite make the identical scheduler call, since the
            // scheduler's reset takes no overwrite flag.
            _scheduler.ResetUpdate(warehouseId);
            return StatusCode(HttpStatusCode.NoContent);
        }
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult BeginUpdate(ODataActionParameters parameters)
        {
            var warehouseId = (string)parameters["warehouseId"];
            // Opens a batch with overwrite false; BeginOverwrite differs only by passing true.
            _scheduler.BeginUpdate(warehouseId, false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndOverwrite(ODataActionParameters parameters)
        {
            var warehouseId = (string)parameters["warehouseId"];

            _scheduler.EndUpdate(warehouseId, true);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetOverwrite(ODataActionParameters parameters)
        {
            var warehouseId = (string)parameters["warehouseId"];
            _scheduler.ResetUpdate(warehouseId);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult BeginOverwrite(ODataActionParameters parameters)
        {
            var warehouseId = (string)parameters["warehouseId"];
            _scheduler.BeginUpdate(warehouseId, true);
            return StatusCode(HttpStatusCode.NoContent);
        }


        /// <summary>
        /// Builds the full list on every call by walking each warehouse in the environment and
        /// asking the cell manager for its cells, tagging each wrapper with its warehouse id so
        /// Delete and the writers know where a cell belongs. Cost grows with the total number of
        /// cells across all warehouses.
        /// </summary>
        private IEnumerable<CellWrapper> GetAllCells()
        {
            var returnCol = new List<CellWrapper>();
            foreach (var warehouse in Alnotor.Warehouse.Environment.Warehouses)
            {
                var cells = BaseRuntimeContext.Current.CellManager.GetCells(warehouse.Id);
                foreach (var cell in cells)
                {
                    returnCol.Add(new CellWrapper(cell,warehouse.Id));
                }
            }
            return returnCol;
        }
    }
}
