/*
 * Exposes document types read-only over OData. The collection is the application's DocumentTypes
 * list with the client's query options applied, and a single type is looked up by name, falling
 * back to its Uni value.
 */
using System.Linq;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.Warehouse;
using Alnotor.Security;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using Swashbuckle.Swagger.Annotations;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    #region Doc Types
    //Типы документов только для чтения!
    [AuthorizationPermit(RoleUserGroup.SuperVisors, RoleUserGroup.Operators)]
    [ODataRoutePrefix("DocTypes")]
    public class DocTypesV1Controller : ODataController
    {
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<DocumentType> Get()
        {
            return Environment.Instance.DocumentTypes.AsQueryable();
        }

        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, null, typeof(DocumentType))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            var entity = GetDocType(key);
            if (entity == null)
            {
                return NotFound();
            }
            return Ok(entity);
        }

        /// <summary>
        /// Tries FindByName first; FindByUni is used only when that fails, and of several matches
        /// the first is taken. So a key that is one type's name and another type's Uni value
        /// resolves to the named type; no match gives null and a 404.
        /// </summary>
        private DocumentType GetDocType(string key)
        {
            var entity = Environment.Instance.DocumentTypes.FindByName(key);
            if (entity == null)
            {
                var uniEntity = Environment.Instance.DocumentTypes.FindByUni(key);
                if (uniEntity != null && uniEntity.Count > 0)
                {
                    entity = uniEntity[0];
                }
            }
            return entity;
        }
    }

    #endregion
}
