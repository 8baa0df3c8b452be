using System.Web.Http.Controllers;
using ODataPath = Microsoft.AspNet.OData.Routing.ODataPath;

namespace Alnotor.ZalvaVik.API.Extensions
{
    public partial class SubRoutingConvention
    {
        /// <summary>
        /// Действие POST над набором: список ({"value":[...]}) идёт в PostList, иначе - в defaultAction
        /// (null - стандартный выбор действия)
        /// </summary>
        private string EntitySetAction(ODataPath odataPath, HttpControllerContext controllerContext, string defaultAction)
        {
            if (CheckRequestIsList(controllerContext))
            {
                return "PostList";
            }

            return defaultAction;
        }
    }
}
