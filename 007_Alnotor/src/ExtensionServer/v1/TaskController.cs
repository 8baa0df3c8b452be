using System.Net;
using System.Net.Http;
using System.Web.Http;

namespace Alnotor.ExtensionServer.v1
{
    /// <summary>
    /// Контроллер задач - получение задачи по id, отменется задачи по id
    /// </summary>
    public class TaskController : RootController
    {
        
        /// <summary>
        /// Возвращает выполненный запрос с помощью id
        /// </summary>
        /// <param name="id">GUID запроса</param>
        /// <returns>результат выполнения</returns>
        [HttpGet]
        public object GetTask(string id)
        {
            return Invoke(() =>
            {
                return Request.CreateResponse(HttpStatusCode.OK, SignedEntityStorageFactory.Instance.Get(id));
            });
        }

        /// <summary>
        /// Отменяет запрос с помощью id
        /// </summary>
        /// <param name="id">GUID запроса</param>
        /// <returns>результат выполнения</returns>
        [HttpDelete]
        public object DeleteTask(string id)
        {
            return Invoke(() =>
            {
                if (SignedEntityStorageFactory.Instance.Remove(id))
                    return Request.CreateResponse(HttpStatusCode.NoContent);
                return Request.CreateResponse(HttpStatusCode.NotFound);
            });
        }
    }
}
