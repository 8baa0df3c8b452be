/*
 * Serves the message center's active messages over OData to the Administrators and Users groups:
 * the set can be queried, one message found by id, and a new one added through
 * MessageCenter.AddNewMessage.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNet.OData.Routing;
using Alnotor.ZalvaVik.API.Secutity;
using Alnotor.Security;
using Alnotor.Warehouse;
using Swashbuckle.Swagger.Annotations;

namespace Alnotor.ZalvaVik.API.V1.Controllers
{
    /// <summary>
    /// Сообщения.
    /// </summary>
    [ODataRoutePrefix("Messages")]
    [AuthorizationPermit(RoleUserGroup.Administrators, RoleUserGroup.Users)]
    public class MessagesV1Controller : ODataController
    {
        /// <summary>
        /// Получить список сообщений.
        /// </summary>
        /// <returns></returns>
        [EnableQuery(MaxNodeCount = 1000)]
        public IQueryable<MessageInfo> Get()
        {
            // The query runs in memory over the active messages collection, with up to 1000 parsed
            // nodes allowed.
            return MessageCenter.ActiveMessages.AsQueryable();
        }


        /// <summary>
        /// Получить сообщение.
        /// </summary>
        [EnableQuery(MaxNodeCount = 1000)]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(MessageInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Get([FromODataUri] string key)
        {
            // Lookup uses FindById on the active collection, so messages outside it are not found
            // and a miss answers 404.
            var message = MessageCenter.ActiveMessages.FindById(key);
            if (message == null)
            {
                return NotFound();
            }

            return Ok(message);
        }

        /// <summary>
        /// Добавить новое сообщение (КД).
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        [HttpPost]
        [SwaggerResponse(HttpStatusCode.OK, Type = typeof(MessageInfo))]
        [SwaggerResponseRemoveDefaults]
        public IHttpActionResult Post(MessageInfo entity)
        {
            if (!ModelState.IsValid)
            {
                return BadRequest(ModelState);
            }

            MessageCenter.AddNewMessage(entity);

            // Returns the entity as received, after it has been handed to the message center.
            return Created(entity);
        }
    }
}
