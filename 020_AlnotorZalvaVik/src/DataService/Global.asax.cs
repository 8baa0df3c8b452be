using System;
using System.Web;
using Alnotor.ZalvaVik.API.V1;

namespace Alnotor.ZalvaVik.DataService
{
    /// <summary>
    /// Веб-приложение сервера данных базы: при запуске регистрирует веб-API (api/v1).
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            WebApiConfig.InitApi();
        }
    }
}
