/*
 * Exposes the rows of a table as an OData sub-resource of the table key, for the Administrator and
 * Observer roles. Reads go straight to a static TableSaverSchedulerProvider. Writes first call
 * BeginUpdate(key, false) on a static ObjectSaveScheduler built over that same provider, then hand
 * it the rows. The Begin, End and Reset endpoints let a client bracket a batch of writes, with the
 * Overwrite variants passing true. Both static fields are shared by every request.
 */
namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    using Alnotor.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Alnotor.Warehouse;
    using System;
    using Alnotor.ZalvaVik.API.V1.Saver;
    using Alnotor.ZalvaVik.API.V1.Saver.Providers;
    using Alnotor.ZalvaVik.API.Secutity;
    using Microsoft.AspNet.OData;
    using Microsoft.AspNet.OData.Query;
    using Microsoft.AspNet.OData.Routing;
    using System.Web.Http;
    using Swashbuckle.Swagger.Annotations;
    using System.Net;
    using Row = Warehouse.Row;
    using Environment = Alnotor.Warehouse.Environment;
    using RoleUserGroup = Alnotor.Security.RoleUserGroup;

    [ODataRoutePrefix("Tables")]
    [AuthorizationPermit(RoleUserGroup.Administrator, RoleUserGroup.Observer)]
    public class TablesV1Controller : ODataController
    {
        /// <summary>
        /// key selects the table; the provider supplies the rows, and EnableQuery applies the
        /// client's query options to them.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<Row> GetSub(string key)
        {
            return _provider.GetRowsQueryable(key);
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(Row))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult GetSub([FromODataUri] string key, string relatedKey)
        {
            // relatedKey is the row Uid within the table named by key.
            var row = _provider.GetRowByUid(key, relatedKey);
            if (row == null)
                return NotFound();

            return Ok(row);
        }


        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(Row))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(string key, Row row)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            
            // The request opens an update but never ends it; closing or discarding is left to the
            // EndUpdate, EndOverwrite and ResetUpdate endpoints.
            _scheduler.BeginUpdate(key, false);
            List<Row> updateRows = new List<Row>();
            updateRows.Add(row);
            _scheduler.Update(key, updateRows);
            return Created(row);
        }

        public IHttpActionResult PostList(string key, IEnumerable<Row> value)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // A missing body is rejected before the scheduler is touched, so no update is opened
            // for it.
            if (value == null)
            {
                return BadRequest();
            }

            _scheduler.BeginUpdate(key, false);
            _scheduler.Update(key, value);
            return Ok();
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, string relatedKey, Delta<Row> row)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            var entity = _provider.GetRowByUid(key, relatedKey);
            if (entity == null)
            {
                return NotFound();
            }
            // The stored row receives the patch for the response. The scheduler instead gets
            // GetInstance, the Delta's own Row, which holds the values from the request body
            // rather than the merged row, with Uid set to relatedKey so it targets the same row.
            _scheduler.BeginUpdate(key, false);
            row.Patch(entity);
            List<Row> updateRows = new List<Row>();
            var updRow = row.GetInstance();
            updRow.Uid = relatedKey;
            updateRows.Add(updRow);
            _scheduler.Update(key, updateRows);
            return Updated(entity);
        }

        [HttpPut]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Put([FromODataUri] string key, string relatedKey, Row row)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            // The URL's relatedKey overrides any Uid in the body. There is no existence check, so
            // an unknown Uid is passed to the scheduler like any other row.
            row.Uid = relatedKey;
            _scheduler.BeginUpdate(key, false);
            List<Row> updateRows = new List<Row>();
            updateRows.Add(row);
            _scheduler.Update(key, updateRows);
            return Updated(row);
        }

        [HttpDelete]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Delete([FromODataUri] string key, string relatedKey)
        {
            // Removal goes directly through the provider after opening an update, rather than
            // through the scheduler's Update.
            _scheduler.BeginUpdate(key, false);
            _provider.Remove(key, new string[] { relatedKey });
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndUpdate([FromODataUri] string key)
        {
            _scheduler.EndUpdate(key, false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetUpdate([FromODataUri] string key)
        {
            _scheduler.ResetUpdate(key);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult BeginUpdate([FromODataUri] string key)
        {
            _scheduler.BeginUpdate(key, false);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult EndOverwrite([FromODataUri] string key)
        {
            // Same call as EndUpdate, but with true, which is the overwrite mode opened by
            // BeginOverwrite.
            _scheduler.EndUpdate(key, true);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult ResetOverwrite([FromODataUri] string key)
        {
            // The same call as ResetUpdate; the scheduler's reset takes no mode argument.
            _scheduler.ResetUpdate(key);
            return StatusCode(HttpStatusCode.NoContent);
        }

        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult BeginOverwrite([FromODataUri] string key)
        {
            _scheduler.BeginUpdate(key, true);
            return StatusCode(HttpStatusCode.NoContent);
        }

        /// <summary>
        /// Static initializers run in textual order, so _provider must stay above _scheduler; if
        /// the order were swapped, the scheduler would be built with null.
        /// </summary>
        private static TableSaverSchedulerProvider _provider = new TableSaverSchedulerProvider();
        private static ObjectSaveScheduler<string, IEnumerable<Row>> _scheduler = new ObjectSaveScheduler<string, IEnumerable<Row>>(_provider);
        /// <summary>
        /// Matches by Uni only, unlike TablesInfoV1Controller.FindTable, which tries the name
        /// first.
        /// </summary>
        internal static DocumentTableInfo GetTableInfo(string name)
        {
            return Environment.Instance.Tables.FindByUni(name);
        }
    }
}
