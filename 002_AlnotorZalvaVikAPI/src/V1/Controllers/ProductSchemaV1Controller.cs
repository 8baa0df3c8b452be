/*
 * Reads and writes the single product schema held in Environment.ProductSchema.
 * PersistProductSchema is called after every change so the stored copy follows the in-memory one.
 */
using System;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.Warehouse;
using Alnotor.Security;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Swashbuckle.Swagger.Annotations;
using Environment = Alnotor.Warehouse.Environment;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    [AuthorizationPermit(RoleUserGroup.SuperVisors, RoleUserGroup.Operators)]
    [ODataRoutePrefix("ProductSchema")]
    public class ProductSchemaV1Controller : ODataController
    {
        [EnableQuery(MaxNodeCount = 1000)]
        public IHttpActionResult Get()
        {                        
            var productSchema = Environment.ProductSchema;
            return Ok(productSchema);
        }

        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(ProductSchema))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(ProductSchema entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // The posted schema replaces the current one before it is persisted, and 201 is
            // returned with the entity.
            Environment.ProductSchema = entity;
            Environment.PersistProductSchema();
            return Created(entity);
        }

        [HttpPatch]
        [SwaggerResponse(HttpStatusCode.NoContent)]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Patch([FromODataUri] string key, Delta<ProductSchema> product)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }
            // Patch copies only the properties set in the delta onto the current schema object in
            // place, so they are visible in memory even if PersistProductSchema then fails. The
            // key from the URI is not used.
            ProductSchema schema = Environment.ProductSchema;
            product.Patch(schema);
            Environment.PersistProductSchema();
            return Updated(schema);
        }

    }
}
