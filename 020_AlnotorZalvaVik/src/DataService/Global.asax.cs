using System;
using System.Web;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Alnotor.DataServer;
using Alnotor.ZalvaVik.API.V1;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Веб-приложение сервера данных базы: при запуске регистрирует веб-API (api/v1), к запросам которого
    /// присоединяются пользователи базы.
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalConfiguration.Configuration.MessageHandlers.Add(new DatabaseUserHandler());
            GlobalConfiguration.Configuration.Services.Replace(typeof(IHttpControllerTypeResolver), new DefaultHttpControllerTypeResolver(ApiControllers.IsApiController));
            WebApiConfig.InitApi();
        }
    }
}
