/*
 * Base controller whose Invoke runs an action and turns any exception into a logged 500 Internal
 * Server Error response with no body, so derived actions need no try/catch of their own.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Alnotor.ExtensionServer.v1
{
    public class RootController : ApiController
    {
        /// <summary>
        /// Обертка над выполнением метода. Отлов исключений
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        protected HttpResponseMessage Invoke(Func<HttpResponseMessage> func)
        {
            try
            {
                return func();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return Request.CreateResponse(HttpStatusCode.InternalServerError);
            }
        }
    }
}
